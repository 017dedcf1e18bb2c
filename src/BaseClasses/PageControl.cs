/*
 * Builds on ForumControlUI with paging state for list pages: the current page number comes from
 * the request, and a query-string prefix preserving the other parameters is kept for building page
 * links. Integer state lives in a five-slot array and string state in a three-slot array, behind
 * named properties. The constructor reads the current request at once, so the control can only be
 * created while an HttpContext is present.
 */
using System;
using System.Web;
using System.Web.UI;

using ixdavan.Utility;

namespace ixdavan.BaseClasses 
{
    public class PageControl : ForumControlUI 
    {
        //实例对象.
        private int[] _Intstance;
        /// <summary>
        /// Slots: 0 is the link prefix (LinkUrl), 1 is the page parameter name, default "Page", and
        /// 2 is the sort column.
        /// </summary>
        private string[] _Strstruct;
        private bool _IBounded;
        private bool _Order;

        public PageControl() 
        {
            // Integer slots: 0 ThisCount, 1 TotalCount, 2 ThisPage, 3 TotalPage, 4 PageSize.
            _Intstance = new int[5];
            _Intstance[2] = 1; //当前为第一页.
            _Intstance[3] = 1; //总页数至少为1.
            _Strstruct = new string[] { "?", "Page", "" };
            _IBounded = false;
            _Order = false;
            generationQuerySymbol();
        }

        //产生URL QuerySymbol
        private void generationQuerySymbol() 
        {
            // The query string takes priority; the form is consulted only when the query has no
            // page key. Non-integer values keep the default of 1.
            _Intstance[2] = 1;
            #region 获取对应的页数
            if (HttpContext.Current.Request.QueryString[_Strstruct[1]] != null)
            {
                if (Global.IsInteger(HttpContext.Current.Request.QueryString[_Strstruct[1]]))
                {
                    _Intstance[2] = Convert.ToInt32(HttpContext.Current.Request.QueryString[_Strstruct[1]]);
                }
            }
            if (HttpContext.Current.Request.QueryString[_Strstruct[1]] == null)
            {
                if (HttpContext.Current.Request.Form[_Strstruct[1]] != null)
                {
                    string _string2 = HttpContext.Current.Request.Form[_Strstruct[1]];
                    if (Global.IsInteger(_string2))
                    {
                        _Intstance[2] = Convert.ToInt32(HttpContext.Current.Request.Form[_Strstruct[1]]);
                    }
                }
            }
            
            // Zero or negative page numbers are clamped to 1.
            if (_Intstance[2] < 1)
            {
                _Intstance[2] = 1;
            }
            #endregion
            #region 调整动态页的符号
            _Strstruct[0] = "?";
            int p = 0;
            // Keys and positional values of the NameValueCollection share one order, so p stays
            // aligned with key; p also advances for skipped keys to keep that alignment.
            foreach (string key in HttpContext.Current.Request.QueryString.Keys) 
            {
                if (key != null && key.Length > 0 && key != _Strstruct[1]) 
                {
                    _Strstruct[0] += HttpUtility.UrlEncode(key) + "=" + HttpUtility.UrlEncode(HttpContext.Current.Request.QueryString[p] == null ? string.Empty : HttpContext.Current.Request.QueryString[p]) + "&amp;";
                }
                p++;
            }
            if (_Strstruct[0].Length > 1)
			{
                // Strips the trailing "&amp;" (five characters). For ?id=7&Page=3 this leaves
                // LinkUrl "?id=7" and ThisPage 3; with no other keys the prefix stays "?" and
                // nothing is removed.
                _Strstruct[0] = _Strstruct[0].Remove(_Strstruct[0].Length - 5, 5);
			}
            #endregion
        }
        /// <summary>
        /// 是否需要对页数进行查询字符处理.
        /// </summary>
        public bool Bounded 
        {
            get { return _IBounded; }
            set { _IBounded = value; }
        }
        /// <summary>
        /// URL页数查询参数.
        /// </summary>
        public int PageSize 
        {
            get { return _Intstance[4]; }
            set { _Intstance[4] = value; }
        }
        /// <summary>
        /// URL连接地址.
        /// </summary>
        public string LinkUrl 
        {
            get { return _Strstruct[0]; }
            set { _Strstruct[0] = value; }
        }
        /// <summary>
        /// 当前页数查询字符.
        /// </summary>
        public string PageMeta 
        {
            get { return _Strstruct[1]; }
            // Changing the parameter name re-reads the request and rebuilds LinkUrl, overwriting
            // any earlier ThisPage or LinkUrl values, so set it before those.
            set { _Strstruct[1] = value; generationQuerySymbol(); }
        }
        /// <summary>
        /// 当前页数量.
        /// </summary>
        public int ThisCount 
        {
            get { return _Intstance[0]; }
            set { _Intstance[0] = value; }
        }
        /// <summary>
        /// 总记录数.
        /// </summary>
        public int TotalCount 
        {
            get { return _Intstance[1]; }
            set { _Intstance[1] = value; }
        }
        /// <summary>
        /// 当前页数.
        /// </summary>
        public int ThisPage 
        {
            get { return _Intstance[2]; }
            set { _Intstance[2] = value; }
        }
        /// <summary>
        /// 总页数.
        /// </summary>
        public int TotalPage 
        {
            get { return _Intstance[3]; }
            set { _Intstance[3] = value; }
        }
        /// <summary>
        /// 排序的字段名称.
        /// </summary>
        public string SortColumn 
        {
            get { return _Strstruct[2]; }
            set { _Strstruct[2] = value; }
        }
        /// <summary>
        /// 排序方式,True为升序,False为降序.
        /// </summary>
        public bool SortOrder 
        {
            get { return _Order; }
            set { _Order = value; }
        }
        /// <summary>
        /// 返回ID的参数及值;
        /// 失败则返回默认值;
        /// </summary>
        public int getRequestID(string arg, int _default) 
        {
            // int.Parse throws on a missing, non-numeric or out-of-range value; each of these
            // cases returns the default, so ?tid=abc gives _default.
            try 
            {
                return int.Parse(HttpContext.Current.Request.QueryString[arg]);
            }
            catch 
            {
                return _default;
            }
        }
        /// <summary>
        /// 返回ID的参数及值(const 0);
        /// 失败则返回默认值;
        /// </summary>
        public int getRequestID(string arg) 
        {
            return getRequestID(arg, 0);
        }
    }
}
