/*
 * Picks the page handler for each request. When rewriting is enabled, the first rule whose pattern
 * matches the requested URL decides the target page. Otherwise the requested page itself is
 * compiled and returned.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Text.RegularExpressions;
using ixdavan.Utility;

namespace ixdavan.UrlManager {
    public class UrlReWriteHandlerFactory : IHttpHandlerFactory {
        public UrlReWriteHandlerFactory() {
        }

        public virtual IHttpHandler GetHandler(HttpContext context, String requestType, String url, String path) {
            RewriterConfiguration config = RewriterConfiguration.GetConfig();
            if (config.Enabled) {
                RewriterRuleCollection rules = config.Rules;
                for (int i = 0; i < rules.Count; i++) {
                    // Each pattern is tilde-expanded, anchored at both ends and matched without
                    // regard to case. So under "/app", "~/post/(\d+)" must match the whole URL, as
                    // in "/app/post/12".
                    Regex re = new Regex("^" + RewriterUtils.ResolveUrl(context.Request.ApplicationPath, rules[i].pattern) + '$', RegexOptions.IgnoreCase);
                    if (re.IsMatch(url)) {
                        kItem.setValue(kItem.cacheItem.Page_Url, context.Request.Url);
                        string appPath = context.Request.ApplicationPath;
                        // Replace puts the captured groups into the rule target first, and only
                        // then is the target's own tilde expanded.
                        string actualLocation = RewriterUtils.ResolveUrl(appPath, re.Replace(url, rules[i].target));
                        String newFilePath;
                        String newPhysicalPath;
                        RewriterUtils.RewriteUrl(context, actualLocation, out newFilePath, out newPhysicalPath);
                        return PageParser.GetCompiledPageInstance(newFilePath, newPhysicalPath, context);
                    }
                }
            }
            return PageParser.GetCompiledPageInstance(url, path, context);
        }

        public virtual void ReleaseHandler(IHttpHandler handler) {
        }
    }
}
