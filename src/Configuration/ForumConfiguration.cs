using System;
using System.Xml.Serialization;
using System.Configuration;
using System.Web;

namespace ixdavan.Configuration
{
	[Serializable()]
	public class ForumConfigurationSettings
	{
		/// <summary>
		/// Gets the ForumConfigurationSettings object for the current application context.
		/// </summary>
		/// <returns>A ForumConfigurationSettings object</returns>
		public static ForumConfigurationSettings Instance()
		{
			// The cache key is also the name of the config section that is read.
			string key = "ForumConfigurationSettings";

			// This needs a current HTTP request; outside one, HttpContext.Current is null.
			ForumConfigurationSettings config = (ForumConfigurationSettings)HttpContext.Current.Cache[key];
			if (config == null)
			{
				// If the section is missing, GetConfig returns null, and Cache.Insert then throws
				// for the null value.
				config = (ForumConfigurationSettings) ConfigurationSettings.GetConfig(key);
				// The entry is inserted with no dependency or expiry, so edits to the config
				// appear only after the entry leaves the cache.
				HttpContext.Current.Cache.Insert(key, config);
			}
			return config;
		}

		/// <summary>
		/// Access is used when the config does not set db_type.
		/// </summary>
		private DbType _dbType = DbType.Access;
		private string _licenseKey;
		private string _sqlServer;
		private string _odbc;
		private string _oracle;
		private string _oledb;
		private string _accessPath;
		private string _accessIpPath;
		private string _cookieName;
		private string _skinconfigPath;
		private string _uaconfigPath;
		private CodeTranslator[] _translator;

		/// <summary>
		/// 授权码
		/// </summary>
		public string licenseKey
		{
			get{ return this._licenseKey; }
			set{ this._licenseKey = value; }
		}
		public DbType db_type
		{
			get{ return this._dbType; }
			set{ this._dbType = value; }
		}
		/// <summary>
		/// the connect string for MS sql server
		/// </summary>
		public string c_SqlServer
		{
			get{ return this._sqlServer; }
			set{ this._sqlServer = value; }
		}
		/// <summary>
		/// the connect string for ODBC
		/// </summary>
		public string c_Odbc
		{
			get{ return this._odbc; }
			set{ this._odbc = value; }
		}
		/// <summary>
		/// the connect string for Oracle
		/// </summary>
		public string c_Oracle
		{
			get{ return this._oracle; }
			set{ this._oracle = value; }
		}
		/// <summary>
		/// the connect string for OLEDB
		/// </summary>
		public string c_OleDb
		{
			get{ return this._oledb; }
			set{ this._oledb = value; }
		}
		/// <summary>
		/// bbs数据库的文件全路径
		/// </summary>
		public string access_db_path
		{
			get{ return this._accessPath; }
			// The getter returns a full Jet OLE DB connection string, not the value that was set.
			// The path is mapped with MapPath, so this setter also needs a current request.
			set{ this._accessPath = "PROVIDER=Microsoft.JET.OLEDB.4.0;Data Source=" + HttpContext.Current.Server.MapPath(value); }
		}
		/// <summary>
		/// ip数据库的文件全路径
		/// </summary>
		public string access_ipdb_path
		{
			get{ return this._accessIpPath; }
			// Like access_db_path, this stores a connection string built from the mapped path and
			// needs a current request.
			set{ this._accessIpPath = "PROVIDER=Microsoft.JET.OLEDB.4.0;Data Source=" + HttpContext.Current.Server.MapPath(value); }
		}
		/// <summary>
		/// cookie的名字
		/// </summary>
		public string cookie_name
		{
			get{ return this._cookieName; }
			set{ this._cookieName = value; }
		}
		/// <summary>
		/// skin config file path
		/// </summary>
		public string skinconfig_path
		{
			get{ return this._skinconfigPath; }
			set{ this._skinconfigPath = value; }
		}
		/// <summary>
		/// user access config file path
		/// </summary>
		public string uaconfig_path
		{
			get{ return this._uaconfigPath; }
			set{ this._uaconfigPath = value; }
		}
		/// <summary>
		/// the furmula to render the string
		/// </summary>
		[XmlArray("codetranslators"),XmlArrayItem("codetranslator")]
		public CodeTranslator[] codetranslators
		{
			get{ return this._translator; }
			set{ this._translator = value; }
		}
	}

	[Serializable()]
	public class CodeTranslator
	{
		private string _name;
		private string _type;

		/// <summary>
		/// the forum config item name
		/// </summary>
		[XmlAttribute("name")]
		public string name
		{
			get{ return this._name; }
			set{ this._name = value; }
		}
		[XmlAttribute("type")]
		public string type
		{
			get{ return this._type; }
			set{ this._type = value; }
		}
	}

	/// <summary>
	/// Section handler for generating a strongly typed instance of a class instance from a configuration file.
	/// </summary>
	public class XmlSerializerSectionHandler : System.Configuration.IConfigurationSectionHandler 
	{ 
		public object Create(object parent, object configContext, System.Xml.XmlNode section) 
		{ 
			System.Xml.XPath.XPathNavigator nav = section.CreateNavigator(); 
			// The section's type attribute names the class to build. Type.GetType finds it only by
			// an assembly-qualified name, unless the type is in the calling assembly or mscorlib.
			string typename = (string)nav.Evaluate("string(@type)"); 
			// An unresolved name gives null, and the XmlSerializer constructor then throws.
			Type t = System.Type.GetType(typename); 
			System.Xml.Serialization.XmlSerializer ser =
										new System.Xml.Serialization.XmlSerializer(t); 
			// The section element itself is deserialized, so its name must be the root name the
			// serializer expects for the type.
			return ser.Deserialize(new System.Xml.XmlNodeReader(section)); 
		} 
	}
}
