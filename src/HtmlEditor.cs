/*
 * Hosts several declared editor child controls and shows only the one chosen by EditorMode, hiding
 * the rest. OnInit forces plain-text mode when the browser check fails. InitEditor runs from both
 * OnLoad and CreateChildControls: it hides non-matching children, then syncs content between the
 * shown editor and the Text field. The shown editor also gets a full or lite toolbar depending on
 * UserAllowPostHtml. AppendHtml adds to the same text field, turning line breaks into HTML only
 * while the editor is in HTML form.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;
using System.Globalization;

using ixdavan.BaseClasses;
using ixdavan.Utility;
using ixdavan.Components;

namespace ixdavan
{
    public class HtmlEditor : ForumControlUI
    {
        /// <summary>
        /// Each EMode value is used as an index into editorTypes: FTB 0, FCK 1, SP 2, TEXT 3, which
        /// selects TextBox. Reordering either one breaks the match.
        /// </summary>
        public enum EMode
        {
            FTB=0,FCK=1,SP=2,TEXT=3
        }

        public enum UMode
        {
            /// <summary>
            /// Sent to the FCK editor as its number, 1 or 2, in the UploadType config entry.
            /// </summary>
            FILE=1,FACE=2
        }

        /// <summary>
        /// Starts true and is set false only when InitEditor keeps the plain TextBox, so AppendHtml
        /// behaves differently before and after that point.
        /// </summary>
        private bool _ishtml=true;
        private string _text="";
        private string _toolbar="";
        private string _toolbarlite="";
        private EMode _mode=EMode.SP;
        private UMode _umode=UMode.FILE;

        /// <summary>
        /// 编辑器类型检查
        /// </summary>
        private bool CheckEditorAvailable
        {
            // Returns true for IE on Win32 at 5.5 or later; for example, Major 5 and Minor .5
            // passes, while 5.0 falls through. Otherwise the digits matched by kCode.R_gecko in
            // the user agent are compared with a fixed number. Any exception, such as a null user
            // agent or digits too long for an int, yields false.
            get
            {
                try
                {
                    HttpBrowserCapabilities b=this.Page.Request.Browser;
                    if(b.Browser=="IE" && (b.MajorVersion>=6 || (b.MajorVersion==5 && b.MinorVersion>=.5)) && b.Win32)
                        return true;

                    Match m=kCode.R_gecko.Match(Page.Request.UserAgent);
                    if(m.Success)
                        return int.Parse(m.Value,CultureInfo.InvariantCulture)>=20030210;

                    return false;
                }
                catch {return false;}
            }
        }

        private object ChangeType(object objGet,object objRep)
        {
            if (objGet != null) return objGet;
            return objRep;
        }

        /// <summary>
        /// Full type names compared with GetType().ToString() in InitEditor; their order must
        /// follow the EMode values.
        /// </summary>
        private string[] editorTypes=new string[]{"FreeTextBoxControls.FreeTextBox", "FredCK.FCKeditorV2.FCKeditor", "InnovaStudio.WYSIWYGEditor", "System.Web.UI.WebControls.TextBox"};

        /// <summary>
        /// 初始化编辑器
        /// </summary>
        private void InitEditor()
        {
            // Only direct children are checked. Every child whose type name differs from the
            // selected one is hidden, so several editors can be declared and only one is rendered.
            foreach (Control myc in this.Controls)
            {
                string stype = myc.GetType().ToString();

                if (stype != editorTypes[Convert.ToInt32(_mode)])
                {
                    myc.Visible = false;
                    continue;
                }

                if (myc.GetType().ToString() == "System.Web.UI.WebControls.TextBox")
                {
                    TextBox x = (TextBox)myc;

                    _ishtml = false;

                    // Sync rule: an empty editor receives _text, and a non-empty editor overwrites
                    // _text. For example, Text "abc" with an empty box shows "abc"; a box that
                    // already holds "xyz" sets Text to "xyz".
                    if (x.Text.Length == 0)
                    {
                        x.Text = _text;
                    }
                    else
                    {
                        _text=x.Text;
                    }
                }
                else
                {
                    #region FreeTextBox
                    if (myc.GetType().ToString() == "FreeTextBoxControls.FreeTextBox")
                    {
                        FreeTextBoxControls.FreeTextBox c = (FreeTextBoxControls.FreeTextBox)myc;

                        // When UserAllowPostHtml is false, this editor gets the lite toolbar and
                        // also has its HTML mode disabled.
                        if (UserAllowPostHtml)
                        {
                            c.ToolbarLayout = _toolbar;
                        }
                        else
                        {
                            c.ToolbarLayout = _toolbarlite;

                            c.EnableHtmlMode = false;
                        }
                        if (c.Text.Length == 0)
                        {
                            c.Text = _text;
                        }
                        else
                        {
                            _text=c.Text;
                        }
                    }

                    #endregion

                    #region FCKeditor
                    if (myc.GetType().ToString() == "FredCK.FCKeditorV2.FCKeditor")
                    {
                        FredCK.FCKeditorV2.FCKeditor c = (FredCK.FCKeditorV2.FCKeditor)myc;
                        // ForumID and the numeric upload mode are passed through the editor's
                        // Config collection as strings.
                        c.Config["ForumID"] = ForumID.ToString();
                        c.Config["UploadType"] = Convert.ToInt32(_umode).ToString();

                        if (UserAllowPostHtml)
                        {
                            c.ToolbarSet = _toolbar;
                        }
                        else
                        {
                            c.ToolbarSet = _toolbarlite;
                        }

                        if (c.Value.Length == 0)
                        {
                            c.Value = _text;
                        }
                        else
                        {
                            _text = c.Value;
                        }
                    }
                    #endregion

                    #region WYSIWYGEditor
                    if (myc.GetType().ToString() == "InnovaStudio.WYSIWYGEditor")
                    {
                        InnovaStudio.WYSIWYGEditor c = (InnovaStudio.WYSIWYGEditor)myc;

                        if (UserAllowPostHtml)
                        {
                            c.ButtonFeatures = _toolbar;
                        }
                        else
                        {
                            c.ButtonFeatures = _toolbarlite;
                        }

                        if (c.Content.Length == 0)
                        {
                            c.Content = _text;
                        }
                        else
                        {
                            _text = c.Content;
                        }

                    
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// OnInit
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit (e);

            // OnInit runs before OnLoad and CreateChildControls, so forcing TEXT here decides
            // which child InitEditor keeps and replaces any mode set earlier.
            if(!CheckEditorAvailable)this._mode=EMode.TEXT;
        }
        /// <summary>
        /// 进行页面初始化
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad (e);

            this.InitEditor ();
        }
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // Running InitEditor again is harmless: children are re-hidden and, since the editor
            // now holds the text, it is copied back into _text.
            this.InitEditor();
        }
        public EMode EditorMode 
        {
            get 
            {
                return this._mode;
            }
            set 
            {
                this._mode=value;
            }
        }
        public UMode UploadMode 
        {
            get 
            {
                return this._umode;
            }
            set 
            {
                this._umode=value;
            }
        }
        /// <summary>
        /// The value read here reflects the shown editor's content only after InitEditor has run.
        /// </summary>
        public string Text
        {
            get 
            {
                return this._text ;
            }
            set
            {
                this._text =value;
            }

        }
        public void AppendHtml(string str)
        {
            // Text matching kCode.R_script, or any text while not in HTML form, is appended
            // unchanged; otherwise "a\r\nb" becomes "a<br/>b".
            if(!this._ishtml ||kCode.R_script.IsMatch(str))
            {
                this._text +=str;
            }
            else
            {
                this._text+=str.Replace("\r\n","<br/>");
            }
        }
        public string ToolBar 
        {
            get 
            {
                return _toolbar;
            }
            set 
            {
                this._toolbar=value;
            }
        }
        public string ToolBarLite 
        {
            get 
            {
                return _toolbarlite;
            }
            set 
            {
                this._toolbarlite=value;
            }
        }
        /// <summary>
        /// 标识是否使用编辑器的HTML形式
        /// </summary>
        public bool IsHtml
        {
            // Setting this does not switch editors; only InitEditor and this setter change the
            // flag that AppendHtml reads.
            get
            {return _ishtml;}
            set
            {_ishtml =value;}
        }
    }
}
