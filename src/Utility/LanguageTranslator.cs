/*
 * Pooled, non-removable translator that replaces each kCode.R_lang match with the kLang.Instance
 * entry for its node and key groups.
 */
using System;
using System.Text.RegularExpressions;

namespace ixdavan.Utility
{
	internal class LanguageTranslator:ICodeTranslator
	{
		public void Translating(ref string input)
		{
			foreach(Match m in kCode.R_lang.Matches(input)){
                input = input.Replace(m.ToString(), kLang.Instance[m.Groups["node"].Value,m.Groups["key"].Value]);
			}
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
