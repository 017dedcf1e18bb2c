/*
 * Runs a forum search page. Initialization checks query permission, then fills the search controls
 * from query-string and form fields, and records that a search was requested when any of them are
 * present. A search runs either from the search button's click handler or, failing that, at
 * pre-render when parameters arrived or the request is a postback; the isPostBack field keeps both
 * paths from running in one request. query_result checks the keyword and author text, swaps the
 * form for the result area, and passes every selected value plus Query_Template to the data
 * provider's forumQuery.
 */
namespace ixdavan {
    using System;
    using System.Web;
    using ixdavan.BaseClasses;
    using ixdavan.DataProvider;
    using ixdavan.Utility;

    public class ForumQuery : BASE 
    {
        /// <summary>
        /// Handed to forumQuery on every search as its first argument; the call itself returns only
        /// a success flag.
        /// </summary>
        protected QueryTemplate Query_Template = new QueryTemplate();
        protected PageComponent Query_Page = new PageComponent();
        /// <summary>
        /// Its ShowString is set only when a search runs with a keyword shorter than two
        /// characters.
        /// </summary>
        protected ForumNav Query_Nav = new ForumNav();
        protected System.Web.UI.WebControls.PlaceHolder Query_Form = new System.Web.UI.WebControls.PlaceHolder();
        protected System.Web.UI.WebControls.PlaceHolder Query_Result = new System.Web.UI.WebControls.PlaceHolder();
        protected System.Web.UI.WebControls.Button Query_Search = new System.Web.UI.WebControls.Button();
        /// <summary>
        /// When its Text is exactly "1", OnInit skips the query-permission check.
        /// </summary>
        protected System.Web.UI.WebControls.Literal Query_IgnoreUA = new System.Web.UI.WebControls.Literal();
        protected System.Web.UI.WebControls.TextBox Query_Keyword = new System.Web.UI.WebControls.TextBox();
        protected System.Web.UI.WebControls.TextBox Query_Author = new System.Web.UI.WebControls.TextBox();
        protected System.Web.UI.WebControls.DropDownList Query_Btype = new System.Web.UI.WebControls.DropDownList();
        protected System.Web.UI.WebControls.DropDownList Query_Date = new System.Web.UI.WebControls.DropDownList();
        protected System.Web.UI.WebControls.DropDownList Query_Sort = new System.Web.UI.WebControls.DropDownList();
        protected System.Web.UI.WebControls.DropDownList Query_Order = new System.Web.UI.WebControls.DropDownList();
        protected System.Web.UI.WebControls.DropDownList Query_Mode = new System.Web.UI.WebControls.DropDownList();
        protected ForumTableList Query_TableName = new ForumTableList();
        protected ForumBrowser Query_Forum = new ForumBrowser();
        protected System.Web.UI.WebControls.DropDownList Query_IsFav = new System.Web.UI.WebControls.DropDownList();
        protected System.Web.UI.WebControls.DropDownList Query_IsHot = new System.Web.UI.WebControls.DropDownList();
        protected System.Web.UI.WebControls.DropDownList Query_IsLock = new System.Web.UI.WebControls.DropDownList();
        protected System.Web.UI.WebControls.DropDownList Query_IsVote = new System.Web.UI.WebControls.DropDownList();
        protected System.Web.UI.WebControls.DropDownList Query_TopMode = new System.Web.UI.WebControls.DropDownList();
        protected System.Web.UI.WebControls.DropDownList Query_IsRead = new System.Web.UI.WebControls.DropDownList();
        protected System.Web.UI.WebControls.DropDownList Query_IsReply = new System.Web.UI.WebControls.DropDownList();
        /// <summary>
        /// Set by the button's click handler so OnPreRender does not run query_result a second time
        /// in the same request.
        /// </summary>
        private bool isPostBack = false;
        /// <summary>
        /// Set by check_querystring when any search parameter arrives in the query string or form.
        /// It lets OnPreRender run a search on a first, non-postback request, such as a link that
        /// carries parameters.
        /// </summary>
        private bool query = false;
        
