/*
 * Exercises Settings.aspx through Browser posts. Thresholds and the product key are kept in
 * cookies and shown again on the next visit, and the clear button expires them. A licence update
 * against a refusing server marks the gated pages expired, and each server's test button shows a
 * tick or a red cross. Click takes the page, the control posted, then name/value pairs for the
 * form fields.
 */
using System;
using Xunit;

namespace Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SavedThresholdsShowOnTheNextVisit()
        {
            var browser = new Browser();
            browser.Get("Settings.aspx");
            // 5 is the value shown before anything is saved.
            Assert.Equal("5", browser.Value("ABGreenCombo"));
            browser.Click("Settings.aspx", "RadSave", "ABGreenCombo", "7", "ABOrangeCombo", "30", "AGGreenCombo", "40", "AGOrangeCombo", "80", "CheckBox1", "on");
            Assert.True(browser.HasCookie("BOCThresholds"));

            browser.Get("Settings.aspx");
            Assert.Equal("7", browser.Value("ABGreenCombo"));
            Assert.Equal("30", browser.Value("ABOrangeCombo"));
            Assert.Equal("40", browser.Value("AGGreenCombo"));
            Assert.Equal("80", browser.Value("AGOrangeCombo"));
            Assert.Equal("on", browser.Value("CheckBox1"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void LicenceUpdateWithTheServerRefusingSendsGatedPagesToExpired(bool keySavedFirst)
        {
            var browser = new Browser();
            browser.Get("Settings.aspx");
            // In the true case the key is saved before the update, so both the saved-key and
            // unsaved-key paths must reach the same expired state.
            if (keySavedFirst) browser.Click("Settings.aspx", "RadSave", "RadPK", "PK-1234-5678");
            browser.Click("Settings.aspx", "Button1", "RadPK", "PK-1234-5678");

            Assert.Equal("PK-1234-5678", browser.Value("RadPK"));
            Assert.Equal("None Found", browser.Text("companyLabel"));
            // The expiry shown, parsed in the current culture, must lie in the past.
            Assert.True(DateTime.Parse(browser.Text("expireLabel")) < DateTime.Now);
            Assert.EndsWith("redx.png", browser.Attribute("ImageDRAVINIA", "src"));

            // The gate of template.aspx now redirects to Expired instead of Settings.
            Assert.Equal(302, browser.Get("template.aspx").Status);
            Assert.EndsWith("/Expired.aspx", browser.Last.Location);
        }

        [Fact]
        public void ClearExpiresEverySavedCookie()
        {
            var browser = new Browser();
            browser.Get("Settings.aspx");
            browser.Click("Settings.aspx", "RadSave", "RadPK", "PK-1", "ABGreenCombo", "9");
            Assert.True(browser.HasCookie("BOCPKSettings"));

            browser.Click("Settings.aspx", "RadSave0");
            // RadSave0 redirects back to Settings with both cookies gone.
            Assert.EndsWith("/Settings.aspx", browser.Last.Location);
            Assert.False(browser.HasCookie("BOCPKSettings"));
            Assert.False(browser.HasCookie("BOCThresholds"));

            browser.Get("Settings.aspx");
            // After clearing, the fields return to their defaults: an empty key and threshold 5.
            Assert.Equal("", browser.Value("RadPK"));
            Assert.Equal("5", browser.Value("ABGreenCombo"));
        }

        [Fact]
        public void ServerTestAndSaveShowsTheTickAndKeepsTheServers()
        {
            var browser = new Browser().WithServers();
            // WithServers leaves the last response holding the server images, which must show the
            // tick and no alert.
            Assert.EndsWith("greencheck.png", browser.Attribute("ImageARC", "src"));
            Assert.DoesNotContain("window.alert", browser.Last.Body);

            browser.Get("Settings.aspx");
            foreach (string part in new[] { "RTC", "CDR", "ARC" })
            {
                // Each of the three servers keeps the saved instance and user in fields named
                // "Rad" plus its part.
                Assert.Equal(SqlStandIn.Server, browser.Value("Rad" + part + "Instance"));
                Assert.Equal(SqlStandIn.User, browser.Value("Rad" + part + "User"));
                Assert.EndsWith("greencheck.png", browser.Attribute("Image" + part, "src"));
            }
        }

        [Fact]
        public void ServerChangedAfterSavingIsTheOneTestedAndSaved()
        {
            var browser = new Browser().WithServers();
            // The changed password is tested on save, which gives the cross, and it is still
            // saved.
            browser.Click("Settings.aspx", "RadSave", "RadCDRPassword", "wrong");
            Assert.EndsWith("redx.png", browser.Attribute("ImageCDR", "src"));

            browser.Get("Settings.aspx");
            Assert.Equal("wrong", browser.Value("RadCDRPassword"));
        }

        [Fact]
        public void AWrongPasswordOrServerShowsTheRedCross()
        {
            var browser = new Browser();
            browser.Get("Settings.aspx");
            browser.Click("Settings.aspx", "RadCDRTest", "RadCDRInstance", SqlStandIn.Server, "RadCDRUser", SqlStandIn.User, "RadCDRPassword", "wrong");
            Assert.EndsWith("redx.png", browser.Attribute("ImageCDR", "src"));
            Assert.Contains("Login failed for user", browser.Last.Body);

            // The .invalid top-level domain never resolves, so this test fails at reaching the
            // server rather than at the login.
            browser.Click("Settings.aspx", "RadButtonRTC", "RadRTCInstance", "no-such-server.invalid", "RadRTCUser", SqlStandIn.User, "RadRTCPassword", SqlStandIn.Password);
            Assert.EndsWith("redx.png", browser.Attribute("ImageRTC", "src"));
        }

        [Fact]
        public void LicenceUpdateCountsTheAddressBookUsers()
        {
            PageSession settings = new Browser().Open("Settings.aspx");
            // GetUserCount is called directly with the rtcab database and returns the count as a
            // string.
            string users = settings.Call("GetUserCount", SqlStandIn.Server, "rtcab", SqlStandIn.User, SqlStandIn.Password);
            Assert.Equal("10", users);
        }
    }
}
