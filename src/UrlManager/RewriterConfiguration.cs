/*
 * Object model for the UrlReWriteConfig section, mapped through XmlSerializer attributes: an
 * enabled flag and an ordered list of rules, each carrying pattern, target, page and url
 * attributes. GetConfig is the access point, serving the parsed section from the ASP.NET cache and
 * loading it through the configuration system on a miss.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.Web;
using System.Web.Caching;

namespace ixdavan.UrlManager
{
    [Serializable()]
    [XmlRoot("UrlReWriteConfig")]
    public class RewriterConfiguration
    {
        private RewriterRuleCollection rules;
        private bool ena;

        public static RewriterConfiguration GetConfig()
        {
            const string rootKey = "UrlReWriteConfig";

            RewriterConfiguration config = (RewriterConfiguration)HttpContext.Current.Cache[rootKey];
            
            if (config == null)
            {
                // The cast assumes the handler registered for this section yields a
                // RewriterConfiguration.
                config = (RewriterConfiguration)System.Configuration.ConfigurationSettings.GetConfig(rootKey);
                // Absolute expiry one month ahead with no sliding window, so edits to the section
                // are seen only after the entry expires or is evicted.
                HttpContext.Current.Cache.Insert(rootKey,
                    config, null, System.DateTime.Now.AddMonths(1), TimeSpan.Zero);
            }
            return config;
        }

        /// <summary>
        /// Each rule element inside rules becomes one RewriterRule, kept in document order.
        /// </summary>
        [XmlArrayItem("rule")]
        [XmlArray("rules")]
        public RewriterRuleCollection Rules
        {
            get { return rules; }
            set { rules = value; }
        }

        [XmlAttribute("enabled")]
        public bool Enabled
        {
            get { return ena; }
            set {ena = value; }
        }
    }


    /// <summary>
    /// ForumUrlManager matches a link against url as a whole-string regex and builds the result
    /// from page.
    /// </summary>
    [Serializable()]
    public class RewriterRule
    {
        public RewriterRule()
        {        }
        private string pat;
        private string targ;
        private string pg;
        private string loc;

        [XmlAttribute("pattern")]
        public string pattern
        {
            get{ return pat;}
            set{pat = value;}
        }

        [XmlAttribute("target")]
        public string target
        {
            get { return targ; }
            set { targ = value; }
        }
        [XmlAttribute("page")]
        public string page
        {
            get { return pg; }
            set {pg = value;}
        }
        [XmlAttribute("url")]
        public string url
        {
            get { return loc; }
            set { loc = value; }
        }
    }


    /// <summary>
    /// Typed list over CollectionBase; XmlSerializer fills it through Add and the int indexer.
    /// </summary>
    [Serializable()]
    public class RewriterRuleCollection : CollectionBase
    {
        public RewriterRuleCollection()
        {	}    

        public virtual void Add(RewriterRule r)
        {
            this.InnerList.Add(r);
        }

        public RewriterRule this[int index]
        {
            get
            {
                return (RewriterRule)InnerList[index];
            }
            set
            {
                InnerList[index] = value;
            }
        }
    }
}
