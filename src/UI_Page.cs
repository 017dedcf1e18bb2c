/*
 * Drives a Kernel through the page lifecycle. It wires the add and load events and calls __Init in
 * OnInit, __Page at child creation, and __Unload before rendering. Added controls go into the
 * page's own collection.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ixdavan.Utility;
using System.Security.Cryptography;

namespace ixdavan
{
	// UI_Page
	public class UI_Page : System.Web.UI.Page
	{
		private Kernel sys = new Kernel();

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			sys.doAddControl += new AddControlEventHandler(AddControlProcess);
			sys.doLoadControl += new LoadControlEventHandler(LoadControlProcess);
			sys.__Init();
		}
		protected override void CreateChildControls()
		{
			base.CreateChildControls();
			sys.__Page();
		}
		protected override void Render(HtmlTextWriter writer)
		{
			// __Unload runs before base.Render, so anything it adds still renders.
			sys.__Unload();
			base.Render(writer);
		}
		private void AddControlProcess(object scope, AddControlEventArgs e)
		{
			this.Page.Controls.Add(e.Ctl);
		}
		private System.Web.UI.Control LoadControlProcess(object scope, LoadControlEventArgs e)
		{
			// An empty Ctl path returns the page itself.
			if (e.Ctl.Length > 0)
				return ControlLoader.LoadControl(e.Ctl, this.Page);
			return this.Page;
		}
	}
}
