/*
 * Keeps one process-wide table of named text translators and runs them over strings. The static
 * constructor registers the two built-in translators first, then creates each translator listed in
 * the forum configuration from its type name. Callers translate either through every pooled
 * translator or through one chosen by name. Hashtable enumeration does not follow insertion order,
 * so pooled translators run in no fixed order.
 */
using System;
using System.Collections;
using ixdavan.Configuration;

namespace ixdavan.Utility
{
    public class CodeTranslationManager
    {
        private static Hashtable translators;
        static CodeTranslationManager()
        {
            translators=new Hashtable();
            AddCodeTranslator("SystemCodeTranslator", new SystemCodeTranslator());
            AddCodeTranslator("LanguageTranslator", new LanguageTranslator());
            ForumConfigurationSettings fcs = ForumConfigurationSettings.Instance();
            foreach(CodeTranslator ct in fcs.codetranslators)
            {
                // Each configured type must resolve through Type.GetType and have a public
                // parameterless constructor.
                AddCodeTranslator(ct.name,(ICodeTranslator)Type.GetType(ct.type).GetConstructor(Type.EmptyTypes).Invoke(null));
            }
        }
        public static void AddCodeTranslator(string name,ICodeTranslator tran)
        {
            // A duplicate name is ignored, so the first registration wins and a configured
            // translator cannot replace a built-in one of the same name.
            if(!(translators.Contains(name)))
            {
                translators.Add(name,tran);
            }
        }
        public static void RemoveCodeTranslator(string name)
        {
            ICodeTranslator tran=(ICodeTranslator)translators[name];
            // Unknown names, and translators whose IsRemovable is false, stay registered.
            if(tran!=null&&tran.IsRemovable)
            {
                translators.Remove(name);
            }
        }
        public static void Translating(ref string input)
        {
            // Only translators with IsInpool true take part here, while the others run only
            // through the named overloads.
            foreach(object ctr in translators.Values)
            {
                ICodeTranslator ictr=(ICodeTranslator) ctr;
                if(ictr.IsInpool)
                    ictr.Translating(ref input);
            }
        }
        public static void Translating(ref string input,string Translator)
        {
            // An unknown name leaves input unchanged.
            ICodeTranslator ictr=(ICodeTranslator) translators[Translator];
            if(ictr!=null)
                ictr.Translating(ref input);
        }
        /// <summary>
        /// Same passes as Translating, but the result is returned instead of being written back to
        /// the caller's variable.
        /// </summary>
        public static string Translating1(string input){
	        string output=input;
	        foreach(object ctr in translators.Values)
	        {
		        ICodeTranslator ictr=(ICodeTranslator) ctr;
		        if(ictr.IsInpool){
			        ictr.Translating(ref output);
		        }
	        }
	        return output;
        }
        public static string Translating1(string input,string Translator){
	        string output= input;
	        ICodeTranslator ictr=(ICodeTranslator) translators[Translator];
	        if(ictr!=null){
		        ictr.Translating(ref output);
	        }
	        return output;
        }
    }
}
