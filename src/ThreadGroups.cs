/*
 * Holds display settings for a thread list control and builds the control from a template. Each
 * string setting is one slot of the texts array and each boolean is one slot of flags. The
 * properties are therefore thin index accessors, and CreateChildControls can pass every text to
 * doFormatString in one call. The template is loaded only for a positive ForumID, and its path is
 * read from slot 12 after formatting.
 */
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using ixdavan.Utility;
using ixdavan.BaseClasses;
using ixdavan.FunctionModules;

namespace ixdavan
{
	public partial class ThreadGroups : PageControl
	{
		#region Const

		/// <summary>
		/// Slots 0 to 11 and 25 to 32 hold the ThreadPic, TreeNode and ThreadLastPic values. Slot
		/// 12 holds the template path, 13 to 16 the target pages, 17 to 19 and 22 link CSS classes,
		/// 20, 21 and 23 the page-link settings, and 24 the QRBlank value. The defaults shown apply
		/// until a property sets the slot.
		/// </summary>
		string[] texts=new string[33]{
									"",					//0
									"",					//1
									"",					//2
									"",					//3
									"",					//4
									"",					//5
									"",					//6
									"",					//7
									"",					//8
									"",					//9
									"",					//10
									"",					//11
									"",					//12
									"forum",			//13
									"user",				//14
									"sms",				//15
									"thread",			//16
									"",					//17
									"",					//18
									"",					//19
									"",					//20
									"{0}",				//21
									"",					//22
									" ",				//23
									"6",				//24
									"",					//25
									"",					//26
									"",					//27
									"",					//28
									"",					//29
									"",					//30
									"",					//31
									""					//32
								 };
		/// <summary>
		/// Slot 0 is ShowPopMenu, 1 ShowTreeNode, 2 listTopAll, 3 listTop and 4 listNormal; all
		/// start true.
		/// </summary>
		bool[] flags=new bool[5]{true,true,true,true,true};
		StringBuilder builder=new StringBuilder();
		#endregion

		#region Property
		public bool ShowPopMenu
		{
			get
			{
				return flags[0];
			}
			set
			{
				flags[0]=value;
			}
		}

		public bool ShowTreeNode
		{
			get
			{
				return flags[1];
			}
			set
			{
				flags[1]=value;
			}
		}
		
		public string ThreadPic_Top
		{
			get
			{
				return texts[0];
			}
			set
			{
				texts[0]=value;
			}
		}
		/// <summary>
		/// Each _New picture sits at slot 25 or above, apart from its plain counterpart: Top uses 0
		/// and 25, TopPart 1 and 26, TopAll 2 and 27, Vote 7 and 28, Fav 8 and 29, Lock 9 and 30.
		/// </summary>
		public string ThreadPic_Top_New
		{
			get
			{
				return texts[25];
			}
			set
			{
				texts[25]=value;
			}
		}
		
		public string ThreadPic_TopPart
		{
			get
			{
				return texts[1];
			}
			set
			{
				texts[1]=value;
			}
		}
		public string ThreadPic_TopPart_New
		{
			get
			{
				return texts[26];
			}
			set
			{
				texts[26]=value;
			}
		}
		
		public string ThreadPic_TopAll
		{
			get
			{
				return texts[2];
			}
			set
			{
				texts[2]=value;
			}
		}
		public string ThreadPic_TopAll_New
		{
			get
			{
				return texts[27];
			}
			set
			{
				texts[27]=value;
			}
		}
		
		public string ThreadPic_New
		{
			get
			{
				return texts[5];
			}
			set
			{
				texts[5]=value;
			}
		}
		public string ThreadPic_NoNew
		{
			get
			{
				return texts[6];
			}
			set
			{
				texts[6]=value;
			}
		}
		/// <summary>
		/// The hot pictures use slots 3 and 4, before the plain New and NoNew pictures in slots 5
		/// and 6.
		/// </summary>
		public string ThreadPic_New_Hot
		{
			get
			{
				return texts[3];
			}
			set
			{
				texts[3]=value;
			}
		}
		public string ThreadPic_NoNew_Hot
		{
			get
			{
				return texts[4];
			}
			set
			{
				texts[4]=value;
			}
		}
		
		public string ThreadPic_Fav
		{
			get
			{
				return texts[8];
			}
			set
			{
				texts[8]=value;
			}
		}
		public string ThreadPic_Fav_New
		{
			get
			{
				return texts[29];
			}
			set
			{
				texts[29]=value;
			}
		}
		
