/*
 * Writes a standalone XHTML page for a hidden frame. Its script reaches into the parent document
 * to fill or hide the element onlineListString and to flip the text and Hide parameter of
 * onlineListLink. An OnlineList control is built, attached to the control tree and asked for list
 * markup only when Hide is "On"; any other value just hides the list.
 */
using System;
using System.Web;
using ixdavan.Utility;

namespace ixdavan
{
	public partial class Kernel
	{
		/// <summary>
		/// 隐藏框架(hiddenframe)载入在线列表: Hide=On 时把列表放进父页面的 onlineListString 并显示, Hide=Off 时隐藏; 父页面的 onlineListLink 随之切换文字与地址
		/// </summary>
		private void _ModifyPara(int OnlineListID,int DetailTag,bool ShowPopMenu,bool ShowGuest,bool ShowMiniPic,string SmsPage,string UserPage,int ShowMode,string ShowString,string HideString,string Hide,int PageSize,int RowSize,string HRcolor)
		{
			string ListBody = "";
			if (Hide=="On")
			{
				OnlineList _List = new OnlineList();
				_List.Visible = false;
				doAddControl(this,new AddControlEventArgs(_List));//经控件树初始化(语言包节名等)
				//隐藏表格/隐藏列表 按 普通表格/普通列表 生成
				int ListMode = ShowMode==(int)OnlineList.SType.HideTable ? (int)OnlineList.SType.NormalTable : (ShowMode==(int)OnlineList.SType.HideList ? (int)OnlineList.SType.NormalList : ShowMode);
				ListBody = _List.BuildList(OnlineListID,DetailTag,ShowPopMenu,ShowGuest,ShowMiniPic,SmsPage,UserPage,ListMode,PageSize,RowSize,HRcolor);
			}

			// Both lang attributes take the same Skin_CultureInfo value. The script runs in this
			// frame and addresses the parent page by element id.
			HttpContext.Current.Response.Write(
				"\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Strict//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd\">\r\n"+
				"<html xmlns=\"http://www.w3.org/1999/xhtml\" xml:lang=\""+kItem.getValue(kItem.cacheItem.Skin_CultureInfo).ToString()+"\" lang=\""+kItem.getValue(kItem.cacheItem.Skin_CultureInfo).ToString()+"\">\r\n"+
				"<head>\r\n"+
				"<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />\r\n"+
				"</head>\r\n"+
				"<body>\r\n"+
				"\r\n<script type=\"text/javascript\">\r\n<!--\r\n"+
				"var List=parent.document.getElementById('onlineListString');\r\n"+
				"var Link=parent.document.getElementById('onlineListLink');\r\n");
			// The link's href swaps between Hide=On and Hide=Off, so the next click asks for the
			// opposite state. The list body and link texts go through JavaScriptStringEncode
			// because they sit inside single-quoted script strings.
			if (Hide=="On")
			{
				HttpContext.Current.Response.Write(
					"List.innerHTML='"+HttpUtility.JavaScriptStringEncode(ListBody)+"';\r\n"+
					"List.style.display='';\r\n"+
					"if(Link){\r\n"+
					"Link.innerHTML='"+HttpUtility.JavaScriptStringEncode(HideString)+"';\r\n"+
					"Link.href=Link.href.replace('Hide=On','Hide=Off');\r\n"+
					"}\r\n");
			}
			else
			{
				HttpContext.Current.Response.Write(
					"List.style.display='none';\r\n"+
					"if(Link){\r\n"+
					"Link.innerHTML='"+HttpUtility.JavaScriptStringEncode(ShowString)+"';\r\n"+
					"Link.href=Link.href.replace('Hide=Off','Hide=On');\r\n"+
					"}\r\n");
			}
			HttpContext.Current.Response.Write("//-->\r\n</script>\r\n\r\n</body>\r\n</html>\r\n");
			kItem.setValue(kItem.cacheItem.Cache_FLAG,true);
		}
	}
}
