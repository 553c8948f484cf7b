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

            browser.Click("RP_RegistrationSummary.aspx", "RadComboBox1", "RadComboBox1", "fepool02.corp.example.com");
            Assert.Equal(new[] { 16.0, 16, 10, 6 }, new[] { 1, 2, 3, 4 }.Select(i => Browser.Sum(browser.Table("RadHtmlChart" + i))));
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
            Assert.Equal(24, browser.Table("RadHtmlChart1").Length);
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
            Assert.Equal(72, conferences.Length);
            Assert.InRange(Browser.Sum(conferences), 3, 5);
            Assert.Equal(5, Browser.Sum(im));
        }

        [Fact]
        public void JoinLauncherSummariesOfTheLastMonth()
        {
            var browser = new Browser().WithServers();
            browser.Get("RP_WebApp_JoinLauncher.aspx");
            Assert.Equal(new[] { new[] { "Client", "Requests", "Joins" }, new[] { "Lync Web App", "5", "3" }, new[] { "Skype for Business", "3", "2" } },
                browser.Table("RadGrid1"));
            Assert.Equal(new[] { new[] { "DiagnosticId", "Description", "Count" }, new[] { "0", "Joined", "5" },
                new[] { "3", "Plug-in not installed", "2" }, new[] { "5", "Meeting not found", "1" } }, browser.Table("RadGrid2"));
        }
    }
}
