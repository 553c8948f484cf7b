// Stand-in for the phone-number-to-location web service that the maps call:
// GET /GetGEOFromNum.aspx?phone=<digits> answers "lat,lon,place" lines for the longest matching calling code.
// Options: --port N (default 8091); --parent PID ends it when that process (a test run) ends.
using System.Diagnostics;
using System.Net;
using System.Text;

int port = 8091;
for (int i = 0; i + 1 < args.Length; i++)
{
    if (args[i] == "--port") port = int.Parse(args[i + 1]);
    if (args[i] == "--parent")
    {
        Process parent = Process.GetProcessById(int.Parse(args[i + 1]));
        new Thread(() => { parent.WaitForExit(); Environment.Exit(0); }) { IsBackground = true }.Start();
    }
}

// Calling code (with area code where there is one) → latitude, longitude, place.
var places = new Dictionary<string, string>
{
    ["1"] = "39.8283,-98.5795,United States",
    ["1212"] = "40.7128,-74.0060,New York  US",
    ["1312"] = "41.8781,-87.6298,Chicago  US",
    ["1415"] = "37.7749,-122.4194,San Francisco  US",
    ["1425"] = "47.6740,-122.1215,Redmond  US",
    ["1416"] = "43.6532,-79.3832,Toronto  CA",
    ["44"] = "55.3781,-3.4360,United Kingdom",
    ["4420"] = "51.5074,-0.1278,London  GB",
    ["44161"] = "53.4808,-2.2426,Manchester  GB",
    ["49"] = "51.1657,10.4515,Germany",
    ["4930"] = "52.5200,13.4050,Berlin  DE",
    ["4989"] = "48.1351,11.5820,Munich  DE",
    ["33"] = "46.2276,2.2137,France",
    ["331"] = "48.8566,2.3522,Paris  FR",
    ["34"] = "40.4637,-3.7492,Spain",
    ["3491"] = "40.4168,-3.7038,Madrid  ES",
    ["39"] = "41.8719,12.5674,Italy",
    ["3906"] = "41.9028,12.4964,Rome  IT",
    ["31"] = "52.1326,5.2913,Netherlands",
    ["3120"] = "52.3676,4.9041,Amsterdam  NL",
    ["61"] = "-25.2744,133.7751,Australia",
    ["612"] = "-33.8688,151.2093,Sydney  AU",
    ["81"] = "36.2048,138.2529,Japan",
    ["813"] = "35.6762,139.6503,Tokyo  JP",
};

var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"listening on 127.0.0.1:{port}");

while (true)
{
    HttpListenerContext context = listener.GetContext();
    string digits = new string((context.Request.QueryString["phone"] ?? "").Where(char.IsDigit).ToArray());
    string code = Enumerable.Range(1, digits.Length).Select(n => digits.Substring(0, n)).LastOrDefault(places.ContainsKey);
    byte[] body = Encoding.UTF8.GetBytes(code == null ? "" : places[code] + "\n");
    context.Response.StatusCode = code == null ? 404 : 200;
    context.Response.ContentType = "text/plain";
    context.Response.OutputStream.Write(body);
    context.Response.Close();
}
