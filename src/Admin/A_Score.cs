/*
 * Edits score settings for one forum board, or the default settings when no board is chosen. The
 * page has eighteen text boxes: a Wealth, EP and CP value for each of six prefixed groups.
 * GetScore fills them from a bbsScoreModule on first load and whenever SForum's selection changes.
 * Submit_Click parses every box as an int into that module's Score, saves it with
 * updateScoreSetting, and shows a confirmation naming the board, or Default. An empty
 * SForum.SelectedValue means the default settings in every method.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using ixdavan.Utility;
using ixdavan.FunctionModules;
using ixdavan.BaseClasses;

namespace ixdavan.Admin
{
	/// <summary>
	///		A_Score 的摘要描述。
	/// </summary>
	public class A_Score : A_BASE
	{
        /// <summary>
        /// SForum's selected value is the board ID as text; an empty value stands for the default
        /// settings.
        /// </summary>
        protected ForumBrowser SForum = new ForumBrowser();
        protected Button Submit = new Button();
        protected TextBox AT_UserWealth = new TextBox();
        protected TextBox AT_UserEP = new TextBox();
        protected TextBox AT_UserCP = new TextBox();
        protected TextBox AR_UserWealth = new TextBox();
        protected TextBox AR_UserEP = new TextBox();
        protected TextBox AR_UserCP = new TextBox();
        protected TextBox D_UserWealth = new TextBox();
        protected TextBox D_UserEP = new TextBox();
        protected TextBox D_UserCP = new TextBox();
        protected TextBox G_UserWealth = new TextBox();
        protected TextBox G_UserEP = new TextBox();
        protected TextBox G_UserCP = new TextBox();
        protected TextBox R_UserWealth = new TextBox();
        protected TextBox R_UserEP = new TextBox();
        protected TextBox R_UserCP = new TextBox();
        protected TextBox L_UserWealth = new TextBox();
        protected TextBox L_UserEP = new TextBox();
        protected TextBox L_UserCP = new TextBox();

        protected override void OnInit( EventArgs e )
        {
            base.OnInit( e );
            this.SForum.SelectedIndexChanged += new EventHandler( this.SForum_SelectedIndexChanged );
            this.Submit.Click += new EventHandler( this.Submit_Click );
            // Boxes are filled only on the first request; on postbacks they keep the posted
            // values, so Submit_Click saves what was typed.
            if ( !this.Page.IsPostBack )
            {
                GetScore( this.SForum.SelectedValue );
            }
        }

        private void GetScore( string BoardID )
        {
            bbsScoreModule scoreObj = new bbsScoreModule( );

            // An empty ID uses the parameterless bbsScoreModule; otherwise the ID is parsed as an
            // int, and non-numeric text would make int.Parse throw.
            if ( BoardID.Length <= 0 )
            {
                scoreObj = new bbsScoreModule();
            }
            else
            {
                scoreObj = new bbsScoreModule( int.Parse( BoardID ) );
            }
            // Each box is paired with the Score member of the same name. Adding a setting needs a
            // field, a line here and a matching line in Submit_Click.
            this.AT_UserWealth.Text	= scoreObj.Score.AT_UserWealth.ToString();
            this.AT_UserEP.Text	= scoreObj.Score.AT_UserEP.ToString();
            this.AT_UserCP.Text	= scoreObj.Score.AT_UserCP.ToString();
            this.AR_UserWealth.Text	= scoreObj.Score.AR_UserWealth.ToString();
            this.AR_UserEP.Text	= scoreObj.Score.AR_UserEP.ToString();
            this.AR_UserCP.Text	= scoreObj.Score.AR_UserCP.ToString();
            this.D_UserWealth.Text	= scoreObj.Score.D_UserWealth.ToString();
            this.D_UserEP.Text	= scoreObj.Score.D_UserEP.ToString();
            this.D_UserCP.Text	= scoreObj.Score.D_UserCP.ToString();
            this.G_UserWealth.Text	= scoreObj.Score.G_UserWealth.ToString();
            this.G_UserEP.Text	= scoreObj.Score.G_UserEP.ToString();
            this.G_UserCP.Text	= scoreObj.Score.G_UserCP.ToString();
            this.R_UserWealth.Text	= scoreObj.Score.R_UserWealth.ToString();
            this.R_UserEP.Text	= scoreObj.Score.R_UserEP.ToString();
            this.R_UserCP.Text	= scoreObj.Score.R_UserCP.ToString();
            this.L_UserWealth.Text	= scoreObj.Score.L_UserWealth.ToString();
            this.L_UserEP.Text	= scoreObj.Score.L_UserEP.ToString();
            this.L_UserCP.Text	= scoreObj.Score.L_UserCP.ToString();
        }

        /// <summary>
        /// Changing the board reloads every box from that board's settings, replacing any unsaved
        /// edits.
        /// </summary>
        private void SForum_SelectedIndexChanged(object Src, EventArgs E)
        {
            GetScore( this.SForum.SelectedValue );
        }

        private void Submit_Click(Object Src, EventArgs E)
        {
            bbsScoreModule scoreObj = new bbsScoreModule( );

            // Picks the module the same way GetScore does, so the save goes to the settings that
            // were shown for the selected board.
            if ( this.SForum.SelectedValue.Length > 0 )
            {
                scoreObj = new bbsScoreModule( int.Parse( this.SForum.SelectedValue ) );
            }
            // int.Parse rejects empty, non-numeric or out-of-range text, for example 3.5 or
            // 99999999999; any one such box leads to the EqualErr message.
            try
            {
                scoreObj.Score.AT_UserWealth	= int.Parse( this.AT_UserWealth.Text );
                scoreObj.Score.AT_UserEP	= int.Parse( this.AT_UserEP.Text );
                scoreObj.Score.AT_UserCP	= int.Parse( this.AT_UserCP.Text );
                scoreObj.Score.AR_UserWealth	= int.Parse( this.AR_UserWealth.Text );
                scoreObj.Score.AR_UserEP	= int.Parse( this.AR_UserEP.Text );
                scoreObj.Score.AR_UserCP	= int.Parse( this.AR_UserCP.Text );
                scoreObj.Score.D_UserWealth	= int.Parse( this.D_UserWealth.Text );
                scoreObj.Score.D_UserEP	= int.Parse( this.D_UserEP.Text );
                scoreObj.Score.D_UserCP	= int.Parse( this.D_UserCP.Text );
                scoreObj.Score.G_UserWealth	= int.Parse( this.G_UserWealth.Text );
                scoreObj.Score.G_UserEP	= int.Parse( this.G_UserEP.Text );
                scoreObj.Score.G_UserCP	= int.Parse( this.G_UserCP.Text );
                scoreObj.Score.R_UserWealth	= int.Parse( this.R_UserWealth.Text );
                scoreObj.Score.R_UserEP	= int.Parse( this.R_UserEP.Text );
                scoreObj.Score.R_UserCP	= int.Parse( this.R_UserCP.Text );
                scoreObj.Score.L_UserWealth	= int.Parse( this.L_UserWealth.Text );
                scoreObj.Score.L_UserEP	= int.Parse( this.L_UserEP.Text );
                scoreObj.Score.L_UserCP	= int.Parse( this.L_UserCP.Text );
            }
            catch
            {
                Global._ERR_Page("<><><>" + this["EqualErr"]);
            }
            // A false result from updateScoreSetting leads to the editErr message.
            if ( !scoreObj.updateScoreSetting() )
            {
                Global._ERR_Page("<><><>" + this["editErr"]);
                return;
            }
            String Name = "";
            // The confirmation names the target: "Default" for the default settings, otherwise the
            // board's title.
            if ( this.SForum.SelectedValue.Length == 0 ) Name = "Default";
            else
            {
                kCode cd = new kCode();
                // Finds the board row by its numeric ID in the cached board table; BoardTitle is
                // passed through kbb_UnHTML before it goes into the message.
                DataRow dRow = kCache.Instance.searchRow( kCache.cacheTable.cacheBoard, int.Parse( this.SForum.SelectedValue ), "", "", false );
                Name = cd.kbb_UnHTML( dRow["BoardTitle"].ToString() );
            }
            // The {0} placeholder in the jsInfo text is replaced by the board name worked out
            // above.
            JsInfo( this[ "jsInfo" ].Replace( "{0}", Name ) );
        }
    }
}
