/*
 * Tests drive the usage, failure and peer-to-peer failure report pages through Browser against the
 * seeded CDR rows. Each test either fetches a page whole or opens a PageSession and calls the
 * page's members one by one, in the order its load would run them. Chart pulls one chart's points
 * out of the fetched HTML, while German and Range set CDRString before any data call and then fill
 * and bind the charts. Assertions compare point counts, time labels and sums with the seed counts.
 * The time-zone tests change Browser's shared time zone and always restore it.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    // Usage, failure and peer-to-peer failure summaries. Seed rows within the last day: 15 peer-to-peer sessions
    // (5 failed) and the conferences at 55, 240 and 600 minutes ago; within 7 days also the sessions up to 9000 minutes ago.
    public class UsageTests
    {
        /// <summary>
        /// Range binds chart n to the entry at n-1, so chart 6 takes "_audiodur" and chart 11 takes
        /// "_audiodurconf".
        /// </summary>
        static readonly string[] UsageLists = { "_ses", "_im", "_audio", "_ap", "_video", "_audiodur", "_conf", "_imconf", "_avconf", "_apconf", "_audiodurconf" };
        /// <summary>
        /// Paired by index with FailureLists, so both arrays must stay the same length. Chart 7
        /// binds "_conf" and chart 10 binds "_apconf"; charts 5 and 6 are not used.
        /// </summary>
        static readonly int[] FailureCharts = { 1, 2, 3, 4, 7, 8, 9, 10 };
        static readonly string[] FailureLists = { "_ses", "_im", "_audio", "_ap", "_conf", "_imconf", "_avconf", "_apconf" };

        internal static string[][] Chart(string html, int n)
        {
            // Singleline lets the lazy group span newlines up to the first closing div. The quote
            // after n keeps chart 1 from matching the ids of charts 10 or 11.
            return Browser.Rows(Regex.Match(html, "id=\"[^\"]*_RadHtmlChart" + n + "\"[^>]*>(.*?)</div>", RegexOptions.Singleline).Groups[1].Value);
        }

        // A page opened behind its gate with its CDR connection, whose own calls then run under a German culture.
        internal static PageSession German(string page)
        {
            PageSession session = new Browser().WithServers().Open(page);
            // CDRString is set to the result of makeDBConnString called with these two arguments,
            // before any adddata or grid call.
            session.SetFromCall("CDRString", "makeDBConnString", "BOCCDRSettings", "lcsCDR");
            session.UseCulture("de-DE");
            return session;
        }

        // The sum of the first chart of an hourly summary filled by its own adddata over the last day, under a German culture.
        static double LastDaySessionsUnderAGermanCulture(string page)
        {
            PageSession session = German(page);
            // The window is the 24 hours up to now in UTC, which holds the seed's 15 sessions and
            // 5 failures that the two callers expect.
            session.Call("adddata", DateTime.UtcNow.AddDays(-1), DateTime.UtcNow);
            session.Assign("RadHtmlChart1.DataSource", "_ses");
            session.Call("RadHtmlChart1.DataBind");
            return Browser.Sum(Browser.Rows(session.Render("RadHtmlChart1")));
        }

        // The range pages' load after the gate: the step chosen in RadComboBox1, one adddata per step, the charts bound.
        static PageSession Range(string page, int step, DateTime from, DateTime to, Func<DateTime, DateTime> next, int[] charts, string[] lists)
        {
            PageSession session = new Browser().WithServers().Open(page);
            session.SetFromCall("CDRString", "makeDBConnString", "BOCCDRSettings", "lcsCDR");
            // The combo's values run Hourly, Daily, Weekly, Monthly, Yearly, so step 1 is Daily
            // and step 2 is Weekly. inc is then read back from the selected value.
            session.Call("RadComboBox1.set_SelectedIndex", step);
            session.SetFromCall("inc", "RadComboBox1.get_SelectedValue");
            // Both ends are included, one adddata per step from d to next(d). Daily from today-7
            // to today+1 makes 9 calls; weekly from today-14 to today makes 3.
            for (DateTime d = from; d <= to; d = next(d))
                session.Call("adddata", d, next(d));
            for (int i = 0; i < charts.Length; i++)
            {
                // lists is indexed alongside charts, so it must be at least as long.
                session.Assign("RadHtmlChart" + charts[i] + ".DataSource", lists[i]);
                session.Call("RadHtmlChart" + charts[i] + ".DataBind");
            }
            return session;
        }

        [Fact]
        public void UsageSummaryShowsTheLastDayHourByHour()
        {
            var browser = new Browser().WithServers();
            string html = browser.Get("RP_UsageSummary.aspx").Body;

            for (int n = 1; n <= 11; n++)
            {
                // 25 points means one per hour across the last day, counting both ends.
                Assert.Equal(25, Chart(html, n).Length);
                Assert.Contains(Chart(html, n), point => point[1] != "0");
            }
            Assert.Equal(new double[] { 15, 3, 9, 3, 3, 70 }, Enumerable.Range(1, 6).Select(n => Browser.Sum(Chart(html, n))));
            Assert.Equal(188, Browser.Sum(Chart(html, 11)));
        }

        [Fact]
        public void UsageSummaryCountsTheLastDayUnderAGermanCulture()
        {
            Assert.Equal(15, LastDaySessionsUnderAGermanCulture("RP_UsageSummary.aspx"));
        }

        [Fact]
        public void UsageSummaryRangeShowsOnePointPerDay()
        {
            DateTime from = DateTime.Today.AddDays(-7), to = DateTime.Today.AddDays(1);
            PageSession page = Range("RP_UsageSummary_Range.aspx", 1, from, to, d => d.AddDays(1), Enumerable.Range(1, 11).ToArray(), UsageLists);

            Assert.Equal(new[] { "Hourly", "Daily", "Weekly", "Monthly", "Yearly" },
                Regex.Matches(page.Render("RadComboBox1"), "value=\"(\\w+)\"").Cast<Match>().Select(m => m.Groups[1].Value));
            string[][] sessions = Browser.Rows(page.Render("RadHtmlChart1"));
            Assert.Equal(9, sessions.Length);
            // Labels are compared with DateTime.ToString under the test's current culture, so the
            // first point is from and the ninth is to.
            Assert.Equal(from.ToString(), sessions[0][0]);
            Assert.Equal(to.ToString(), sessions[8][0]);
            // 21 sessions against 15 for the last day, because the seven-day window also takes in
            // the older seeded sessions.
            Assert.Equal(21, Browser.Sum(sessions));
            Assert.Equal(134, Browser.Sum(Browser.Rows(page.Render("RadHtmlChart6"))));
            Assert.Equal(216, Browser.Sum(Browser.Rows(page.Render("RadHtmlChart11"))));
        }

        [Fact]
        public void FailureSummaryShowsTheLastDayHourByHour()
        {
            var browser = new Browser().WithServers();
            string html = browser.Get("RP_FailureSummary.aspx").Body;

            // Only the eight charts in FailureCharts are checked, each for 25 hourly points and at
            // least one non-zero value.
            foreach (int n in FailureCharts)
            {
                Assert.Equal(25, Chart(html, n).Length);
                Assert.Contains(Chart(html, n), point => point[1] != "0");
            }
            Assert.Equal(new double[] { 5, 1, 3, 1, 1, 1 }, new[] { 1, 2, 3, 4, 9, 10 }.Select(n => Browser.Sum(Chart(html, n))));
        }

        [Fact]
        public void FailureSummaryCountsTheLastDayUnderAGermanCulture()
        {
            Assert.Equal(5, LastDaySessionsUnderAGermanCulture("RP_FailureSummary.aspx"));
        }

        [Fact]
        public void FailureSummaryRangeShowsOnePointPerWeek()
        {
            DateTime from = DateTime.Today.AddDays(-14), to = DateTime.Today;
            PageSession page = Range("RP_FailureSummary_Range.aspx", 2, from, to, d => d.AddDays(7), FailureCharts, FailureLists);

            string[][] failed = Browser.Rows(page.Render("RadHtmlChart1"));
            // to is from plus 14 days, so the weekly steps land exactly on from, from+7 and to.
            Assert.Equal(new[] { from.ToString(), from.AddDays(7).ToString(), to.ToString() }, failed.Select(point => point[0]));
            Assert.Equal(6, Browser.Sum(failed));
            // Through Range, charts 7 to 10 show "_conf", "_imconf", "_avconf" and "_apconf" in
            // that order.
            Assert.Equal(new double[] { 3, 2, 2, 1 }, new[] { 7, 8, 9, 10 }.Select(n => Browser.Sum(Browser.Rows(page.Render("RadHtmlChart" + n)))));
        }

        [Fact]
        public void P2PFailureSummaryShowsEachPoolsLastDay()
        {
            PageSession page = new Browser().WithServers().Open("RP_P2PFailureSumary.aspx");
            page.SetFromCall("CDRString", "makeDBConnString", "BOCCDRSettings", "lcsCDR");
            // The grid's handler is called directly to load its data before it is rendered.
            page.Call("RadGrid1_NeedDataSource");

            string p1 = "fepool01.corp.example.com", p2 = "fepool02.corp.example.com";
            // The first row is the header. Within each pool and media, the Counts add up to
            // SessionCount and the non-Success Counts add up to FailedCount. For example, fepool02
            // Audio is 1+1+1 = 3 with 2 failed, and the failures per pool (2 and 3) give the
            // seed's 5.
            Assert.Equal(new[]
            {
                new[] { "SessionCount", "FailedCount", "Media", "ErrorCategory", "PoolFQDN", "Count" },
                new[] { "3", "1", "IM", "Success", p1, "2" },
                new[] { "3", "1", "IM", "Expected Failure", p1, "1" },
                new[] { "1", "0", "Application Sharing", "Success", p1, "1" },
                new[] { "6", "1", "Audio", "Success", p1, "5" },
                new[] { "6", "1", "Audio", "Expected Failure", p1, "1" },
                new[] { "2", "0", "Video", "Success", p1, "2" },
                new[] { "2", "1", "Application Sharing", "Success", p2, "1" },
                new[] { "2", "1", "Application Sharing", "Unexpected Failure", p2, "1" },
                new[] { "3", "2", "Audio", "Success", p2, "1" },
                new[] { "3", "2", "Audio", "Expected Failure", p2, "1" },
                new[] { "3", "2", "Audio", "Unexpected Failure", p2, "1" },
                new[] { "1", "0", "Video", "Success", p2, "1" },
            }, Browser.Rows(page.Render("RadGrid1")));
        }

        [Fact]
        public void P2PFailureSummaryRangeShowsEachPoolsSessionsBetweenTheDates()
        {
            PageSession page = new Browser().WithServers().Open("RP_P2PFailureSummary_Range.aspx");
            page.SetFromCall("CDRString", "makeDBConnString", "BOCCDRSettings", "lcsCDR");
            // The window runs from a week ago to the start of tomorrow. Over it, fepool01 IM grows
            // to 4 sessions with 2 expected failures.
            page.Set("startdate", DateTime.Today.AddDays(-7));
            page.Set("enddate", DateTime.Today.AddDays(1));
            page.Call("RadGrid1_NeedDataSource");

            string[][] grid = Browser.Rows(page.Render("RadGrid1"));
            Assert.Contains(new[] { "4", "2", "IM", "Expected Failure", "fepool01.corp.example.com", "2" }, grid);
            Assert.Contains(new[] { "6", "2", "Audio", "Success", "fepool02.corp.example.com", "4" }, grid);
            // 13 rows is a header plus twelve pool, media and category rows, the same shape as the
            // last-day grid.
            Assert.Equal(13, grid.Length);
        }

        [Fact]
        public void P2PFailureSummaryRangeShowsEachPoolsSessionsUnderAGermanCulture()
        {
            PageSession page = German("RP_P2PFailureSummary_Range.aspx");
            page.Set("startdate", DateTime.Today.AddDays(-7));
            page.Set("enddate", DateTime.Today.AddDays(1));
            page.Call("RadGrid1_NeedDataSource");
            Assert.Equal(13, Browser.Rows(page.Render("RadGrid1")).Length);
        }
    }

    // The hourly summaries on a server five and a half hours east of UTC: the local hours of the last day.
    [Collection("Server time zone")]
    public class UsageTimeZoneTests
    {
        /// <summary>
        /// The page is fetched with the server in Asia/Kolkata, and the points of its first chart
        /// are returned.
        /// </summary>
        static string[][] FirstChartInKolkata(string page)
        {
            var browser = new Browser().WithServers();
            // UseTimeZone is static on Browser and so shared by every instance; the finally block
            // resets it even when Get throws. The collection keeps this class's tests from running
            // at the same time.
            Browser.UseTimeZone("Asia/Kolkata");
            try
            {
                return UsageTests.Chart(browser.Get(page).Body, 1);
            }
            finally
            {
                Browser.UseTimeZone(null);
            }
        }

        [Fact]
        public void UsageSummaryEastOfUtcShowsTheLastDayHourByHour()
        {
            string[][] sessions = FirstChartInKolkata("RP_UsageSummary.aspx");
            // Even at a half-hour offset, every label ends on a whole hour with AM or PM, so the
            // buckets start on whole local hours.
            Assert.All(sessions, point => Assert.Matches(":00:00 [AP]M$", point[0]));
            // The total matches the UTC run, so shifting the hours loses no seeded session.
            Assert.Equal(15, Browser.Sum(sessions));
        }

        [Fact]
        public void FailureSummaryEastOfUtcShowsTheLastDayHourByHour()
        {
            string[][] failed = FirstChartInKolkata("RP_FailureSummary.aspx");
            Assert.All(failed, point => Assert.Matches(":00:00 [AP]M$", point[0]));
            // The failure total is likewise unchanged from the UTC run.
            Assert.Equal(5, Browser.Sum(failed));
        }
    }
}
