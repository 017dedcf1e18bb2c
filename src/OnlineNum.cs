/*
 * Turns a template string into text with live online counts and titles filled in, and adds it as a
 * LiteralControl. It works out a forum and detail scope, overridable by QueryForumID and
 * QueryDetailID. It then replaces placeholders {0} through {6} one at a time with values from
 * kOnline.OnlineNum, the forum or class title and ForumTodayNum.
 */
using System;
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
 public class OnlineNum:ForumControlUI
 {
  private string formatText = "";
  /// <summary>
  /// Index 0 is QueryForumID and index 1 is QueryDetailID; 0 means "use the page context".
  /// </summary>
  private int[] queryValues = new int[2];

  protected override void CreateChildControls()
  {
   base.CreateChildControls();
   this.doFormatString(ref formatText);
        int forumId = ForumID;
        if ((forumId == 0) && (this.ClassID > 0))
        {
         // With no forum but a class, the class is addressed by its negated id, e.g. ClassID 3
         // gives -3.
         forumId = 0 - this.ClassID;
        }
        int detailId =0;
      if (this.queryValues[0] != 0) {forumId = this.queryValues[0];}
      if (this.queryValues[1] != 0) {detailId = this.queryValues[1];}
   
    // Each placeholder is replaced everywhere it occurs, so "{0} / {0}" fills both spots with the
    // same count.
    string cpt = formatText.Replace("{0}",ixdavan.Utility.kOnline.OnlineNum(0,forumId,detailId).ToString());
    cpt = cpt.Replace("{1}",ixdavan.Utility.kOnline.OnlineNum(1,forumId,detailId).ToString());
    // {2} is always requested with zero ids, so it ignores the forum and detail scope.
    cpt = cpt.Replace("{2}",ixdavan.Utility.kOnline.OnlineNum(2,0,0).ToString());
    cpt = cpt.Replace("{3}",ixdavan.Utility.kOnline.OnlineNum(3,forumId,detailId).ToString());
    cpt = cpt.Replace("{4}",ixdavan.Utility.kOnline.OnlineNum(4,forumId,detailId).ToString());
    // This checks the page's ForumID, not the overridden forumId, so QueryForumID does not change
    // which title fills {5}.
    if ((ForumID == 0) && (ClassID > 0))
    {
     cpt = cpt.Replace("{5}",ClassTitle);
    }
    else
    {
     cpt = cpt.Replace("{5}",ForumTitle);
    }
    cpt = cpt.Replace("{6}",ForumTodayNum.ToString());
   // The template is overwritten, so afterwards DataFormatString returns the filled text.
   formatText = cpt;
   this.Controls.Add(new LiteralControl(formatText));
  }
   
  public string DataFormatString
  {
   get { return formatText; }
   set { formatText = value; }
  }
  public int QueryForumID
  {
   get { return queryValues[0]; }
   set { queryValues[0] = value; }
  }
  public int QueryDetailID
  {
   get { return queryValues[1]; }
   set { queryValues[1] = value; }
  }
 }
}
