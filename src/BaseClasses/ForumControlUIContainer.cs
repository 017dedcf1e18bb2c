/*
 * Keeps a raw data string together with its pieces split on "|||", and gives index access to those
 * pieces that yields an empty string instead of throwing.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using ixdavan.Utility;

namespace ixdavan.BaseClasses
{
    public class ForumControlUIContainer : Control, INamingContainer
    {
        private string _dataformat;
        private string[] _datastring;
		public ForumControlUIContainer(string data)
        {
            _dataformat = data;
            _datastring = Global.SplitByString(data,"|||");
		}
		/// <summary>
        /// 获得初始化的数据格式
		/// </summary>
        public string DataFormatString
		{
            get {return _dataformat;}
		}
		/// <summary>
        /// 返回数据的索引值.
		/// </summary>
        public string this[int idx]
		{
			get  
			{
				try
				{
                    return _datastring[idx];
				}
				catch 
				{
					// Any index outside the split pieces, including a negative one, ends up here.
					return "";
				}
			}
		}
    }
}
