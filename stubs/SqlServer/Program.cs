// Stand-in for SQL Server: entry point — builds fresh catalogs, then serves TDS on 127.0.0.1.
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace SqlServerStandIn;

public static class Program
{
    public static int Main(string[] args)
    {
        int port = 1433;
        string user = "sa", password = "sa", data = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--port": port = int.Parse(args[i + 1]); break;
                case "--user": user = args[i + 1]; break;
                case "--password": password = args[i + 1]; break;
                case "--data": data = args[i + 1]; break;
                case "--parent": ExitWith(int.Parse(args[i + 1])); break;
                default:
                    Console.Error.WriteLine("usage: SqlServer [--port N] [--user U] [--password P] [--data DIR] [--parent PID]");
                    return 2;
            }
        }
        data ??= Path.Combine(Path.GetTempPath(), "sqlserver-standin-" + port);
        Catalogs.Build(data);

        // Only loopback is bound here, whereas SQL Server's TCP listener accepts on all addresses
        // by default.
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        var options = new Options(((IPEndPoint)listener.LocalEndpoint).Port, user, password, data);
        Console.WriteLine($"listening on 127.0.0.1:{options.Port}");
        Console.Out.Flush();
        while (true)
        {
            TcpClient client;
            try { client = listener.AcceptTcpClient(); }
            catch (SocketException e) { Console.Error.WriteLine("accept: " + e.Message); continue; }
            client.NoDelay = true;
            new Thread(() => new Session(client, options).Run()) { IsBackground = true }.Start();
        }
    }

    // Ends the stand-in when the process that started it (a test run) ends.
    static void ExitWith(int parent)
    {
        Process process = Process.GetProcessById(parent);
        new Thread(() => { process.WaitForExit(); Environment.Exit(0); }) { IsBackground = true }.Start();
    }
}
