/*
 * Fills a drop-down list with the rows of torralin_TableList, using Table_Name as the value and
 * Table_String as the text. The rows are cached in the ASP.NET cache under a key built from
 * Config.Instance.Const_String[10] plus "_TableList". When the formatted ShowTitle is not empty,
 * it is placed as a prompt item at the top of the list.
 */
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


            ForumControlUI formatter=new ForumControlUI();


            DataTable tables;

            string key=Utility.Config.Instance.Const_String[10].ToString()+"_TableList";

            // On a cache miss the table is queried and stored with a one-month absolute expiry;
            // TimeSpan.Zero means no sliding expiry, so reads do not extend it.
            if (HttpContext.Current.Cache[key]==null)
            {
                tables=SqlProvider.createInstance().query_multiline_DataTable("SELECT Table_Name,Table_String FROM torralin_TableList",Utility.Config.Instance.Const_String[10].ToString()+"_TableList");
                HttpContext.Current.Cache.Insert(key, tables,null,DateTime.Now.AddMonths(1), System.TimeSpan.Zero);
            }
            else
            {
                tables=(DataTable)HttpContext.Current.Cache[key];
            }

            this.DataSource=tables;   

            this.DataValueField="Table_Name";
            this.DataTextField="Table_String";

            this.DataBind();

            // ShowTitle is run through a new ForumControlUI's doFormatString. An empty result adds
            // no prompt item.
            string str=ShowTitle;

            formatter.doFormatString (ref str);

            if (str.Length > 0)
            {
                // The prompt is inserted at index 0 after DataBind, so it sits above the bound
                // rows, with Const_String[24] as its value.
                this.Items.Insert (0,new ListItem(str,Utility.Config.Instance.Const_String[24]));
            }

        }

        /// <summary>
        /// Default prompt text, used as the first list item unless ShowTitle is set to something
        /// else.
        /// </summary>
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
