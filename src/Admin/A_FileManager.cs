/*
 * Performs folder and file operations relative to a current web directory and a current file, both
 * read from the dirnowvar and filenowvar request values. Operations start either from button
 * clicks or, through JobExecute during OnInit, from the "job" query value. Each handler sets bErr
 * on failure and otherwise calls RefreshDir, which emits script asking the client to reload the
 * tree node for strDIR. In OnPreRender, sPrintRefreshDir then writes either the updated directory
 * and file back into the page or a joberror call naming the job.
 */
using System;
using System.Web;
using System.Text;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;

using ixdavan.Utility;

namespace ixdavan.Admin
{
	/// <summary>
	/// Summary description for A_FileManager.
	/// </summary>
	public class A_FileManager : ixdavan.BaseClasses.A_BASE
	{

		#region 控件
		/// <summary>
		/// Current folder as a web path such as "/upload"; handlers may move it to a parent so the
		/// refresh targets the right node.
		/// </summary>
		private string strDIR= string.Empty;
		private string strFILE= string.Empty;
		/// <summary>
		/// Set by any failed handler; in sPrintRefreshDir it decides whether the current paths are
		/// echoed or joberror is called.
		/// </summary>
		private bool bErr = false;
		/// <summary>
		/// When true, alerts are skipped and script is written raw with Response.Write instead of
		/// as registered startup blocks.
		/// </summary>
		private bool bAjax = false;
		protected TextBox Tool_Dir = new TextBox();
		protected Button Tool_CreateDir = new System.Web.UI.WebControls.Button();
		protected Button Tool_DeleteDir = new Button();
		protected Button Tool_UploadFile = new Button();
		protected System.Web.UI.HtmlControls.HtmlInputFile Tool_UpFile = new HtmlInputFile();
		protected Button Tool_DeleteFile = new Button();
		
		protected Literal Tool_LbNowDir = new Literal();
		protected Literal Tool_LbNowFile = new Literal();
		protected CheckBox Tool_RarAutoExtract = new CheckBox();
		
		protected Button Tool_BackupFile = new Button();
		protected Button Tool_CompressFile = new Button();
		protected Button Tool_ExtractFile = new Button();
		
		protected Button Tool_CompressDir = new Button();
		protected Button Tool_CreateFile = new Button();
		
		protected TextBox Tool_NewFile = new TextBox();
		#endregion

		#region OnInit
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			//当前目录与文件
			strDIR = (Request["dirnowvar"] != null) ? Request["dirnowvar"].Trim() : "";
			strFILE = (Request["filenowvar"] != null) ? Request["filenowvar"].Trim() : "";

			Tool_CreateDir.Click += new EventHandler(subCreateDir);
			Tool_DeleteDir.Click += new EventHandler(subDeleteDir);
			Tool_UploadFile.Click += new EventHandler(subUploadFile);
			Tool_DeleteFile.Click += new EventHandler(subDeleteFile);
			Tool_BackupFile.Click += new EventHandler(subBackupFile);
			Tool_CreateFile.Click += new EventHandler(subCreateFile);

			// Runs in OnInit, so a query job executes before any posted button event.
			JobExecute();
		}
		#endregion
		//事件处理

		#region directory
		//*****************************    
		//创建一个文件夹                subCreateDir    
		//*****************************    
		private void subCreateDir(Object sender, EventArgs e)
		{
			// The text box takes precedence over the "newdir" query value; if both are empty the
			// result is "", which leads to the Dir_Null path.
			string strDir = (Tool_Dir.Text.Trim().Length>0)
				? Tool_Dir.Text.Trim():
				((Request.QueryString["newdir"] != null
				&& Request.QueryString["newdir"].Trim().Length>0 )
				? Request.QueryString["newdir"].Trim():"");

			if (strDir.Length==0)
			{
				if (!bAjax)
				{
					JsInfo(this["Dir_Null"]);
				}
				bErr = true;
				return;
			}

			try
			{
				// With strDIR "/upload" and the name "img" this gives "/upload/img"; with an empty
				// strDIR it is just the name.
				string strNow =  (strDIR.Length>0?strDIR+"/":"") + strDir; //路径

				//创建路径
				string strPath = Server.MapPath(strNow);
				if (!Directory.Exists(strPath) )
				{
					Directory.CreateDirectory(strPath);
				}

				//清除
				Tool_Dir.Text="";
			}
			catch
			{
				// Any exception, including one from MapPath, sets bErr without a message, and no
				// refresh follows.
				bErr = true;
				return;
			}
			RefreshDir(); 
		}

