using System.IO;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Caching;
using System.Web.UI;
using System.Web.UI.WebControls;
using ixdavan.Utility;
using ixdavan.Components;
using ixdavan.BaseClasses;

namespace ixdavan
{
    public class ForumSkins : ForumControlUI
    {
        private string _template = "";

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            doFormatString(ref _template);
			

            Control myc = ControlLoader.LoadControl(_template,this.Page);

            Control Obj = myc.FindControl("ForumSkin");

            if(Obj!=null)
            {
                ForumSkin c;
                ArrayList p=new ArrayList();

                string skindefault=kItem.getValue( kItem.cacheItem.Skin_Name).ToString();

                DataRow[] xr=kSkin.Skin.Select("Visible=1");

                for(int i=0;i<xr.Length;i++)
                {
                    DataRow x=xr[i];

                    c=new ForumSkin ();

                    c.Name=x["Name"].ToString();
                    c.Info=x["Info"].ToString();
                    c.Path=x["Path"].ToString();
                    c.IsNow=c.Name==skindefault?1:0;
                    c.IsDefault=c.Name==Config.Instance.Const_String[11].ToString()?1:0;


                    p.Add(c);

                }
			
                RepeaterPlus re=(RepeaterPlus) Obj;

                re.DataSource=p;
                re.DataBind();
            }

            string skinname=kItem.getValue( kItem.cacheItem.Skin_Name).ToString();
           
            Control OCSS=myc.FindControl("ForumSkinCSS");

            if(OCSS!=null)
            {
                ForumSkinCSS c;
                ArrayList p=new ArrayList();

                SkinConfiguration.SkinCSSRow[] csss=kSkin.getAllCSS(skinname);

                SkinConfiguration.SkinRow xs=kSkin.getSkin(skinname);

                for(int i=0;i<csss.Length;i++)
                {
                    SkinConfiguration.SkinCSSRow fc=csss[i];
				
                    c=new  ForumSkinCSS() ;

                    c.Name =fc.Name;
                    c.Info =fc.Info;
                    c.Path =fc.Path;
				
                    string skindefault=kItem.getValue( kItem.cacheItem.CSS_Name).ToString();
				

                    c.SkinName =skinname;
                    c.IsNow =skindefault==fc.Name?1:0;
                    c.IsDefault =xs.CSS==fc.Name?1:0;
				
                    p.Add(c);

                }

                RepeaterPlus re=(RepeaterPlus) OCSS;

                re.DataSource=p;
                re.DataBind();
			
            }

            Controls.Add (myc);

        }

        public string Template
        {
            set 
            {
                this._template =value;
            }
            get 
            {
                return this._template;
            }
        }
    }
}
