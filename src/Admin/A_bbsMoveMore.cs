/*
 * Admin page that moves several posts at once. It runs on load only when both MoveMeta and MoveTag
 * are present, in either the query string or the posted form. MoveTag gives the target forum ID,
 * and MoveMeta lists the posts separated by '$'; each piece becomes a bbsSingle. After Move, each
 * entry's result sorts it into a success list or an error list with a reason, and the page reports
 * them.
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
  public class A_bbsMoveMore : BASE
  {
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      if ( HttpContext.Current.Request.Form["MoveMeta"] != null ||
           HttpContext.Current.Request.QueryString["MoveMeta"] != null
         )
      {
        if ( HttpContext.Current.Request.Form["MoveTag"] != null ||
             HttpContext.Current.Request.QueryString["MoveTag"] != null
           )
          Submit_Click(); 
      }
    }

    private void Submit_Click()
    {
      bbsMoveModule m = new bbsMoveModule();

      string id;

      try
      {
        // The query string takes precedence over the posted form when both carry MoveTag.
        if ( HttpContext.Current.Request.QueryString["MoveTag"] != null )
          id = HttpContext.Current.Request.QueryString["MoveTag"].Trim();
        else if ( HttpContext.Current.Request.Form["MoveTag"] != null )
          id = HttpContext.Current.Request.Form["MoveTag"].Trim();
        else
          id = "";
        // A missing MoveTag leaves id as "", which int.Parse rejects, so control goes to the catch
        // below.
        m.Tagforum = int.Parse(id);

        string data = HttpContext.Current.Request.QueryString["MoveMeta"] != null      //可從url或Post取得
                      ? HttpContext.Current.Request.QueryString["MoveMeta"].Trim()
                      : ( HttpContext.Current.Request.Form["MoveMeta"] != null
                          ? HttpContext.Current.Request.Form["MoveMeta"].Trim()
                          : "" );

        // For example, three '$'-separated pieces give three entries; an empty MoveMeta still
        // yields one empty piece.
        string[] metas = data.Split("$".ToCharArray());

        for (int i = 0; i < metas.Length; i++)
        {
          id = metas[i];
          Components.bbsSingle a = new Components.bbsSingle(id);  

          m.Add(a);   
        }
      }
      catch
      {
        // Any exception while reading the target forum or building the entries is reported as a
        // parse error.
        Global._ERR_Page("<><><>" + this["parseErr"]);
      }
      
      m.Move();

      string okList = "";
      string errList = "";
      string errInfo = "";

      // Every entry is classified by its result, so one batch can have both moved and failed
      // posts.
      for (int i = 0; i < m.List.Count; i++)
      {
        Components.bbsSingle a = (Components.bbsSingle)m.List[i];
        switch (a._result)
        {
          case Components.bbsSingle.actionResult.Success:
            okList = okList + a.bbsID + ",";
            break;

          case Components.bbsSingle.actionResult.ErrUA:
            errList = errList + a.bbsID + ",";
            errInfo = errInfo + a.bbsID + "-" + this["ErrUA"] + "<br />";
            break;
          case Components.bbsSingle.actionResult.ErrLock:
            errList = errList + a.bbsID + ",";
            errInfo = errInfo + a.bbsID + "-" + this["ErrLock"] + "<br />";
            break;
          case Components.bbsSingle.actionResult.ErrID:
            errList = errList + a.bbsID + ",";
            errInfo = errInfo + a.bbsID + "-" + this["ErrID"] + "<br />";
            break;
          case Components.bbsSingle.actionResult.ErrFID:
            errList = errList + a.bbsID + ",";
            errInfo = errInfo + a.bbsID + "-" + this["ErrFID"] + "<br />";
            break;
          case Components.bbsSingle.actionResult.ErrOther:
            errList = errList + a.bbsID + ",";
            errInfo = errInfo + a.bbsID + "-" + this["ErrOther"] + "<br />";
            break;
        }

      }

      // Trailing separators are trimmed: one character for the comma lists and six for the
      // trailing "<br />". For example, "12,15," becomes "12,15".
      if ( errList.Length > 0 )
        errList = errList.Substring(0, errList.Length - 1);
      if ( errInfo.Length > 0 )
        errInfo = errInfo.Substring(0, errInfo.Length - 6);
      if ( okList.Length > 0 )
        okList = okList.Substring(0, okList.Length - 1);

      // A single failure is enough to show the error page. It lists the moved IDs in {0}, the
      // failed IDs in {1} and the reasons in {2}.
      if ( errList.Length > 0 )
      {
        Global._ERR_Page("<><><>" + this["moveErr"].Replace("{0}", okList).Replace("{1}", errList).Replace("{2}", errInfo));
        return;
      }
      else
        JsInfo(this["jsInfo"].Replace("{0}", okList));
    }
  }
}
