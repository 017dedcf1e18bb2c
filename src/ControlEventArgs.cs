/*
 * Two event-argument holders, each carrying one read-only value fixed at construction: a web
 * Control instance, or a string.
 */
namespace ixdavan
{
	using System.Web.UI;

	public class AddControlEventArgs
	{
		private Control ctl;

		public AddControlEventArgs(Control Ctl)
		{
			ctl = Ctl;
		}

		public Control Ctl
		{
			get
			{
				return ctl;
			}
		}
	}

	public class LoadControlEventArgs
	{
		private string ctl;

		public LoadControlEventArgs(string Ctl)
		{
			ctl = Ctl;
		}

		public string Ctl
		{
			get
			{
				return ctl;
			}
		}
	}
}
