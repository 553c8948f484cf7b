using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class QualityTests
    {
        /// <summary>
        /// The quality ranges in the order the grid and first chart list them; the grid's labels
        /// add "%" and an extra "Unknown" row.
        /// </summary>
        static readonly string[] Buckets = { "100", "99-98", "97-95", "94-91", "86-90", "85-80", "79-71", "70-62", "61-51", "50-40", "39-1" };

        // Label=value pairs in label order, for charts whose equal counts may come in either order.
        static string[] Pairs(string[][] rows)
        {
            // Ordinal sorting puts "Poor=2" before "Really Bad=2", however the page orders equal
            // counts.
            return rows.Select(r => r[0] + "=" + r[1]).OrderBy(p => p, StringComparer.Ordinal).ToArray();
        }

        static string[] Percentages(Browser browser)
        {
            // The five share labels in turn; the fifth is the Really Bad share, as the video range
            // test shows.
            return new[] { "Label10", "Label12", "Label14", "Label16", "Label18" }.Select(browser.Text).ToArray();
        }

        static string Day(int days)
        {
            // The yyyy-MM-dd form in which the range pages' date fields are posted and read back.
            return DateTime.Today.AddDays(days).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        [Fact]
        public void CallQualityPutsEveryCallInItsBucketAndSplitsGoodFromBad()
        {
            var browser = new Browser().WithServers();
            browser.Get("RP_CallQuality.aspx");

            // The seed holds one call per range plus one with no quality, so every grid row counts
            // 1, and Good 4 plus Bad 7 covers the eleven ranges.
            string[][] grid = browser.Table("RadGrid1");
            Assert.Equal(new[] { "QualityRange", "Count" }, grid[0]);
            Assert.Equal(Buckets.Concat(new[] { "Unknown" }).Select(b => b + "%"), grid.Skip(1).Select(r => r[0]));
            Assert.All(grid.Skip(1), r => Assert.Equal("1", r[1]));
            Assert.Equal(Buckets, browser.Table("RadHtmlChart1").Select(r => r[0]));
            Assert.Equal(new[] { new[] { "Good", "4" }, new[] { "Bad", "7" } }, browser.Table("RadHtmlChart2"));
            // 4 of 11 is 36.36% and 7 of 11 is 63.6%, shown as 36% and 64%.
            Assert.Equal("36%", browser.Text("Label10"));
            Assert.Equal("64%", browser.Text("Label12"));
        }

        [Fact]
        public void CallQualityRangeWithoutALicenceSendsTheUserToSettings()
        {
            var browser = new Browser();
            // A fresh Browser has saved no servers, so the gate answers with a redirect.
            Assert.Equal(302, browser.Get("RP_CallQuality_Range.aspx").Status);
            Assert.EndsWith("/Settings.aspx", browser.Last.Location);
        }

        [Fact]
        public void CallQualityRangeCountsOnlyTheCallsBetweenItsDates()
        {
            // Open skips the page's load, so these steps do what the load does after its gate, in
            // its order: connection string, dates from two days back to tomorrow, chart data
            // source, data, graph, binding.
            PageSession page = new Browser().WithServers().Open("RP_CallQuality_Range.aspx");
            page.SetFromCall("CDRString", "makeDBConnString", "BOCCDRSettings", "lcsCDR");
            page.Call("RadDatePicker1.set_SelectedDate", DateTime.Today.AddDays(-2));
            page.Call("RadDatePicker2.set_SelectedDate", DateTime.Today.AddDays(1));
            page.Assign("RadHtmlChart1.DataSource", "_chatsGraph");
            page.Call("getdata");
            page.Call("getgraph");
            page.Call("RadHtmlChart1.DataBind");

            // Eight ranges have a call in these dates; with one call each, both shares are 4 of 8,
            // 50%.
            string[] inRange = { "100", "99-98", "97-95", "94-91", "70-62", "61-51", "50-40", "39-1" };
            Assert.Equal(inRange.Select(b => b + "%"), Browser.Rows(page.Render("RadGrid1")).Skip(1).Select(r => r[0]));
            Assert.Equal(inRange, Browser.Rows(page.Render("RadHtmlChart1")).Select(r => r[0]));
            Assert.Equal(new[] { new[] { "Good", "4" }, new[] { "Bad", "4" } }, Browser.Rows(page.Render("RadHtmlChart2")));
            Assert.Contains(">50%<", page.Render("Label10"));
            Assert.Contains(">50%<", page.Render("Label12"));
        }

        [Fact]
        public void AudioRatingsShowTheShareOfEachRatingTheWorstCallersAndTheIssues()
        {
            var browser = new Browser().WithServers();
            browser.Get("RP_RatingByURI.aspx");

            // Eleven ratings: one shows as 9%, three as 27%, two as 18%.
            Assert.Equal(new[] { "9%", "27%", "27%", "18%", "18%" }, Percentages(browser));
            Assert.Equal(new[] { "Excellent=1", "Fair=3", "Good=3", "Poor=2", "Really Bad=2" }, Pairs(browser.Table("RadHtmlChart2")));
            string[][] grid = browser.Table("RadGrid1");
            Assert.Equal(new[] { "Name", "Val", "Rating" }, grid[0]);
            Assert.Equal(new[] { "Farid Haddad", "Alice Martin", "Bob Chen", "Carla Jensen", "Grace Liu", "Emma Schulz" }, grid.Skip(1).Select(r => r[0]));
            // The fourth row's 3.333333 average shows as three full and two empty stars with 3.33.
            Assert.Equal(new[] { "Carla Jensen", "3.333333", "\u2605\u2605\u2605\u2606\u2606 3.33" }, grid[4]);
            string[][] time = browser.Table("RadHtmlChart1");
            Assert.Equal(new[] { "3", "1", "4", "4", "2", "3", "4", "2", "1", "3", "5" }, time.Select(r => r[1]));
            // Groups the points by UTC year and month; the monthly chart must show each month's
            // mean to at most two decimals, e.g. 3 and 4 give 3.5.
            var months = time.GroupBy(r => DateTime.Parse(r[0], new CultureInfo("en-US")).ToUniversalTime().ToString("yyyy-M"))
                .Select(m => m.Key + "=" + m.Average(r => double.Parse(r[1])).ToString("0.##", CultureInfo.InvariantCulture));
            Assert.Equal(months, browser.Table("RadHtmlChart3").Select(r => r[0] + "=" + r[1]));
            Assert.Equal(new[] { "Background noise=5", "Distorted speech=4", "Echo=4", "Electronic feedback=5", "Muffled speech=3" },
                Pairs(browser.Table("RadHtmlChart4")));
        }

        [Fact]
        public void AudioRatingsForARangeShowOnlyThatRangesFeedback()
        {
            var browser = new Browser().WithServers();
            browser.Get("RatingByURI_Range.aspx");
            browser.Click("RatingByURI_Range.aspx", "ButtonShow", "RadDatePicker1", Day(-2), "RadDatePicker2", Day(1));

            Assert.Equal(Day(-2), browser.Value("RadDatePicker1"));
            // Seven ratings: two show as 28% (28.57 cut down), so the five shares add to 98%.
            Assert.Equal(new[] { "14%", "14%", "28%", "28%", "14%" }, Percentages(browser));
            Assert.Equal(new[] { "Alice Martin", "Bob Chen", "Carla Jensen" }, browser.Table("RadGrid1").Skip(1).Select(r => r[0]));
            Assert.Equal(7, browser.Table("RadHtmlChart1").Length);
            Assert.Equal(new[] { "Background noise=3", "Distorted speech=3", "Echo=3", "Electronic feedback=3", "Muffled speech=2" },
                Pairs(browser.Table("RadHtmlChart4")));
        }

        [Fact]
        public void AudioRatingsForARangeWithoutFeedbackShowNoSharesAndNoError()
        {
            var browser = new Browser().WithServers();
            browser.Get("RatingByURI_Range.aspx");
            browser.Click("RatingByURI_Range.aspx", "ButtonShow", "RadDatePicker1", Day(-60), "RadDatePicker2", Day(-50));

            // With no feedback the labels stay empty rather than 0%, and the page still renders
            // from its doctype.
            Assert.Equal(new[] { "", "", "", "", "" }, Percentages(browser));
            Assert.StartsWith("<!DOCTYPE", browser.Last.Body.TrimStart());
        }

        [Fact]
        public void RatingPagesShowALoginFailureInAnIntactAlert()
        {
            var browser = new Browser();
            browser.Get("Settings.aspx");
            // Only the RTC password is wrong, so the login failure comes from the RTC connection.
            browser.Click("Settings.aspx", "RadButtonRTC", "RadRTCInstance", SqlStandIn.Server, "RadRTCUser", SqlStandIn.User, "RadRTCPassword", "wrong");
            browser.Click("Settings.aspx", "RadCDRTest", "RadCDRInstance", SqlStandIn.Server, "RadCDRUser", SqlStandIn.User, "RadCDRPassword", SqlStandIn.Password);
            foreach (string page in new[] { "RatingByURI_Range.aspx", "RP_RatingByURI.aspx", "RP_RatingByVideo_Range.aspx" })
                Assert.Contains("window.alert('Login failed for user \\u0027reports\\u0027.", browser.Get(page).Body);
        }

        [Fact]
        public void VideoRatingsShowTheVideoFeedbackAndVideoIssues()
        {
            var browser = new Browser().WithServers();
            browser.Get("RP_RatingByVideo.aspx");

            Assert.Equal(new[] { "20%", "20%", "20%", "20%", "20%" }, Percentages(browser));
            Assert.Equal(new[] { "Excellent=1", "Fair=1", "Good=1", "Poor=1", "Really Bad=1" }, Pairs(browser.Table("RadHtmlChart2")));
            Assert.Equal(new[] { "Hugo Moreau", "Alice Martin", "Carla Jensen", "Emma Schulz" }, browser.Table("RadGrid1").Skip(1).Select(r => r[0]));
            Assert.Equal(5, browser.Table("RadHtmlChart1").Length);
            Assert.Equal(new[] { "Blurry image=2", "Dark video=2", "Frozen video=3", "Pixelated video=1", "Poor color=1" },
                Pairs(browser.Table("RadHtmlChart4")));
        }

        [Fact]
        public void VideoRatingsForARangeShowOnlyThatRangesFeedback()
        {
            var browser = new Browser().WithServers();
            browser.Get("RP_RatingByVideo_Range.aspx");
            // Opened without a post, the range starts six days back.
            Assert.Equal(Day(-6), browser.Value("RadDatePicker1"));
            Assert.Equal(new[] { "25%", "25%", "25%", "25%", "0%" }, Percentages(browser));
            Assert.Equal(new[] { "Alice Martin", "Carla Jensen", "Emma Schulz" }, browser.Table("RadGrid1").Skip(1).Select(r => r[0]));

            browser.Click("RP_RatingByVideo_Range.aspx", "ButtonShow", "RadDatePicker1", Day(-14), "RadDatePicker2", Day(-7));
            // The week before holds a single Really Bad rating, so the fifth share is 100%.
            Assert.Equal(new[] { "0%", "0%", "0%", "0%", "100%" }, Percentages(browser));
            Assert.Equal(new[] { "Really Bad=1" }, Pairs(browser.Table("RadHtmlChart2")));
            Assert.Equal(new[] { "Hugo Moreau" }, browser.Table("RadGrid1").Skip(1).Select(r => r[0]));
            Assert.Equal(new[] { "Frozen video=1", "Poor color=1" }, Pairs(browser.Table("RadHtmlChart4")));
        }
    }
}
