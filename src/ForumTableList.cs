using System;
using System.Web;
using System.Data;

using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Caching;
using ixdavan.Utility;
using ixdavan.BaseClasses;


namespace ixdavan
{
    public class ForumTableList :DropDownList
    {
        protected override void CreateChildControls()
        {
            base.CreateChildControls();


            ForumControlUI xx=new ForumControlUI();


            DataTable xs;

            string key=Utility.Config.Instance.Const_String[10].ToString()+"_TableList";

            if (HttpContext.Current.Cache[key]==null)
            {
                Cache ff=HttpContext.Current.Cache;
                string command_000="SELECT Table_Name,Table_String FROM torralin_TableList";
                Sql sqlJazzy=SqlProvider.createInstance ();
                xs=sqlJazzy.query_multiline_DataTable (command_000,Utility.Config.Instance.Const_String[10].ToString()+"_TableList");
                ff.Insert(key, xs,null,DateTime.Now.AddMonths(1), System.TimeSpan.Zero);
            }
            else
            {
                xs=(DataTable)HttpContext.Current.Cache[key];
            }

            this.DataSource=xs;   

            this.DataValueField="Table_Name";
            this.DataTextField="Table_String";

            this.DataBind();

            string str=ShowTitle;

            xx.doFormatString (ref str);

            if (str.Length > 0)
            {
                ListItemCollection p=this.Items;

                int i=0;

                p.Insert (i,new ListItem(str,Utility.Config.Instance.Const_String[24]));
            }

        }

        private string _showTitle = "请选择相应数据表...";

        public string ShowTitle 
        {
            set 
            {
                this._showTitle=value;
            }
            get 
            {
                return this._showTitle;
            }
        }

    }
}
