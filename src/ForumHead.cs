/*
 * Builds the breadcrumb trail shown at the top of forum pages and adds it as a single literal
 * control. CreateChildControls starts with Const_String[3] and appends the class and board chain
 * from get_Forum. It then adds the thread topic when a thread is open, and ends with the cached
 * page info, each segment led by SplitString. get_Forum climbs through parents recursively,
 * prepending each level, so the trail reads from the outermost class down to the current forum.
 */
namespace ixdavan {
  using System.Data;
  using System.Web;
  using System.Web.UI;
  using System.Web.UI.WebControls;
  using System.Web.UI.HtmlControls;
  using ixdavan.Utility;

  /// <summary>
  /// LinkBar 論壇上方導覽功能
  /// </summary>
  public class ForumHead:ixdavan.BaseClasses.ForumControlUI {

    private kCode cs = new kCode();
    private string sSplitString="-";
    protected override void CreateChildControls() {
      base.CreateChildControls ();
      // The separator is formatted before any segment is built, so every use below sees the final
      // value.
      doFormatString(ref sSplitString);
      string _s = "";
      if (ClassID==0 && ForumID==0 && ThreadID==0) {
        _s=Config.Instance.Const_String[3] + SplitString + kItem.getValue(kItem.cacheItem.Page_Info);
      } else {
        // With a forum open, the walk starts from its ForumCID; otherwise it starts from ClassID.
        _s=Config.Instance.Const_String[3] + get_Forum(ForumID , (ForumID > 0) ? ForumCID : ClassID,0);
        if (ThreadID!=0) _s=_s + SplitString + Global.ReplaceBadWord(cs.kbb_UnHTML(cs.kbb_UnUBB(ThreadTopic)));
        _s=_s + SplitString + kItem.getValue(kItem.cacheItem.Page_Info);
      }
      Controls.Add(new LiteralControl(_s));
    }

    private string get_Forum( int iForumID, int iClassID, int iLevel) {
      string bar = "";
      // Only the outermost call adds the current forum's own title, which keeps it at the end of
      // the trail.
      if (iLevel==0) {
        if (ForumID!=0) bar = SplitString + cs.kbb_UnHTML(ForumTitle);
      }
      // A negative id names a board row, looked up by its negated value, whose column 1 gives the
      // next id. For example, -5 finds board row 5, and if that row holds 3, class row 3 ends the
      // walk. Zero adds nothing.
      if( iClassID < 0 ) {
        DataRow _dr = kCache.Instance.searchRow(kCache.cacheTable.cacheBoard , -iClassID, "", "", false);
        if (_dr!=null) {
          bar= SplitString + cs.kbb_UnHTML(_dr[2].ToString()) + bar;
          bar= get_Forum(iForumID , (int)_dr[1] ,iLevel + 1) + bar;
        }
      } else {
        if (iClassID > 0) {
          DataRow _dr=kCache.Instance.searchRow(kCache.cacheTable.cacheClass , iClassID, "", "", false);
          if (_dr!=null) {
            bar= SplitString + cs.kbb_UnHTML(_dr[1].ToString()) + bar;
          }
        }
      }
      return bar;
    }

    public string SplitString {
      get{return sSplitString;}
      set{ sSplitString = value; }
    }


	}
}
