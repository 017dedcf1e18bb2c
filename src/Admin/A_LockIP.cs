/*
 * Records a locked IP range from an admin form. On submit, IP_FORMAT_Check validates the start and
 * end addresses, and LongIP turns each into a 64-bit number. Both numbers and the original text go
 * into torralin_LockIP. A failed insert goes to the error page; otherwise the cache entry under
 * Const_String[10] plus "_LockIP" is removed and a confirmation is shown. OnInit attaches the
 * click handler after the base initialisation.
 */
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
        /// <summary>
        /// IP_L holds the range start and IP_R the range end; both are read as dotted address text.
        /// </summary>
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
            string ipStart = this.IP_L.Text;
            System.Net.IPAddress ip;
            // The split count requires exactly four dot-separated parts, which IPAddress.TryParse
            // alone does not demand; the count is taken on the untrimmed text, while TryParse gets
            // the trimmed text.
            if( ipStart.Split( '.' ).Length != 4 || !System.Net.IPAddress.TryParse( ipStart.Trim(), out ip ) )
                errMsg += "<><><>" + this[ "IPStart_FormatErr" ];
            string ipEnd = this.IP_R.Text;
            if( ipEnd.Split( '.' ).Length != 4 || !System.Net.IPAddress.TryParse( ipEnd.Trim(), out ip ) )
                errMsg += "<><><>" + this[ "IPEnd_FormatErr" ];
            // Both fields are checked before reporting, so one error page can list both messages,
            // each prefixed by the <><><> separator.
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
            string octet1 = "";
            string octet2 = "";
            string octet3 = "";

            // Cuts off the first three octets at each dot, leaving the fourth in ipValue; this
            // needs a four-part dotted string, which IP_FORMAT_Check tests before the submit
            // handler calls this.
            octet1 = ( ipValue.Substring( 0, ipValue.IndexOf( "." ) ) );
            ipValue = ( ipValue.Substring( ipValue.IndexOf( "." ) + 1 ) );
            octet2 = ( ipValue.Substring( 0, ipValue.IndexOf( "." ) ) );
            ipValue = ( ipValue.Substring( ipValue.IndexOf( "." ) + 1 ) );
            octet3 = ( ipValue.Substring( 0, ipValue.IndexOf( "." ) ) );

            ipValue = ( ipValue.Substring( ipValue.IndexOf( "." ) + 1 ) );
            return Convert.ToInt32( octet1 ) * 256L * 256L * 256L
                        + Convert.ToInt32( octet2 ) * 256L * 256L + Convert.ToInt32( octet3 ) * 256L
                        + Convert.ToInt32( ipValue ) - 1L;
        }

        private void Submit_Click_Event(Object Src, EventArgs E)
        {
            IP_FORMAT_Check();

            // Each parameter row is name, SqlType code, value: the numeric forms go to ip1 and
            // ip2, and the trimmed text to sip1 and sip2.
            object[][] sqlParams = new object[ 4 ][];

            //IP1
            sqlParams[ 0 ] = new Object[ 3 ] { "@ip1", (int)SqlType.BigInt, LongIP( this.IP_L.Text.Trim() ) };
            sqlParams[ 1 ] = new Object[ 3 ] { "@ip2", (int)SqlType.BigInt, LongIP( this.IP_R.Text.Trim() ) }; //IP2
            sqlParams[ 2 ] = new Object[ 3 ] { "@sip1", (int)SqlType.NVarChar, this.IP_L.Text.Trim() }; //SIP1
            sqlParams[ 3 ] = new Object[ 3 ] { "@sip2", (int)SqlType.NVarChar, this.IP_R.Text.Trim() }; //SIP2
            if (SqlProvider.createInstance().query_none(
                    "INSERT INTO torralin_LockIP(ip1,ip2,sip1,sip2) VALUES(@ip1,@ip2,@sip1,@sip2)"
                    , sqlParams, "ixdavan_A_LockIP" ) <= 0 )
            {
                Global._ERR_Page("<><><>" + this["IP_AddErr"]);
                return;
            }

            // Reached only after a successful insert; discards any copy held under this cache key
            // from before it.
            if (Cache[Config.Instance.Const_String[10] + "_LockIP"] != null)
            {
                Cache.Remove( ixdavan.Utility.Config.Instance.Const_String[ 10 ] + "_LockIP" );
            }

            JsInfo( this[ "jsInfo" ] );
        }
    }
}
