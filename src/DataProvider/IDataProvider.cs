/*
 * Defines the data calls a forum provider must supply. Three of them take a PageControl and return
 * a DataTable. forumQuery takes a QueryTemplate and search criteria, all passed as strings, and
 * returns a bool.
 */
namespace ixdavan.DataProvider
{
    using ixdavan.BaseClasses;
    using ixdavan.Utility;
    using System.Data;
    using System.Web;

    public interface IDataProvider
    {
        DataTable getThreadAttachments(PageControl pc);
        /// <summary>
        /// The three bool flags choose which groups appear in the list, and sort and order are
        /// passed through as text.
        /// </summary>
        DataTable getThreadGroups(PageControl pc, bool listTopAll, bool listTop, bool listNormal, string sort, string order);
        DataTable getThreadLists(PageControl pc);
        bool forumQuery(QueryTemplate Query_Template, string Query_TableName, string Query_Author, string Query_Keyword, string Query_Btype, string Query_Forum, string Query_Date, string Query_Mode, string Query_IsFav, string Query_IsHot, string Query_IsLock, string Query_IsVote, string Query_TopMode, string Query_IsRead, string Query_IsReply, string Query_Sort, string Query_Order);
    }
}