        private ixdavan.Utility.Sql sql=SqlProvider.createInstance();
        #region Web 窗体设计器生成的代码

        /// <summary>
        /// Runs on every request before the click handler and pre-render. The panel visibility, the
        /// query flag and the control values it sets are what those later steps read.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The permission check is bypassed only when Query_IgnoreUA holds "1". Otherwise a
            // false FC.UserAllowQuery sends the UAErr message to the error page.
            if (Query_IgnoreUA.Text!="1" && !FC.UserAllowQuery)
            {
                ixdavan.Utility.Global._ERR_Page("<><><>" + this["UAErr"]);
            }
            // The default view is the search form; query_result flips these two when a search
            // actually runs.
            Query_Form.Visible=true;
            Query_Result.Visible=false;

            // Wiring the handler during init lets ASP.NET raise the click during postback event
            // handling, which happens before OnPreRender checks isPostBack.
            this.Query_Search.Click+=new System.EventHandler(this.Query_Search_Click);
            // Fills the controls from request values now, so both search paths see them. On a
            // plain request with no parameters, query stays false and only the form is shown.
            check_querystring();
        }
        
        override protected void OnPreRender(EventArgs e)
        {
            // There are three cases. If a button click already searched (isPostBack true), nothing
            // runs here. A first request carrying parameters (query true) searches. Any other
            // postback also searches. Neither of the last two passes through check_length, so an
            // empty keyword and author are not rejected on these paths.
            if (!isPostBack && (query || this.Page.IsPostBack))
            {
                query_result();
            }
        
            base.OnPreRender(e);
        }

        /// <summary>
        /// Checks each non-empty field separately, the keyword before the author. Each check builds
        /// a one-row array of value and error message for FilterString and treats any non-empty
        /// return as the error text to show.
        /// </summary>
        private void check_keyword()
        {
            // Input made only of spaces trims to empty and skips the filter.
            string keyword=Query_Keyword.Text.Trim();
            if(keyword.Length>0)   //在这里进行非法字符的过滤
            {
                string[][] _d=new string [1][];
                {
                    _d[0]=new string[] {Query_Keyword.Text.Trim(), this["Keyword_UnAllowedErr"]};
                }
                // An empty result means the value passed; anything else goes to the error page as
                // returned.
                string temp=ixdavan.Utility.Global.FilterString(_d);
                if (temp.Length>0)
                {
                    ixdavan.Utility.Global._ERR_Page(temp);
                }
            }
            string author=Query_Author.Text.Trim();
            if(author.Length>0)
            {
                string[][] _d=new string [1][];
                {
                    _d[0]=new string[] {Query_Author.Text.Trim(), this["Keyword_UnAllowedErr"]};
                }
                string temp=ixdavan.Utility.Global.FilterString(_d);
                if (temp.Length>0)
                {
                    ixdavan.Utility.Global._ERR_Page(temp);
                }
            }
        }
        
