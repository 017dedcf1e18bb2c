/*
 * Maps a request onto another application path. ResolveUrl expands a leading tilde against the
 * application root. RewriteUrl merges the incoming query string into the target, splits it into
 * path and query, maps the physical path and rewrites the request in place.
 */
using System;
using System.Web.UI;
using System.Web;

namespace ixdavan.UrlManager {
    public class RewriterUtils
    {
        public RewriterUtils()
        {
        }

        /// <summary>
        /// Only a leading tilde is expanded, and any other string comes back unchanged. A root of
        /// "/" gets no extra slash. With appPath "/app", both "~/a.aspx" and "~a.aspx" give
        /// "/app/a.aspx", and with appPath "/" they give "/a.aspx".
        /// </summary>
        internal static string ResolveUrl(string appPath, string url) {
            if (url.Length == 0 || url[0] != '~') {
                return (url);
            }
            if (url.Length == 1) {
                return appPath;
            }
            if (url[1] == '/' || url[1] == '\\') {
                if (appPath.Length > 1) {
                    return (appPath + '/' + url.Substring(2));
                } else {
                    return ("/" + url.Substring(2));
                }
            }
            if (appPath.Length > 1) {
                return appPath + '/' + url.Substring(1);
            } else {
                return appPath + url.Substring(1);
            }
        }

        internal static void RewriteUrl(HttpContext context, String actualLocation) {
            String newFilePath;
            String newPhysicalPath;
            RewriteUrl(context, actualLocation, out newFilePath, out newPhysicalPath);
        }
        
        internal static void RewriteUrl(HttpContext context, String actualLocation, 
                                out String newFilePath, out String newPhysicalPath) {
            // The request's own query string is kept. For example, target "/app/show.aspx?id=5"
            // with request query "page=2" becomes "/app/show.aspx?id=5&page=2", which then splits
            // into "/app/show.aspx" and "id=5&page=2".
            if (context.Request.QueryString.Count > 0) {
                int index = actualLocation.IndexOf('?');
                if (index != -1) {
                    actualLocation = actualLocation + '&' + context.Request.QueryString.ToString();
                } else {
                    actualLocation = actualLocation + '?' + context.Request.QueryString.ToString();
                }
            }
           
            String newQueryString;
            // A '?' at position zero does not count as a separator, so the whole string becomes
            // the file path.
            if (actualLocation.IndexOf('?') > 0) {
                newFilePath = actualLocation.Substring(0, actualLocation.IndexOf('?'));
                newQueryString = actualLocation.Substring(actualLocation.IndexOf('?') + 1);
            } else {
                newFilePath = actualLocation;
                newQueryString = String.Empty;
            }
            newPhysicalPath = context.Server.MapPath(newFilePath);
            context.RewritePath(newFilePath, String.Empty, newQueryString);
        }
    }
}
