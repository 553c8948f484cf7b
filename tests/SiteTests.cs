/*
 * Checks site-wide behaviour through Browser: pages without a product key redirect to Settings,
 * Expired opens without one, every page is linked from the shared menu and built on
 * MasterPage.master, and a chosen skin carries over to later pages.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class SiteTests
    {
        [Fact]
        public void HomeWithoutAProductKeySendsTheUserToSettings()
        {
            var browser = new Browser();
            Assert.Equal(302, browser.Get("Default.aspx").Status);
            Assert.EndsWith("/Settings.aspx", browser.Last.Location);
        }

        [Fact]
        public void TemplateGateSendsAUserWithoutLicenceToSettings()
        {
            var browser = new Browser();
            Assert.Equal(302, browser.Get("template.aspx").Status);
            Assert.EndsWith("/Settings.aspx", browser.Last.Location);
        }

        [Fact]
        public void ExpiredShowsItsTextAndLeadsBackToSettings()
        {
            var browser = new Browser();
            Assert.Equal(200, browser.Get("Expired.aspx").Status);
            Assert.Contains("licence has expired", browser.Text("Label1"));
            Assert.Equal("Settings.aspx", browser.Attribute("HyperLink1", "href"));
        }

        [Fact]
        public void TheMenuOfEveryPageLeadsToEachPage()
        {
            var browser = new Browser();
            string body = browser.Get("Expired.aspx").Body;
            // Links are gathered from one page only, which is enough because every page must use
            // the master page checked below.
            string[] links = Regex.Matches(body, "href=\"([^\"]*\\.aspx)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            foreach (string file in Directory.GetFiles(Browser.SiteRoot, "*.aspx", SearchOption.AllDirectories))
            {
                // Each file path is made relative to the site root with forward slashes, so a page
                // in a subfolder matches the form its href takes.
                string page = file.Substring(Browser.SiteRoot.Length + 1).Replace('\\', '/');
                Assert.Contains(page, links);
                Assert.Contains("MasterPageFile=\"~/MasterPage.master\"", File.ReadAllText(file));
            }
        }

        [Fact]
        public void ChoosingTheBlackSkinDarkensThePages()
        {
            var browser = new Browser();
            browser.Get("Expired.aspx");
            // Whitespace is stripped so the Silk skin name matches however the markup is indented.
            Assert.Contains(">Silk<", Regex.Replace(browser.Last.Body, "\\s+", ""));
            Assert.DoesNotMatch("<form [^>]*class=\"qsfDark\"", browser.Last.Body);

            browser.Click("Expired.aspx", "SkinChooser", "SkinChooser", "Black");
            Assert.Matches("<form [^>]*class=\"qsfDark\"", browser.Last.Body);
            // A later page also carries the dark class, so the choice outlasts the postback.
            Assert.Matches("<form [^>]*class=\"qsfDark\"", browser.Get("Settings.aspx").Body);
        }
    }
}