		public string ThreadPic_Vote
		{
			get
			{
				return texts[7];
			}
			set
			{
				texts[7]=value;
			}
		}
		public string ThreadPic_Vote_New
		{
			get
			{
				return texts[28];
			}
			set
			{
				texts[28]=value;
			}
		}
		
		public string ThreadPic_Lock
		{
			get
			{
				return texts[9];
			}
			set
			{
				texts[9]=value;
			}
		}
		public string ThreadPic_Lock_New
		{
			get
			{
				return texts[30];
			}
			set
			{
				texts[30]=value;
			}
		}

		/// <summary>
		/// Template is slot 12, the path that CreateChildControls loads after formatting.
		/// </summary>
		public string Template
		{
			get
			{
				return texts[12];
			}
			set
			{
				texts[12]=value;
			}
		}
		public string ForumPage
		{
			get
			{
				return texts[13];
			}
			set
			{
				texts[13]=value;
			}
		}
		public string UserPage
		{
			get
			{
				return texts[14];
			}
			set
			{
				texts[14]=value;
			}
		}
		public string ThreadPage
		{
			get
			{
				return texts[16];
			}
			set
			{
				texts[16]=value;
			}
		}
		/// <summary>
		/// SmsPage is slot 15 and ThreadPage is slot 16, the reverse of the order in which their
		/// properties appear here.
		/// </summary>
		public string SmsPage
		{
			get
			{
				return texts[15];
			}
			set
			{
				texts[15]=value;
			}
		}
		public string ThreadLinkCss
		{
			get
			{
				return texts[17];
			}
			set
			{
				texts[17]=value;
			}
		}
		public string AuthorLinkCss
		{
			get
			{
				return texts[18];
			}
			set
			{
				texts[18]=value;
			}
		}
		public string LastauthorLinkCss
		{
			get
			{
				return texts[19];
			}
			set
			{
				texts[19]=value;
			}
		}

		public string ThreadPage_FormatString
		{
			get
			{
				return texts[20];
			}
			set
			{
				texts[20]=value;
			}
		}
		/// <summary>
		/// Defaults to "{0}", a single .NET composite format item.
		/// </summary>
		public string ThreadPage_FormatPage
		{
			get
			{
				return texts[21];
			}
			set
			{
				texts[21]=value;
			}
		}
		public string ThreadPage_LinkCss
		{
			get
			{
				return texts[22];
			}
			set
			{
				texts[22]=value;
			}
		}
		public string ThreadPage_SplitString
		{
			get
			{
				return texts[23];
			}
			set
			{
				texts[23]=value;
			}
		}
		
		public string TreeNode_Plus
		{
			get
			{
				return texts[10];
			}
			set
			{
				texts[10]=value;
			}
		}
		public string TreeNode_Nofollow
		{
			get
			{
				return texts[11];
			}
			set
			{
				texts[11]=value;
			}
		}
		
		public string ThreadLastPic_New
		{
			get
			{
				return texts[31];
			}
			set
			{
				texts[31]=value;
			}
		}
		public string ThreadLastPic_NoNew
		{
			get
			{
				return texts[32];
			}
			set
			{
				texts[32]=value;
			}
		}
		
		public bool listTopAll
		{
			get
			{
				return flags[2];
			}
			set
			{
				flags[2]=value;
			}
		}
		public bool listTop
		{
			get
			{
				return flags[3];
			}
			set
			{
				flags[3]=value;
			}
		}
		public bool listNormal
		{
			get
			{
				return flags[4];
			}
			set
			{
				flags[4]=value;
			}
		}
		
		/// <summary>
		/// Write-only; the number is stored as text in slot 24, so it is formatted along with the
		/// other strings.
		/// </summary>
		public int QRBlank
		{
			set
			{
				texts[24]=value.ToString();
			}
		}
		#endregion

		#region CreateChildControl
		protected override void CreateChildControls()
		{
			// Child controls, including the base ones, are created only for a positive ForumID.
			if( this.ForumID>0)
			{
				base.CreateChildControls();

				// Formatting changes the whole array in place before slot 12 is read, so the
				// loaded template path is the formatted one.
				doFormatString( ref texts );
				string cls=texts[12];

				var C=ControlLoader.LoadControl( cls, this.Page );
				BindTemplate( C );

				Controls.Add( C );
			}
			else if( ClassID == 0 )
			{
				// Without a positive ForumID, the error page is shown only when ClassID is zero;
				// otherwise no child control is added.
				Global._ERR_Page( "<><><>" + this["IDErr"] );
			}
		}
		#endregion
	}
}
