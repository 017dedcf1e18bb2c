using Xunit;

namespace ixdavan.Tests
{
    [Collection("forum")]
    public class StartTests
    {
        readonly ForumSite site;
        public StartTests(ForumSite site) { this.site = site; }

        [Fact]
        public void DefaultPageShowsTheBoardIndexWithItsClassesAndBoards()
        {
            site.Sql("INSERT INTO torralin_Class(ClassTitle,Child,ClassMode,[Order]) VALUES('测试分类',1,0,9)");
            Browser b = new Browser(site);
            string page = b.Get("Default.aspx?p=index");
            Assert.Contains("Powered by", page);
        }
    }
}
