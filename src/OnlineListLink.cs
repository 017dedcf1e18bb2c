/*
 * Renders one hyperlink whose href asks for an online-user list. The page, forum scope and display
 * options all travel in the query string, and the link opens in the frame named "hiddenframe". The
 * public properties are views onto three small arrays and one enum field. CreateChildControls
 * reads those arrays once, after base setup and doFormatString, joins them into a query string,
 * passes it to ForumUrlManager.getNavigateUrl and adds the finished anchor as a single
 * LiteralControl.
 */
using System;
using System.Web;
using System.Data.Sql;
using System.Data.SqlTypes;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.SessionState;
using System.Web.Security;

using ixdavan.BaseClasses;
using ixdavan.UrlManager;
using ixdavan.Utility;

namespace ixdavan
{
 public class OnlineListLink:ForumControlUI
 {
  /// <summary>
  /// Index map: 0 ShowList, 1 ShowPopMenu, 2 ShowGuest, 3 ShowMiniPic.
  /// </summary>
  private bool[] displayFlags = new bool[4];
  /// <summary>
  /// Index map: 0 UserPage (default "user"), 1 SmsPage (default "sms"), 2 LoadingString, 4
  /// CloseShow/HideString, 5 DisplayShow/ShowString and link text, 6 HRcolor.
  /// </summary>
  private string[] textValues = new string[] { "user", "sms", "", "", "", "", "" };
  /// <summary>
  /// Index map: 0 QueryForumID, 1 QueryDetailID, 2 PageSize, 3 RowSize. Zero in slot 0 or 1 means
  /// "no override".
  /// </summary>
  private int[] numberValues = new int[4];
  private SType showMode;

  protected override void CreateChildControls()
  {
   base.CreateChildControls();
   // The text values are formatted in place before any of them are read, so both the URL and the
   // link text use the formatted strings.
   this.doFormatString(ref this.textValues);
   
      int forumId = ForumID;
      // A class page without a forum is sent as a negative id, e.g. ClassID 7 becomes forumId -7.
      if ((forumId == 0) && (this.ClassID > 0))
      {
       forumId = 0 - this.ClassID;
      }
      int detailId =0;
    // A nonzero QueryForumID or QueryDetailID replaces the id taken from the page context.
    if (this.numberValues[0] != 0) {forumId = this.numberValues[0];}
    if (this.numberValues[1] != 0) {detailId = this.numberValues[1];}
   // The parts are objects so that string.Concat can stringify them: bools become "True"/"False"
   // and ints become decimal text.
   object[] query = new object[26];
   string[] html = new string[5];
   html[0] = "<a target=\"hiddenframe\" id=\"onlineListLink\" href=\"";
   query[0] = "?OnlineList="; 
   query[1] = forumId.ToString();
   // The separators are written as &amp; because the URL is placed inside an HTML attribute.
   query[2] = "&amp;DetailTag=";query[3] = detailId.ToString();
   query[4] = "&amp;ShowPopMenu=";query[5] = this.displayFlags[1];
   query[6] = "&amp;ShowGuest=";query[7] = this.displayFlags[2];
   query[8] = "&amp;ShowMiniPic=";query[9] = this.displayFlags[3];
   query[10] = "&amp;SmsPage=";query[11] = this.textValues[1];
   query[12] = "&amp;UserPage=";query[13] = this.textValues[0];
   // The enum goes out as its integer value; an unset ShowMode is sent as 0.
   query[14] = "&amp;ShowMode=";query[15] = System.Convert.ToInt32(this.showMode);
   // These free-text values are URL-encoded so spaces and reserved characters survive in the query
   // string.
   query[16] = "&amp;ShowString=";query[17] = System.Web.HttpUtility.UrlEncode(this.textValues[5]);
   query[18] = "&amp;HideString=";query[19] = System.Web.HttpUtility.UrlEncode(this.textValues[4]);
   query[20] = "&amp;Hide=On&amp;PageSize="; query[21] = this.numberValues[2];
   query[22] = "&amp;RowSize="; query[23] = this.numberValues[3];
   query[24] = "&amp;HRcolor="; query[25] = System.Web.HttpUtility.UrlEncode(this.textValues[6]);
   
   html[1] = ForumUrlManager.getNavigateUrl(string.Concat(query));
   html[2] = "\">";
   // The visible link text is DisplayShow, the same value that is sent as ShowString.
   html[3] = this.textValues[5];
   html[4] = "</a>";
   this.Controls.Add(new LiteralControl(string.Concat(html)));
  }
  
  public string CloseShow
  {
   get { return this.textValues[4]; }
   set { this.textValues[4] = value; }
  }
  public string DisplayShow
  {
   get { return this.textValues[5]; }
   set { this.textValues[5] = value; }
  }
  public string LoadingString
  {
   get { return this.textValues[2]; }
   set { this.textValues[2] = value; }
  }
  public bool ShowList
  {
   get { return displayFlags[0]; }
   set { displayFlags[0] = value; }
  }
  
  public bool ShowPopMenu
  {
   get { return displayFlags[1]; }
   set { displayFlags[1] = value; }
  }
  public bool ShowGuest
  {
   get { return displayFlags[2]; }
   set { displayFlags[2] = value; }
  }
  public string UserPage
  {
   get { return this.textValues[0]; }
   set { this.textValues[0] = value; }
  }
  public string SmsPage
  {
   get { return this.textValues[1]; }
   set { this.textValues[1] = value; }
  }
  public bool ShowMiniPic
  {
   get { return displayFlags[3]; }
   set { displayFlags[3] = value; }
  }
  public SType ShowMode
  {
   get { return this.showMode; }
   set { this.showMode = value; }
  }
  public int QueryForumID
  {
   get { return this.numberValues[0]; }
   set { this.numberValues[0] = value; }
  }
  public int QueryDetailID
  {
   get { return this.numberValues[1]; }
   set { this.numberValues[1] = value; }
  }
  public int PageSize
  {
   get { return this.numberValues[2]; }
   set { this.numberValues[2] = value; }
  }
  public int RowSize
  {
   get { return this.numberValues[3]; }
   set { this.numberValues[3] = value; }
  }
  public string HRcolor
  {
   get { return this.textValues[6]; }
   set { this.textValues[6] = value; }
  }

  /// <summary>
  /// Only the numeric value of these members reaches the query string.
  /// </summary>
  public enum SType : int
  {
   NormalList = 1,
   HideTable = 2,
   NormalTable = 3,
   HideList = 4,
  }
 }
}
