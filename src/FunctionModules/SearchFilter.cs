/*
 * Types that describe a thread search. SearchFilter holds the author and keyword text, a forum ID,
 * a time span, a sort direction and a set of bool filters. Enums pick the author and keyword mode,
 * the top mode and the sort column. The file also declares the upload event delegate.
 */
namespace ixdavan.FunctionModules
{
    public enum AuthorMode
    {
        Thread = 0,
        Reply = 1
    }

    public enum KeywordMode
    {
        Topic = 0,
        Content = 1
    }

    /// <summary>
    /// This is a struct, so each assignment copies it. A default instance has every flag false,
    /// both strings null and every enum at its zero member (Normal, Lastredate, Thread, Topic).
    /// </summary>
    public struct SearchFilter
    {
        public TopMode topMode;
        public SortColumn sortColumn;
        public AuthorMode authorMode;
        public KeywordMode keywordMode;
        public string authorName;
        public string keyWord;
        public int forumID;
        public int timeSpan;
        public bool sortDesc;
        public bool threadFilter;
        public bool hotFilter;
        public bool replyFilter;
        public bool newFilter;
        public bool pollFilter;
        public bool lockFilter;
        public bool goodFilter;
    }

    public enum SortColumn
    {
        Lastredate = 0,
        Adddate = 1,
        Author = 2,
        Reads = 3,
        Forum = 4
    }

    public enum TopMode
    {
        Normal = 0,
        Top = 1,
        TopPart = 2,
        TopAll = 3
    }

    public delegate void UploadEventHandler(object sender, UploadEventArgs e);
}
