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
        if ( HttpContext.Current.Request.QueryString["MoveTag"] != null )
          id = HttpContext.Current.Request.QueryString["MoveTag"].Trim();
        else if ( HttpContext.Current.Request.Form["MoveTag"] != null )
          id = HttpContext.Current.Request.Form["MoveTag"].Trim();
        else
          id = "";
        m.Tagforum = int.Parse(id);

        string data = HttpContext.Current.Request.QueryString["MoveMeta"] != null      //可從url或Post取得
                      ? HttpContext.Current.Request.QueryString["MoveMeta"].Trim()
                      : ( HttpContext.Current.Request.Form["MoveMeta"] != null
                          ? HttpContext.Current.Request.Form["MoveMeta"].Trim()
                          : "" );

        string[] tk = data.Split("$".ToCharArray());

        for (int i = 0; i < tk.Length; i++)
        {
          id = tk[i];
          Components.bbsSingle a = new Components.bbsSingle(id);  

          m.Add(a);   
        }
      }
      catch
      {
        Global._ERR_Page("<><><>" + this["parseErr"]);
      }
      
      m.Move();

      string ok = "";
      string s = "";
      string s1 = "";

      for (int i = 0; i < m.List.Count; i++)
      {
        Components.bbsSingle a = (Components.bbsSingle)m.List[i];
        switch (a._result)
        {
          case Components.bbsSingle.actionResult.Sucess:
            ok = ok + a.bbsID + ",";
            break;

          case Components.bbsSingle.actionResult.ErrUA:
            s = s + a.bbsID + ",";
            s1 = s1 + a.bbsID + "-" + this["ErrUA"] + "<br />";
            break;
          case Components.bbsSingle.actionResult.ErrLock:
            s = s + a.bbsID + ",";
            s1 = s1 + a.bbsID + "-" + this["ErrLock"] + "<br />";
            break;
          case Components.bbsSingle.actionResult.ErrID:
            s = s + a.bbsID + ",";
            s1 = s1 + a.bbsID + "-" + this["ErrID"] + "<br />";
            break;
          case Components.bbsSingle.actionResult.ErrFID:
            s = s + a.bbsID + ",";
            s1 = s1 + a.bbsID + "-" + this["ErrFID"] + "<br />";
            break;
          case Components.bbsSingle.actionResult.ErrOther:
            s = s + a.bbsID + ",";
            s1 = s1 + a.bbsID + "-" + this["ErrOther"] + "<br />";
            break;
        }

      }

      if ( s.Length > 0 )
        s = s.Substring(0, s.Length - 1);
      if ( s1.Length > 0 )
        s1 = s1.Substring(0, s1.Length - 6);
      if ( ok.Length > 0 )
        ok = ok.Substring(0, ok.Length - 1);

      if ( s.Length > 0 )
      {
        Global._ERR_Page("<><><>" + this["moveErr"].Replace("{0}", ok).Replace("{1}", s).Replace("{2}", s1));
        return;
      }
      else
        JsInfo(this["jsInfo"].Replace("{0}", ok));
    }
  }
}
