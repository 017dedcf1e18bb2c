/*
 * Loads the user control named by Template and binds two optional repeaters inside it before
 * adding it to this control's children. The repeater with ID ForumSkin lists the visible skins
 * from kSkin.Skin. The repeater with ID ForumSkinCSS lists the style sheets of the current skin.
 * Both mark the current and default entries with 1 or 0.
 */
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
        /// <summary>
        /// Template path; doFormatString rewrites it in place, so after CreateChildControls the
        /// Template getter returns the formatted value.
        /// </summary>
        private string _template = "";

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            doFormatString(ref _template);
			

            Control myc = ControlLoader.LoadControl(_template,this.Page);

            // If the template has no control with ID ForumSkin, the skin list is skipped; the CSS
            // list below still runs on its own.
            Control Obj = myc.FindControl("ForumSkin");

            if(Obj!=null)
            {
                ForumSkin c;
                ArrayList p=new ArrayList();

                string currentSkin=kItem.getValue( kItem.cacheItem.Skin_Name).ToString();

                // DataTable.Select keeps only rows whose Visible column equals 1; hidden skins
                // never reach the repeater.
                DataRow[] rows=kSkin.Skin.Select("Visible=1");

                for(int i=0;i<rows.Length;i++)
                {
                    DataRow row=rows[i];

                    c=new ForumSkin ();

                    c.Name=row["Name"].ToString();
                    c.Info=row["Info"].ToString();
                    c.Path=row["Path"].ToString();
                    // Flags are ints, not bools: a skin whose Name equals the user's current skin
                    // name gets IsNow 1, every other skin gets 0.
                    c.IsNow=c.Name==currentSkin?1:0;
                    // The default skin is the one whose name equals
                    // Config.Instance.Const_String[11].
                    c.IsDefault=c.Name==Config.Instance.Const_String[11]?1:0;


                    p.Add(c);

                }
			
                // The cast throws InvalidCastException if the ForumSkin control is not a
                // RepeaterPlus.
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

                // The CSS list is drawn only for the current skin, and the default flag comes from
                // that skin's own CSS column.
                SkinConfiguration.SkinCSSRow[] csss=kSkin.getAllCSS(skinname);

                SkinConfiguration.SkinRow skin=kSkin.getSkin(skinname);

                for(int i=0;i<csss.Length;i++)
                {
                    SkinConfiguration.SkinCSSRow css=csss[i];
				
                    c=new  ForumSkinCSS() ;

                    c.Name =css.Name;
                    c.Info =css.Info;
                    c.Path =css.Path;
				
                    // The current CSS name is read again on each pass, so every row is compared
                    // against the same stored value.
                    string currentCSS=kItem.getValue( kItem.cacheItem.CSS_Name).ToString();
				

                    c.SkinName =skinname;
                    c.IsNow =currentCSS==css.Name?1:0;
                    c.IsDefault =skin.CSS==css.Name?1:0;
				
                    p.Add(c);

                }

                RepeaterPlus re=(RepeaterPlus) OCSS;

                re.DataSource=p;
                re.DataBind();
			
            }

            // The loaded control joins the tree only after both repeaters are bound.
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
