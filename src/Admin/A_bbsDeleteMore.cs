/*
 * Handles a batch delete request. It reads a '$'-separated DeleteMeta value, builds one bbsSingle
 * per piece into a bbsDeleteModule and deletes them. It then sorts the ids by each item's result.
 * If any item failed, an error page lists the successes, the failures and the reasons; otherwise a
 * script message reports the deleted ids.
 */
using System;
using System.Web;
using ixdavan.FunctionModules;
using ixdavan.Utility;
using ixdavan.Components;


namespace ixdavan.Admin
{
	public class A_bbsDeleteMore : ixdavan.BaseClasses.BASE
	{
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Nothing happens without DeleteMeta; when both are sent, the query string value is
			// used.
			if(HttpContext.Current.Request.QueryString["DeleteMeta"]!=null || HttpContext.Current.Request.Form["DeleteMeta"]!=null)
			{
				bbsDeleteModule bm=new bbsDeleteModule();

				try
				{
					string DeleteMeta = 
						((HttpContext.Current.Request.QueryString["DeleteMeta"]!=null)? 
							HttpContext.Current.Request.QueryString["DeleteMeta"].Trim():
							((HttpContext.Current.Request.Form["DeleteMeta"]!=null)?HttpContext.Current.Request.Form["DeleteMeta"].Trim():""));
					// "a$b" yields two items; an empty value still yields one empty item.
					string[] metaList=DeleteMeta.Split(new char[]{'$'});
					for(int i=0;i<metaList.Length;i++)
					{
						string Meta=metaList[i];
						bbsSingle c=new bbsSingle(Meta);
						bm.Add(c);
					}
				}
				catch
				{
					Global._ERR_Page("<><><>"+this["parseErr"]);
				}

				bm.Delete(); //删除

				string RightList="";
				string DelString="";
				string ErrList="";

				for(int i=0;i<bm.List.Count;i++)
				{
					bbsSingle c=(bbsSingle) bm.List[i];
					// Ids are HTML-encoded because they are placed into page text.
					string id=HttpUtility.HtmlEncode(Convert.ToString(c.bbsID));
					
					switch (c._result)
					{
						case ixdavan.Components.bbsSingle.actionResult.ErrID:
							ErrList+=id+",";
							DelString+=id+"-"+this["ErrID"]+"<br />";
							break;
						case ixdavan.Components.bbsSingle.actionResult.ErrLock:
							ErrList+=id+",";
							DelString+=id+"-"+this["ErrLock"]+"<br />";
							break;
						case ixdavan.Components.bbsSingle.actionResult.ErrOther:
							ErrList+=id+",";
							DelString+=id+"-"+this["ErrOther"]+"<br />";
							break;
						case ixdavan.Components.bbsSingle.actionResult.ErrUA:
							ErrList+=id+",";
							DelString+=id+"-"+this["ErrUA"]+"<br />";
							break;
						case ixdavan.Components.bbsSingle.actionResult.Success:
							RightList+=id+",";
							break;
						default:
							break;
					}
				}

				if(ErrList.Length>0)
				{
					// Drops the trailing comma, so "3,7," becomes "3,7".
					ErrList=ErrList.Substring(0,ErrList.Length-1);
				}

				if(DelString.Length>0)
				{
					// Removes the trailing "<br />", which is six characters long.
					DelString=DelString.Substring(0,DelString.Length-6);
				}

				if(RightList.Length>0)
				{
					RightList=RightList.Substring(0,RightList.Length-1);
				}

				// One failed item is enough to show the error page, with {0}, {1} and {2} replaced
				// by the successful ids, the failed ids and the reasons.
				if(ErrList.Length>0)
				{
					Global._ERR_Page("<><><>"+this["deleteErr"].Replace("{0}",RightList).Replace("{1}",ErrList).Replace("{2}",DelString));
					return ;
				}

				JsInfo(this["jsInfo"].Replace("{0}",RightList));
			}
		}



	}
}
