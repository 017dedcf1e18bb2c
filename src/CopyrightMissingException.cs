using System;

namespace ixdavan
{
	/// <summary>
	/// 页面模板中缺少 __COPYRIGHT 版权控件
	/// </summary>
	public class CopyrightMissingException : Exception
	{
		/// <summary>
		/// The message is only the control ID "__COPYRIGHT", not readable text.
		/// </summary>
		public CopyrightMissingException() : base("__COPYRIGHT")
		{
		}
	}
}
