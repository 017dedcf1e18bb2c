/*
 * Turns an in-site link into its rewritten form using the rules from
 * RewriterConfiguration.GetConfig. Absolute http or https links, and skins with rewriting off,
 * pass through unchanged.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;

using ixdavan.Utility;

namespace ixdavan.UrlManager
{
    /// <summary>
    /// 功能：URL地址管理器
    /// </summary>
    public class ForumUrlManager
    {
        public static string getNavigateUrl(string url)
        {
            return getNavigateUrl(url, true);
        }
        /// <summary>
        /// 根据Url获取到经过处理的Url
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string getNavigateUrl(string url, bool encode)
        {
            //加http的连接就不做url地址RW操作了 从7M开始原有的?后地址会被替换掉的问题
            if (url.ToLower().StartsWith("http://") || url.ToLower().StartsWith("https://") || !(kSkin.getCurrentSkin().IsUrlReWrite == "1"))
                return url;

            RewriterConfiguration config = RewriterConfiguration.GetConfig();
            if (config.Enabled)
            {
                // An empty or query-only link is completed with the handler page, e.g. ?id=3
                // becomes that page followed by ?id=3.
                if (url.Length == 0 || url.StartsWith("?"))
                {
                    url = Global.GetHandlerPage() + url;
                }

                //去掉锚点
                int i = url.IndexOf("#");
                string parm = string.Empty, newurl;
                // The fragment is set aside and appended after rewriting: a.aspx?x=1#top is
                // matched as a.aspx?x=1, with #top added back.
                if (i != -1)
                {
                    parm = url.Substring(i);
                    url = url.Substring(0, i);
                }
                // Kept undecoded, so a link matching no rule comes back in its original encoding.
                string oldurl = url;
                //解决&号无法解析的问题
                url = System.Web.HttpContext.Current.Server.HtmlDecode(url);

                foreach (RewriterRule rule in config.Rules)
                {
                    // Anchored, so a rule must match the whole link; rules are tried in
                    // configuration order and the first match wins.
                    string newRuleUrl = @"^" + rule.url + "$";
                    Regex r = new Regex(newRuleUrl, RegexOptions.IgnoreCase);
                    if (r.IsMatch(url))
                    {
                        // rule.page is the replacement pattern, so groups captured by rule.url can
                        // be substituted into it.
                        newurl = r.Replace(url, rule.page);
                        if (encode)
                            newurl = System.Web.HttpContext.Current.Server.HtmlEncode(newurl);
                        return newurl + parm;
                    }
                }
                return oldurl + parm;
            }
            return url;
        }
    }
}
