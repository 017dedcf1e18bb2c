/*
 * Loads a user control from the path in Template and fills its "ForumLink" repeater with the
 * board's link list. The list comes from the torralin_bbsLink table, ordered by Type, and is
 * turned into ForumLink objects. It is kept in the ASP.NET cache under Const_String[10] plus
 * "_Link" with a one-month absolute expiry. The database is therefore queried only when that cache
 * entry is absent.
 */
namespace ixdavan {
	using System;
	using System.Web;
  using System.Web.Caching;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Collections;
    using ixdavan.Utility;
    using ixdavan.Components;

  public class ForumLinks:ixdavan.BaseClasses.ForumControlUI {
    private string vTemplate="";
    public string Template {
      get { return vTemplate;}
      set { vTemplate=value; }
    }

    protected override void CreateChildControls() {
      Control template;
      base.CreateChildControls ();

      doFormatString(ref vTemplate);
       string My_cache_id=Config.Instance.Const_String[10] + "_Link";
      if(HttpContext.Current.Cache[My_cache_id] == null) {       
        HttpContext.Current.Cache.Insert(My_cache_id, getCollection(), null, DateTime.Now.AddMonths(1), TimeSpan.Zero);
      } 
      // A template without a ForumLink repeater is still added to the page, just with nothing
      // bound.
      template=ControlLoader.LoadControl(vTemplate , Page);
      RepeaterPlus Rep=(RepeaterPlus)template.FindControl("ForumLink");
      if (Rep!=null) {
        Rep.DataSource=  (ArrayList)HttpContext.Current.Cache[My_cache_id] ;
        Rep.DataBind();       
      }  
      Controls.Add(template);
      
    }


    private ArrayList getCollection() {
      ArrayList Links = new ArrayList();
      Sql mysql= SqlProvider.createInstance();
      String[][] data1=mysql.query_multiline( "SELECT Link,Object,Linkword,Type FROM torralin_bbsLink ORDER BY Type ASC","ixdavan_Link" );
      for (int i =0;i < data1.Length;i++) {
        ForumLink _Link =new ForumLink();
        _Link.Url =data1[i][0];
        _Link.Obj =data1[i][1];
        _Link.Info =data1[i][2];
        // Type must be integer text, or int.Parse throws and no list is cached.
        _Link.Type =int.Parse(data1[i][3]);
        Links.Add(_Link);
      }
      return Links;
    }

		}
}
