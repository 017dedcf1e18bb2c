/*
 * Posts an announcement: Submit checks that the topic and body are filled and builds five
 * name-type-value parameter triples. It then inserts the row and, on success, rebuilds the
 * announcement cache before showing the alert so the new entry is picked up.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace ixdavan.Admin
{
	using ixdavan.BaseClasses;
	using ixdavan.Utility;
	public class A_AddAffiche:A_BASE
	{		
		protected TextBox Topic=new TextBox();
		protected ForumBrowser Forum=new ForumBrowser();
		protected HtmlEditor Body=new HtmlEditor();
		protected Button Submit=new Button();

		override protected void OnInit(EventArgs e)
		{
			base.OnInit (e);
			this.Submit.Click+=new System.EventHandler(this.Submit_Click);
		}

		private void _CheckData()
		{
			string _info="";
			if (Topic.Text.Trim().Length==0) _info+="<><><>"+this["Topic_NullErr"];
			if (Body.Text.Trim().Length==0) _info+="<><><>"+this["Body_NullErr"];
			if (_info.Length>0)	Global._ERR_Page(_info);
		}

		private void Submit_Click(object sender, System.EventArgs e)
		{
			_CheckData();

			Sql _db=SqlProvider.createInstance();
			// Each entry is a triple of parameter name, numeric type code and value, one per
			// placeholder in the INSERT.
			Object[][] ArrySQL=new Object[5][];
			Object[] p=new Object[3];
			p[0]="@BoardID";
			p[1]=1;
			// If no forum is selected, the announcement is stored under board 0.
			p[2]=(Forum.SelectedValue.Length==0)?"0":Forum.SelectedValue;
			ArrySQL[0]=p;
			p=new Object[3];
			p[0]="@Topic";
			p[1]=3;
			p[2]=Topic.Text.Trim();
			ArrySQL[1]=p;
			p=new Object[3];
			p[0]="@Body";
			p[1]=4;
			p[2]=Body.Text.Trim();
			ArrySQL[2]=p;
			p=new Object[3];
			p[0]="@UserName";
			p[1]=3;
			p[2]=FC.UserName;
			ArrySQL[3]=p;
			p=new Object[3];				
			p[0]="@Adddate";
			p[1]=5;
			// The date is passed as text in the server's current culture format.
			p[2]=DateTime.Now.ToString();
			ArrySQL[4]=p;
			if ( _db.query_none("INSERT INTO torralin_Affiche(BoardID,Topic,Body,UserName,Adddate) VALUES(@BoardID,@Topic,@Body,@UserName,@Adddate)"
				,ArrySQL
				,"ixdavan_A_AfficheInsert")>0)
			{
				kCache.Instance.reBuild(kCache.cacheTable.cacheAffiche);
				JsInfo(this["jsInfo"]);					
			}
			else
				Global._ERR_Page("<><><>"+this["Affiche_AddErr"]);
		}
	}
}
