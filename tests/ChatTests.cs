using Xunit;

namespace Tests
{
    public class ChatTests
    {
        [Fact]
        public void TopChatUsersShowInTheGridAndChart()
        {
            PageSession page = new Browser().WithServers().Open("RP_CHAT_Top20.aspx");
            page.SetFromCall("RGConfigString", "makeDBConnString", "BOCRGSSettings", "mgc");
            page.Assign("RadHtmlChart1.DataSource", "_chatsGraph");
            page.Call("getdata");
            page.Call("getgraph");
            page.Call("RadHtmlChart1.DataBind");

            string[][] grid = Browser.Rows(page.Render("RadGrid1")), chart = Browser.Rows(page.Render("RadHtmlChart1"));
            Assert.Equal(new[] { "ID", "Name", "NumberOfChats" }, grid[0]);
            Assert.Equal(new[] { "3", "Carla Jensen", "4" }, grid[1]);
            Assert.Equal(new[] { "Carla Jensen", "4" }, chart[0]);
            Assert.Equal(grid.Length - 1, chart.Length);
        }
    }
}
