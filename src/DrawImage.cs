/*
 * Sends back one of two kinds of image, picked by the Type query value. Type "2" builds a random
 * captcha, stores its text in session and streams it as a JPEG. Type "0" or "1" reads Width,
 * Height, pipe-separated Data and Body, and Topic, then feeds the name/value pairs through
 * add_item into shared tables and running totals before calling draw(). If draw() fails, the
 * collected ErrMsg is written out. Any other Type, or a missing one, writes nothing.
 */
namespace ixdavan
{
    using ixdavan.Utility;
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Drawing.Imaging;
	using System.Drawing.Text;
	using System.IO;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;

    public partial class DrawImage : Page
    {
        /// <summary>
        /// Collects HTML list-item error text; add_item appends to it and DrawVoteChart writes it
        /// when draw() returns false.
        /// </summary>
        private string ErrMsg = "";
        private int mWidth = 200;
        private int mHeight = 200;
        private string mCenterText = "";
        /// <summary>
        /// Keyed by item name, padded with spaces when needed to stay unique, and holding that
        /// item's value.
        /// </summary>
        private Hashtable mItemData = new Hashtable();
        /// <summary>
        /// Keyed by zero-based insertion index (mSum at add time), so the order of items is kept,
        /// which the name-keyed table cannot do.
        /// </summary>
        private Hashtable mItemName = new Hashtable();
        private int mSum = 0;
        /// <summary>
        /// Running total of every value added.
        /// </summary>
        private int mSumData = 0;
        /// <summary>
        /// Suffix for duplicate names; it grows by one space after each duplicate, so a later
        /// duplicate gets a longer suffix.
        /// </summary>
        private string mUnit = " ";
        private Random r = new Random();
        public string errmsg
        {
            get
            {
                return this.ErrMsg;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            HttpContext context = HttpContext.Current;
            if (context.Request.QueryString["Type"] == "2")
            {
                this.VerifyCode();
            }
            else if ((HttpContext.Current.Request.QueryString["Type"] == "0") || HttpContext.Current.Request.QueryString["Type"] == "1")
            {
                this.DrawVoteChart();
            }
        }

        private void VerifyCode()
        {
            int width = 200;
            int height = 50;
            int len = 4;
            HttpContext current = HttpContext.Current;
            // Short-circuiting means Convert only runs once the value is present and
            // Global.IsInteger accepts it. Values outside 1..500 keep the default; for example,
            // Width=600 leaves 200.
            if ((((current.Request.QueryString["Width"] != null) && Global.IsInteger(current.Request.QueryString["Width"])) && (Convert.ToInt32(current.Request.QueryString["Width"]) > 0)) && (Convert.ToInt32(current.Request.QueryString["Width"]) <= 500))
            {
                width = Convert.ToInt32(current.Request.QueryString["Width"]);
            }
            if ((((current.Request.QueryString["Height"] != null) && Global.IsInteger(current.Request.QueryString["Height"])) && (Convert.ToInt32(current.Request.QueryString["Height"]) > 0)) && (Convert.ToInt32(current.Request.QueryString["Height"]) <= 500))
            {
                height = Convert.ToInt32(current.Request.QueryString["Height"]);
            }
            // Length must be 1..8; anything else keeps 4.
            if ((((current.Request.QueryString["Len"] != null) && Global.IsInteger(current.Request.QueryString["Len"])) && (Convert.ToInt32(current.Request.QueryString["Len"]) > 0)) && (Convert.ToInt32(current.Request.QueryString["Len"]) <= 8))
            {
                len = Convert.ToInt32(current.Request.QueryString["Len"]);
            }
            string str = Global.GetRandomString(len, false, false);
            // Stored under the same session key that ForumActiveCode compares against, so it must
            // be set before the image goes out.
            kSession.setValue(kSession.cacheSession.VCode, str);
            ixdavan.Utility.CaptchaImage image = new ixdavan.Utility.CaptchaImage(str, width, height,"Century Schoolbook");
            // Clearing drops any buffered output, so the body holds only JPEG bytes.
            this.Response.Clear();
            this.Response.ContentType = "image/jpeg";
            image.Image.Save(this.Response.OutputStream, ImageFormat.Jpeg);
            image.Dispose();
        }

        private void DrawVoteChart()
        {
            // Unlike the captcha path, there is no range check here; a missing value becomes 0,
            // because Convert.ToInt32 of a null string returns 0.
            this.mWidth = Convert.ToInt32(HttpContext.Current.Request.QueryString["Width"]);
            this.mHeight = Convert.ToInt32(HttpContext.Current.Request.QueryString["Height"]);
            // "3|5|2" yields [3,5,2]; a non-numeric entry makes Convert throw a FormatException.
            string[] strArray = HttpContext.Current.Request.QueryString["Data"].Split(new char[] { '|' });
            int[] itemData = new int[strArray.Length];
            for (int i = 0; i < strArray.Length; i++)
            {
                itemData[i] = Convert.ToInt32(strArray[i]);
            }
            // Names are paired with the values by position, so Body and Data must have the same
            // number of pipe-separated parts.
            this.add_item(HttpContext.Current.Request.QueryString["Body"].Split(new char[] { '|' }), itemData);
            this.mCenterText = HttpContext.Current.Request.QueryString["Topic"];
            if (!this.draw())
            {
                HttpContext.Current.Response.Write(this.ErrMsg);
            }
        }

        public void add_item(string[] item_name, int[] item_data)
        {
            int length = item_name.Length;
            // With three names and two values, nothing is added and only the error text grows.
            if (length == item_data.Length)
            {
                for (int i = 0; i < item_name.Length; i++)
                {
                    this.add_item(item_name[i], item_data[i]);
                }
            }
            else
            {
                this.ErrMsg = this.ErrMsg + "<LI>项目名称和项目数据的长度要相同。";
            }
        }

        public void add_item(string item_name, int item_data)
        {
            try
            {
                // Hashtable.Add throws on a duplicate key, which sends control to the padded retry
                // below.
                this.mItemData.Add(item_name, item_data);
                this.mItemName.Add(this.mSum, item_name);
            }
            catch
            {
                // Adding "A" twice stores the second as "A " and mUnit becomes two spaces; a third
                // "A" becomes "A  ".
                this.mItemData.Add(item_name + this.mUnit, item_data);
                this.mItemName.Add(this.mSum, item_name + this.mUnit);
                this.mUnit = this.mUnit + " ";
            }
            // Both paths update the totals and index, so mSum stays equal to the number of stored
            // items.
            this.mSumData += item_data;
            this.mSum++;
        }

        /// <summary>
        /// Items add onto any already stored, because the tables are never cleared here.
        /// </summary>
        public bool draw(int width, int height, string[] item_name, int[] item_data, string addon_info)
        {
            this.mWidth = width;
            this.mHeight = height;
            this.add_item(item_name, item_data);
            this.mCenterText = addon_info;
            return this.draw();
        }

        /// <summary>
        /// Indices 0..12 map to fixed colors; any other value, negatives included, gives Green.
        /// </summary>
        private Color get_color(int n)
        {
            switch (n)
            {
                case 0:
                    return Color.Cornsilk;

                case 1:
                    return Color.Red;

                case 2:
                    return Color.Yellow;

                case 3:
                    return Color.Peru;

                case 4:
                    return Color.Orange;

                case 5:
                    return Color.Coral;

                case 6:
                    return Color.Gray;

                case 7:
                    return Color.Maroon;

                case 8:
                    return Color.Azure;

                case 9:
                    return Color.AliceBlue;

                case 10:
                    return Color.Bisque;

                case 11:
                    return Color.BurlyWood;

                case 12:
                    return Color.Chartreuse;
            }
            return Color.Green;
        }
    }
}
