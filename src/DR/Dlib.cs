using System;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;

namespace DR
{
    // The site's own small helpers: web page fetching, text extraction and formatting.
    public static class Dlib
    {
        // The body of the page at url. The geo service (GetGEOFromNum.aspx, whichever host the page names) is asked at
        // the address of the GeoLookup appSetting instead; every other address is left as it is.
        public static string GetPageContent(string url)
        {
            string geo = System.Web.Configuration.WebConfigurationManager.AppSettings["GeoLookup"];
            Uri asked = new Uri(url);
            if (!string.IsNullOrEmpty(geo) && asked.AbsolutePath.EndsWith("/GetGEOFromNum.aspx", StringComparison.OrdinalIgnoreCase))
                url = new Uri(new Uri(geo), "GetGEOFromNum.aspx" + asked.Query).ToString();
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = 15000;
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }

        // The text of an HTML page, tags removed.
        public static string ParsePage(string html)
        {
            string body = Regex.Replace(html, @"<(script|style)[^>]*>.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            return HttpUtility.HtmlDecode(Regex.Replace(body, "<[^>]*>", "")).Trim();
        }

        // Seconds as "ss" under a minute and "m:ss" from a minute on; nothing yet is "0:00".
        public static string timestringconv(int seconds)
        {
            if (seconds <= 0) return "0:00";
            if (seconds < 60) return seconds.ToString("00");
            return (seconds / 60) + ":" + (seconds % 60).ToString("00");
        }

        public static string SafeGetString(SqlDataReader reader, int i)
        {
            return reader.IsDBNull(i) ? "" : reader.GetString(i);
        }

        // The text between the first begin and the next end after it (each mark kept or not), then the rest after that.
        public static string[] GetStringInBetween(string begin, string end, string text, bool includeBegin, bool includeEnd)
        {
            int start = text.IndexOf(begin, StringComparison.Ordinal);
            if (start < 0) return new[] { "", text };
            int from = start + begin.Length;
            int stop = text.IndexOf(end, from, StringComparison.Ordinal);
            if (stop < 0) return new[] { "", text };
            string between = (includeBegin ? begin : "") + text.Substring(from, stop - from) + (includeEnd ? end : "");
            return new[] { between, text.Substring(stop + end.Length) };
        }
    }
}
