/*
 * Returns the localized text for the current skin. The indexer maps the page's path prefix to the
 * skin's Language.config and, on first use, loads every item of every section into the shared
 * _language table. It returns the stored text, or "" when there is none. Loading is guarded by a
 * double-checked lock on _syncRoot. A runtime cache entry that depends on the file calls
 * CacheRemovedCallback when the file changes.
 */
using System;
using System.Web;
using System.Web.Caching;
using System.Xml;

namespace ixdavan.Utility
{
	public partial class kLang
	{
		/// <summary>
		/// 读取当前皮肤 Language.config 中 node 节的 key 项，找不到时返回空字符串
		/// </summary>
		/// <param name="node">节名 (一般为类名)</param>
		/// <param name="path">页面到论坛根目录的相对路径前缀 (如 "../")</param>
		/// <param name="key">项名</param>
		public string this[string node, string path, string key] {
			get {
				// The prefix is needed because MapPath resolves relative to the current page: for
				// example "../" lets a page one folder down reach the same skin file.
				string file = HttpContext.Current.Server.MapPath(path + kItem.getValue(kItem.cacheItem.Page_Dir) + kItem.getValue(kItem.cacheItem.Skin_Path) + "Language.config");

				if (_language[file] == null) {
					lock (_syncRoot) {
						// The second check inside the lock stops two threads that both saw a
						// missing file from loading it twice.
						if (_language[file] == null) {
							//<Language><节><项>文字</项>...</节>...</Language>
							XmlDocument doc = new XmlDocument();
							doc.Load(file);
							foreach (XmlNode section in doc.DocumentElement.SelectNodes("*")) {
								foreach (XmlNode item in section.SelectNodes("*")) {
									// Keys join the file path, section and item with "|": for
									// example item Title in section Login of file F is stored as
									// "F|Login|Title".
									_language[file + "|" + section.Name + "|" + item.Name] = item.InnerText;
								}
							}
							// The file's own entry is set only after all its items are stored; it
							// is the marker that both null checks test.
							_language[file] = file;

							// 文件改变时清空 _language (已存在的缓存项保留原依赖，不替换)
							HttpRuntime.Cache.Add(Config.Instance.Const_String[10] + "_Language_" + file, file, new CacheDependency(file), Cache.NoAbsoluteExpiration, Cache.NoSlidingExpiration, CacheItemPriority.Default, new CacheItemRemovedCallback(CacheRemovedCallback));
						}
					}
				}

				// An unknown node or key, or a section missing from the file, gives null here and
				// so "".
				string text = _language[file + "|" + node + "|" + key];
				return (text == null) ? string.Empty : text;
			}
		}
	}
}