        /// <summary>
        /// Only the button path calls this. A click with both boxes empty, or holding only spaces,
        /// goes to the error page with the Keyword_LenErr message.
        /// </summary>
        private void check_length()
        {
            if (Query_Keyword.Text.Trim().Length==0 && Query_Author.Text.Trim().Length==0)
                ixdavan.Utility.Global._ERR_Page("<><><>"+this["Keyword_LenErr"]);
        }
        
        
        /// <summary>
        /// 具置搜索/查询页.
        /// </summary>			
        private void query_result()
        {
            // Checks the keyword and author text before the panels switch and before the data
            // call.
            check_keyword();
            this.Query_Form.Visible=false;
            this.Query_Result.Visible=true;
            
            //准备查询的参数.
            string _btype=Query_Btype.SelectedValue;
            // Each parameter is the control's current SelectedValue. check_querystring may have
            // set it from the request, or the user may have chosen it before posting back.
            string forum_id=Query_Forum.SelectedValue;
            string _date=Query_Date.SelectedValue;
            string mode=Query_Mode.SelectedValue;
            string isfav=Query_IsFav.SelectedValue;
            string ishot=Query_IsHot.SelectedValue;
            string islock=Query_IsLock.SelectedValue;
            string isvote=Query_IsVote.SelectedValue;
            string topmode=Query_TopMode.SelectedValue;
            string isRead=Query_IsRead.SelectedValue;
            string isReply=Query_IsReply.SelectedValue;
            string sort=Query_Sort.SelectedValue;
            string order=Query_Order.SelectedValue;
            //调用数据查询
            if(!DataProviderFactory.getDataProvider().forumQuery(Query_Template, Query_TableName.SelectedValue, Query_Author.Text, Query_Keyword.Text, _btype, forum_id, _date, mode, isfav, ishot, islock, isvote, topmode, isRead, isReply, sort, order))
            {
                ixdavan.Utility.Global._ERR_Page("<><><>"+this["noSelect"]);
            }
            // Length is measured on the untrimmed text. A one-character keyword, or an author-only
            // search with an empty keyword, sets the navigation text from NormalString and returns
            // without calling show_result. For example, the keyword "ab" has length 2 and
            // continues to show_result.
            if (Query_Keyword.Text.Length<2)
            {
                this.Query_Nav.ShowString= this["NormalString"];
                return;
            }

            show_result();
        }
        
        private void show_result()
        {
        }

        /// <summary>
        /// Runs during postback event handling, after OnInit and before OnPreRender.
        /// </summary>
        private void Query_Search_Click(object sender, EventArgs e)
        {
            // Must be set before the search so OnPreRender sees it and skips its own call.
            isPostBack = true;
            // The empty-input check happens only on this path, ahead of the filter check inside
            // query_result.
            check_length();
            query_result();
        }

