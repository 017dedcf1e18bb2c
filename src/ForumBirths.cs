/*
 * Shows the users whose birthday is today through a user-supplied control template. The matching
 * users are loaded into the ASP.NET cache under a configured prefix plus "_Birth" and kept until
 * the next midnight. As a result, every page using this control shares one query per day. The
 * template is loaded after formatting, and its RepeaterPlus named ForumBirth, when present, is
 * bound to the cached list.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections;

namespace ixdavan
{
    public class ForumBirths : BaseClasses.ForumControlUI
    {
        string template = "";
        public string Template
        {
            get { return template; }
            set { template = value; }
        }
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            string cacheKey;
            doFormatString(ref template);
            cacheKey = Utility.Config.Instance.Const_String[10] + "_Birth";

            Control c;
            if (HttpContext.Current.Cache[cacheKey] == null)
            {
                // The absolute expiry at the start of tomorrow drops the list at midnight, so the
                // next request reloads it for the new day.
                HttpContext.Current.Cache.Insert(
                    cacheKey,
                    loadBirths(),
                    null,
                    DateTime.Today.AddDays(1),
                    System.Web.Caching.Cache.NoSlidingExpiration);
            }

            c = Utility.ControlLoader.LoadControl(template, this.Page);

            RepeaterPlus rp = (RepeaterPlus)c.FindControl("ForumBirth");
            // A template without a ForumBirth repeater is still added to the page, just with
            // nothing bound.
            if (rp != null)
            {
                rp.DataSource = (System.Collections.ArrayList)HttpContext.Current.Cache[cacheKey];
                rp.DataBind();
            }

            this.Controls.Add(c);

        }
        private System.Collections.ArrayList loadBirths()
        {
            string where = "";
            // birthday is read as comma-separated year, month and day parts. Each dialect keeps
            // only rows whose second part equals the current month and whose third part equals the
            // current day, taken from the database server's clock.
            if (Utility.Config.DB_TYPE == DbType.SqlServer)
            {
                where = " WHERE CHARINDEX(',',birthday)<>0 ";
                where += "AND SUBSTRING(birthday,CHARINDEX(',',birthday)+1,CHARINDEX(',',birthday,CHARINDEX(',',birthday)+1)-CHARINDEX(',',birthday)-1)=MONTH(GETDATE()) ";

                where += "AND SUBSTRING(birthday,CHARINDEX(',',birthday,CHARINDEX(',',birthday)+1)+1,LEN(birthday)-CHARINDEX(',',birthday,CHARINDEX(',',birthday)+1))=DAY(GETDATE())";
            }
            else if (Utility.Config.DB_TYPE == DbType.Access)
            {
                where = " WHERE Instr(birthday,',')<>0 ";
                where += "AND MID(MID(birthday, Instr(birthday,',')+1, LEN(birthday)-Instr(birthday,',')),1,Instr(MID(birthday, Instr(birthday,',')+1, LEN(birthday)-Instr(birthday,',')),',')-1)=MONTH(Now()) ";
                where += "AND MID(MID(birthday, Instr(birthday,',')+1, LEN(birthday)-Instr(birthday,',')), Instr(MID(birthday, Instr(birthday,',')+1, LEN(birthday)-Instr(birthday,',')),',')+1, LEN(MID(birthday, Instr(birthday,',')+1, LEN(birthday)-Instr(birthday,',')))-Instr(MID(birthday, Instr(birthday,',')+1, LEN(birthday)-Instr(birthday,',')),','))=DAY(Now())";

            }
            System.Collections.ArrayList al = new System.Collections.ArrayList();
            string[][] rows;
            rows = Utility.SqlProvider.createInstance().query_multiline("SELECT UserName,birthday,UserID FROM torralin_User" + where, "ixdavan_Birth", new object[0][]);

            for (int i = 0; i < rows.Length; i++)
            {
                Components.ForumBirth fb = new Components.ForumBirth();
                fb.ID = int.Parse(rows[i][2]);
                int age = 0;
                try
                {
                    // Age is the current year minus the first part of birthday. A missing or
                    // non-numeric year part leaves it at 0 instead of failing the whole list.
                    age = DateTime.Now.Year - Convert.ToInt32(rows[i][1].Split(',')[0]);
                }
                catch { }

                fb.Year = age;
                fb.Name = rows[i][0];
                al.Add(fb);
            }
            return al;
        }
    }
}
