using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Tests
{
    // Starts the SQL Server stand-in once for the test run, on a free port over a fresh copy of its seed; it ends with the run.
    public static class SqlStandIn
    {
        public const string User = "reports";
        public const string Password = "Rep;0rts!";
        static readonly Lazy<int> port = new Lazy<int>(Start);

        public static string Server
        {
            get { return "127.0.0.1," + port.Value; }
        }

        static int Start()
        {
            // The seed's calls of today lie minutes before it is loaded, and the tests read them within a minute or two:
            // loaded in the last minutes of a day or the first of the next, they fall on another day than the tests'.
            TimeSpan time = DateTime.Now.TimeOfDay;
            if (time < TimeSpan.FromMinutes(4) || time > TimeSpan.FromMinutes(1435))
                Thread.Sleep(TimeSpan.FromMinutes(time.TotalMinutes < 4 ? 4 : 1444) - time);
            string root = Directory.GetParent(Browser.SiteRoot).FullName;
            string data = Path.Combine(Path.GetTempPath(), "sqlstandin-" + Guid.NewGuid().ToString("N"));
            var start = new ProcessStartInfo("dotnet", string.Format("\"{0}\" --port 0 --user {1} --password {2} --data \"{3}\" --parent {4}",
                Path.Combine(root, "stubs", "SqlServer", "bin", "SqlServer.dll"), User, Password, data, Process.GetCurrentProcess().Id))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            Process server = Process.Start(start);
            string line;
            while ((line = server.StandardOutput.ReadLine()) != null && !line.Contains("listening")) { }
            if (line == null) throw new InvalidOperationException("The SQL Server stand-in did not start.");
            server.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
            return int.Parse(line.Substring(line.LastIndexOf(':') + 1));
        }
    }
}
