using System;
using System.Collections.Specialized;
using System.Web.Caching;

namespace ixdavan.Utility
{
	public partial class kLang
	{
		#region Singleton implementation
		/// <summary>
		/// Method for viewing the instance of this class.  (A singleton pattern implementatrion)
		/// You would then use: kLang.Instance  to access functionality          
		/// </summary>
		public static kLang Instance {
			get {
				if (_instance == null) {
					lock (_syncRoot) {
						// Check again under the lock, since another thread may have created the
						// instance while this one waited; without it two instances could exist.
						if (_instance == null) {
							_instance = new kLang();
						}
					}
				}
				return _instance;
			}
		}

		// Singleton pattern requireds a static member, which exposes a syncRoot.
		private static object _syncRoot = new Object();

		// The single instance of this class. 
		// This must be static.
		private static volatile kLang _instance;

		#endregion Singleton implementation

		public string this[string node, string key] {
			get {
				return this[node, "", key];
			}
		}

		NameValueCollection _language = new NameValueCollection();

		/// <summary>
		/// Matches the cache removal callback signature; any removal empties the whole collection.
		/// </summary>
		private void CacheRemovedCallback(string k, object v, CacheItemRemovedReason r)
		{
			// Remove cache as needed
			_language.Clear();
		}
	}
}
