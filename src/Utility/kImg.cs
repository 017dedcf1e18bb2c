/*
 * Copies remote images referenced in post text into local upload storage, and also builds JPEG
 * thumbnails and stamps watermarks onto images. Paths are virtual and resolved through the current
 * HttpContext's Server.MapPath, so the methods that touch files need a live request. ImageToLocal
 * drives most of the code: it scans the text, checks each URL with IsPublicHost, downloads through
 * GetImageResponse, and optionally watermarks the file with ImageMark. It then records an
 * attachment row, rewrites the text and finally updates the user and site upload counters.
 * GetThumbnail and ImageMark get their encoder from GetEncoderInfo and save at quality 90.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using ixdavan.BaseClasses;

namespace ixdavan.Utility
{
	/// <summary>
	/// kImg 的摘要说明。
	/// </summary>
	public class kImg
	{
		/// <summary>
		/// Values start at 1, so a configured integer 1 to 6 cast to this enum selects LT through
		/// SJ; any other value matches no case in ImageMark's switch, and the watermark stays at
		/// (0,0).
		/// </summary>
		public enum kImgAlign
		{
			LT=1,	//水印放左上方 
			RT,	//水印放右上方 
			LB,	//水印放左下方 
			RB,	//水印放右下方 
			CT,	//水印放正中间 
			SJ	//随机放在图片的一个位置 
		}

		#region 获得一个编码器
        /// <summary>
        /// 获得一个编码器
        /// </summary>
        /// <param name="mimeType">字符串</param>
        /// <returns></returns>
        /// <example>以下实例获得jpg编码器
        /// <code>
        /// ImageCodecInfo ep = kImg.GetEncoderInfo("image/jpeg");
        /// </code>
        /// </example>
        public static ImageCodecInfo GetEncoderInfo(string mimeType)
        {

            // Linear search that returns the first encoder whose MIME type equals the argument
            // exactly, or null when none matches.
            for (int i = 0; i < ImageCodecInfo.GetImageEncoders().Length; i++)
            {
                if (ImageCodecInfo.GetImageEncoders()[i].MimeType == mimeType)
                    return ImageCodecInfo.GetImageEncoders()[i];
            }
            return null;
        }
		#endregion
		#region  缩图功能
		// imgloc:图片路径
		// nwidth：缩放后的宽
		// 返回值：缩略图的地址。
		// 如果失败则返回空字符串。

		/// <summary>
		/// 取得缩图
		/// </summary>
		/// <param name="imgloc">图片路径</param>
		/// <param name="nwidth">缩放后的宽</param>
		/// <param name="thumbnailloc">缩略图路径</param>
		/// <returns></returns>
		/// <example>以下实例得到缩图
		/// <code>
		/// string ThumbLoc = kImg.GetThumbnail("a.jpg", 150, "a_thumbnail.jpg");
		/// </code>
		/// </example>
		public static string GetThumbnail(string imgloc, int nwidth, string thumbnailloc)
		{
			// Loads the source from a virtual path, so a missing file throws here rather than
			// returning "".
			System.Drawing.Image img = System.Drawing.Image.FromFile(HttpContext.Current.Server.MapPath(imgloc));
            int nheight;
            ImageCodecInfo ep;
            EncoderParameter p;
            EncoderParameters ps;
            ep = GetEncoderInfo("image/jpeg");
            System.Drawing.Imaging.Encoder e = System.Drawing.Imaging.Encoder.Quality;
            // JPEG quality 90 is the only encoder parameter passed to Save.
            p = new EncoderParameter(e, 90L);
            ps = new EncoderParameters(1);
            ps.Param[0] = p;
            
            //按比例计算缩放后的高度
            nheight = nwidth / 4 * 3; //4:3的缩图

            // Images at least as wide as the 4:3 ratio keep the requested width. For example, a
            // 1000x500 source with width 150 gets height 500*150/1000 = 75. An 800x600 source
            // gives 1.33333… as a double, which is just below the float constant, so it takes the
            // else branch.
            if ((double)img.Width / img.Height >= 1.3333334f) //宽图按宽度缩放，否则按高度缩放
            {
                nheight = img.Height * nwidth / img.Width;
            }
            else
            {
                // Narrower images keep the box height and scale the width. For example, 300x600
                // into height 111 gives 300*111/600 = 55, and 800x600 gives 148.
                nwidth = img.Width * nheight / img.Height;
            }

            // Very small results return "" before any bitmap is created.
            if (nwidth < 1) return "";
            if (nheight < 1) return "";

            System.Drawing.Bitmap cPhoto;
            System.Drawing.Imaging.PixelFormat format = PixelFormat.Format32bppArgb;
            
            cPhoto = new Bitmap(nwidth, nheight, format);
            Graphics gContext = Graphics.FromImage(cPhoto);
            gContext.Clear(Color.Transparent);
            // The whole source is drawn into the full rectangle; the aspect ratio is kept only
            // because the width and height were computed above.
            gContext.DrawImage(img, new Rectangle(0, 0, nwidth, nheight));
            img.Dispose();

            try
            {
                // Always encodes as JPEG, whatever extension thumbnailloc has; if the save throws,
                // the method returns "".
                cPhoto.Save(HttpContext.Current.Server.MapPath(thumbnailloc), ep, ps);
                cPhoto.Dispose();
                gContext.Dispose();
            }
            catch
            {
                thumbnailloc = "";
            }
            return thumbnailloc;
		}
        /// <summary>
        /// 取得图片的帧数
        /// </summary>
        /// <param name="img"></param>
        /// <returns></returns>
        private static int GetFrameCount(System.Drawing.Image img)
        {
            // Counts frames along the image's first frame dimension; an animated GIF reports more
            // than one.
            return img.GetFrameCount(new FrameDimension(img.FrameDimensionsList[0]));
        }
		#endregion

		#region 水印图片
        /// <summary>
        /// 水印图片
        /// </summary>
        /// <param name="imgLoc">图片路径</param>
        /// <param name="wmLoc">水印图片路径</param>
        /// <example>
        /// <code>
        /// kImg.ImageMark("goout.jpg","water.bmp");
        /// </code>
        /// </example>
        public static void ImageMark(string imgLoc, string wmLoc)
        {
        	// Defaults to the top-right corner.
        	ImageMark(imgLoc, wmLoc, kImgAlign.RT);
        } 
        /// <summary>
        /// 水印图片
        /// </summary>
        /// <param name="imgLoc">图片路径</param>
        /// <param name="wmLoc">水印图片路径</param>
        /// <param name="wmAlign">水印的方位，可以为LT RT LB RB CT SJ</param>
        /// <example>
        /// <code>
        /// kImg.ImageMark("goout.jpg","water.bmp", kImgAlign.LB);
        /// </code>
        /// </example>
        public static void ImageMark(string imgLoc, string wmLoc, kImgAlign wmAlign)
        {
            int sx = 0, sy = 0;
            // The type is taken from the last three characters, lowercased, so "photo.PNG" gives
            // "png"; the path must have at least three characters.
            string ImgType = imgLoc.Substring(imgLoc.Length - 3, 3).ToLower();
            bool k = Global.CheckImg(ImgType, true);
            if (!k) { return; }
            System.Drawing.Image im = System.Drawing.Image.FromFile(HttpContext.Current.Server.MapPath(imgLoc));
            //动画GIF不加水印
            if (ImgType == "gif" && GetFrameCount(im) > 1)
            {
                im.Dispose();
                return;
            }
            int sw = im.Width;
            int sh = im.Height;

            Bitmap cPhoto;
            // A working copy at the original pixel size.
            cPhoto = new Bitmap(im, sw, sh);
            cPhoto.SetResolution(72f, 72f);
            Graphics gWaterMark;

            System.Drawing.Image im3 = new Bitmap(HttpContext.Current.Server.MapPath(wmLoc));
            int wmw = im3.Width;
            int wmh = im3.Height;

            //图片太小则不加水印
            if (sw < wmw || sh < wmh * 2)
            {
                // The image must be at least as wide as the watermark and at least twice its
                // height; for example, a 100x40 watermark needs an image of at least 100x80.
                im.Dispose();
                cPhoto.Dispose();
                im3.Dispose();
                return;
            }

            Bitmap bWaterMark;
            // The canvas that receives the watermark is copied from cPhoto but takes the source
            // image's resolution.
            bWaterMark = new Bitmap(cPhoto);
            bWaterMark.SetResolution(im.HorizontalResolution, im.VerticalResolution);
            
            gWaterMark = Graphics.FromImage(bWaterMark);

            ImageAttributes ia = new ImageAttributes();
            ColorMap cm = new ColorMap();
            // Fully opaque pure green in the watermark is remapped to fully transparent, so that
            // colour acts as a key and is not drawn.
            cm.OldColor = Color.FromArgb(255, 0, 255, 0);
            cm.NewColor = Color.FromArgb(0, 0, 0, 0);
            ColorMap[] cma = { cm };

            ia.SetRemapTable(cma, ColorAdjustType.Bitmap);

            // This matrix keeps RGB unchanged and multiplies alpha by 0.3, so an opaque watermark
            // pixel (alpha 255) is drawn with about 76.
            float[][] npp ={ new float[]{1, 0, 0, 0, 0}, 
                               new float[]{0, 1, 0, 0, 0}, 
                               new float[]{0, 0, 1, 0, 0},
                               new float[]{0, 0, 0, 0.3f, 0},
                               new float[]{0, 0, 0, 0, 1} };

            ColorMatrix cmx = new ColorMatrix(npp);
            ia.SetColorMatrix(cmx, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

            switch (wmAlign)   //计算出水印的绘制位置 
            {
                case kImgAlign.LT:
                    sx = 0;
                    sy = 0;
                    break;

                case kImgAlign.RT:
                    sx = sw - wmw;
                    sy = 0;
                    break;

                case kImgAlign.LB:
                    sx = 0;
                    sy = sh - wmh;
                    break;

                case kImgAlign.RB:
                    sx = sw - wmw;
                    sy = sh - wmh;
                    break;

                case kImgAlign.CT:
                    // Centre example: a 400x300 image and a 100x40 watermark give (150,130).
                    sx = (sw - wmw) / 2;
                    sy = (sh - wmh) / 2;
                    break;

                case kImgAlign.SJ:
                    Random rStr = new Random();
                    // Next's upper bound is exclusive, so when the watermark is exactly as wide as
                    // the image Next(0,0) returns 0.
                    sx = rStr.Next(0, sw - wmw);
                    sy = new Random().Next(0, sh - wmh);
                    break;
            }

            // Draws the whole watermark at its own size, through the colour key and alpha matrix.
            gWaterMark.DrawImage(im3, new Rectangle(sx, sy, wmw, wmh), 0, 0, wmw, wmh, GraphicsUnit.Pixel, ia);
            // Image.FromFile keeps the source file open until dispose; releasing it here lets the
            // save below overwrite that same path.
            im.Dispose();
            // From here im refers to the watermarked bitmap, which is what gets saved.
            im = bWaterMark;
            gWaterMark.Dispose();
            cPhoto.Dispose();

            //存文件
            ImageCodecInfo ep;
            ep = GetEncoderInfo("image/jpeg");
            // The encoder is picked from the three-letter type; any type not listed keeps the JPEG
            // encoder set on the line above.
            if (ImgType == null || ImgType == "jpg") ep = GetEncoderInfo("image/jpeg");
            else if (ImgType == "gif") ep = GetEncoderInfo("image/gif");
            else if (ImgType == "png") ep = GetEncoderInfo("image/png");
            else if (ImgType == "bmp") ep = GetEncoderInfo("image/bmp");

            System.Drawing.Imaging.Encoder e = System.Drawing.Imaging.Encoder.Quality;
            EncoderParameter p = new EncoderParameter(e, 90L);
            EncoderParameters ps = new EncoderParameters(1);
            ps.Param[0] = p;
            // Overwrites the original file in place, passing the quality parameter whatever the
            // format.
            im.Save(HttpContext.Current.Server.MapPath(imgLoc), ep, ps);
            im.Dispose();
            bWaterMark.Dispose();
            im3.Dispose();
        }
        #endregion
		
        /// <summary>
        /// 远程图片的主机是否为公网地址（本机、内网、链路本地等地址不取）
        /// </summary>
        /// <param name="Url">图片地址</param>
        private static bool IsPublicHost(string Url)
        {
            Uri uri;
            // Anything that is not an absolute URI is rejected.
            if (!Uri.TryCreate(Url, UriKind.Absolute, out uri)) return false;
            try
            {
                // Every address the host resolves to must pass; a DNS failure returns false, and
                // an empty address list returns true.
                foreach (IPAddress ip in Dns.GetHostAddresses(uri.DnsSafeHost))
                {
                    // IPv4-mapped IPv6 addresses are checked as their IPv4 form.
                    byte[] b = (ip.IsIPv4MappedToIPv6 ? ip.MapToIPv4() : ip).GetAddressBytes();
                    if (b.Length == 4 ? (b[0] == 0 || b[0] == 10 || b[0] == 127 || b[0] >= 224 || (b[0] == 100 && (b[1] & 0xC0) == 64) ||
                            (b[0] == 169 && b[1] == 254) || (b[0] == 172 && (b[1] & 0xF0) == 16) || (b[0] == 192 && b[1] == 168))
                        : (IPAddress.IsLoopback(ip) || ip.Equals(IPAddress.IPv6Any) || ip.IsIPv6LinkLocal || ip.IsIPv6SiteLocal || ip.IsIPv6Multicast || (b[0] & 0xFE) == 0xFC))
                        return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 取远程图片（转向的地址未经检查，不跟随）；取不到或不是 200 时返回 null
        /// </summary>
        private static HttpWebResponse GetImageResponse(string Url, string f1Ext)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
            request.ContentType = "image/" + f1Ext;
            // With redirects off, a 3xx comes back as a normal response and is then rejected by
            // the status check below.
            request.AllowAutoRedirect = false;
            HttpWebResponse result;
            // Only WebException is caught; any other exception from the request propagates to the
            // caller.
            try { result = (HttpWebResponse)request.GetResponse(); }
            catch (WebException) { return null; }
            // Closes the rejected response so its connection is released before returning null.
            if (result.StatusCode != HttpStatusCode.OK) { result.Close(); return null; }
            return result;
        }

		/// <summary>
        /// 保存远程图片文件至本地
		/// </summary>
		/// <param name="Src">原始内容</param>
		/// <param name="bbsID">帖子编号</param>
		/// <param name="query">数据库操作对象</param>
		/// <returns></returns>
	    public static bool ImageToLocal(ref string Src, int bbsID,Sql query)
        {
            bool R_B = false;
            // Three entries are used below: [7] is the upload root, [12] the remote-save setting
            // and [33] the watermark setting.
            string[] Const = Config.Instance.Const_String;

            // The setting must be exactly "flag|blocked-list", and the flag must be "1"; otherwise
            // nothing is saved and the method returns false.
            string[] R_upimg = Const[12].Split('|');
            if (R_upimg.Length != 2) return R_B;
            if (!(R_upimg[0] == "1")) return R_B;

            ForumControl forumControl = new ForumControl();
            string monthPath = DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString(); //按月归类
            string fname = "";
            string Real_Name = "";
            string f1Ext = "";
            string Url = "";
            int fileSize = 0;

            //本次还能上传的数量
            int canUpload = forumControl.UserUploadDayCount - forumControl.UserTodayUpload;
            // The quota is the daily limit minus today's count, capped at the per-post limit. For
            // example, a daily limit of 20 with 17 used and a per-post limit of 5 gives 3.
            if (canUpload > forumControl.UserUploadOnceCount) canUpload = forumControl.UserUploadOnceCount;
            // The number saved is later computed as startUpload minus canUpload.
            int startUpload = canUpload; //开始时还能上传的数量，保存的数量为它减去 canUpload

            MatchCollection mcone;
            MatchCollection mctwo;
            int lto;

            // The first pass turns each matched image into an attachment tag.
            mctwo = kCode.R_pic.Matches(Src);
            lto = 0;

            // Both passes stop as soon as the quota reaches 0; a zero or negative quota skips them
            // entirely.
            while (lto < mctwo.Count && canUpload > 0)
            {
                Regex reg = kCode.R_pic1;//新的img正则
                string ttwo = mctwo[lto].ToString();

                // The R_pic1 pattern is applied to the matched text to extract its "url" group.
                Url = reg.Match(ttwo).Groups["url"].Value;
                // Only absolute http or https links are fetched; all others stay untouched.
                if (Url.ToLower().IndexOf("http://") != 0 &&
                    Url.ToLower().IndexOf("https://") != 0)
                {
                    lto++;
                    continue;
                }

                // Each comma-separated entry is a case-insensitive substring, so a match anywhere
                // in the URL blocks that URL.
                string[] btype = R_upimg[1].Split(','); //不允许保存远程的类型
                bool iseared = false;
                for (int i = 0; i < btype.Length; i++)
                {
                    if (Url.ToLower().IndexOf(btype[i].ToLower()) != -1)
                    {
                        iseared = true;
                        break;
                    }
                }
                if (iseared || !IsPublicHost(Url))
                {
                    lto++;
                    continue;
                }

                // The URL must end in .gif, .bmp, .jpg or .png, ignoring case; other links are
                // left as they are.
                if (Url.ToLower().IndexOf(".gif") == Url.Length - 4 ||
                    Url.ToLower().IndexOf(".bmp") == Url.Length - 4 ||
                    Url.ToLower().IndexOf(".jpg") == Url.Length - 4 ||
                    Url.ToLower().IndexOf(".png") == Url.Length - 4)
                {
                    // The extension keeps the URL's own case, for example "JPG".
                    f1Ext = Url.Split('.')[Url.Split('.').Length - 1];

                    HttpWebResponse result = GetImageResponse(Url, f1Ext);
                    if (result == null) { lto++; continue; } //取不到的图片保留原链接
                    Stream receiveStream = result.GetResponseStream();
                    BinaryReader br = new BinaryReader(receiveStream);
                    byte[] bt = new byte[256];
                    int bytes;

                    // The first chunk is read before the local file is created; an empty body
                    // still produces an empty file of size 0.
                    bytes = br.Read(bt, 0, 256);

                    // A GUID file name keeps saved files from colliding.
                    fname = Guid.NewGuid() + "." + f1Ext;
                    Real_Name = Url.Split('/')[Url.Split('/').Length - 1];

                    try
                    {
                        // Files go into a year-month folder; if creating it throws, fname keeps no
                        // folder prefix and the file lands directly in the upload root.
                        if (!System.IO.Directory.Exists(HttpContext.Current.Server.MapPath(Const[7] + "/" + monthPath)))
                        {
                            System.IO.Directory.CreateDirectory(HttpContext.Current.Server.MapPath(Const[7] + "/" + monthPath));
                        }
                        fname = monthPath + "/" + fname;
                    }
                    catch
                    {
                    }

                    // FileMode.Create truncates any existing file with this name.
                    FileStream fs = new FileStream(HttpContext.Current.Server.MapPath(Const[7] + "/" + fname), FileMode.Create);
                    BinaryWriter bw = new BinaryWriter(fs);
                    fileSize = 0;
                    // Copies the body 256 bytes at a time, summing the bytes read into fileSize.
                    while (bytes > 0)
                    {
                        bw.Write(bt, 0, bytes);
                        fileSize += bytes;
                        bytes = br.Read(bt, 0, 256);
                    }
                    result.Close();
                    fs.Close();

                    //加水印
                    string[] wmitems = Const[33].Split('|');
                    // The watermark setting is "flag|path|align". The existence check uses the
                    // query string's Path value as a prefix to the path, while ImageMark receives
                    // the path alone.
                    if (wmitems[0] == "1" && System.IO.File.Exists(HttpContext.Current.Server.MapPath(HttpContext.Current.Request.QueryString["Path"] + wmitems[1])))
                    {
                        // The alignment number is cast straight to kImgAlign.
                        ImageMark(Const[7] + "/" + fname, wmitems[1], (kImgAlign)Convert.ToInt32(wmitems[2]));
                    }

                    //存附件信息
                    query.query_none("INSERT INTO torralin_UpFile(File_BoardID,File_Name,File_Ext,File_Uploader,File_UploaderID,File_Size,File_bbsID,Real_Name,File_Type,File_Info) VALUES(@File_BoardID,@File_Name,@File_Ext,@File_Uploader,@File_UploaderID,@File_Size,@File_bbsID,@Real_Name,@File_Type,@File_Info)",
            new object[][] {
            new object[] {"@File_BoardID",(int)SqlType.Int,forumControl.ForumID},
            new object[] {"@File_Name",(int)SqlType.NVarChar,fname},
            new object[]{"@File_Ext",(int)SqlType.NVarChar,f1Ext},
            new object[]{"@File_Uploader",(int)SqlType.NVarChar,forumControl.UserName},
            new object[]{"@File_UploaderID",(int)SqlType.Int,forumControl.UserID},
            new object[]{"@File_Size",(int)SqlType.Int,fileSize},
            new object[]{"@File_bbsID",(int)SqlType.Int,bbsID},
            new object[]{"@Real_Name",(int)SqlType.NVarChar,Real_Name},
            new object[]{"@File_Type",(int)SqlType.NVarChar,""},
            new object[]{"@File_Info",(int)SqlType.NVarChar,""},
                            }, "ixdavan_UploadAddFile");

                    // Reads back the newest File_ID for this uploader and file name, so the text
                    // can refer to the new row.
                    string[] obj = query.query_single("SELECT TOP 1 File_ID FROM torralin_UpFile WHERE File_UploaderID=@File_UploaderID AND File_Name=@File_Name ORDER BY File_ID DESC", "ixdavan_UploadFileID", 
                          new object[][] {
                            new object[]{"@File_UploaderID",(int)SqlType.Int,forumControl.UserID},
                            new object[]{"@File_Name",(int)SqlType.NVarChar,fname},
                          }
                          );
                    // String.Replace rewrites every occurrence of the matched text, not only this
                    // match.
                    Src = Src.Replace(mctwo[lto].ToString(), "[attach1]" + obj[0] + "[/attach1]");
                    canUpload--;
                    R_B = true;
                }
                lto++;
            }

            // The second pass matches against the text already rewritten by the first pass.
            mcone = kCode.R_img.Matches(Src);
            lto = 0;

            while (lto < mcone.Count && canUpload > 0)
            {
                // This pass reads the "img" group directly from the R_img match.
                Url = mcone[lto].Groups["img"].Value;
                if (Url.ToLower().IndexOf("http://") != 0 &&
                    Url.ToLower().IndexOf("https://") != 0)
                {
                    lto++;
                    continue;
                }

                string[] btype = R_upimg[1].Split(','); //不允许保存远程的类型
                bool iseared = false;
                for (int i = 0; i < btype.Length; i++)
                {
                    if (Url.ToLower().IndexOf(btype[i].ToLower()) != -1)
                    {
                        iseared = true;
                        break;
                    }
                }
                if (iseared || !IsPublicHost(Url))
                {
                    lto++;
                    continue;
                }

                if (Url.ToLower().IndexOf(".gif") == Url.Length - 4 ||
                    Url.ToLower().IndexOf(".bmp") == Url.Length - 4 ||
                    Url.ToLower().IndexOf(".jpg") == Url.Length - 4 ||
                    Url.ToLower().IndexOf(".png") == Url.Length - 4)
                {
                    f1Ext = Url.Split('.')[Url.Split('.').Length - 1];

                    HttpWebResponse result = GetImageResponse(Url, f1Ext);
                    if (result == null) { lto++; continue; } //取不到的图片保留原链接
                    Stream receiveStream = result.GetResponseStream();
                    BinaryReader br = new BinaryReader(receiveStream);
                    byte[] bt = new byte[256];
                    int bytes;

                    bytes = br.Read(bt, 0, 256);

                    fname = Guid.NewGuid() + "." + f1Ext;
                    Real_Name = Url.Split('/')[Url.Split('/').Length - 1];

                    try
                    {
                        if (!System.IO.Directory.Exists(HttpContext.Current.Server.MapPath(Const[7] + "/" + monthPath)))
                        {
                            System.IO.Directory.CreateDirectory(HttpContext.Current.Server.MapPath(Const[7] + "/" + monthPath));
                        }
                        fname = monthPath + "/" + fname;
                    }
                    catch
                    {
                    }

                    FileStream fs = new FileStream(HttpContext.Current.Server.MapPath(Const[7] + "/" + fname), FileMode.Create);
                    BinaryWriter bw = new BinaryWriter(fs);
                    fileSize = 0;
                    while (bytes > 0)
                    {
                        bw.Write(bt, 0, bytes);
                        fileSize += bytes;
                        bytes = br.Read(bt, 0, 256);
                    }
                    result.Close();
                    fs.Close();

                    //加水印
                    string[] wmitems = Const[33].Split('|');
                    if (wmitems[0] == "1" && System.IO.File.Exists(HttpContext.Current.Server.MapPath(HttpContext.Current.Request.QueryString["Path"] + wmitems[1])))
                    {
                        ImageMark(Const[7] + "/" + fname, wmitems[1], (kImgAlign)Convert.ToInt32(wmitems[2]));
                    }

                    //存附件信息
                    query.query_none("INSERT INTO torralin_UpFile(File_BoardID,File_Name,File_Ext,File_Uploader,File_UploaderID,File_Size,File_bbsID,Real_Name,File_Type,File_Info) VALUES(@File_BoardID,@File_Name,@File_Ext,@File_Uploader,@File_UploaderID,@File_Size,@File_bbsID,@Real_Name,@File_Type,@File_Info)",
            new object[][] {
            new object[] {"@File_BoardID",(int)SqlType.Int,forumControl.ForumID},
            new object[] {"@File_Name",(int)SqlType.NVarChar,fname},
            new object[]{"@File_Ext",(int)SqlType.NVarChar,f1Ext},
            new object[]{"@File_Uploader",(int)SqlType.NVarChar,forumControl.UserName},
            new object[]{"@File_UploaderID",(int)SqlType.Int,forumControl.UserID},
            new object[]{"@File_Size",(int)SqlType.Int,fileSize},
            new object[]{"@File_bbsID",(int)SqlType.Int,bbsID},
            new object[]{"@Real_Name",(int)SqlType.NVarChar,Real_Name},
            new object[]{"@File_Type",(int)SqlType.NVarChar,""},
            new object[]{"@File_Info",(int)SqlType.NVarChar,""},
                            }, "ixdavan_UploadAddFile");

                    // Here the matched text is removed entirely rather than replaced by a tag,
                    // although an attachment row is still inserted for it.
                    Src = Src.Replace(mcone[lto].ToString(), string.Empty);
                    canUpload--;
                    R_B = true;
                }
                lto++;
            }

            // When nothing was saved, no counters are written and the method returns false.
            if (canUpload == startUpload) return R_B;

            int[] myConst = Config.Instance.Const_Int;
            // Adds the number saved; for example, a start of 3 and an end of 1 adds 2 to the
            // user's TodayUpload.
            query.query_none("UPDATE torralin_User SET TodayUpload=@TodayUpload WHERE UserID=@UserID",
                new object[][] {
                    new object[]{"@TodayUpload",(int)SqlType.Int, forumControl.UserTodayUpload + (startUpload - canUpload)},
                    new object[]{"@UserID",(int)SqlType.Int, forumControl.UserID},
                }, "ixdavan_UploadUpdateUser");
            // Keeps the in-memory user count in step with the row just written.
            forumControl.UserTodayUpload = forumControl.UserTodayUpload + (startUpload - canUpload);

            // The site-wide upload total is computed from element 13 of the integer config plus
            // the number saved.
            query.query_none("UPDATE torralin_Config SET Forum_UploadNum=@Forum_UploadNum",
                new object[][] {
                 new object[]{"@Forum_UploadNum", (int)SqlType.Int, myConst[13] + (startUpload - canUpload)},
                }, "ixdavan_UploadUpdateConst");

            // Writes the same new total into element 13 of the array returned by Const_Int.
            myConst[13] = myConst[13] + (startUpload - canUpload);

            // True exactly when at least one image was saved in either pass.
            return R_B;
        }
    }
}
