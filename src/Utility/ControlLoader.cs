/*
 * Loads ASP.NET user controls either directly or through cached, translated copies.
 * CompiledLoadControl builds a file name in a "_compiled/" subfolder from the control name, the
 * CSS_Name cache value and the last-write times of Language.config and the source .ascx. If that
 * file is missing, it deletes older copies for the same control and CSS_Name and writes a new copy
 * whose text has passed through CodeTranslationManager.Translating. The caller's TemplateControl
 * then loads the copy.
 */
using System;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;

namespace ixdavan.Utility
{
	/// <summary>
	/// Summary description for ControlLoader
	/// </summary>
	public class ControlLoader
	{
		/// <summary>
		/// UserControl을 Compiled한 상태로 가져옵니다.
		/// </summary>
		/// <param name="virtualPath"></param>
		/// <param name="handler"></param>
		/// <returns></returns>
		public static Control LoadControl(string virtualPath, TemplateControl handler)
		{
			// Callers that give no flag get the cached, translated copy.
			return LoadControl(virtualPath, handler, true);
		}

		/// <summary>
		/// UserControl을 Compiled한 상태로 가져옵니다.
		/// </summary>
		/// <param name="virtualPath"></param>
		/// <param name="handler"></param>
		/// <param name="isCompiled"></param>
		/// <returns></returns>
		public static Control LoadControl(string virtualPath, TemplateControl handler, bool isCompiled)
		{
			if (!isCompiled)
			{
				return handler.LoadControl(virtualPath);
			}
			else
			{
				return CompiledLoadControl(virtualPath, handler);
			}
		}

		private static object thisLock = new object();
		private static Control CompiledLoadControl(string virtualPath, TemplateControl handler)
		{
			// For "~/Controls/Menu.ascx" the last "/" is at index 10, so lastPosition is 11 and
			// baseFilePath is "~/Controls/"; a path with no "/" gives 0 and an empty base.
			int lastPosition = virtualPath.LastIndexOf("/") == -1 ? 0 : virtualPath.LastIndexOf("/") + 1;

			string baseFilePath = virtualPath.Substring(0, lastPosition);

			FileInfo languageFile = new FileInfo(HttpContext.Current.Server.MapPath(baseFilePath + "/Language.config"));

			DateTime languageFileTime = languageFile.LastWriteTime;

			string compiledPath = baseFilePath + "_compiled/";
			string userControlName = virtualPath.Substring(lastPosition);
			// The length is the dot's index within the bare name, so "Menu.ascx" yields "Menu".
			userControlName = virtualPath.Substring(lastPosition, userControlName.LastIndexOf("."));

			string origFilePath = HttpContext.Current.Server.MapPath(virtualPath);
			FileInfo origFileInfo = new FileInfo(origFilePath);

			DateTime origFileTime = origFileInfo.LastWriteTime;

			string[] dateFileName = new string[8];

			dateFileName[0] = compiledPath;
			dateFileName[1] = userControlName;
			dateFileName[2] = "_";
			dateFileName[3] = kItem.getValue(kItem.cacheItem.CSS_Name).ToString();
			dateFileName[4] = "_";
			// Both write times go into the name, so touching either Language.config or the source
			// gives a new name and a fresh copy.
			dateFileName[5] = languageFileTime.ToString("yyyyMdHmmss");
			dateFileName[6] = origFileTime.ToString("yyyyMdHmmss");
			dateFileName[7] = ".ascx";
			string userControlVirtualPath = String.Concat(dateFileName);

			string compiledFilePath = HttpContext.Current.Server.MapPath(userControlVirtualPath);

			// The check and the write happen under one process-wide lock, so concurrent requests
			// don't write the same copy twice.
			lock (thisLock)
			{
				if (!System.IO.File.Exists(compiledFilePath))
				{
					compiledPath = HttpContext.Current.Server.MapPath(compiledPath);
					CreateDirectory(compiledPath);
					// Stale copies match "name_CSS_*.ascx"; the new file doesn't exist yet, so it
					// is not deleted.
					DeleteUserControls(userControlName, compiledPath);
					WriteFile(origFileInfo, origFilePath, compiledFilePath);
				}
			}

			return handler.LoadControl(userControlVirtualPath);
		}

		private static void CreateDirectory(string path)
		{
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
		}

		private static void DeleteUserControls(string tuserControl, string compiledPath)
		{
			string[] compiledfiles = Directory.GetFiles(compiledPath, String.Concat(tuserControl, "_", kItem.getValue(kItem.cacheItem.CSS_Name).ToString(), "_*.ascx"));
			for (int i = 0; i < compiledfiles.Length; i++)
			{
				Global.DeleteFile(compiledfiles[i], false);
			}
		}

		private static void WriteFile(FileInfo origFileInfo, string origFilePath, string compiledFilePath)
		{
			IdentifyEncoding ie = new IdentifyEncoding();
			string encode = ie.GetEncodingString(origFileInfo);

			string origText;
			Encoding encoding = System.Text.Encoding.UTF8;
			try
			{
				// An unrecognised encoding name throws here, leaving UTF-8 in place for both
				// reading and writing.
				encoding = System.Text.Encoding.GetEncoding(encode);
			}
			catch
			{
			}
			origText = string.Empty;

			StreamReader origStreamReader = new StreamReader(origFilePath, encoding);
			origText = origStreamReader.ReadToEnd();
			origStreamReader.Close();

			// The text is rewritten in place through the ref parameter before it is saved.
			CodeTranslationManager.Translating(ref origText);

			StreamWriter compiledStreamWriter = new StreamWriter(compiledFilePath, false, encoding);
			compiledStreamWriter.Write(origText);
			compiledStreamWriter.Close();
		}
	}
}
