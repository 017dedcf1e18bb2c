/*
 * Pooled, non-removable translator that fills ${csspath} and ${skinpath} from the cached CSS_Path
 * and Skin_Path values. ${path} becomes the skin path followed by the CSS path.
 */
using System;

namespace ixdavan.Utility
{
	internal class SystemCodeTranslator:ICodeTranslator
	{
		public void Translating(ref string input)
		{
			string cp=kItem.getValue(kItem.cacheItem.CSS_Path).ToString();
			string tp=kItem.getValue(kItem.cacheItem.Skin_Path).ToString();
			input=input.Replace("${csspath}",cp);
			input=input.Replace("${skinpath}",tp);
			input=input.Replace("${path}",tp+cp);
		}
		public bool IsRemovable
		{
			get{
				return false;
			}
		}
		public bool IsInpool
		{
			get{
				return true;
			}
		}
	}
}
