using System;
using System.Net.Mail;
using System.Web;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using ixdavan.BaseClasses;
using ixdavan.Utility;

namespace ixdavan.FunctionModules
{
    /// <summary>
    /// Saves posted files under Path + Up_Folder, records each in torralin_UpFile, and raises
    /// OnUploaded once per file with a code.
    /// </summary>
    public class FileUploadModule
    {
        /// <summary>
        /// 上传文件事件
        /// </summary>
        public event UploadEventHandler OnUploaded;

        private HttpFileCollection _Files;
        /// <summary>
        /// 上传文件集合
        /// </summary>
        public HttpFileCollection Files
        {
            get { return _Files; }
            set { _Files = value; }
        }

        private int _Up_Type;
        /// <summary>
        /// 上传方式
        /// 
        /// 1：文件附件
        /// 2：图片附件
        /// </summary>
        public int Up_Type
        {
            get { return _Up_Type; }
            set { _Up_Type = value; }
        }

        private int _Upload_Count;
        /// <summary>
        /// 当天剩余上传次数
        /// </summary>
        public int Upload_Count
        {
            get { return _Upload_Count; }
            set { _Upload_Count = value; }
        }

        private int _This_Upload_Count;
        /// <summary>
        /// 本次最大可上传量
        /// </summary>
        public int This_Upload_Count
        {
            get { return _This_Upload_Count; }
            set { _This_Upload_Count = value; }
        }

        private string[] _Upload_File_Ext;
        /// <summary>
        /// 上传文件范围
        /// </summary>
        public string[] Upload_File_Ext
        {
            get { return _Upload_File_Ext; }
            set { _Upload_File_Ext = value; }
        }

        private int _Upload_File_Size;
        /// <summary>
        /// 上传文件大小
        /// </summary>
        public int Upload_File_Size
        {
            get { return _Upload_File_Size; }
            set { _Upload_File_Size = value; }
        }

        private string _Path;
        /// <summary>
        /// 相对路径
        /// </summary>
        public string Path
        {
            get { return _Path; }
            set { _Path = value; }
        }

        private string _Up_ThumbnailSize;
        /// <summary>
        /// 上传图片小图大小。
        /// </summary>
        public string Up_ThumbnailSize
        {
            get { return _Up_ThumbnailSize; }
            set { _Up_ThumbnailSize = value; }
        }

        private string _Up_Folder;
        /// <summary>
        /// 上传目录名
        /// </summary>
        public string Up_Folder
        {
            get { return _Up_Folder; }
            set { _Up_Folder = value; }
        }

        private int _Set_Size;
        /// <summary>
        /// 文件存储上限
        /// </summary>
        public int Set_Size
        {
            get { return _Set_Size; }
        }

        private string[] _Set_Filter;
        /// <summary>
        /// 文件类型
        /// </summary>
        public string[] Set_Filter
        {
            get { return _Set_Filter; }
        }

        private int _bbsID;
        /// <summary>
        /// 用户的bbsid，也即自己的用户id。
        /// </summary>
        public int bbsID
        {
            get { return _bbsID; }
            set { _bbsID = value; }
        }

        private ForumControl _fc;
        private Sql _query;

        /// <summary>
        /// 初始化类结构
        /// </summary>
        public FileUploadModule()
        {

        }

        /// <summary>
        /// 文件上传
        /// </summary>
        /// <param name="files">上传文件集合</param>
        /// <param name="up_type">上传方式</param>
        /// <param name="upload_count">当天剩余上传次数</param>
        /// <param name="this_upload_count">本次最大可上传量</param>
        /// <param name="upload_file_ext">上传文件范围</param>
        /// <param name="upload_file_size">上传文件大小</param>
        /// <param name="path">相对路径</param>
        /// <param name="fc">论坛组件</param>
        /// <param name="query">Sql操作</param>
        /// <param name="up_thumbnailSize">上传图片小图大小</param>
        public FileUploadModule(HttpFileCollection files, int up_type, int upload_count, int this_upload_count, string[] upload_file_ext, int upload_file_size, string path, ForumControl fc, Sql query, string up_thumbnailSize, int bbsid)
        {
            _Files = files;
            Up_Type = up_type;
            Upload_Count = upload_count;
            This_Upload_Count = this_upload_count;
            Upload_File_Ext = upload_file_ext;
            Upload_File_Size = upload_file_size;
            Path = path;
            _fc = fc;
            _query = query;

            _Up_ThumbnailSize = up_thumbnailSize;
            _bbsID = bbsid;
        }