		//*****************************    
		//删除一个文件夹                subDeleteDir    
		//*****************************    
		private void subDeleteDir(Object sender, EventArgs e)
		{
			//删除指定文件夹

			if (
				strDIR!=null && 
				strDIR.Length>0 
				)
			{
			}
			else
			{
				//禁止删除根目录
				if (!bAjax)
				{
					// An empty strDIR stands for the root, which this handler refuses to delete.
					JsInfo(this["Root_Err"]);
				}
				bErr = true;
				return;

			}

			try
			{
			
				HttpServerUtility Server=Context.Server;

			
				// Deletion is recursive, and a folder that is already gone still counts as
				// success. Afterwards strDIR moves to its parent: "/upload/img" becomes "/upload"
				// and "/upload" becomes "". A value with no "/" makes Substring throw into the
				// catch.
				if( Directory.Exists(Server.MapPath(strDIR)) )
				{
				
					//删除目录
					Directory.Delete(Server.MapPath(strDIR), true); 
				}
				//改变当前路径至上层目录

				strDIR = strDIR.Substring(0, strDIR.LastIndexOf("/"));
			}
			catch
			{
				bErr = true;
				return;
			}
			RefreshDir(); 
		}
		#endregion

		#region file
		//*****************************    
		//上传文件                subUploadFile    
		//*****************************  
		private void subUploadFile(Object sender, EventArgs e)
		{
		//上传文件
			string filename=string.Empty;
			string fileNameL=string.Empty;
			try

			{
				// With no posted file, Request.Files[0] throws and the catch reports Upload_Err.
				filename = Request.Files[0].FileName;
					
				// Keeps only the part after the last backslash, otherwise after the last "/", so
				// "C:\docs\a.txt" becomes "a.txt".
				if (filename.IndexOf("\\")!=-1)
				{
					filename = filename.Substring(filename.LastIndexOf("\\")+1);
				}
				else
				{
					filename = filename.Substring(filename.LastIndexOf("/")+1);
				}
				
				fileNameL = Server.MapPath(strDIR +"/" +filename);
			
			
				Request.Files[0].SaveAs(fileNameL);
			}
			catch
			{
				if ( !bAjax )
				{
					JsInfo (this["Upload_Err"]);
				}
				bErr = true;
				return;
			}

			//压缩包自动解压
			Tool_RarAutoExtract.Checked = false;

			RefreshDir (); 
		}

		//*****************************    
		//删除文件                subDeleteFile    
		//*****************************    
		private void subDeleteFile(Object sender, EventArgs e)
		{
			//删除指定文件
			if (
				strFILE!=null &&
				strFILE.Length>0  
				)
			{
			
			}
			else
			{
				if (!bAjax)
				{
					JsInfo(this["File_Null"]);
				}
			
				bErr = true;
				return;
			}



			try
			{
				string filename;
				HttpServerUtility Server=Context.Server;

				//改变当前路径至上层目录

				strDIR = strFILE.Substring(0, strFILE.LastIndexOf("/"));

				// strDIR now holds the folder of strFILE ("/a/b.txt" gives "/a"), so RefreshDir
				// reloads that node; a file that no longer exists is skipped silently.
				filename =Server.MapPath(strFILE );

				if (File.Exists(filename))
				{
				
					//删除文件
					File.Delete(filename);
				}
			}
			catch
			{
				bErr = true;
				return;
			}
			RefreshDir(); 
		}


