/*
 * A Repeater that lays bound data items out in rows of SplitPerLine columns and inserts header or
 * trailer markup at items whose fields match rules parsed from CustomContent. OnDataBinding
 * records the item count and parses the rules. OnItemCreated then runs once per data item, in
 * order, to count items, insert literal controls and pad rows with FillContent through
 * FillFromIndex. The fInt counters are shared by all these calls, so they assume one binding
 * followed by items created in sequence.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ixdavan {
	public class RepeaterPlus : Repeater {
		/// <summary>
		/// Parsed group rules, each laid out as fields, values, modes, once only, before the item,
		/// allowed at the first item, allowed at the last item, markup, already inserted.
		/// </summary>
		private object[][] ARepItems = new object[][] {};
		private string[] fStr = new string[] { "", "", "", "", "", "" };
		/// <summary>
		/// Slots: 0 items created, 1 items in the current row, 2 total item count, 3 columns per
		/// row, 4 fill offset for the first trailer, 5 fill offset for headers, 6 fill offset after
		/// the last item.
		/// </summary>
		private int[] fInt = new int[] { 0, 0, 0, 0, 1, -1, 0 };

		protected override void	OnInit(EventArgs e){
			base.OnInit(e);
			new BaseClasses.ForumControlUI().doFormatString(ref fStr);
		}

		//进行分组的初始化工作
		protected override void	OnDataBinding(EventArgs e){
			int i;

			fInt[0] = 0;
			fInt[1] = 0;

			fInt[2] = 0;
			if(DataSource != null){
				Type type = DataSource.GetType();
				string TypeStr = type.ToString();
				// Type names are matched exactly, so subclasses fall to the default branch, and a
				// source without a readable int Count property leaves the count at 0.
				switch(TypeStr){
					case "System.Data.DataTable":
						fInt[2]=((DataTable)DataSource).Rows.Count;
						break;
					case "System.Data.DataView":
						fInt[2]=((DataView)DataSource).Count;
						break;
					case "System.Collections.ArrayList":
						fInt[2]=((ArrayList)DataSource).Count;
						break;
					default:
						if(type.BaseType.ToString()=="System.Collections.ArrayList"){
							fInt[2]=((ArrayList)DataSource).Count;
						}else{
							try{
								fInt[2]=(int)type.InvokeMember("Count",System.Reflection.BindingFlags.GetProperty,null,DataSource,null);
							}catch{}
						}
						break;
				}
			}

			/// 数据设定  Start
			/// 分组设定
			/// 分组项设定
			if(fStr[5].Trim().Length>0){
				// Groups are split on the long separator and each group on the shorter one; a
				// group needs at least eight parts, and Boolean.Parse throws unless parts 3 to 6
				// read True or False.
				string[] ListItems = Utility.Global.SplitByString(fStr[5].Trim(),"<><><><><><>");
				ARepItems = new object[ListItems.Length][];
				for(i=0;i<ListItems.Length;i++){
					string[] RepItem = Utility.Global.SplitByString(ListItems[i].Trim(),"<><><>");

					object[] objRepItem = new object[9];
					objRepItem[0] = Utility.Global.SplitByString(RepItem[0],"|||");		//分组字段
					objRepItem[1] = Utility.Global.SplitByString(RepItem[1],"|||");
					objRepItem[2] = Utility.Global.SplitByString(RepItem[2],"|||");
					objRepItem[3] = Boolean.Parse(RepItem[3]);			//是否只添入一次
					objRepItem[4] = Boolean.Parse(RepItem[4]);			//内容是否添在项前
					objRepItem[5] = Boolean.Parse(RepItem[5]);
					objRepItem[6] = Boolean.Parse(RepItem[6]);
					objRepItem[7] = RepItem[7];		//添入内容
					objRepItem[8] = false;			//是否已添入

					ARepItems[i] = objRepItem;
				}
			}
			/// 数据设定  End

			base.OnDataBinding(e);
		}

		protected override void OnItemCreated(RepeaterItemEventArgs e){
			base.OnItemCreated(e);
			//页眉、页脚、分隔项不参与分组与计数
			if(e.Item.ItemType!=ListItemType.Item && e.Item.ItemType!=ListItemType.AlternatingItem) return;

			int i;
			bool b;

			// Every value of a rule must match its field under the mode at the same index, so
			// Fields and Modes need at least as many entries as Values.
			for(i=0;i<ARepItems.Length && e.Item.DataItem!=null;i++){	//由视图状态重建的项没有数据
				string[] Fields = (string[])ARepItems[i][0];
				string[] Values = (string[])ARepItems[i][1];
				string[] Modes = (string[])ARepItems[i][2];
				b = true;
				for(int j=0;j<Values.Length;j++){
					if(!Utility.Global.Compare(Values[j],
						DataBinder.Eval(e.Item.DataItem,Fields[j]).ToString(),
						Modes[j]
						)
					){
						b=false;
						break;
					}
				}
				if(!b) continue;

				if((bool)ARepItems[i][4]){
					if(!(fInt[0]!=0 && (bool)ARepItems[i][8])){
						fInt[5] = 0;
					}
				}else if(fInt[0]+1 == fInt[2] && (bool)ARepItems[i][6]){
					fInt[6] = -1;
				}

				// Once-only rules stop here after their first insertion, but the offset updates
				// above still apply.
				if((bool)ARepItems[i][3] && (bool)ARepItems[i][8]) continue;

				if((bool)ARepItems[i][4]){
					//添入一个头
					if(fInt[0]>0 || (bool)ARepItems[i][5]){
						// Before a header, the current row is padded: with 4 columns, 3 items in
						// the row and offset 0, one FillContent precedes the markup.
						e.Item.Controls.AddAt(0,new LiteralControl( FillFromIndex(fInt[5]) + ARepItems[i][7].ToString() ));
						fInt[5] = 0;
					}
				}else{
					//添入一个尾
					if(fInt[0]+1 != fInt[2] || (bool)ARepItems[i][6]){
						// fInt[1] does not yet include this item, so the first trailer subtracts
						// offset 1: 4 columns and 2 earlier items give 4-2-1 = 1 filler.
						e.Item.Controls.Add(new LiteralControl( FillFromIndex(fInt[4]) + ARepItems[i][7].ToString() ));
						fInt[4] = 0;
					}
				}

				ARepItems[i][8] = true;
				// A header or trailer starts a new row count.
				fInt[1] = 0;
			}

			fInt[0]++;
			fInt[1]++;
			// After the last item only the closing fill is added, never SplitContent; when the
			// count is 0 this never fires.
			if(fInt[0] == fInt[2]){
				e.Item.Controls.Add(new LiteralControl(FillFromIndex(fInt[6])));
				return;
			}
			// With SplitPerLine at 0 the row count, at least 1 here, never matches, so no split is
			// written.
			if(fInt[1] == fInt[3]){
				e.Item.Controls.Add(new LiteralControl(fStr[0]));
				fInt[1] = 0;
			}
		}

		private string FillFromIndex(int i){
			if(fStr[1].Length > 0){
				StringBuilder sb = new StringBuilder();
				// Writes FillContent once per empty column; a zero or negative count writes
				// nothing.
				for(int j=0;j<fInt[3] - fInt[1] - i;j++)
					sb.Append(fStr[1]);
				return sb.ToString();
			}
			return "";
		}

		protected override void Render(HtmlTextWriter writer){
			// fInt[2] is set only in OnDataBinding, so on a request that does not bind it is 0 and
			// BlankContent is written instead of the header and footer.
			if(fStr[3].Length > 0 && fInt[2] > 0)
				writer.Write(fStr[3]);

			base.Render(writer);
			if(fStr[4].Length > 0 && fInt[2] > 0)
				writer.Write(fStr[4]);
			if(fStr[2].Length > 0 && fInt[2] == 0)
				writer.Write(fStr[2]);
		}

		/// <summary>
		/// 显示栏目的列数
		/// </summary>
		public int SplitPerLine{
			set{ fInt[3] = value; }
			get{ return fInt[3]; }
		}
		public string SplitContent{
			set{ fStr[0] = value; }
			get{ return fStr[0]; }
		}
		public string FillContent{
			set{ fStr[1] = value; }
			get{ return fStr[1]; }
		}
		public string BlankContent{
			set{ fStr[2] = value; }
			get{ return fStr[2]; }
		}
		public string HeaderContent{
			set{ fStr[3] = value; }
			get{ return fStr[3]; }
		}
		public string FooterContent{
			set{ fStr[4] = value; }
			get{ return fStr[4]; }
		}
		public string CustomContent{
			set{ fStr[5] = value; }
			get{ return fStr[5]; }
		}
	}
}
