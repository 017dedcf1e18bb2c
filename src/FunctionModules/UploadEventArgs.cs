/*
 * Carries the outcome of one file upload as a fixed set of values: a result code, the original and
 * stored file names, the relative path, the size, the MIME type, the extension, the image
 * dimensions and an identity number. The constructor sets every field once, and the class exposes
 * them only through getters, so whoever receives the object can read the result but not change it.
 * IsSuccess turns the numeric code into a flag. IsImg asks Global.CheckImg about the stored
 * extension each time it is read rather than keeping the answer.
 */
using System.Web;
using System.Web.UI;
using System.Security.Cryptography;
using System.Drawing.Imaging;
using ixdavan.Utility;

namespace ixdavan.FunctionModules
{
	public class UploadEventArgs
	{
		private int _resultcode;
		private string _realname;
		private string _filename;
		private string _filepath;
		private int _filesize;
		private string _filetype;
		private string _fileext;
		private int _imgwidth;
		private int _imgheight;
		private int _identity;

		/// <summary>
		/// 返回代码,1=成功,0=失败
		/// </summary>
		public int ResultCode
		{   
			get{return _resultcode;}
		}

		/// <summary>
		/// 文件真实名
		/// </summary>
		public string RealName
		{   
			get{return _realname;}
		}

		/// <summary>
		/// 虚拟名(安全文件名)
		/// </summary>
		public string FileName
		{   
			get{return _filename;}
		}

		/// <summary>
		/// 相对路径文件名
		/// </summary>
		public string FilePath
		{   
			get{return _filepath;}
		}

		/// <summary>
		/// 文件尺寸
		/// </summary>
		public int FileSize
		{   
			get{return _filesize;}
		}

		/// <summary>
		/// 文件mime类型
		/// </summary>
		public string FileType
		{   
			get{return _filetype;}
		}
		/// <summary>
		/// 文件扩展名
		/// </summary>
		public string FileExt
		{   
			get{return _fileext;}
		}
		/// <summary>
		/// 图片文件宽度（若文件非图片时该值为0）
		/// </summary>
		public int ImgWidth
		{   
			get{return _imgwidth;}
		}
		/// <summary>
		/// 图片文件高度（若文件非图片时该值为0）
		/// </summary>
		public int ImgHeight
		{   
			get{return _imgheight;}
		}
		/// <summary>
		/// 标识符（可用于数据库更新）
		/// </summary>
		public int Identity
		{   
			get{return _identity;}
		}
		/// <summary>
		/// 判断上传是否成功
		/// </summary>
		public bool IsSuccess
		{
			get
			{
				// Any code other than exactly 1 counts as failure, including 0, negative or
				// unexpected values.
				if(_resultcode!= 1) 
				{
					return false;
				}
				return true;
			}
		}
		public bool IsImg
		{
			get
			{
                // The answer depends only on the extension passed to the constructor, not on
                // ImgWidth or ImgHeight, and is worked out again on every read.
                return Global.CheckImg(_fileext, true);
			}
		}
		/// <summary>
		/// Arguments are copied positionally into the fields with no checks, so null strings or
		/// zero sizes pass straight through to the getters.
		/// </summary>
		public UploadEventArgs(int resultcode,string realname,string filename,string filepath,int filesize,string filetype,string fileext,int imgwidth,int imgheight,int identity)
		{
			_resultcode	= resultcode;
			_realname	= realname;
			_filename	= filename;
			_filepath	= filepath;
			_filesize	= filesize;
			_filetype	= filetype;
			_fileext	= fileext;
			_imgwidth	= imgwidth;
			_imgheight	= imgheight;
			_identity	= identity;
		}
	}

}