		//*****************************    
		//备份一个文件                subBackupFile     
		//*****************************    
		private void subBackupFile(Object sender, EventArgs e)
		{
			//备份指定文件
			
			try
			{
				HttpServerUtility Server=Context.Server;

				string strFileSource = Server.MapPath(strFILE)  ;
				string strFileTarget = Server.MapPath(strFILE+".bak")  ;
				// "/a/b.txt" is copied to "/a/b.txt.bak"; File.Copy does not overwrite, so an
				// existing backup throws and sets bErr.
				File.Copy(strFileSource, strFileTarget);
				

				//改变当前路径至备份文件
				strDIR = strFILE.Substring(0, strFILE.LastIndexOf("/"));
			}
			catch
			{
				bErr = true;
				return;
			}
			RefreshDir(); 
		}
		#endregion

		#region zip
		//*****************************    
		//压缩一个文件                subCompressFile      
		//*****************************    
		private void subCompressFile(Object sender, EventArgs e)
		{
			// Only refreshes the tree node for strDIR.
			RefreshDir(); 
		}

		//*****************************    
		//解压一个文件                subExtractFile    
		//*****************************    
		private void subExtractFile(Object sender, EventArgs e)
		{
			RefreshDir(); 
		}

		//*****************************    
		//压缩一个文件夹                subCompressDir     
		//*****************************    
		private void subCompressDir(Object sender, EventArgs e)
		{
			RefreshDir(); 
		}
		#endregion

		#region data

		//*****************************    
		//创建新的文件                subCreateFile    
		//*****************************    
		private void subCreateFile(Object sender, EventArgs e)
		{

			//向指定文件添加字符串
			try
			{
				// Same precedence as folder creation: the text box first, then the "newfile" query
				// value.
				string strFile = (Tool_NewFile.Text.Trim().Length>0)
					? Tool_NewFile.Text.Trim():
					((Request.QueryString["newfile"] != null
					&& Request.QueryString["newfile"].Trim().Length>0 )
					? Request.QueryString["newfile"].Trim():"");

				// An existing file is left untouched; otherwise an empty UTF-8 file is created in
				// strDIR.
				if (!File.Exists(Server.MapPath(strDIR +"/" +strFile)))
				{
					StreamWriter sw = new StreamWriter(Server.MapPath(strDIR +"/" +strFile),false,System.Text.Encoding.UTF8);
					sw.Write("");
					sw.Close();

				}
				
			}
			catch
			{
				bErr = true;
				return;
			}
			RefreshDir(); 
		}
		#endregion

