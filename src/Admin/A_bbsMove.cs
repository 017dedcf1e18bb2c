/*
 * Admin page that moves the one post identified by FC (forum, thread and post ID) into the forum
 * chosen in TargetForum. It queues that post in a bbsMoveModule, runs Move, then reads the result
 * of the single queued entry and turns it into an error page or a confirmation message.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ixdavan.Utility;
using ixdavan.BaseClasses;
using ixdavan.FunctionModules;

namespace ixdavan.Admin
{
  public class A_bbsMove : BASE
  {
    protected ForumBrowser TargetForum  = new ForumBrowser();
    protected Button Submit = new Button();
    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);
      Submit.Click += new EventHandler(Submit_Click);
    }
    private void Submit_Click(object sender, EventArgs _e)
    {
      bbsMoveModule m = new bbsMoveModule();
      // With no forum selected, Tagforum keeps whatever default the module has.
      if ( TargetForum.SelectedValue.Length > 0 )
        m.Tagforum = int.Parse(TargetForum.SelectedValue);

      m.Add(new Components.bbsSingle(FC.ForumID, FC.ThreadID, FC.bbsID));
      m.Move();

      // Only one entry was added, so List[0] carries the outcome of this move.
      Components.bbsSingle s = (Components.bbsSingle)m.List[0];

      switch (s._result)
      {
        case Components.bbsSingle.actionResult.ErrUA:   Global._ERR_Page("<><><>" + this["UAErr"]); return;
        case Components.bbsSingle.actionResult.ErrID:   Global._ERR_Page("<><><>" + this["ErrID"]); return;
        case Components.bbsSingle.actionResult.ErrFID:  Global._ERR_Page("<><><>" + this["ErrFID"]); return;
        case Components.bbsSingle.actionResult.ErrOther:Global._ERR_Page("<><><>" + this["moveErr"].Replace("{0}", FC.bbsID.ToString())); return;
        case Components.bbsSingle.actionResult.ErrLock: Global._ERR_Page("<><><>" + this["bbs_ModeErr"]);  return;
        case Components.bbsSingle.actionResult.Success:  
          // {0} is the post ID, {1} the target forum's display text and {2} its value.
          JsInfo(this["jsInfo"].Replace("{0}", FC.bbsID.ToString()).Replace("{1}", TargetForum.SelectedItem.Text).Replace("{2}", TargetForum.SelectedValue)); 
          return;
      }
    }
  }
}
