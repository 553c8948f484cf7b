using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Xml.Linq;
using System.Linq;

namespace Tests
{
    // Starts the geo stand-in once for the test run, on the port of the GeoLookup address that src/Web.config gives
    // the site; it ends with the run. If a geo stand-in already answers on that port (./start.sh), that one is used.
    public static class GeoStandIn
    {
        static readonly Lazy<bool> started = new Lazy<bool>(Start);

        public static void Run()
        {
            if (!started.Value) throw new InvalidOperationException("The geo stand-in did not start.");
        }

        static bool Start()
        {
            string address = XDocument.Load(Path.Combine(Browser.SiteRoot, "Web.config")).Descendants("add")
                .First(a => (string)a.Attribute("key") == "GeoLookup").Attribute("value").Value;
            int port = new Uri(address).Port;
            if (Answers(port)) return true;
            string root = Directory.GetParent(Browser.SiteRoot).FullName;
            var start = new ProcessStartInfo("dotnet", string.Format("\"{0}\" --port {1} --parent {2}",
                Path.Combine(root, "stubs", "GeoLookup", "bin", "GeoLookup.dll"), port, Process.GetCurrentProcess().Id))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            Process server = Process.Start(start);
            string line;
            while ((line = server.StandardOutput.ReadLine()) != null && !line.Contains("listening")) { }
            server.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
            return line != null || Answers(port);
        }

        static bool Answers(int port)
        {
            try
            {
                using (new TcpClient("127.0.0.1", port)) return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
