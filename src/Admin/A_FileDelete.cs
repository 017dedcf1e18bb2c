/*
 * Deletes one uploaded attachment by its numeric ID. OnInit rejects IDs that are not positive
 * integers. Submit_Click looks up the stored file name, deletes the physical file, then in one
 * transaction removes the database row and writes the decremented attachment count to the config
 * table.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using ixdavan.Utility;

namespace ixdavan.Admin
{
	/// <summary>
	/// Summary description for A_FileDelete.
	/// </summary>
	public class A_FileDelete : ixdavan.BaseClasses.A_BASE
	{
		#region 控件

		protected Button Submit = new Button();
		protected ForumInfo FileID = new ForumInfo();
		#endregion
		//事件处理

		#region OnInit

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			this.Submit.Click +=new EventHandler(Submit_Click);
		
			

			if (Global.IsInteger(FileID.DataFormatString) && 
				Convert.ToInt32(FileID.DataFormatString)>0)
			{

			}
			else
				Global._ERR_Page("<><><>"+this["IDErr"] );
		
		}

	
		#endregion

		#region	Submit_Click
		private void Submit_Click(object sender, EventArgs e)
		{
			Sql theSql = SqlProvider.createInstance();

			//删除单个记录
			object[][] theParms;
			theParms  = new object[1][];
			theParms[0] = new object[3]{"@File_ID",(int)SqlType.Int ,FileID.DataFormatString};
			// The same parameter array is reused for the DELETE below; an empty result means no
			// row has this ID.
			string[] ret = theSql.query_single 
				( 
				"SELECT File_Name FROM torralin_UpFile WHERE File_ID=@File_ID" , 
				theParms , 
				"ixdavan_A_FileDelete" );

			if ( ret.Length <=0 )
			{
				Global._ERR_Page("<><><>"+this["IDErr"] );
				return; 
			}

			//删除物理文件

				string strRootDir    =       Config.Instance.Const_String[7];

				// Const_String[7] is joined to the stored name with "/", and this runs before the
				// transaction starts.
				Global.DeleteFile(strRootDir+"/"+ret[0]);
			

			//执行
			theSql.BeginTrans();
			theSql.RedirectPageErr =
				this["deleteErr"].Replace ("{0}"  , FileID.DataFormatString) ;
			theSql.query_none( 
				"DELETE FROM torralin_UpFile WHERE File_ID=@File_ID" , theParms ,
				"ixdavan_UploadDeleteAction" );

			//更新总使用的附件个数
			if ( Config.Instance.Const_Int[13]>0)
			{
				Config.Instance.Const_Int[13] = Config.Instance.Const_Int[13]-1;
			}
			object[][] theParmsite;
			theParmsite  = new object[1][];
			theParmsite[0] = new object[3]{"@Forum_UploadNum",(int)SqlType.Int , 
											  Config.Instance.Const_Int[13]};
			theSql.query_none(
				"UPDATE torralin_Config SET Forum_UploadNum=@Forum_UploadNum" , 
				theParmsite , "ixdavan_A_FileDeleteConstUpdate" );
			theSql.CommitTrans(); 
		
			//Js提示

			JsInfo(
				this["jsInfo"].Replace ("{0}"  , FileID.DataFormatString)
				.Replace ("{1}"  , ret[0] )
				);
		}
		#endregion

	}
}