		#region ajax

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// Runs after all job and click handlers, so bErr, strDIR and strFILE hold their final
			// values.
			sPrintRefreshDir();
	
		}

		//*****************************    
		//打印刷新文件                sPrintRefreshDir    
		//*****************************    
		private void sPrintRefreshDir()
		{
		
			if (!bErr)
			{
				string[] jsString = new string[9];

				jsString[0] = @"
<script language=""javascript"">
<!--
try{
//dir
document.getElementById('dirnow').innerHTML = '";

				// The visible label is HTML-encoded and then JavaScript-encoded, while the hidden
				// value at index 3 is only JavaScript-encoded so it posts back unchanged.
				jsString[1] =HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(strDIR)) ;


				jsString[2] = @"';
document.getElementById('dirnowvar').value = '";
			
				jsString[3] =HttpUtility.JavaScriptStringEncode(strDIR) ;

				jsString[4] = @"';
//file
document.getElementById('filenow').innerHTML = '";

				jsString[5] =HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(strFILE)) ;

				jsString[6] = @"';
document.getElementById('filenowvar').value = '";
			
				jsString[7] =HttpUtility.JavaScriptStringEncode(strFILE) ;


				jsString[8] = @"';
}catch(e){}
//-->
</script>
"; 
				// Registered under the key "rebuild", so it is emitted once per page.
				Page.RegisterStartupScript("rebuild", string.Concat(jsString));
			}
			else if (!bAjax)
			{
				string[] jsString = new string[5];

				jsString[0] = @"
<script language=""javascript"">
<!--
try{
joberror(";
				// With no job value the argument is empty, which produces joberror(); the call is
				// tried on the page and on its parent.
				jsString[1] = 
					(Request.QueryString["job"] != null && Request.QueryString["job"].Length>0 ) ? "'"+ HttpUtility.JavaScriptStringEncode(Request.QueryString["job"])+"'":"";
				jsString[2] = @");
}catch(e){}
try{
parent.joberror(";
				jsString[3] = 
					(Request.QueryString["job"] != null && Request.QueryString["job"].Length>0 ) ? "'"+ HttpUtility.JavaScriptStringEncode(Request.QueryString["job"])+"'":"";
				jsString[4] = @");
}catch(e){}
//-->
</script>
";
				// Writing during PreRender places this script ahead of the rendered page markup.
				Response.Write(string.Concat(jsString));
			}
			else
			{
				// In AJAX mode the same calls are written without a script element.
				string[] jsString = new string[5];

				jsString[0] = @"
try{
joberror(";
				jsString[1] = 
					(Request.QueryString["job"] != null && Request.QueryString["job"].Length>0 ) ? "'"+ HttpUtility.JavaScriptStringEncode(Request.QueryString["job"])+"'":"";
				jsString[2] = @");
}catch(e){}
try{
parent.joberror(";
				jsString[3] = 
					(Request.QueryString["job"] != null && Request.QueryString["job"].Length>0 ) ? "'"+ HttpUtility.JavaScriptStringEncode(Request.QueryString["job"])+"'":"";
				jsString[4] = @");
}catch(e){}
";
				Response.Write(string.Concat(jsString));
			}
		}

		//*****************************    
		//刷新文件                RefreshDir    
		//*****************************    
		private void RefreshDir()
		{

			// Root "/" becomes "", so the node id is "/" rather than "//"; "/upload" gives
			// "/upload/".
			bool bRoot= strDIR=="/";
			if(bRoot)
			{
				strDIR = "";
			}

			if (bAjax)
			{
				// Tells the calling script that the job finished, passing the escaped node id.
				Response.Write(@"
try{
jobfinish(escape('"+ HttpUtility.JavaScriptStringEncode(strDIR)+"/"+ @"'));
}catch(e){}
");


			}
			else
			{
				// Asks the parent frame named contents to reload the tree node whose element id is
				// the escaped path; any error is swallowed by the try/catch.
				Page.RegisterStartupScript("test",@"
<script language=""javascript"">
<!--
try{
parent.contents.RefreshNode(parent.contents.document.getElementById(escape('"+ HttpUtility.JavaScriptStringEncode(strDIR)+"/"+ @"')));
}catch(e){}
//-->
</script>
");
			}

		}
		#endregion			

		#region 事件执行
		private void JobExecute()
		{
			// Unknown job values do nothing; handlers receive a null sender and null args, which
			// none of them read.
			if (Request.QueryString["job"] != null && Request.QueryString["job"].Length>0)
			{
				switch(Request.QueryString["job"])
				{
					case "createdir":
						subCreateDir(null, null);
						break; 
					case "createfile":
						subCreateFile(null, null);
						break; 
					case "deletefile":
						subDeleteFile(null, null);
						break; 
					case "deletedir":
						subDeleteDir(null, null);
						break; 
					case "compressfile":
						subCompressFile(null, null);
						break; 
					case "extractfile":
						subExtractFile(null, null);
						break; 
					case "compressdir":
						subCompressDir(null, null);
						break; 
					case "backupfile":
						subBackupFile(null, null);
						break; 
					case "uploadfile":
						subUploadFile(null, null);
						break; 
					default:
						break; 
				}
			}
		}
		#endregion
	}
}
