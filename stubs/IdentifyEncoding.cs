// Stand-in for the outside class IdentifyEncoding (a public GB2312/GBK/Big5/UTF-8 text-encoding detector),
// used by src/Admin/A_FILE.cs and src/Utility/ControlLoader.cs.
// It only tells Unicode (by BOM) and UTF-8 (valid byte sequences) from GB2312/GBK text.
// The name it returns is passed to Encoding.GetEncoding (GB2312 needs Mono's I18N.CJK assembly).
using System;
using System.IO;

namespace ixdavan.Utility
{
	public class IdentifyEncoding
	{
		/// <summary>
		/// 识别文件的编码, 返回编码名称
		/// </summary>
		public string GetEncodingString(FileInfo file)
		{
			byte[] data;
			using (FileStream fs = file.OpenRead())
			{
				data = new byte[fs.Length];
				int read = 0;
				while (read < data.Length)
				{
					int n = fs.Read(data, read, data.Length - read);
					if (n <= 0) break;
					read += n;
				}
			}

			//BOM
			if (data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF)
				return "UTF-8";
			if (data.Length >= 2 && data[0] == 0xFF && data[1] == 0xFE)
				return "UTF-16";
			if (data.Length >= 2 && data[0] == 0xFE && data[1] == 0xFF)
				return "UTF-16BE";

			if (IsUtf8(data))
				return "UTF-8";
			// Any text that is not valid UTF-8, Big5 included, is reported as GB2312 here.
			return "GB2312";
		}

		/// <summary>
		/// 字节是否都是合法的UTF-8序列 (纯ASCII也算UTF-8)
		/// </summary>
		private bool IsUtf8(byte[] data)
		{
			int i = 0;
			while (i < data.Length)
			{
				byte b = data[i];
				int follow;
				if (b < 0x80) { i++; continue; }
				else if (b >= 0xC2 && b <= 0xDF) follow = 1;
				else if (b >= 0xE0 && b <= 0xEF) follow = 2;
				else if (b >= 0xF0 && b <= 0xF4) follow = 3;
				else return false;

				if (i + follow >= data.Length) return false;
				for (int k = 1; k <= follow; k++)
				{
					if ((data[i + k] & 0xC0) != 0x80) return false;
				}
				i += follow + 1;
			}
			return true;
		}
	}
}
