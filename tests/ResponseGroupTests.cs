using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace Tests
{
    // The Response Group pages: queues now, wallboard, parked calls, usage trends and missed calls.
    public class ResponseGroupTests
    {
        /// <summary>
        /// Queue ids that Wallboard puts into QID; the queues-now grid shows them lowercased.
        /// </summary>
        const string HelpDesk = "7A1C2E34-5B6D-4F80-9A1B-2C3D4E5F6071", Sales = "3E9F1B20-8C47-4D5A-B6E2-917C0D2A4B58";

        static string TextOf(string html)
        {
            // Tags become spaces before entities are decoded, so an encoded angle bracket in the
            // text isn't taken for a tag and stripped; whitespace runs then collapse to one space
            // and the ends are trimmed, so "<span>1:35</span>" gives "1:35".
            return Regex.Replace(HttpUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", " ")), "\\s+", " ").Trim();
        }

        static double Sum(string chartHtml)
        {
            // Adds up a chart's label/value rows through Browser.Sum.
            return Browser.Sum(Browser.Rows(chartHtml));
        }

        // Each series of a chart by its caption, as label/value rows.
        static ILookup<string, string[]> Series(string chartHtml)
        {
            // Text before the first caption is skipped; each remaining part's caption runs up to
            // its closing tag and that part's rows are filed under it, so two parts with the same
            // caption end up under one key.
            return Regex.Split(chartHtml, "<caption>").Skip(1)
                .SelectMany(part => Browser.Rows(part).Select(row => new { Caption = part.Substring(0, part.IndexOf("</caption>")).Trim(), Row = row }))
                .ToLookup(x => x.Caption, x => x.Row);
        }

        // Wallboard1 behind its product-key gate, after its load on the first request (connections, queues, agents),
        // with the queue of that index chosen as its load takes it on a postback.
        static PageSession Wallboard(Browser browser, int queue = -1)
        {
            PageSession page = browser.Open("Wallboard1.aspx");
            // The three connection strings are set from makeDBConnString calls before loadGroups
            // and loadAgents run.
            page.SetFromCall("RGDyncString", "makeDBConnString", "BOCRGSSettings", "rgsdyn");
            page.SetFromCall("RGConfigString", "makeDBConnString", "BOCRGSSettings", "rgsconfig");
            page.SetFromCall("CDRString", "makeDBConnString", "BOCCDRSettings", "lcsCDR");
            page.Call("loadGroups");
            page.Call("loadAgents");
            foreach (string chart in new[] { "RadHtmlChart1:_weekCallGraph", "RadHtmlChart2:_hourlyCallGraph", "RadHtmlChart3:_answeredCallGraph", "inLV:InQ", "outLV:OutQ" })
                page.Assign(chart.Split(':')[0] + ".DataSource", chart.Split(':')[1]);
            // With the default -1 no queue is chosen, leaving whatever the page picks on its own,
            // which the remembered-queue test depends on.
            if (queue < 0) return page;
            page.Call("comboGroups.set_SelectedIndex", queue);
            // Index 0 maps to HelpDesk and any other index to Sales.
            page.Set("QID", queue == 0 ? HelpDesk : Sales);
            return page;
        }

        [Fact]
        public void QueuesNowShowCallsWaitingAndLongestWaitPerQueue()
        {
            PageSession page = new Browser().WithServers().Open("Default2.aspx");
            // Default2 gets only the dynamic and config connection strings; getQ runs after the
            // grid and chart are bound to Qlist and _callsGraph.
            page.SetFromCall("RGDyncString", "makeDBConnString", "BOCRGSSettings", "rgsdyn");
            page.SetFromCall("RGConfigString", "makeDBConnString", "BOCRGSSettings", "rgsconfig");
            page.Assign("RadGrid1.DataSource", "Qlist");
            page.Assign("RadHtmlChart1.DataSource", "_callsGraph");
            page.Call("getQ");

            string[][] grid = Browser.Rows(page.Render("RadGrid1"));
            Assert.Equal(new[] { "Name", "Id", "Maxwaitingtime", "Maxtimeeasy", "Callers" }, grid[0]);
            // A 95-second wait shows as "1:35" in the easy column while 20 stays "20", so both
            // forms of that column are checked.
            Assert.Equal(new[] { "Help Desk Queue", HelpDesk.ToLower(), "95", "1:35", "3" }, grid[1]);
            Assert.Equal(new[] { "Sales Queue", Sales.ToLower(), "20", "20", "1" }, grid[2]);
            // The chart repeats the callers per queue: 3 and 1, the same counts as the grid.
            Assert.Equal(new[] { new[] { "Help Desk Queue", "3" }, new[] { "Sales Queue", "1" } }, Browser.Rows(page.Render("RadHtmlChart1")));
        }

        [Fact]
        public void WallboardShowsTheQueueNowAndItsAgentsInAndOutOfItsGroups()
        {
            PageSession page = Wallboard(new Browser().WithServers(), 0);
            // Both ticks run before any render because the figures checked below come from both.
            page.Call("callsTimer_Tick");
            page.Call("cdrTimer_Tick");

            Assert.Equal("3", TextOf(page.Render("activeCalls")));
            Assert.Equal("1:35", TextOf(page.Render("longestCall")));
            Assert.Equal("Agents in Group (2)", TextOf(page.Render("inGroupLabel")));
            Assert.Equal(new[] { "Carla Jensen", "Emma Schulz" }, page.Items("inLV"));
            Assert.Equal(new[] { "David Okafor" }, page.Items("outLV"));
            // The expected values equal 2/3 and 1/3 of the three agents listed, two in the group
            // and one out; the bands after each value are the gauge's ranges in the order
            // rendered.
            Assert.Equal("66.67 Red 0-35 Orange 35-75 Green 75-100", TextOf(page.Render("RadRadialGauge2")));
            Assert.Equal("33.33 Green 0-25 Orange 26-65 Red 66-100", TextOf(page.Render("RadRadialGauge3")));
        }

        [Fact]
        public void WallboardCountsTheChosenPeriodInItsFiguresChartsAndAbandonGauge()
        {
            PageSession page = Wallboard(new Browser().WithServers(), 0);
            // The page runs in de-DE while the expected labels and percentage are built with the
            // invariant culture, so a figure formatted in the page culture would fail to match.
            page.UseCulture("de-DE");
            // (weekday + 6) % 7 counts the days since Monday: Sunday gives 6, Monday 0, Wednesday
            // 2.
            DateTime today = DateTime.Today, monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
            // Combo index 0 is paired with today and index 2 with the week from Monday.
            foreach (var period in new[] { new { Index = 0, From = today }, new { Index = 2, From = monday } })
            {
                page.Call("comboDate.set_SelectedIndex", period.Index);
                page.Call("cdrTimer_Tick");
                int total = int.Parse(TextOf(page.Render("totalCalls"))), abandoned = int.Parse(TextOf(page.Render("abandonedCalls")));
                // One "M/d" label per day from the period's start through today; on a Wednesday
                // the week gives three labels.
                string[] days = Enumerable.Range(0, (today - period.From).Days + 1).Select(d => period.From.AddDays(d).ToString("M/d", CultureInfo.InvariantCulture)).ToArray();

                Assert.True(total >= 2 && abandoned >= 1, total + " calls, " + abandoned + " abandoned");
                // RadHtmlChart1 can hold days outside the period, so only rows whose label is
                // among the period's days are added before comparing with the total.
                Assert.Equal(total, Browser.Rows(page.Render("RadHtmlChart1")).Where(r => days.Contains(r[0])).Sum(r => int.Parse(r[1])));
                // Answered calls are total minus abandoned, e.g. 3 calls with 1 abandoned must sum
                // to 2.
                Assert.Equal(total - abandoned, Sum(page.Render("RadHtmlChart3")));
                // The abandon rate is 100 × abandoned / total in "0.##", e.g. 1 of 3 gives
                // "33.33"; decimal keeps that rounding exact, and the regex takes the gauge's text
                // up to the next tag.
                Assert.Equal((100m * abandoned / total).ToString("0.##", CultureInfo.InvariantCulture), Regex.Match(page.Render("RadRadialGauge1"), "gaugeValue\">([^<]*)<").Groups[1].Value);
                Assert.NotEqual("0:00", TextOf(page.Render("avgWaitTime")));
                Assert.NotEqual("0:00", TextOf(page.Render("avgAbandonTime")));
                // The hourly chart is compared with the total only in today's period.
                if (period.From == today) Assert.Equal(total, Sum(page.Render("RadHtmlChart2")));
            }
            // After the loop the week period stays chosen; some RadHtmlChart4 series whose caption
            // ends with the weekday name of two days ago must hold a value of at least 1.
            string twoDaysAgo = today.AddDays(-2).DayOfWeek.ToString();
            Assert.Contains(Series(page.Render("RadHtmlChart4")), s => s.Key.EndsWith(twoDaysAgo) && s.Any(r => int.Parse(r[1]) >= 1));
        }

        [Fact]
        public void WallboardRemembersTheQueueLastChosen()
        {
            var browser = new Browser().WithServers();
            PageSession first = Wallboard(browser, 1);
            // The change handler runs on the first session; the next session reuses its cookies
            // and opens without choosing a queue.
            first.Call("comboGroups_SelectedIndexChanged");

            PageSession next = Wallboard(browser.KeepCookies(first));
            // The Sales option must carry selected="selected", with whitespace allowed around its
            // label.
            Assert.Matches("<option [^>]*value=\"" + Sales + "\"[^>]*selected=\"selected\"[^>]*>\\s*Sales Queue\\s*<", next.Render("comboGroups"));
        }

        [Fact]
        public void WallboardMapsTodaysCallersGreenWhenAnsweredRedWhenMissed()
        {
            // GeoStandIn runs before the page opens and before the ticks that build the markers.
            GeoStandIn.Run();
            PageSession page = Wallboard(new Browser().WithServers(), 0);
            page.Call("cdrTimer_Tick");
            // cdrTimer_Tick runs first, then the checkbox is set, then mapTimer_Tick; each marker
            // row reads label, latitude, longitude, shape.
            page.Call("CheckBox1.set_Checked", true);
            page.Call("mapTimer_Tick");

            string[][] markers = Browser.Rows(page.Render("RadMap1"));
            // The answered caller must get green-shape and the missed one red-shape-large.
            Assert.Contains(markers, m => m[0].Contains("+31205550147<br/>Amsterdam ,NL") && m.Skip(1).SequenceEqual(new[] { "52.3676", "4.9041", "green-shape" }));
            Assert.Contains(markers, m => m[0].Contains("+61290001234<br/>Sydney ,AU") && m.Skip(1).SequenceEqual(new[] { "-33.8688", "151.2093", "red-shape-large" }));
        }

        [Fact]
        public void ParkedCallsListTheOrbitsInUse()
        {
            PageSession page = new Browser().WithServers().Open("LD_ParkedCalls.aspx");
            // Parked calls use the cpsdyn database in the RGDyncString field.
            page.SetFromCall("RGDyncString", "makeDBConnString", "BOCRGSSettings", "cpsdyn");
            page.Call("getParks");

            string[][] grid = Browser.Rows(page.Render("RadGrid1"));
            Assert.Equal(new[] { "Orbit", "ParkerID", "OrbitState", "LastUpdate" }, grid[0]);
            // Only orbit, parker and state are compared; the last-update column is left out.
            Assert.Equal(new[] { "*7001 alice.martin@example.com 1", "*7002 david.okafor@example.com 1", "*7004 grace.liu@example.com 1" },
                grid.Skip(1).Select(r => string.Join(" ", r.Take(3))));
        }

        // Received, offered to no agent, answered, abandoned, offers answered, offers missed, (duration), answered and abandoned after a miss.
        static void AssertTrend(Func<int, string> chart, int points, params int[] sums)
        {
            // Charts 1 to 9 map onto eight sums: chart 7 is the duration and only needs a positive
            // total, so for i > 7 the index drops by two, e.g. chart 8 reads sums[6].
            for (int i = 1; i <= 9; i++)
            {
                string html = chart(i);
                // Each chart needs at least points rows, one per hour of the span.
                Assert.True(Browser.Rows(html).Length >= points, "chart " + i);
                if (i == 7) Assert.True(Sum(html) > 0);
                else Assert.Equal(sums[i < 7 ? i - 1 : i - 2], Sum(html));
            }
        }

        [Fact]
        public void UsageTrendChartsTheLast24HoursHourByHour()
        {
            string body = new Browser().WithServers().Get("RP_RGSUsage_Trend.aspx").Body;
            // Each chart is cut from the whole body by its id suffix up to the first closing div;
            // the quote after the number keeps RadHtmlChart1 from matching a longer id. 24 points
            // cover the 24 hours.
            AssertTrend(i => Regex.Match(body, "id=\"[^\"]*_RadHtmlChart" + i + "\"[^>]*>(.*?)</div>", RegexOptions.Singleline).Value, 24, 8, 1, 5, 3, 5, 4, 1, 2);
        }

        /// <summary>
        /// Sharing the "Server time zone" collection keeps this class from running in parallel with
        /// other tests that change the server zone.
        /// </summary>
        [Collection("Server time zone")]
        public class UsageTrendOnAServerEastOfUtc
        {
            [Fact]
            public void ChartsTheLast24HoursUpToNow()
            {
                var browser = new Browser().WithServers();
                // The zone is switched after WithServers and reset in finally, so a failed request
                // doesn't leave later tests on Kolkata time.
                Browser.UseTimeZone("Asia/Kolkata");
                string body;
                try
                {
                    body = browser.Get("RP_RGSUsage_Trend.aspx").Body;
                }
                finally
                {
                    Browser.UseTimeZone(null);
                }
                // now is taken in the same zone as the page's hours so the two compare directly.
                DateTime now = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.UtcNow, "Asia/Kolkata");
                string[][] chart = Browser.Rows(Regex.Match(body, "id=\"[^\"]*_RadHtmlChart1\"[^>]*>(.*?)</div>", RegexOptions.Singleline).Value);
                DateTime[] hours = chart.Select(r => DateTime.Parse(r[0], CultureInfo.GetCultureInfo("en-US"))).ToArray();
                // with the offset added instead of subtracted the hours would run 10.5 h past now
                Assert.True(hours.First() <= now.AddHours(-24) && hours.Last() <= now, hours.First() + " to " + hours.Last());
                // Same total of 8 as the hour-by-hour trend test expects for chart 1.
                Assert.Equal(8, Browser.Sum(chart));
            }
        }

        [Theory]
        [InlineData("en-US")]
        [InlineData("de-DE")]
        public void UsageTrendRangeChartsTheChosenDaysHourByHour(string culture)
        {
            PageSession page = new Browser().WithServers().Open("RP_RGSUsage_Trend_Range.aspx");
            page.UseCulture(culture);
            page.SetFromCall("CDRString", "makeDBConnString", "BOCCDRSettings", "LcsCDR");
            // Three days back through tomorrow is four days, hence the 96 hourly points passed to
            // AssertTrend below.
            page.Call("adddata", DateTime.Today.AddDays(-3), DateTime.Today.AddDays(1));
            // Source i-1 feeds chart i, so _avgdur lands on chart 7, the duration chart that
            // AssertTrend treats apart.
            string[] sources = { "_soc", "_foc", "_sac", "_fac", "_slc", "_flc", "_avgdur", "_stc", "_ftc" };
            for (int i = 1; i <= 9; i++)
            {
                page.Assign("RadHtmlChart" + i + ".DataSource", sources[i - 1]);
                page.Call("RadHtmlChart" + i + ".DataBind");
            }
            AssertTrend(i => page.Render("RadHtmlChart" + i), 96, 11, 1, 8, 3, 8, 5, 2, 2);
        }

        [Fact]
        public void UsageTrendRangeWithoutLicenceSendsTheUserToTheSettingsPage()
        {
            var browser = new Browser();
            Assert.Equal(302, browser.Get("RP_RGSUsage_Trend_Range.aspx").Status);
            // Resolving Location against a placeholder base compares only the path, whether the
            // header is relative or absolute.
            Assert.Equal("/Settings.aspx", new Uri(new Uri("http://site/"), browser.Last.Location).AbsolutePath);
        }

        /// <summary>
        /// Sets the start and end dates directly, three days back through tomorrow, after
        /// getWorkflows and getUsers, then asks the grid for its data and binds it.
        /// </summary>
        static PageSession MissedCalls(Browser browser, string culture = "en-US")
        {
            PageSession page = browser.Open("RP_RGS_MissedCalls_Range.aspx");
            page.UseCulture(culture);
            page.SetFromCall("CDRString", "makeDBConnString", "BOCCDRSettings", "lcsCDR");
            page.Call("getWorkflows");
            page.Call("getUsers");
            page.Set("startdate", DateTime.Today.AddDays(-3));
            page.Set("enddate", DateTime.Today.AddDays(1));
            page.Call("RadGrid1_NeedDataSource");
            page.Call("RadGrid1.DataBind");
            return page;
        }

        [Theory]
        [InlineData("en-US")]
        [InlineData("de-DE")]
        public void MissedCallsListAndChartTheCallsNoAgentAnswered(string culture)
        {
            PageSession page = MissedCalls(new Browser().WithServers(), culture);

            string[][] grid = Browser.Rows(page.Render("RadGrid1"));
            Assert.Equal(new[] { "CallTime", "Caller", "Workflow", "Agent", "OCId" }, grid[0]);
            // Call times are left out with Skip(1); the same OCId appears once for each agent
            // listed with it.
            Assert.Equal(new[]
            {
                "+33199001234 Help Desk David Okafor A66B0D38-9D95-447E-BD29-9753A7677796",
                "+33199001234 Help Desk Carla Jensen A66B0D38-9D95-447E-BD29-9753A7677796",
                "+61290001234 Help Desk David Okafor C13E6173-304B-41C8-AD2C-3C3BF87034F8",
            }, grid.Skip(1).Select(r => string.Join(" ", r.Skip(1))));
            // Per-agent counts match the grid rows, two and one, and the workflow chart totals all
            // three.
            Assert.Equal(new[] { new[] { "David Okafor", "2" }, new[] { "Carla Jensen", "1" } }, Browser.Rows(page.Render("RadHtmlChart1")));
            Assert.Equal(new[] { new[] { "Help Desk", "3" } }, Browser.Rows(page.Render("RadHtmlChart2")));
        }

        [Fact]
        public void MissedCallsMapTheCallersGreenWhenAnsweredRedWhenMissed()
        {
            GeoStandIn.Run();
            string[][] markers = Browser.Rows(MissedCalls(new Browser().WithServers()).Render("RadMap1"));

            // Thirteen markers in all for the range, of which the three red ones must match the
            // three missed rows.
            Assert.Equal(13, markers.Length);
            // Coordinates are sorted as strings in descending order, so the check holds whatever
            // order the map renders them in.
            Assert.Equal(new[] { "48.8566 2.3522", "48.8566 2.3522", "-33.8688 151.2093" },
                markers.Where(m => m[3] == "red-shape-large").Select(m => m[1] + " " + m[2]).OrderByDescending(s => s));
            Assert.Contains(markers, m => m[0].StartsWith("<strong>Carla Jensen</strong><br/>+14255550123<br/>Redmond ,US (Answered)") && m[3] == "green-shape");
        }
    }
}
