using System;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using ixdavan.Utility;
using ixdavan.BaseClasses;

namespace ixdavan.Admin
{
	/// <summary>
	///		A_LockIP 的摘要描述。
	/// </summary>
	public class A_LockIP : A_BASE
	{
        protected TextBox IP_L = new TextBox();
        protected TextBox IP_R = new TextBox();
        protected Button Submit = new Button();

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="e">参数</param>
        protected override void OnInit( EventArgs e )
        {
            base.OnInit( e );
            this.Submit.Click += new EventHandler( this.Submit_Click_Event );
        }
        /// <summary>
        /// IP栏位格式检查
        /// </summary>
        private void IP_FORMAT_Check()
        {
            string errMsg = "";
            string staticIP_L = this.IP_L.Text.ToString();
            char[] junith = new char[1];
            System.Net.IPAddress ip;
            junith = new char[1]{'.'} ;
            if( staticIP_L.Split( junith ).Length != 4 || !System.Net.IPAddress.TryParse( staticIP_L.Trim(), out ip ) )
                errMsg += "<><><>" + this[ "IPStart_FormatErr" ];
            string staticIP_R = this.IP_R.Text.ToString();
            junith = new char[1]{'.'} ;
            if( staticIP_R.Split( junith ).Length != 4 || !System.Net.IPAddress.TryParse( staticIP_R.Trim(), out ip ) )
                errMsg += "<><><>" + this[ "IPEnd_FormatErr" ];
            if( errMsg.Length > 0 )
                Global._ERR_Page( errMsg );
        }
        /// <summary>
        /// 使IP转换成int64位
        /// </summary>
        /// <param name="ipValue">IP值</param>
        /// <returns>int64型别</returns>
        private Int64 LongIP( String ipValue )
        {
            string prePattern = "";
            string numberPattern = "";
            string patternIp = "";

            prePattern = ( ipValue.Substring( 0, ipValue.IndexOf( "." ) ) );
            ipValue = ( ipValue.Substring( ipValue.IndexOf( "." ) + 1 ) );
            numberPattern = ( ipValue.Substring( 0, ipValue.IndexOf( "." ) ) );
            ipValue = ( ipValue.Substring( ipValue.IndexOf( "." ) + 1 ) );
            patternIp = ( ipValue.Substring( 0, ipValue.IndexOf( "." ) ) );

            ipValue = ( ipValue.Substring( ipValue.IndexOf( "." ) + 1 ) );
            Int64 val = Convert.ToInt32( prePattern ) * 256L * 256L * 256L
                        + Convert.ToInt32( numberPattern ) * 256L * 256L + Convert.ToInt32( patternIp ) * 256L
                        + Convert.ToInt32( ipValue ) - 1L;
            return val;
        }

        private void Submit_Click_Event(Object Src, EventArgs E)
        {
            IP_FORMAT_Check();

            object[][] sqlParams = new object[ 4 ][];

            //IP1
            sqlParams[ 0 ] = new Object[ 3 ] { "@ip1", 2, LongIP( this.IP_L.Text.Trim() ) };
            sqlParams[ 1 ] = new Object[ 3 ] { "@ip2", 2, LongIP( this.IP_R.Text.Trim() ) }; //IP2
            sqlParams[ 2 ] = new Object[ 3 ] { "@sip1", 3, this.IP_L.Text.Trim() }; //SIP1
            sqlParams[ 3 ] = new Object[ 3 ] { "@sip2", 3, this.IP_R.Text.Trim() }; //SIP2
            if (SqlProvider.createInstance().query_none(
                    "INSERT INTO torralin_LockIP(ip1,ip2,sip1,sip2) VALUES(@ip1,@ip2,@sip1,@sip2)"
                    , sqlParams, "ixdavan_A_LockIP" ) <= 0 )
            {
                Global._ERR_Page("<><><>" + this["IP_AddErr"]);
                return;
            }

            if (Cache[Config.Instance.Const_String[10] + "_LockIP"] != null)
            {
                Cache.Remove( ixdavan.Utility.Config.Instance.Const_String[ 10 ] + "_LockIP" );
            }

            JsInfo( this[ "jsInfo" ] );
        }
    }
}
