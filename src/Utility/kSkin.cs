/*
 * Loads the skin configuration from an XML file into a typed data set, keeps it in the ASP.NET
 * cache with a file dependency, and exposes its skin, collection and CSS tables. resetSkin and
 * resetCSS check a choice against files on disk and record it in cookies. setItem then copies the
 * chosen skin and CSS fields into per-request kItem slots, which getPage and the current-skin
 * helpers read. checkSkin() later decides whether those cookies are still usable. The add, edit
 * and delete methods change the cached data set and write it back through resetXml.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Caching;

namespace ixdavan.Utility
{
	public class kSkin
	{
		private static SkinConfiguration sc {
			get {
				string cache_key;

				cache_key = Config.Instance.Const_String[10] + "_" + "SkinConfiguration";
				HttpContext context = HttpContext.Current;

				// context.Cache and HttpRuntime.Cache are the same application cache, so the item
				// inserted below is found here. The file dependency drops it when the XML file
				// changes, which forces a reload.
				SkinConfiguration knetskin = (SkinConfiguration)context.Cache[cache_key];

				if (knetskin == null) {
					string file = context.Server.MapPath(ixdavan.Configuration.ForumConfigurationSettings.Instance().skinconfig_path);

					knetskin = new SkinConfiguration();
					knetskin.ReadXml(file);

					HttpRuntime.Cache.Insert(cache_key, knetskin, new CacheDependency(file));
				}

				return knetskin;
			}
		}

		public static SkinConfiguration.SkinDataTable Skin {
			get {
				return sc.Skin;
			}
		}

		public static SkinConfiguration.SkinCollectionDataTable Skins {
			get {
				return sc.SkinCollection;
			}
		}

		public static SkinConfiguration.SkinCSSDataTable CSS {
			get {
				return sc.SkinCSS;
			}
		}

		public static void resetXml()
		{
			// Writing the file also fires the cache dependency, so the next access rereads the
			// saved data.
			sc.WriteXml(HttpContext.Current.Server.MapPath(ixdavan.Configuration.ForumConfigurationSettings.Instance().skinconfig_path));
		}

		#region Apply latest skin data
		public static bool resetLatest() {
			SkinConfiguration.SkinDataTable sp = Skin;
			// Visible skins are tried in table order, and the first one that passes validation is
			// applied with overwrite, making it the new default.
			foreach (DataRow _datarow in sp.Select("Visible=1")) {
				if (resetSkin(_datarow["Name"].ToString(), true)) {
					return true;
				}
			}
			return false;
		}
		#endregion

		#region Apply the skin data of specify

		public static bool resetSkin() {
			return resetSkin(string.Empty, false);
		}

		public static bool resetSkin(string skin) {
			return resetSkin(skin, false);
		}

		public static bool resetSkin(string skin, bool overwrite) {
			// An empty name falls back to the configured default skin. Only that case, or
			// overwrite, touches the DefaultSkin cookie below.
			string name = (skin.Length > 0) ? skin : Config.Instance.Const_String[11];

			SkinConfiguration.SkinRow _SkinRow = getSkin(name);
			if (_SkinRow == null || !checkSkin(_SkinRow))
				return false;

			kCookie.WriteCookie("SkinName", HttpUtility.UrlEncode(_SkinRow.Name), false, false);
			kCookie.WriteCookie("SkinPath", _SkinRow.Path, false, false);

			// A skin without a CSS name clears the CSSName cookie. A named CSS that is missing or
			// has no directory makes the method return false after the skin cookies were already
			// written.
			if (_SkinRow.CSS.Length <= 0) {
				kCookie.WriteCookie("CSSName", string.Empty, false, false);
			} else {
				SkinConfiguration.SkinCSSRow _SkinCSSRow = getCSS(_SkinRow.Name, _SkinRow.CSS);
				if (_SkinCSSRow == null || !checkCSS(_SkinCSSRow))
					return false;

				kCookie.WriteCookie("CSSName", HttpUtility.UrlEncode(_SkinCSSRow.Name), false, false);
			}

			setItem();

			if (skin.Length == 0 || overwrite) {
				kCookie.WriteCookie("DefaultSkin", HttpUtility.UrlEncode(_SkinRow.Name), false, false);

				// Overwrite changes the in-memory default skin name. Otherwise the StatUserID and
				// ClientVersion cookies are written, and checkSkin() later requires both.
				if (overwrite) {
					Config.Instance.Const_String[11] = _SkinRow.Name;
				} else {
					kCookie.WriteCookie("StatUserID", DateTime.Now.Ticks.ToString(), false, false);
					kCookie.WriteCookie("ClientVersion", Config.Instance.Const_String[29], false, false);
				}
			}
			return true;
		}

		public static bool resetCSS(string skin, string css) {
			SkinConfiguration.SkinCSSRow _SkinCSSRow = getCSS(skin, css);
			if (_SkinCSSRow == null || !checkCSS(_SkinCSSRow))
				return false;

			kCookie.WriteCookie("CSSName", HttpUtility.UrlEncode(_SkinCSSRow.Name), false, false);

			setItem();
			return true;
		}
		#endregion

		#region Skin.setItem()
		public static void setItem() {
			setItem(kCookie.getValue("SkinName"), kCookie.getValue("CSSName"));
		}

		public static void setItem(string skin) {
			setItem(skin, null);
		}

		/// <summary>
		/// A null css means the skin's own CSS. An empty or unknown CSS clears all three CSS slots,
		/// so no earlier CSS values stay in them.
		/// </summary>
		private static void setItem(string skin, string css) {
			SkinConfiguration.SkinRow _SkinRow = getSkin(skin);
			if (_SkinRow == null)
				return;

			kItem.setValue(kItem.cacheItem.Skin_Name, _SkinRow.Name);
			kItem.setValue(kItem.cacheItem.Skin_Path, _SkinRow.Path);
			kItem.setValue(kItem.cacheItem.Skin_Info, _SkinRow.Info);
			kItem.setValue(kItem.cacheItem.Skin_CultureInfo, _SkinRow.CultureInfo);

			css = (css == null) ? _SkinRow.CSS : css;

			if (css.Length == 0) {
				kItem.setValue(kItem.cacheItem.CSS_Name, string.Empty);
				kItem.setValue(kItem.cacheItem.CSS_Info, string.Empty);
				kItem.setValue(kItem.cacheItem.CSS_Path, string.Empty);
				return;
			}

			SkinConfiguration.SkinCSSRow _SkinCSSRow = getCSS(skin, css);
			if (_SkinCSSRow == null) {
				kItem.setValue(kItem.cacheItem.CSS_Name, string.Empty);
				kItem.setValue(kItem.cacheItem.CSS_Info, string.Empty);
				kItem.setValue(kItem.cacheItem.CSS_Path, string.Empty);
				return;
			}
			kItem.setValue(kItem.cacheItem.CSS_Name, _SkinCSSRow.Name);
			kItem.setValue(kItem.cacheItem.CSS_Info, _SkinCSSRow.Info);
			kItem.setValue(kItem.cacheItem.CSS_Path, _SkinCSSRow.Path);
		}
		#endregion

		#region Use cache to load builed page object

		/// <summary>
		/// Needs Skin_Name, Skin_Path and Page_Dir set for this request. The parsed Page.config
		/// table is cached per skin name with a file dependency, and any failure returns null.
		/// </summary>
		public static DataTable getPage() {
			try {
				DataTable dt;

				string cache_prefix = Config.Instance.Const_String[10];
				string cache_key = cache_prefix + "_PAGE_" + kItem.getValue(kItem.cacheItem.Skin_Name).ToString();

				dt = (DataTable)HttpContext.Current.Cache[cache_key];

				if (dt == null) {
					DataSet ds = new DataSet();
					string fileall = HttpContext.Current.Server.MapPath(kItem.getValue(kItem.cacheItem.Page_Dir).ToString() + kItem.getValue(kItem.cacheItem.Skin_Path).ToString() + "Page.config");

					ds.ReadXml(fileall);

					dt = ds.Tables[0];

					HttpRuntime.Cache.Insert(cache_key, dt, new CacheDependency(fileall));
				}
				return (dt);
			}
			catch {
				return null;
			}
		}
		#endregion


		public static SkinConfiguration.SkinRow getSkin(string skin) {
			SkinConfiguration.SkinRow _SkinRow = Skin.FindByName(skin);
			return (_SkinRow);
		}

		public static SkinConfiguration.SkinRow getCurrentSkin() {
			return (getSkin(kItem.getValue(kItem.cacheItem.Skin_Name).ToString()));
		}

		public static SkinConfiguration.SkinCSSRow getCSS(string skin, string css) {
			// Matches CSS names exactly among the skin's child rows. An unknown skin or no match
			// gives null.
			SkinConfiguration.SkinCSSRow[] _SkinCSSRow = getAllCSS(skin);
			if (_SkinCSSRow != null && _SkinCSSRow.Length > 0) {
				foreach (SkinConfiguration.SkinCSSRow _condition in _SkinCSSRow) {
					if (_condition.Name == css)
						return _condition;
				}
			}
			return null;
		}

		public static SkinConfiguration.SkinCSSRow[] getAllCSS(string skin) {
			SkinConfiguration.SkinRow _SkinRow = getSkin(skin);
			if (_SkinRow != null) {
				SkinConfiguration.SkinCSSRow[] _SkinCSSRow = _SkinRow.GetSkinCSSRows();
				return (_SkinCSSRow);
			}
			return null;
		}

		public static SkinConfiguration.SkinCSSRow getCurrentCSS(string skin) {
			return (getCSS(skin, kItem.getValue(kItem.cacheItem.CSS_Name).ToString()));
		}

		private static bool checkSkin(string skin) {
			SkinConfiguration.SkinRow _SkinRow = getSkin(skin);
			if (_SkinRow == null || !checkSkin(_SkinRow))
				return false;

			return true;
		}

		private static bool checkSkin(SkinConfiguration.SkinRow _SkinRow) {
			HttpServerUtility Server = HttpContext.Current.Server;

			// Page_Dir must already be set, since ToString on an empty slot throws. A skin is
			// valid only if its Page.config and Language.config exist and its CSS, when named,
			// passes checkCSS.
			string file = kItem.getValue(kItem.cacheItem.Page_Dir).ToString() + _SkinRow.Path + "Page.config";
			if (!System.IO.File.Exists(Server.MapPath(file)))
				return false;

			file = kItem.getValue(kItem.cacheItem.Page_Dir).ToString() + _SkinRow.Path + "Language.config";
			if (!System.IO.File.Exists(HttpContext.Current.Server.MapPath(file)))
				return false;

			if (_SkinRow.CSS.Length > 0 && !checkCSS(_SkinRow.Name, _SkinRow.CSS))
				return false;

			return true;
		}

		private static bool checkCSS(string skin, string css) {
			SkinConfiguration.SkinCSSRow _SkinCSSRow = getCSS(skin, css);
			if (_SkinCSSRow == null || !checkCSS(_SkinCSSRow))
				return false;

			return true;
		}

		private static bool checkCSS(SkinConfiguration.SkinCSSRow _SkinCSSRow) {
			SkinConfiguration.SkinRow _SkinRow = _SkinCSSRow.SkinRow;
			if (_SkinRow == null)
				return false;

			HttpContext context = HttpContext.Current;

			// The CSS directory is resolved under Page_Dir plus the parent skin's path plus the
			// CSS path.
			if (!System.IO.Directory.Exists(context.Server.MapPath(kItem.getValue(kItem.cacheItem.Page_Dir).ToString() + _SkinRow.Path + _SkinCSSRow.Path)))
				return false;

			return true;
		}

		/// <summary>
		/// Returns true only when all of these hold: DefaultSkin equals the configured default,
		/// SkinName names a valid skin, and CSSName exists and is empty, the skin's own CSS or a
		/// valid CSS. StatUserID must also be an integer, and ClientVersion must equal the
		/// configured version.
		/// </summary>
		public static bool checkSkin() {
			if (kCookie.getValue("DefaultSkin") != null) {
				if (kCookie.getValue("DefaultSkin") == Config.Instance.Const_String[11]) {
					string Skin, CSS;
					if (kCookie.getValue("SkinName") == null || !checkSkin(kCookie.getValue("SkinName")))
						return false;
					if (kCookie.getValue("CSSName") == null)
						return false;
					if (kCookie.getValue("CSSName").Length > 0) {
						Skin = kCookie.getValue("SkinName");
						CSS = kCookie.getValue("CSSName");
						// getSkin(Skin) is non-null here because the SkinName check above already
						// passed.
						if (CSS != getSkin(Skin).CSS && !checkCSS(Skin, CSS))
							return false;
					}

					if (kCookie.getValue("StatUserID") == null || !Global.IsInteger(kCookie.getValue("StatUserID")) || kCookie.getValue("ClientVersion") == null)
						return false;

					string cv = kCookie.getValue("ClientVersion");
					if (cv == Config.Instance.Const_String[29]) {
						return true;
					}
				}
			}
			return false;
		}

		public static void addSkin(string name, string info, string path, string css, string visible, string cultureInfo, string isurlrewrite) {
			SkinConfiguration.SkinDataTable ds = Skin;
			
			SkinConfiguration.SkinRow dr = ds.NewSkinRow();
			dr.Name = name;
			dr.Info = info;
			dr.Path = path;
			dr.CSS = css;
			dr.Visible = visible;
			dr.CultureInfo = cultureInfo;
			dr.IsUrlReWrite = isurlrewrite;
			// New skins are attached to the first skin collection row, which must exist or the
			// index throws.
			dr.SkinCollectionRow = Skins[0];
			
			Skin.AddSkinRow(dr);
			resetXml();
		}

		public static void editSkin(string name, string info, string path, string css, string visible, string cultureInfo, string isurlrewrite) {
			SkinConfiguration.SkinRow dr = Skin.FindByName(name);
			if (dr == null)
				return;

			dr.Info = info;
			dr.Path = path;
			dr.CSS = css;
			dr.Visible = visible;
			dr.CultureInfo = cultureInfo;
			dr.IsUrlReWrite = isurlrewrite;
			
			// AcceptChanges commits the edits in the cached data set before it is written back to
			// the file.
			Skin.AcceptChanges();
			resetXml();
		}

		public static void delSkin(string name) {
			SkinConfiguration.SkinRow dr = Skin.FindByName(name);
			if (dr == null)
				return;

			Skin.RemoveSkinRow(dr);
			resetXml();
		}

		public static void addCSS(string skin, string name, string info, string path) {
			SkinConfiguration.SkinRow Skin_dr = Skin.FindByName(skin);
			if (Skin_dr == null)
				return;

			// An unknown parent skin makes this a no-op. The new CSS row is linked to that skin so
			// getAllCSS finds it.
			SkinConfiguration.SkinCSSRow dr = CSS.NewSkinCSSRow();
			dr.SkinRow = Skin_dr;
			dr.Name = name;
			dr.Info = info;
			dr.Path = path;

			CSS.AddSkinCSSRow(dr);
			resetXml();
		}

		public static void editCSS(string skin, string name, string info, string path) {
			SkinConfiguration.SkinCSSRow dr = CSS.FindByName(name);
			if (dr == null)
				return;

			dr.Name = name;
			dr.Info = info;
			dr.Path = path;

			CSS.AcceptChanges();
			resetXml();
		}

		public static void delCSS(string skin, string name) {
			// The lookup is by CSS name across the whole CSS table.
			SkinConfiguration.SkinCSSRow dr = CSS.FindByName(name);
			if (dr == null)
				return;

			CSS.RemoveSkinCSSRow(dr);
			resetXml();
		}
	}
}
