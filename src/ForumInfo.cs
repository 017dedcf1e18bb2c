/*
 * Renders forum information either through a template or as plain formatted text. OnInit formats
 * DataFormatString. When DataFormatString1 is set, it is formatted later and picks the template:
 * "1" selects ItemTemplate and any other value selects ItemTemplate1. The chosen template is
 * instantiated in a ForumControlUIContainer that carries DataFormatString and is then data-bound.
 * If the needed templates are absent, the formatted string is written out as a literal instead.
 */
namespace ixdavan {
  using System;
  using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using ixdavan.Utility;
  using ixdavan.BaseClasses;
  using ixdavan.Components;

  [ParseChildren(true)]
	public partial class ForumInfo : ForumControlUI {
		private Control container;
    private ITemplate _oItemTp;		
		private ITemplate _oItemTp1;
    private string _DataFormatString=string.Empty;
    private string _DataFormatString1=string.Empty;

		[TemplateContainer(typeof(ForumControlUIContainer))]
		public ITemplate ItemTemplate {
			get { return _oItemTp; }
			set { _oItemTp=value; }
		}
		[TemplateContainer(typeof(ForumControlUIContainer))]
		public ITemplate ItemTemplate1 {
			get { return _oItemTp1; }
			set { _oItemTp1=value; }
		}
    public string DataFormatString1 {
      get {return _DataFormatString1;}
      set {_DataFormatString1=value;}
    }
    public string DataFormatString {
      get {return _DataFormatString;}
      set {_DataFormatString=value;}
    }
    protected override void OnInit(EventArgs e) {
      base.OnInit(e);
      InitVars();
    }
    public void InitVars() {
      _InitVars(ref _DataFormatString);
    }
    public void InitVars1() {
      _InitVars(ref _DataFormatString1);
    }
    /// <summary>
    /// Both format strings go through the same three steps, so DataFormatString1 is treated exactly
    /// like DataFormatString once InitVars1 runs.
    /// </summary>
    private void _InitVars(ref string strFormat) {
      _InitVars1(ref strFormat);
      IsQueryHandler = true;
      doFormatString(ref strFormat);
    }

		protected override void CreateChildControls() {
			base.CreateChildControls ();
    
			// An empty DataFormatString1 needs only ItemTemplate, while a set one needs both
			// templates. For example, "2" with only ItemTemplate falls through to the literal
			// branch.
			if ((_DataFormatString1.Length==0 && _oItemTp!=null)
				|| (_DataFormatString1.Length > 0 && _oItemTp!=null && _oItemTp1!=null)) {
        container = new ForumControlUIContainer(_DataFormatString);
				if (_DataFormatString1.Length > 0) {
          // DataFormatString1 is formatted before the comparison with "1", so the choice is made
          // on the formatted value, not the raw one.
          InitVars1();
					if (_DataFormatString1=="1") {
            _oItemTp.InstantiateIn(container);
					} else {
            _oItemTp1.InstantiateIn(container);
					}
				} else {
          _oItemTp.InstantiateIn(container);
				}
				Controls.Add(container);
				// Binding runs after the container is added, so expressions inside the
				// instantiated template are evaluated now.
				DataBind();
			} else {
				Controls.Add(new LiteralControl(_DataFormatString));
			}
		}
	}
}
