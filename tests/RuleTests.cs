using System;
using ixdavan.Utility;
using Xunit;

namespace ixdavan.Tests
{
    public class RuleTests
    {
        static DBHelper Access()
        {
            return (DBHelper)Activator.CreateInstance(typeof(AccessHelper), true);
        }

        [Fact]
        public void SqlPaginationTakesTopOnPageOneAndSkipsEarlierKeysAfter()
        {
            DBHelper h = Access();
            Assert.Equal("SELECT TOP 20 ThreadID,Topic FROM torralin_Thread WHERE BoardID=3 ORDER BY ThreadID DESC",
                h.SqlPagination(20, 1, "torralin_Thread", "ThreadID,Topic", "ThreadID", true, "BoardID=3"));
            Assert.Equal("SELECT TOP 20 ThreadID,Topic FROM torralin_Thread WHERE ThreadID<(SELECT MIN(tmptableApk) FROM (SELECT TOP 20 ThreadID AS tmptableApk FROM torralin_Thread WHERE BoardID=3 ORDER BY ThreadID DESC) AS tmptableA) AND BoardID=3 ORDER BY ThreadID DESC",
                h.SqlPagination(20, 2, "torralin_Thread", "ThreadID,Topic", "ThreadID", true, "BoardID=3"));
            Assert.Equal("SELECT COUNT(*) AS Total FROM torralin_Thread WHERE BoardID=3",
                h.SqlPagination(20, 2, "torralin_Thread", "ThreadID,Topic", "ThreadID", true, "BoardID=3", true));
        }
    }
}
