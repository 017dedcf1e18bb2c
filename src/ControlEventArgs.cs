namespace ixdavan
{
	using System.Web.UI;

	public class AddControlEventArgs
	{
		private Control it;

		public AddControlEventArgs(Control Ctl)
		{
			it = Ctl;
		}

		public Control Ctl
		{
			get
			{
				return it;
			}
		}
	}

	public class LoadControlEventArgs
	{
		private string ir;

		public LoadControlEventArgs(string Ctl)
		{
			ir = Ctl;
		}

		public string Ctl
		{
			get
			{
				return ir;
			}
		}
	}
}
