/*
 * Builds a forum's category list. It formats the template path, loads that control, binds the
 * items of ForumID's bbsCategoryModule to its ThreadCategory repeater when one is found, and adds
 * the control.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ixdavan.BaseClasses;
using ixdavan.FunctionModules;
using ixdavan.Utility;

namespace ixdavan
{
	public class ThreadCategory : ForumControlUI
	{
		private string	template="";
		public string Template
		{
			get
			{
				return template;
			}
			set
			{
				template=value;
			}
		}

		#region CreateChildControl
		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			Control C;
			doFormatString(ref template);
			C=ControlLoader.LoadControl( template , Page );

			// The control is still added when no ThreadCategory repeater is found; it is then left
			// unbound.
			RepeaterPlus			ctrlClass=(RepeaterPlus)C.FindControl( "ThreadCategory" );
			
			if( ctrlClass != null )
			{
				ixdavan.FunctionModules.bbsCategoryModule cm=new ixdavan.FunctionModules.bbsCategoryModule( ForumID ); 
				ctrlClass.DataSource			= cm.Items;
				ctrlClass.DataBind();
			}
			
			Controls.Add( C );
		}
		#endregion
	}
}
