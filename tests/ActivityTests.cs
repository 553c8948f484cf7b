/*
 * Checks the registration, conference-activity and join-launcher report pages in two ways: a
 * Browser loads a page, clicks a control with field values and reads a control's rendered rows,
 * while a PageSession opens a page, calls its methods, assigns its members and renders one
 * control. Charts render through the chart stub as label and value rows, so the tests assert the
 * row counts and totals of those rows. The German-culture cases repeat totals seen under the
 * default culture. The time-zone class sets the server time zone only for one page load.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    // Registration, conference-activity and join-launcher reports.
    public class ActivityTests
    {
        [Fact]
        public void RegistrationsOfTheChosenPoolSinceThisHourYesterday()
        {
            var browser = new Browser().WithServers();
            browser.Get("RP_RegistrationSummary.aspx");
            Assert.Equal("fepool01.corp.example.com", browser.Value("RadComboBox1"));
            Assert.Equal(new[] { 16.0, 16, 11, 5 }, new[] { 1, 2, 3, 4 }.Select(i => Browser.Sum(browser.Table("RadHtmlChart" + i))));

            // The second pool keeps 16 in charts 1 and 2 and splits the same 16 as 10 + 6 instead
            // of 11 + 5 in charts 3 and 4.
            browser.Click("RP_RegistrationSummary.aspx", "RadComboBox1", "RadComboBox1", "fepool02.corp.example.com");
            Assert.Equal(new[] { 16.0, 16, 10, 6 }, new[] { 1, 2, 3, 4 }.Select(i => Browser.Sum(browser.Table("RadHtmlChart" + i))));
        }

        [Fact]
        public void RegistrationsOfTheLastDayUnderAGermanCulture()
        {
            PageSession page = UsageTests.German("RP_RegistrationSummary.aspx");
            page.Call("getPools");
            // This is the last 24 hours in UTC, and its total of 16 matches chart 1 under the
            // default culture above; the chart stub writes values with the invariant culture, so
            // the German culture cannot change how they read.
            page.Call("adddata", DateTime.UtcNow.AddDays(-1), DateTime.UtcNow);
            page.Assign("RadHtmlChart1.DataSource", "_total");
            page.Call("RadHtmlChart1.DataBind");
            Assert.Equal(16, Browser.Sum(Browser.Rows(page.Render("RadHtmlChart1"))));
        }

        [Fact]
        public void RegistrationsOfAPoolBetweenTwoDates()
        {
            PageSession page = new Browser().WithServers().Open("RP_RegistrationSummary_Range.aspx");
            page.SetFromCall("CDRString", "makeDBConnString", "BOCCDRSettings", "lcsCDR");
            page.Call("getPools");
            page.Call("adddata", DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1));
            page.Assign("RadHtmlChart3.DataSource", "_internal");
            page.Call("RadHtmlChart3.DataBind");

            string[][] chart = Browser.Rows(page.Render("RadHtmlChart3"));
            // Yesterday's midnight to tomorrow's midnight spans 48 hours, which matches the 48
            // points.
            Assert.Equal(48, chart.Length);
            Assert.Equal(11, Browser.Sum(chart));
        }

        [Fact]
        public void ConferenceActivityOfThePoolOverTheLastDay()
        {
            var browser = new Browser().WithServers();
            browser.Get("CF_HourlyStats.aspx");
            // Two conferences on pool 1 (one IM leg each, 35 + 45 minutes, 133 + 45 user minutes, 3 + 4 participants, 2 organizers).
            Assert.Equal(new[] { 2.0, 2, 2, 80, 178, 7, 2 }, Enumerable.Range(1, 7).Select(i => Browser.Sum(browser.Table("RadHtmlChart" + i))));
            // The last day gives 24 points, one for each hour.
            Assert.Equal(24, browser.Table("RadHtmlChart1").Length);
        }

        [Fact]
        public void ConferenceActivityShowsALoginFailureInAnIntactAlert()
        {
            var browser = new Browser();
            browser.Get("Settings.aspx");
            browser.Click("Settings.aspx", "RadCDRTest", "RadCDRInstance", SqlStandIn.Server, "RadCDRUser", SqlStandIn.User, "RadCDRPassword", "wrong");
            browser.Get("CF_HourlyStats.aspx");
            Assert.Matches(@"window.alert\('Login failed for user \\u0027reports\\u0027\.[^'\n]*'\)</script>", browser.Last.Body);
        }

        [Fact]
        public void ConferenceActivityOfAPoolBetweenTwoDates()
        {
            PageSession page = new Browser().WithServers().Open("CF_HourlyStats_Range.aspx");
            page.SetFromCall("CDRString", "makeDBConnString", "BOCCDRSettings", "lcsCDR");
            page.Call("RadDatePicker1.set_SelectedDate", DateTime.Today.AddDays(-2));
            page.Call("RadDatePicker2.set_SelectedDate", DateTime.Today);
            page.Call("getPools");
            page.Call("loadgraphData");

            // Pool 1's three conferences of the last three days: 5 IM legs in all.
            string[][] conferences = Browser.Rows(page.Render("RadHtmlChart1")), im = Browser.Rows(page.Render("RadHtmlChart3"));
            // 72 is 3 × 24: the two days before today and all of today, so the end date counts as
            // a whole day.
            Assert.Equal(72, conferences.Length);
            Assert.InRange(Browser.Sum(conferences), 3, 5);
            Assert.Equal(5, Browser.Sum(im));
        }

        [Fact]
        public void ConferenceActivityOfAPoolBetweenTwoDatesUnderAGermanCulture()
        {
            PageSession page = UsageTests.German("CF_HourlyStats_Range.aspx");
            page.Call("RadDatePicker1.set_SelectedDate", DateTime.Today.AddDays(-2));
            page.Call("RadDatePicker2.set_SelectedDate", DateTime.Today);
            page.Call("getPools");
            page.Call("loadgraphData");
            Assert.Equal(5, Browser.Sum(Browser.Rows(page.Render("RadHtmlChart3"))));
        }

        [Fact]
        public void JoinLauncherSummariesOfTheLastMonth()
        {
            var browser = new Browser().WithServers();
            browser.Get("RP_WebApp_JoinLauncher.aspx");
            // The headers are the property names of the bound items; requests 5 + 3 = 8 equal the
            // counts 5 + 2 + 1 in RadGrid2, and joins 3 + 2 = 5 equal its count for diagnostic 0.
            Assert.Equal(new[] { new[] { "Client", "Requests", "Joins" }, new[] { "Lync Web App", "5", "3" }, new[] { "Skype for Business", "3", "2" } },
                browser.Table("RadGrid1"));
            Assert.Equal(new[] { new[] { "DiagnosticId", "Description", "Count" }, new[] { "0", "Joined", "5" },
                new[] { "3", "Plug-in not installed", "2" }, new[] { "5", "Meeting not found", "1" } }, browser.Table("RadGrid2"));
        }

        [Fact]
        public void JoinLauncherSummariesUnderAGermanCulture()
        {
            PageSession page = UsageTests.German("RP_WebApp_JoinLauncher.aspx");
            page.Call("RadGrid1_NeedDataSource");
            page.Call("RadGrid2_NeedDataSource");
            Assert.Contains(new[] { "Lync Web App", "5", "3" }, Browser.Rows(page.Render("RadGrid1")));
            Assert.Contains(new[] { "0", "Joined", "5" }, Browser.Rows(page.Render("RadGrid2")));
        }
    }

    // The registrations on a server five and a half hours east of UTC: the local hours of the last day.
    [Collection("Server time zone")]
    public class ActivityTimeZoneTests
    {
        [Fact]
        public void RegistrationsEastOfUtcSinceThisHourYesterday()
        {
            var browser = new Browser().WithServers();
            Browser.UseTimeZone("Asia/Kolkata");
            try
            {
                browser.Get("RP_RegistrationSummary.aspx");
            }
            finally
            {
                // This runs in finally, so the time zone is cleared even when the page load
                // throws.
                Browser.UseTimeZone(null);
            }
            string[][] registrations = browser.Table("RadHtmlChart1");
            // At +5:30, a whole UTC hour shown in local time would end in :30:00, which this
            // pattern rejects, so every label must be a whole local hour.
            Assert.All(registrations, point => Assert.Matches(":00:00 [AP]M$", point[0]));
            Assert.Equal(16, Browser.Sum(registrations));
        }
    }
}
