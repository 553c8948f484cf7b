using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class TopListTests
    {
        static string Cells(string[][] rows)
        {
            // Rows join with " | " and cells with ",", so a header and two rows read "Name,Val |
            // Help Desk,4 | Sales Line,2".
            return string.Join(" | ", rows.Select(r => string.Join(",", r)));
        }

        // Behind the gate of a top-20 range page: its load's steps after the gate, with the dates picked.
        static PageSession RangePage(string page, string lookup, DateTime from, DateTime to)
        {
            // lookup names the page's own list step, getWorkflows or getUsers.
            PageSession session = new Browser().WithServers().Open(page);
            session.SetFromCall("CDRString", "makeDBConnString", "BOCCDRSettings", "lcsCDR");
            foreach (string n in new[] { "1", "2" })
            {
                // Chart and grid 1 bind to _chatsGraph and _data; those numbered 2 bind to the
                // fields ending in 2.
                session.Assign("RadHtmlChart" + n + ".DataSource", n == "1" ? "_chatsGraph" : "_chatsGraph2");
                session.Assign("RadGrid" + n + ".DataSource", n == "1" ? "_data" : "_data2");
            }
            // The dates are set before any step runs, so each step works on the chosen range.
            session.Call("RadDatePicker1.set_SelectedDate", from);
            session.Call("RadDatePicker2.set_SelectedDate", to);
            // The lookup runs first, each grid binds right after its getdata, and getgraph comes
            // before both chart binds.
            foreach (string step in new[] { lookup, "getdata", "RadGrid1.DataBind", "getdata2", "RadGrid2.DataBind", "getgraph", "RadHtmlChart1.DataBind", "RadHtmlChart2.DataBind" })
                session.Call(step);
            return session;
        }

        // The CDR server saved with a wrong password: the reports show the login failure.
        static Browser WithWrongCDRPassword()
        {
            var browser = new Browser();
            browser.Get("Settings.aspx");
            browser.Click("Settings.aspx", "RadCDRTest", "RadCDRInstance", SqlStandIn.Server, "RadCDRUser", SqlStandIn.User, "RadCDRPassword", "wrong");
            return browser;
        }

        static PageSession CallSearch(string text)
        {
            PageSession page = new Browser().WithServers().Open("CDRSearch.aspx");
            page.SetFromCall("CDRString", "makeDBConnString", "BOCCDRSettings", "lcsCDR");
            // Only the search text is set; each test then picks the handler that runs the search.
            page.Call("TextBox1.set_Text", text);
            return page;
        }

        [Fact]
        public void CallSearchFindsCallsByPartOfANumberOrAUriNewestFirst()
        {
            // A run of digits matches inside full numbers: two calls' FromPhone values contain it.
            PageSession page = CallSearch("555501");
            page.Call("Button1_Click");
            string[][] grid = Browser.Rows(page.Render("RadGrid1"));
            Assert.Equal(new[] { "CallTime", "EndTime", "Duration", "CallingParty", "FromPhone", "CalledParty", "ToPhone" }, grid[0]);
            Assert.Equal(new[] { "+14255550123", "+14255550188" }, grid.Skip(1).Select(r => r[4]));
            Assert.Equal("240", grid[1][2]);

            // Mixed case must still match the lowercase URI shown in CalledParty.
            page = CallSearch("CARLA.jensen");
            page.Call("Button1_Click");
            grid = Browser.Rows(page.Render("RadGrid1")).Skip(1).ToArray();
            // three answered legs to Carla; the leg that reached no endpoint is left out
            Assert.Equal(3, grid.Length);
            Assert.All(grid, r => Assert.Equal("carla.jensen@example.com", r[5]));
            // Times are parsed as en-US and must already be in descending order.
            DateTime[] times = grid.Select(r => DateTime.Parse(r[0], CultureInfo.GetCultureInfo("en-US"))).ToArray();
            Assert.Equal(times.OrderByDescending(t => t), times);
        }

        [Fact]
        public void CallSearchWithNoMatchShowsAnEmptyGrid()
        {
            PageSession page = CallSearch("nobody@nowhere");
            // Button1_Click is not called; the grid's own data request runs with the text, and no
            // match leaves only the header row.
            page.Call("RadGrid1_NeedDataSource");
            page.Call("RadGrid1.DataBind");
            string[][] grid = Browser.Rows(page.Render("RadGrid1"));
            Assert.Equal("CallTime", grid[0][0]);
            Assert.Single(grid);
        }

        [Fact]
        public void TopQueuesOfAllTimeByCallsAndMinutes()
        {
            var browser = new Browser().WithServers();
            browser.Get("RP_QueueTop20.aspx");
            Assert.Equal("Name,Val | Help Desk,4 | Sales Line,2", Cells(browser.Table("RadGrid1")));
            Assert.Equal("Help Desk,4 | Sales Line,2", Cells(browser.Table("RadHtmlChart1")));
            Assert.Equal("Name,Val | Help Desk,25 | Sales Line,11", Cells(browser.Table("RadGrid2")));
            Assert.Equal("Help Desk,25 | Sales Line,11", Cells(browser.Table("RadHtmlChart2")));
        }

        [Fact]
        public void TopQueuesBetweenTwoDatesLeaveOutOlderCalls()
        {
            // The range from two days back to tomorrow leaves one Help Desk call out: 4 becomes 3
            // and 25 minutes become 22.
            PageSession page = RangePage("RP_QueueTop20_Range.aspx", "getWorkflows", DateTime.Today.AddDays(-2), DateTime.Today.AddDays(1));
            Assert.Equal("Name,Val | Help Desk,3 | Sales Line,2", Cells(Browser.Rows(page.Render("RadGrid1"))));
            Assert.Equal("Help Desk,3 | Sales Line,2", Cells(Browser.Rows(page.Render("RadHtmlChart1"))));
            Assert.Equal("Name,Val | Help Desk,22 | Sales Line,11", Cells(Browser.Rows(page.Render("RadGrid2"))));
        }

        [Fact]
        public void TopUsersOfAllTimeByCallsAndMinutesWithDisplayNames()
        {
            var browser = new Browser().WithServers();
            browser.Get("RP_UsersTop20.aspx");
            string[][] calls = browser.Table("RadGrid1"), minutes = browser.Table("RadGrid2");
            // Alice Martin and Bob Chen tie at 6 calls, in either order
            Assert.Equal("Alice Martin,6 | Bob Chen,6", Cells(calls.Skip(1).Take(2).OrderBy(r => r[0]).ToArray()));
            Assert.Equal(new[] { "Bob Chen", "125" }, minutes[1]);
            // the eight users who are chat principals; the workflows' addresses are not users
            Assert.Equal(9, calls.Length);
            // Each chart holds its grid's rows without the header, in the same order.
            Assert.Equal(Cells(calls.Skip(1).ToArray()), Cells(browser.Table("RadHtmlChart1")));
            Assert.Equal(Cells(minutes.Skip(1).ToArray()), Cells(browser.Table("RadHtmlChart2")));
        }

        [Fact]
        public void TopUsersShowALoginFailureInAnIntactAlert()
        {
            string body = WithWrongCDRPassword().Get("RP_UsersTop20.aspx").Body;
            Assert.Contains("window.alert('Login failed for user \\u0027reports\\u0027.", body);
        }

        [Fact]
        public void TopUsersBetweenTwoDates()
        {
            PageSession page = RangePage("RP_UsersTop20_Range.aspx", "getUsers", DateTime.Today.AddDays(-2), DateTime.Today.AddDays(1));
            string[][] calls = Browser.Rows(page.Render("RadGrid1"));
            // The first data row is checked exactly; the other users only need to appear
            // somewhere.
            Assert.Equal(new[] { "Bob Chen", "5" }, calls[1]);
            Assert.Contains(new[] { "Alice Martin", "4" }, calls);
            Assert.Contains(new[] { "Grace Liu", "1" }, calls);
            Assert.Equal(new[] { "Alice Martin", "108" }, Browser.Rows(page.Render("RadGrid2"))[1]);
            Assert.Equal(Cells(calls.Skip(1).ToArray()), Cells(Browser.Rows(page.Render("RadHtmlChart1"))));
        }

        [Fact]
        public void TopChatUsersShowInTheGridAndChart()
        {
            PageSession page = new Browser().WithServers().Open("RP_CHAT_Top20.aspx");
            // Chat data comes through RGConfigString set with the mgc database.
            page.SetFromCall("RGConfigString", "makeDBConnString", "BOCRGSSettings", "mgc");
            page.Assign("RadHtmlChart1.DataSource", "_chatsGraph");
            page.Call("getdata");
            page.Call("getgraph");
            page.Call("RadHtmlChart1.DataBind");

            string[][] grid = Browser.Rows(page.Render("RadGrid1")), chart = Browser.Rows(page.Render("RadHtmlChart1"));
            Assert.Equal(new[] { "ID", "Name", "NumberOfChats" }, grid[0]);
            Assert.Equal(new[] { "3", "Carla Jensen", "4" }, grid[1]);
            Assert.Equal(new[] { "Carla Jensen", "4" }, chart[0]);
            // One chart point per grid data row.
            Assert.Equal(grid.Length - 1, chart.Length);
        }

        [Fact]
        public void InstantMessagesAfterTheStartDateWithNamesAndPlainTextBodies()
        {
            var browser = new Browser().WithServers();
            browser.Get("RP_IMList_Range.aspx");
            // The start date is posted as yyyy-MM-dd, three days back.
            browser.Click("RP_IMList_Range.aspx", "RadDatePicker1", "RadDatePicker1", DateTime.Today.AddDays(-3).ToString("yyyy-MM-dd"));
            string[][] grid = browser.Table("RadGrid1");
            Assert.Equal(new[] { "MessageTime", "FromId", "FromName", "ToId", "ToName", "MessageBody" }, grid[0]);
            Assert.Equal(new[] { "bob.chen@example.com", "Bob Chen", "alice.martin@example.com", "Alice Martin", "Yes, I'll dial in from the train." }, grid[1].Skip(1));
            Assert.Contains(grid, r => r[5] == "Can you send me the Lyon quote?");
            // every message but the one of a week ago, newest first
            Assert.Equal(12, grid.Length);
            // Row 11 is the last of twelve, the oldest in range since rows run newest first.
            Assert.Equal("VPN keeps dropping on my laptop.", grid[11][5]);
        }

        [Fact]
        public void InstantMessagesBeforeTheEndDate()
        {
            var browser = new Browser().WithServers();
            browser.Get("RP_IMList_Range.aspx");
            // Both pickers are posted; an end date of today must leave out today's messages, hence
            // the strict comparison below.
            browser.Click("RP_IMList_Range.aspx", "RadDatePicker2", "RadDatePicker1", DateTime.Today.AddDays(-3).ToString("yyyy-MM-dd"), "RadDatePicker2", DateTime.Today.ToString("yyyy-MM-dd"));
            string[][] grid = browser.Table("RadGrid1");
            Assert.Contains(grid, r => r[5] == "VPN keeps dropping on my laptop.");
            Assert.All(grid.Skip(1), r => Assert.True(DateTime.Parse(r[0], CultureInfo.GetCultureInfo("en-US")) < DateTime.Today, r[0]));
        }

        [Fact]
        public void InstantMessagesWithTheStartDateClearedAreThoseOfToday()
        {
            var browser = new Browser().WithServers();
            browser.Get("RP_IMList_Range.aspx");
            // Posting an empty start date must still answer 200.
            Assert.Equal(200, browser.Click("RP_IMList_Range.aspx", "RadDatePicker1", "RadDatePicker1", "").Status);
            string[][] grid = browser.Table("RadGrid1");
            Assert.Contains(grid, r => r[5] == "Are you joining the 3 pm review?");
            // A message that isn't from today stays out.
            Assert.DoesNotContain(grid, r => r[5] == "Happy birthday, Emma!");
        }

        [Fact]
        public void InstantMessagesShowALoginFailureInAnIntactAlert()
        {
            string body = WithWrongCDRPassword().Get("RP_IMList_Range.aspx").Body;
            Assert.Contains("window.alert('Login failed for user \\u0027reports\\u0027.", body);
        }

        // A server 14 hours east of UTC: the local day that began at least an hour ago begins 14 hours before its date in
        // UTC (14 hours after it with the offset added), so it holds the last hour's messages at any hour.
        [Collection("Server time zone")]
        public class InstantMessagesOnAServerEastOfUtc
        {
            [Fact]
            public void TheStartDateBeginsAtLocalMidnight()
            {
                var browser = new Browser().WithServers();
                // The time an hour ago is converted to Kiritimati before the zone switch, and its
                // date is what the picker sends.
                DateTime hourAgo = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.UtcNow.AddHours(-1), "Pacific/Kiritimati");
                Browser.UseTimeZone("Pacific/Kiritimati");
                try
                {
                    browser.Get("RP_IMList_Range.aspx");
                    browser.Click("RP_IMList_Range.aspx", "RadDatePicker1", "RadDatePicker1", hourAgo.ToString("yyyy-MM-dd"));
                }
                finally
                {
                    // Reset in finally so a failure doesn't leave later tests in this zone.
                    Browser.UseTimeZone(null);
                }
                Assert.Contains(browser.Table("RadGrid1"), r => r[5] == "Are you joining the 3 pm review?");
            }
        }
    }
}