        /// <summary>
        /// Each parameter is read first from the query string and then from the posted form. When
        /// both carry a value, the form's value is assigned last and wins. Any accepted value sets
        /// query.
        /// </summary>
        private void check_querystring()
        {
            // Keyword and author must be non-empty after trimming, and the raw value passes
            // through QueryFilter before reaching the text box.
            if(HttpContext.Current.Request.QueryString["Query_Keyword"]!=null && HttpContext.Current.Request.QueryString["Query_Keyword"].Trim().Length>0)
            {
                Query_Keyword.Text=ixdavan.Utility.Global.QueryFilter(HttpContext.Current.Request.QueryString["Query_Keyword"], false);
                query=true;
            }
            if(HttpContext.Current.Request.Form["Query_Keyword"]!=null && HttpContext.Current.Request.Form["Query_Keyword"].Trim().Length>0)
            {
                Query_Keyword.Text=ixdavan.Utility.Global.QueryFilter(HttpContext.Current.Request.Form["Query_Keyword"], false);
                query=true;
            }

            if(HttpContext.Current.Request.QueryString["Query_Author"]!=null && HttpContext.Current.Request.QueryString["Query_Author"].Trim().Length>0)
            {
                Query_Author.Text=ixdavan.Utility.Global.QueryFilter(HttpContext.Current.Request.QueryString["Query_Author"], false);
                query=true;
            }
            if(HttpContext.Current.Request.Form["Query_Author"]!=null && HttpContext.Current.Request.Form["Query_Author"].Trim().Length>0)
            {
                this.Query_Author.Text=ixdavan.Utility.Global.QueryFilter(HttpContext.Current.Request.Form["Query_Author"], false);
                query=true;
            }

            // List selections are assigned without filtering. Each parameter has its own try
            // block, so an exception from assigning one value is swallowed without affecting the
            // others. A throw from the query-string value also skips the form value in the same
            // block.
            try
            {
                // Query_Forum only needs to be present, so an empty value still sets query. The
                // same holds for date and for the IsFav, IsHot, IsLock, IsVote, TopMode, IsRead
                // and IsReply fields. Table name, type, sort, order and mode also need non-blank
                // text.
                if(HttpContext.Current.Request.QueryString["Query_Forum"]!=null)
                {
                    Query_Forum.SelectedValue=HttpContext.Current.Request.QueryString["Query_Forum"];
                    query=true;
                }
                if(HttpContext.Current.Request.Form["Query_Forum"]!=null)
                {
                    Query_Forum.SelectedValue=HttpContext.Current.Request.Form["Query_Forum"];
                    query=true;
                }
            }
            catch{}
            
            try
            {
                if(HttpContext.Current.Request.QueryString["Query_TableName"]!=null && HttpContext.Current.Request.QueryString["Query_TableName"].Trim().Length>0)
                {
                    Query_TableName.SelectedValue=HttpContext.Current.Request.QueryString["Query_TableName"];
                    query=true;
                }
                if(HttpContext.Current.Request.Form["Query_TableName"] !=null && HttpContext.Current.Request.Form["Query_TableName"].Trim().Length>0)
                {
                    this.Query_TableName.SelectedValue=HttpContext.Current.Request.Form["Query_TableName"];
                    query=true;
                }
            }      
            catch{}
            
            try
            {
                if(HttpContext.Current.Request.QueryString["Query_Btype"]!=null && HttpContext.Current.Request.QueryString["Query_Btype"].Trim().Length>0)
                {
                    Query_Btype.SelectedValue=HttpContext.Current.Request.QueryString["Query_Btype"];
                    query=true;
                }
                if(HttpContext.Current.Request.Form["Query_Btype"]!=null && HttpContext.Current.Request.Form["Query_Btype"].Trim().Length>0)
                {
                    Query_Btype.SelectedValue=HttpContext.Current.Request.Form["Query_Btype"];
                    query=true;
                }
            }
            catch{}
            
            try
            {
                if(HttpContext.Current.Request.QueryString["Query_Date"]!=null)
                {
                    Query_Date.SelectedValue=HttpContext.Current.Request.QueryString["Query_Date"];
                    query=true;
                }
                if(HttpContext.Current.Request.Form["Query_Date"]!=null)
                {
                    Query_Date.SelectedValue=HttpContext.Current.Request.Form["Query_Date"];
                    query=true;
                }
            }
            catch{}
            
            try
            {
                if(HttpContext.Current.Request.QueryString["Query_Sort"]!=null && HttpContext.Current.Request.QueryString["Query_Sort"].Trim().Length>0)
                {
                    Query_Sort.SelectedValue=HttpContext.Current.Request.QueryString["Query_Sort"];
                    query=true;
                }
                if(HttpContext.Current.Request.Form["Query_Sort"]!=null && HttpContext.Current.Request.Form["Query_Sort"].Trim().Length>0)
                {
                    Query_Sort.SelectedValue=HttpContext.Current.Request.Form["Query_Sort"];
                    query=true;
                }
            }
            catch{}          
            
            try
            {

                if(HttpContext.Current.Request.QueryString["Query_Order"]!=null && HttpContext.Current.Request.QueryString["Query_Order"].Trim().Length>0)
                {
                    Query_Order.SelectedValue=HttpContext.Current.Request.QueryString["Query_Order"];
                    query=true;
                }
                if(HttpContext.Current.Request.Form["Query_Order"]!=null && HttpContext.Current.Request.Form["Query_Order"].Trim().Length>0)
                {
                    Query_Order.SelectedValue=HttpContext.Current.Request.Form["Query_Order"];
                    query=true;
                }
                
            }
            catch{}          
            
            try
            {

                if(HttpContext.Current.Request.QueryString["Query_Mode"]!=null && HttpContext.Current.Request.QueryString["Query_Mode"].Trim().Length>0)
                {
                    Query_Mode.SelectedValue=HttpContext.Current.Request.QueryString["Query_Mode"];
                    query=true;
                }
                if(HttpContext.Current.Request.Form["Query_Mode"]!=null && HttpContext.Current.Request.Form["Query_Mode"].Trim().Length>0)
                {
                    Query_Mode.SelectedValue=HttpContext.Current.Request.Form["Query_Mode"];
                    query=true;
                }
                
            }
            catch{}          
            
            try
            {
                // A present but empty field counts here: "?Query_IsFav=" sets query and tries to
                // select the empty value.
                if(HttpContext.Current.Request.QueryString["Query_IsFav"]!=null)
                {
                    Query_IsFav.SelectedValue=HttpContext.Current.Request.QueryString["Query_IsFav"];
                    query=true;
                }
                if(HttpContext.Current.Request.Form["Query_IsFav"]!=null)
                {
                    Query_IsFav.SelectedValue=HttpContext.Current.Request.Form["Query_IsFav"];
                    query=true;
                }
            }
            catch{}          
            
            try
            {
                if(HttpContext.Current.Request.QueryString["Query_IsHot"]!=null)
                {
                    Query_IsHot.SelectedValue=HttpContext.Current.Request.QueryString["Query_IsHot"];
                    query=true;
                }
                if(HttpContext.Current.Request.Form["Query_IsHot"]!=null)
                {
                    Query_IsHot.SelectedValue=HttpContext.Current.Request.Form["Query_IsHot"];
                    query=true;
                }
            }
            catch{}          
            
            try
            {

                if(HttpContext.Current.Request.QueryString["Query_IsLock"]!=null)
                {
                    Query_IsLock.SelectedValue=HttpContext.Current.Request.QueryString["Query_IsLock"];
                    query=true;
                }
                if(HttpContext.Current.Request.Form["Query_IsLock"]!=null)
                {
                    Query_IsLock.SelectedValue=HttpContext.Current.Request.Form["Query_IsLock"];
                    query=true;
                }
            }
            catch{}          
            
            try
            {

                if(HttpContext.Current.Request.QueryString["Query_IsVote"]!=null)
                {
                    Query_IsVote.SelectedValue=HttpContext.Current.Request.QueryString["Query_IsVote"];
                    query=true;
                }
                if(HttpContext.Current.Request.Form["Query_IsVote"]!=null)
                {
                    Query_IsVote.SelectedValue=HttpContext.Current.Request.Form["Query_IsVote"];
                    query=true;
                }
            }
            catch{}          
            
            try
            {

                if(HttpContext.Current.Request.QueryString["Query_TopMode"]!=null)
                {
                    Query_TopMode.SelectedValue=HttpContext.Current.Request.QueryString["Query_TopMode"];
                    query=true;
                }
                if(HttpContext.Current.Request.Form["Query_TopMode"]!=null)
                {
                    Query_TopMode.SelectedValue=HttpContext.Current.Request.Form["Query_TopMode"];
                    query=true;
                }
            }
            catch{}          
            
            try
            {
                if(HttpContext.Current.Request.QueryString["Query_IsRead"]!=null)
                {
                    Query_IsRead.SelectedValue=HttpContext.Current.Request.QueryString["Query_IsRead"];
                    query=true;
                }
                if(HttpContext.Current.Request.Form["Query_IsRead"]!=null)
                {
                    Query_IsRead.SelectedValue=HttpContext.Current.Request.Form["Query_IsRead"];
                    query=true;
                }
            }
         
            catch{}
            
            try
            {
                if(HttpContext.Current.Request.QueryString["Query_IsReply"]!=null)
                {
                    Query_IsReply.SelectedValue=HttpContext.Current.Request.QueryString["Query_IsReply"];
                    query=true;
                }
                if(HttpContext.Current.Request.Form["Query_IsReply"]!=null)
                {
                    Query_IsReply.SelectedValue=HttpContext.Current.Request.Form["Query_IsReply"];
                    query=true;
                }
            }     
            catch{}
        }
        #endregion
    }
}