        /// <summary>
        /// 上传执行
        /// </summary>
        public void Upload()
        {
            // Counters are recomputed after every saved file, so later files in the same
            // collection are refused with -4 or -5 once a limit reaches zero.
            for (int i = 0; i < _Files.Count; i++)
            {
                HttpPostedFile file = _Files[i];

                //执行上传操作
                UploadFile(file, i);
            }
        }

        /// <summary>
        /// 上传操作
        /// </summary>
        /// <param name="file"></param>
        private void UploadFile(HttpPostedFile file, int uploadNum)
        {
            string fileUrl = "";
            //文件路径不存在
            try
            {
                fileUrl = file.FileName;
            }
            catch
            {
                fileUrl = "";
            }

            //最大输出宽度
            int ImgWidth = 0;
            int ImgHeight = 0;

            int file_id = 0;
            int _size = 0;

            //上传的文件信息
            string File_Info;
            // Read from the form field whose suffix is this file's index in Files.
            if (HttpContext.Current.Request.Form["UploadFileInfo" + uploadNum] != null)
            {
                File_Info = HttpContext.Current.Request.Form["UploadFileInfo" + uploadNum];
            }
            else
            {
                File_Info = string.Empty;
            }

            string FileType = "";
            string ext = "";
            string upload_file_name = "";
            string filepath = "";
            //年-月的目录
            string dir = DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString();

            int info = 0;

            //图片附件
            if (_Up_Type == 2)
            {
                // Only Up_Type 1 and 2 set the filter, size limit and folder. They are set per
                // call, so Set_Filter and Set_Size reflect the last file handled.
                _Set_Filter = new string[] { "gif", "jpg", "png", "bmp" };
                // _Set_Size counts units of 1000 bytes after integer division, and 0 or less
                // disables the limit. With 200, a 200,999-byte file passes and 201,000 bytes gives
                // -3.
                _Set_Size = Config.Instance.Const_Int[9];
                _Up_Folder = Config.Instance.Const_String[8];
            }
            //文件附件
            else if (_Up_Type == 1)
            {
                _Set_Filter = _Upload_File_Ext;
                _Set_Size = _Upload_File_Size;
                _Up_Folder = Config.Instance.Const_String[7];
            }

            //检查剩余上传次数
            if (Upload_Count == 0)
                info = -5;
            //检查剩余本次上传次数
            else if (This_Upload_Count == 0)
                info = -4;
            else if (fileUrl == null || fileUrl.Length <= 0)
                info = -1;
            else
            {
                try
                {
                    //得到文件名(去除路径)
                    if (fileUrl.IndexOf(@"\") != -1)
                    {
                        // The name is cut after the last backslash when there is one, else after
                        // the last slash, so a full client path yields just the file name.
                        upload_file_name = fileUrl.Substring(fileUrl.LastIndexOf(@"\") + 1);
                    }
                    else
                    {
                        upload_file_name = fileUrl.Substring(fileUrl.LastIndexOf("/") + 1);
                    }

                    //得到文件大小
                    _size = file.ContentLength;
                    //查找文件类型
                    FileType = file.ContentType;
                    if (fileUrl.IndexOf(".") != -1)
                    {
                        // The extension is everything after the last dot of the whole posted name.
                        // Without a dot it stays empty and matches only an empty filter entry.
                        ext = fileUrl.Substring(fileUrl.LastIndexOf(".") + 1);
                    }
                }
                catch
                {
                    info = -1;
                }

                //上传的文件错误
                if (info != -1)
                {
                    //检查文件大小(校验上传文件大小)
                    if (_Set_Size > 0 && _size / 1000 > _Set_Size)
                        info = -3;

                    //校验规定范围文件类型
                    if (info != -3)
                    {
                        bool inFilter = false;
                        foreach (string fileExt in _Set_Filter)
                        {
                            // Case-insensitive on both sides.
                            if (fileExt.ToLower() == ext.ToLower())
                            {
                                inFilter = true;
                                break;
                            }
                        }
                        //上传了不符合要求的文件
                        if (!inFilter)
                            info = -2;
                    }

                    if (info != -2 && info != -3)
                    {
                        // The stored name is a new GUID plus the extension. The client name is
                        // kept only as Real_Name.
                        filepath = string.Concat(Guid.NewGuid(), ".", ext);
                        try
                        {
                            //如果目录不存在，创建文件夹
                            try
                            {
                                // The "Year-Month" folder has no zero padding, so month 3 gives
                                // "-3". If creating it fails, filepath keeps no folder prefix and
                                // the file is saved directly in Up_Folder, which is also what the
                                // database records.
                                if (!Directory.Exists(HttpContext.Current.Server.MapPath(Path + this.Up_Folder + "/" + dir)))
                                {
                                    Directory.CreateDirectory(HttpContext.Current.Server.MapPath(Path + this.Up_Folder + "/" + dir));
                                }
                                filepath = dir + "/" + filepath; //将年-月的目录包含在内
                            }
                            catch { }
                            //保存文件
                            file.SaveAs(HttpContext.Current.Server.MapPath(Path + this.Up_Folder + "/" + filepath));
                            info = 1;
                        }
                        catch
                        {
                            // Reached when SaveAs throws.
                            info = 0;
                        }
                    }
                }
            }

            //上传成功
            if (info == 1)
            {
                //创建属性集合
                object[][] sqlParam = new object[10][];
                // The row is inserted before the image work, so File_Size describes the file as
                // uploaded.
                sqlParam[0] = new object[] { "@File_BoardID", (int)SqlType.Int, _fc.ForumID };
                sqlParam[1] = new object[] { "@File_Name", (int)SqlType.NVarChar, filepath };
                sqlParam[2] = new object[] { "@File_Ext", (int)SqlType.NVarChar, ext };
                sqlParam[3] = new object[] { "@File_Uploader", (int)SqlType.NVarChar, _fc.UserName };
                sqlParam[4] = new object[] { "@File_UploaderID", (int)SqlType.Int, _fc.UserID };
                sqlParam[5] = new object[] { "@File_Size", (int)SqlType.Int, _size };
                sqlParam[6] = new object[] { "@File_bbsID", (int)SqlType.Int, _bbsID };
                sqlParam[7] = new object[] { "@Real_Name", (int)SqlType.NVarChar, upload_file_name };
                sqlParam[8] = new object[] { "@File_Type", (int)SqlType.NVarChar, FileType };
                sqlParam[9] = new object[] { "@File_Info", (int)SqlType.NVarChar, File_Info };

                //添加记录
                _query.query_none("INSERT INTO torralin_UpFile(File_BoardID,File_Name,File_Ext,File_Uploader,File_UploaderID,File_Size,File_bbsID,Real_Name,File_Type,File_Info) VALUES(@File_BoardID,@File_Name,@File_Ext,@File_Uploader,@File_UploaderID,@File_Size,@File_bbsID,@Real_Name,@File_Type,@File_Info)", sqlParam, "ixdavan_UploadAddFile");

                //设置文件图片输出文件尺寸大小可行
                bool isImg = Global.CheckImg(ext, true); //是否支持文件缩略图
                if (isImg)
                {
                    // A failure skips every remaining step in this block, so a non-numeric
                    // Up_ThumbnailSize also skips the watermark and the size reading.
                    try
                    {
                        //生成小图
                        if (Up_ThumbnailSize.Length > 0)
                        {
                            string fileSavePath = Path + this.Up_Folder + "/" + filepath;
                            int th = Convert.ToInt32(Up_ThumbnailSize);
                            kImg.GetThumbnail(fileSavePath, th, Path + this.Up_Folder + "/" + filepath);
                        }

                        //水印设置
                        string[] markSet = Config.Instance.Const_String[33].Split(new char[] { '|' });
                        // Const_String[33] holds "flag|image|align". Flag "1" enables the mark,
                        // the image path is relative to Path and must exist, and align is cast to
                        // kImg.kImgAlign.
                        if (markSet[0] == "1" && System.IO.File.Exists(System.Web.HttpContext.Current.Server.MapPath(Path + markSet[1])))
                        {
                            kImg.ImageMark(Path + this.Up_Folder + "/" + filepath, Path + markSet[1], (kImg.kImgAlign)Convert.ToInt32(markSet[2]));
                        }

                        //获取上传的图片文件大小
                        using (System.Drawing.Image image = System.Drawing.Image.FromFile(HttpContext.Current.Server.MapPath(Path + this.Up_Folder + "/" + filepath)))
                        {
                            // Read after the thumbnail and watermark steps, so width and height
                            // describe the file as it ends up on disk.
                            ImgWidth = image.Width;
                            ImgHeight = image.Height;
                        }
                    }
                    catch
                    {
                        //文件不是可以读取的图片：不生成小图、不加水印，宽高记为0
                    }
                }

                //获取更新了文件之后的文件编号（文件名唯一，同一用户同时上传也不会取错）
                object[][] sqlParam_ = new object[2][];
                sqlParam_[0] = new object[] { "@File_UploaderID", (int)SqlType.Int, _fc.UserID };
                sqlParam_[1] = new object[] { "@File_Name", (int)SqlType.NVarChar, filepath };

                file_id = int.Parse(_query.query_single("SELECT TOP 1 File_ID FROM torralin_UpFile WHERE File_UploaderID=@File_UploaderID AND File_Name=@File_Name ORDER BY File_ID DESC", sqlParam_, "ixdavan_UploadFileID")[0]);

                //更改用户当天上传数
                object[][] userParam = new object[2][];
                // Written as the held count plus one rather than incremented in SQL, so the column
                // follows _fc.UserTodayUpload.
                userParam[0] = new object[] { "@TodayUpload", (int)SqlType.Int, _fc.UserTodayUpload + 1 };
                userParam[1] = new object[] { "@UserID", (int)SqlType.Int, _fc.UserID };
                _query.query_none("UPDATE torralin_User SET TodayUpload=@TodayUpload WHERE UserID=@UserID", userParam, "ixdavan_UploadUpdateUser");
                _fc.UserTodayUpload = _fc.UserTodayUpload + 1;

                //更改论坛上传总数（各自加一，同时上传也不丢失计数）
                object[][] constParam = new object[0][];
                _query.query_none("UPDATE torralin_Config SET Forum_UploadNum=Forum_UploadNum+1", constParam, "ixdavan_UploadUpdateConst");
                // Keeps the in-memory config counter in step with the column.
                System.Threading.Interlocked.Increment(ref Config.Instance.Const_Int[13]);

                // The cookie is read back below to work out how many uploads remain this time.
                kCookie.WriteCookie("UploadCount", "1", true, true);

                //重新计算剩余上传次数
                if (_fc.UserUploadOnceCount > 0 || _fc.UserUploadDayCount > 0)
                {
                    // The day remainder is the day limit minus today's count. The per-time
                    // remainder is the once limit minus the cookie value. Both clamp at 0, and the
                    // second is capped by the first. Example: day limit 10, today 9, once limit 5,
                    // cookie 2 gives 1 and min(3, 1) = 1.
                    this.Upload_Count = _fc.UserUploadDayCount - _fc.UserTodayUpload;
                    if (this.Upload_Count < 0)
                        this.Upload_Count = 0;

                    this.This_Upload_Count = _fc.UserUploadOnceCount - Convert.ToInt32(kCookie.getValue("UploadCount"));
                    if (this.This_Upload_Count < 0)
                        this.This_Upload_Count = 0;

                    if (this.This_Upload_Count > this.Upload_Count)
                        this.This_Upload_Count = this.Upload_Count;
                }
                else
                {
                    // With neither limit positive both counters drop to 0, so the next file in the
                    // batch gets -5.
                    this.This_Upload_Count = 0;
                    this.Upload_Count = 0;
                }
            }

            //调用事件
            if (OnUploaded != null)
                OnUploaded(this, new UploadEventArgs(info, upload_file_name, filepath, fileUrl, _size, FileType, ext, ImgWidth, ImgHeight, file_id));
        }
    }
}
