using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using Xunit;

namespace Tests
{
    // Tests that move the site to another time zone run alone, after the others.
    [CollectionDefinition("Server time zone", DisableParallelization = true)]
    public class ServerTimeZone
    {
    }

    // A browser on the site: keeps its cookies, posts forms back as a browser does, and reads what the pages show.
    public class Browser
    {
        static readonly Lazy<SiteHost> host = new Lazy<SiteHost>(Start);
        readonly Dictionary<string, string> cookies = new Dictionary<string, string>();

        public PageResponse Last { get; private set; }

        public static string SiteRoot
        {
            get
            {
                for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
                    if (File.Exists(Path.Combine(dir.FullName, "src", "Web.config"))) return Path.Combine(dir.FullName, "src");
                throw new DirectoryNotFoundException("src/Web.config");
            }
        }

        static SiteHost Start()
        {
            string assembly = typeof(SiteHost).Assembly.Location;
            File.Copy(assembly, Path.Combine(SiteRoot, "bin", Path.GetFileName(assembly)), true);
            return (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", SiteRoot);
        }

        public string CookieHeader
        {
            get { return string.Join("; ", cookies.Select(c => c.Key + "=" + c.Value)); }
        }

        public bool HasCookie(string name)
        {
            return cookies.ContainsKey(name);
        }

        public PageResponse Get(string page, string query = "")
        {
            return Keep(host.Value.Request("GET", page, query, CookieHeader, null));
        }

        // Posts the last page's form back, as a click on the control whose ID is given, with the fields changed.
        public PageResponse Click(string page, string controlId, params string[] changes)
        {
            var fields = FormFields(Last.Body);
            for (int i = 0; i + 1 < changes.Length; i += 2)
            {
                if (changes[i + 1] == null) fields.Remove(NameOf(changes[i]));
                else fields[NameOf(changes[i])] = changes[i + 1];
            }
            string target = NameOf(controlId);
            if (Regex.IsMatch(Last.Body, "<input type=\"submit\" name=\"" + Regex.Escape(target) + "\""))
                fields[target] = "clicked";
            else
                fields["__EVENTTARGET"] = target;
            string form = string.Join("&", fields.Select(f => HttpUtility.UrlEncode(f.Key) + "=" + HttpUtility.UrlEncode(f.Value)));
            return Keep(host.Value.Request("POST", page, "", CookieHeader, form));
        }

        // Saves the SQL Server stand-in as the RTC, CDR and archive server on the Settings page, as a user does.
        public Browser WithServers()
        {
            Get("Settings.aspx");
            foreach (string part in new[] { "RTC", "CDR", "ARC" })
                Click("Settings.aspx", part == "RTC" ? "RadButtonRTC" : "Rad" + part + "Test",
                    "Rad" + part + "Instance", SqlStandIn.Server, "Rad" + part + "User", SqlStandIn.User, "Rad" + part + "Password", SqlStandIn.Password);
            return this;
        }

        // The site runs as on a server in this time zone (null: the machine's own); only tests of the "Server time zone" collection use it.
        public static void UseTimeZone(string name)
        {
            host.Value.UseTimeZone(name);
        }

        public PageSession Open(string page)
        {
            return host.Value.Open(page, CookieHeader);
        }

        // Keeps the cookies that a page opened behind its gate wrote, as a browser keeps those of a response.
        public Browser KeepCookies(PageSession page)
        {
            foreach (string pair in page.ResponseCookies())
                cookies[pair.Substring(0, pair.IndexOf('='))] = pair.Substring(pair.IndexOf('=') + 1);
            return this;
        }

        // The full form name of a control of the last page, from its ID.
        public string NameOf(string id)
        {
            Match m = Regex.Match(Last.Body, "name=\"([^\"]*\\$" + Regex.Escape(id) + ")\"");
            return m.Success ? m.Groups[1].Value : id;
        }

        // The text of the element with the given ID on the last page.
        public string Text(string id)
        {
            Match m = Regex.Match(Last.Body, "<(\\w+)[^>]*id=\"[^\"]*_" + Regex.Escape(id) + "\"[^>]*>(.*?)</\\1>", RegexOptions.Singleline);
            return m.Success ? HttpUtility.HtmlDecode(Regex.Replace(m.Groups[2].Value, "<[^>]*>", "")).Trim() : null;
        }

        public string Attribute(string id, string attribute)
        {
            Match tag = Regex.Match(Last.Body, "<[^>]*id=\"[^\"]*_" + Regex.Escape(id) + "\"[^>]*>");
            Match m = Regex.Match(tag.Value, attribute + "=\"([^\"]*)\"");
            return m.Success ? HttpUtility.HtmlDecode(m.Groups[1].Value) : null;
        }

        public string Value(string id)
        {
            return FormFields(Last.Body).TryGetValue(NameOf(id), out string v) ? v : null;
        }

        // The rows of the grid or chart with the given ID on the last page.
        public string[][] Table(string id)
        {
            return Rows(Regex.Match(Last.Body, "<(table|div) [^>]*id=\"[^\"]*_" + id + "\".*?</\\1>", RegexOptions.Singleline).Value);
        }

        // The sum of a chart's values.
        public static double Sum(string[][] chart)
        {
            return chart.Sum(point => double.Parse(point[1], CultureInfo.InvariantCulture));
        }

        // The rows of the tables in some HTML, each as the texts of its cells.
        public static string[][] Rows(string html)
        {
            return Regex.Matches(html, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline).Cast<Match>()
                .Select(row => Regex.Matches(row.Groups[1].Value, "<t[hd][^>]*>(.*?)</t[hd]>", RegexOptions.Singleline).Cast<Match>()
                    .Select(cell => HttpUtility.HtmlDecode(Regex.Replace(cell.Groups[1].Value, "<[^>]*>", "")).Trim()).ToArray())
                .ToArray();
        }

        PageResponse Keep(PageResponse response)
        {
            foreach (string set in response.SetCookies)
            {
                string pair = set.Split(';')[0];
                int eq = pair.IndexOf('=');
                string name = pair.Substring(0, eq).Trim();
                Match expires = Regex.Match(set, ";\\s*expires=([^;]*)", RegexOptions.IgnoreCase);
                if (expires.Success && DateTime.Parse(expires.Groups[1].Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal) < DateTime.UtcNow)
                    cookies.Remove(name);
                else
                    cookies[name] = pair.Substring(eq + 1);
            }
            Last = response;
            return response;
        }

        static Dictionary<string, string> FormFields(string html)
        {
            var fields = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(html, "<input [^>]*>"))
            {
                string type = Attr(input.Value, "type"), name = Attr(input.Value, "name");
                if (name == null || type == "submit" || (type == "checkbox" && !input.Value.Contains("checked"))) continue;
                fields[name] = type == "checkbox" ? "on" : Attr(input.Value, "value") ?? "";
            }
            foreach (Match select in Regex.Matches(html, "<select [^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                Match chosen = Regex.Match(select.Groups[2].Value, "<option [^>]*selected=\"selected\"[^>]*>");
                if (!chosen.Success) chosen = Regex.Match(select.Groups[2].Value, "<option [^>]*>");
                if (chosen.Success) fields[select.Groups[1].Value] = Attr(chosen.Value, "value");
            }
            return fields;
        }

        static string Attr(string tag, string name)
        {
            Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return m.Success ? HttpUtility.HtmlDecode(m.Groups[1].Value) : null;
        }
    }
}
