/*
 * Removable translator outside the pool that runs kCode.kbb_UBB on the text only when it is
 * requested by name.
 */
namespace ixdavan.Utility
{
	public class UBBCodeTranslator : ICodeTranslator
	{
		private kCode kc;
        public UBBCodeTranslator() {
            kc = new kCode();
        }
		public void Translating(ref string input)
		{
			input=kc.kbb_UBB(input);
		}

		public bool IsRemovable
		{
			get{
				return true;
			}
		}
		public bool IsInpool
		{
			get{
				return false;
			}
		}
	}
}
