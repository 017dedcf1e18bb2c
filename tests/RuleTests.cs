/*
 * Tests library code directly, without going through a page: the SQL text of the Access helper's
 * pagination, script filtering, the bad-word check, and time formatting.
 */
using System;
using System.Reflection;
using ixdavan.Utility;
using Xunit;

namespace ixdavan.Tests
{
    public class RuleTests
    {
        static DBHelper Access()
        {
            // Passing true lets Activator call a non-public constructor of AccessHelper.
            return (DBHelper)Activator.CreateInstance(typeof(AccessHelper), true);
        }

        [Fact]
        public void SqlPaginationTakesTopOnPageOneAndSkipsEarlierKeysAfter()
        {
            DBHelper h = Access();
            Assert.Equal("SELECT TOP 20 ThreadID,Topic FROM torralin_Thread WHERE BoardID=3 ORDER BY ThreadID DESC",
                h.SqlPagination(20, 1, "torralin_Thread", "ThreadID,Topic", "ThreadID", true, "BoardID=3"));
            // From page 2 on, rows are limited to keys below the smallest key of the earlier
            // pages. For example, with ThreadIDs 100 down to 1, page 1 holds 100 to 81, so page 2
            // asks for ThreadID<81.
            Assert.Equal("SELECT TOP 20 ThreadID,Topic FROM torralin_Thread WHERE ThreadID<(SELECT MIN(tmptableApk) FROM (SELECT TOP 20 ThreadID AS tmptableApk FROM torralin_Thread WHERE BoardID=3 ORDER BY ThreadID DESC) AS tmptableA) AND BoardID=3 ORDER BY ThreadID DESC",
                h.SqlPagination(20, 2, "torralin_Thread", "ThreadID,Topic", "ThreadID", true, "BoardID=3"));
            // When the final argument is true, the result is a count query that drops the page,
            // field list and ordering.
            Assert.Equal("SELECT COUNT(*) AS Total FROM torralin_Thread WHERE BoardID=3",
                h.SqlPagination(20, 2, "torralin_Thread", "ThreadID,Topic", "ThreadID", true, "BoardID=3", true));
        }

        [Fact]
        public void FilterScriptTakesOutAScriptLeftOpenAndAnEventAfterANewline()
        {
            Assert.Equal("你好", Global.FilterScript("你好<script>alert(1)"));
            Assert.Equal("<b _disibledevent=\"go()\">你好</b>", Global.FilterScript("<b\nonclick=\"go()\">你好</b>"));
        }

        [Fact]
        public void CheckBadWordPassesATextWhenTheListHasAnEmptyWord()
        {
            // Writes the private static word lists by reflection; the empty entry must not make
            // every text count as bad.
            typeof(Global).GetField("_badwords", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new string[] { "他妈的", "" });
            typeof(Global).GetField("_replacements", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new string[] { "***", "" });
            Assert.True(Global.CheckBadWord("你好"));
            Assert.False(Global.CheckBadWord("他妈的"));
        }

        [Fact]
        public void FormatTimeWritesASlashDateWithOrWithoutAmPm()
        {
            Assert.Equal("2007年8月15日 下午 2:30:00", Global.FormatTime("8/15/2007 2:30:00 PM"));
            // A time with no AM or PM marker is kept in 24-hour form.
            Assert.Equal("2007年8月15日 14:30:00", Global.FormatTime("8/15/2007 14:30:00"));
        }
    }
}
