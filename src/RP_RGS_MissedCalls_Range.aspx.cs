/*
 * Builds a report of response-group calls over a chosen date range that no agent answered. The
 * report appears as a grid, two per-name count charts and a map of caller locations. On each
 * request Page_Load checks a license cookie, builds connection strings from encrypted cookies,
 * loads the workflow and user lookup lists, reads the date pickers, shifts the range to UTC and
 * then calls RadGrid1_NeedDataSource directly. That method runs a stored procedure, treats a
 * conversation as answered when any of its rows has a null third column, and keeps the other rows
 * as missed calls whose URIs are resolved through the lookup lists. The lookups must be loaded
 * before the report runs, and the chart lists are page fields that addGraph and addGraph2 fill
 * during that pass.
 */
using System;
using System.Data.SqlClient;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Linq;
using DR;
using System.Text;
using System.Threading.Tasks;
using System.Data;
using System.Web.SessionState;
using Telerik.Web.UI;


public partial class RP_RGS_MissedCalls_Range : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
   
    
    /// <summary>
    /// Exposes the request's profile as DefaultProfile; the cast throws if the configured profile
    /// is of another type.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)Context.Profile;
        }
    }
    protected HttpApplication ApplicationInstance
    {
        get
        {
            return Context.ApplicationInstance;
        }
    }

    string RGDyncString = "";
    /// <summary>
    /// getWorkflows and getUsers overwrite RGConfigString in turn, so after Page_Load it holds the
    /// "mgc" string that was set last.
    /// </summary>
    string RGConfigString = "";
    string CDRString = "";

    /// <summary>
    /// The default range starts at the top of the current hour one day back, so at 14:35 it is
    /// yesterday 14:00. Page_Load replaces it with the picker values unless reading them throws.
    /// </summary>
    DateTime startdate = new DateTime(DateTime.Now.AddDays(-1).Year, DateTime.Now.AddDays(-1).Month, DateTime.Now.AddDays(-1).Day, DateTime.Now.AddDays(-1).Hour, 0, 0);
    DateTime enddate = DateTime.Now;


    /// <summary>
    /// One report row, held as text. CallTime is already formatted in local time. Workflow and
    /// Agent start as raw URIs and are replaced by display names for missed calls.
    /// </summary>
    public class RGSMissedCalls
    {
        string calltime, caller, workflow, agent, ocid;
        public RGSMissedCalls(string calltime, string caller, string workflow, string agent, string ocid)
        {
            this.CallTime = calltime;
            this.Caller = caller;
            this.Workflow = workflow;
            this.Agent = agent;
            this.OCId = ocid;
        }
        public string CallTime { get { return this.calltime; } set { this.calltime = value; } }
        public string Caller { get { return this.caller; } set { this.caller = value; } }
        public string Workflow { get { return this.workflow; } set { this.workflow = value; } }
        public string Agent { get { return this.agent; } set { this.agent = value; } }
        public string OCId { get { return this.ocid; } set { this.ocid = value; } }
    }

    /// <summary>
    /// Chart data: _missedGraph counts missed calls per agent name and _missedGraph2 counts them
    /// per workflow name. Both are cleared at the start of each report pass.
    /// </summary>
    List<GraphClass> _missedGraph = new List<GraphClass>();
    List<GraphClass> _missedGraph2 = new List<GraphClass>();
    /// <summary>
    /// A name and value pair bound to a chart; IsExploded is always passed as false here.
    /// </summary>
    public class GraphClass
    {
        string _name;
        double _val;
        bool _isExploded;

        public GraphClass(string name, double val, bool isExploded)
        {
            this._name = name;
            this._val = val;
            this._isExploded = isExploded;
        }

        public string Name { get { return this._name; } set { this._name = value; } }
        public double Val { get { return this._val; } set { this._val = value; } }
        public bool IsExploded { get { return this._isExploded; } set { this._isExploded = value; } }
    }


    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // ScriptTimeout is in seconds, so this allows very long report runs; if setting it
            // fails, the failure is ignored.
            HttpContext.Current.Server.ScriptTimeout = 90000; //set scripttimeout to high number to handle load
        }
        catch (Exception e2)
        {
        }
        /***** Check License Cookie ******/
        try
        {
            // With no license cookie the user is sent to the settings page. With one, the page
            // goes to the expired page only when the decrypted expiry date has passed and the
            // decrypted "good" value is "False". Any decrypt or parse error is swallowed and the
            // page carries on.
            HttpCookie aCookie = Request.Cookies["BOCLicenseSettings"];
            if(aCookie == null)
            {
                Response.Redirect("Settings.aspx");
            }
            else
            {
            if (!string.IsNullOrEmpty(StringCipher.Decrypt(aCookie["expires"], "CookieKeyPlaceholder")))
            {
                if ((DateTime.Parse(StringCipher.Decrypt(aCookie["expires"], "CookieKeyPlaceholder")) < DateTime.Now) && StringCipher.Decrypt(aCookie["good"], "CookieKeyPlaceholder") == "False")
                {
                    Response.Redirect("Expired.aspx");
                }
            }
            }
        }
        catch (Exception e1)
        {
        }
       
        //Get/Set database settings
        try
        {
            // Server, user and password come from encrypted cookies; "lcsCDR" is the catalog the
            // report queries.
            RGDyncString = makeDBConnString("BOCRGSSettings", "rgsdyn");
            RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
            CDRString = makeDBConnString("BOCCDRSettings", "lcsCDR");

        }
        catch (Exception e2)
        {
        }

        // Both lookup lists must be filled before RadGrid1_NeedDataSource runs, because getRGName
        // and getUserName search only these lists.
        getWorkflows();
        getUsers();

        try
        {
            // On first load the range defaults to today's midnight through tomorrow's midnight; on
            // postback the pickers keep the user's choice. If a picker has no date, .Value throws
            // and the fallback range below is used.
            if (!Page.IsPostBack)
            {
                RadDatePicker1.SelectedDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                RadDatePicker2.SelectedDate = RadDatePicker1.SelectedDate.Value.AddDays(1);
            }
            startdate = RadDatePicker1.SelectedDate.Value; 
            enddate = RadDatePicker2.SelectedDate.Value;
        }
        catch (Exception ex)
        {
            startdate = new DateTime(DateTime.Now.AddDays(-1).Year, DateTime.Now.AddDays(-1).Month, DateTime.Now.AddDays(-1).Day, DateTime.Now.AddDays(-1).Hour, 0, 0);
            enddate = DateTime.Now;
        }
        //adjust time zone
        try
        {
            // hourOffset negates the server's UTC offset, which turns local times into UTC for the
            // query. With the server at UTC+2, a 00:00 start becomes 22:00 on the day before.
            TimeSpan localZone = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
            double hourOffset = -localZone.TotalHours;
            startdate = startdate.AddHours(hourOffset);
            enddate = enddate.AddHours(hourOffset);
        }
        catch(Exception exdatetime)
        {
        }

        try
        {
            // The grid data is rebuilt and bound on every load by calling the handler directly
            // with null arguments, which the handler does not read.
            RadGrid1_NeedDataSource(null, null);
            RadGrid1.DataBind();
        }
        catch(Exception ex987)
        {

        }
        
    }
    /// <summary>
    /// Fills the grid, both charts and the map for the current range. The first pass records
    /// answered conversation ids and collects every row. The second pass keeps the rows whose id
    /// was never answered, resolves their names and counts them per agent and per workflow. The map
    /// pass then geolocates every collected row, answered or not.
    /// </summary>
    protected void RadGrid1_NeedDataSource(object sender, Telerik.Web.UI.GridNeedDataSourceEventArgs e)
    {
        using (SqlConnection ReportConnection = new SqlConnection(CDRString))
        {
            _missedGraph.Clear();
            _missedGraph2.Clear();
            List<RGSMissedCalls> _callingLogs = new List<RGSMissedCalls>();
            List<RGSMissedCalls> _finalcalls = new List<RGSMissedCalls>();
            List<string> _answered = new List<string>();


            try
            {
                ReportConnection.Open();
                SqlCommand ReportCommand = new SqlCommand();
                ReportCommand.Connection = ReportConnection;
                ReportCommand.CommandText = "exec CdrRGSCallList @startdate, @enddate";
                // Both dates are passed as ISO 8601 sortable strings (yyyy-MM-ddTHH:mm:ss).
                ReportCommand.Parameters.AddWithValue("@startdate", startdate.ToString("s"));
                ReportCommand.Parameters.AddWithValue("@enddate", enddate.ToString("s"));
                SqlDataReader returnedData = null;
                returnedData = ReportCommand.ExecuteReader();
                if (returnedData.HasRows)
                {
                    while (returnedData.Read())
                    {
                        try
                        {
                            try
                            {
                                // A null in column 2 marks the row's conversation id (column 0) as
                                // answered, so every row sharing that id counts as answered, not
                                // just this one. Each id is stored only once.
                                if (returnedData.IsDBNull(2)) //if answered link to ocid and skip
                                {
                                    if (!_answered.Contains(returnedData.GetString(0)))
                                    {
                                        _answered.Add(returnedData.GetString(0));
                                    }
                                }
                            }
                            catch (Exception e1)
                            {
                            }
                            // Column 9 is the call time, converted to local time and formatted;
                            // columns 3, 4 and 5 are the caller, the workflow URI and the agent
                            // URI. A row where any of these reads throws, such as GetString on a
                            // null, is skipped entirely.
                            _callingLogs.Add(new RGSMissedCalls(returnedData.GetDateTime(9).ToLocalTime().ToString(), returnedData.GetString(3), returnedData.GetString(4), returnedData.GetString(5), returnedData.GetString(0)));
                        }
                        catch (Exception ex88)
                        {
                        }
                    }

                    foreach (RGSMissedCalls r in _callingLogs)
                    {
                        try
                        {
                            // Names are resolved with a "sip:" prefix to match the URIs in the
                            // lookup lists. The resolved names are also the chart keys, so all
                            // unresolved agents are counted under "Name NA".
                            if (!_answered.Contains(r.OCId))
                            {
                                r.Workflow = getRGName("sip:" + r.Workflow);
                                r.Agent = getUserName("sip:" + r.Agent);
                                _finalcalls.Add(r);
                                addGraph(r.Agent);
                                addGraph2(r.Workflow);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                ReportConnection.Close();
            }
            catch (Exception ex)
            {
                // Any query failure is shown in a browser alert, and the grid and charts are still
                // bound to whatever rows were collected.
                MessageBox(ex.Message);
            }
            RadGrid1.DataSource = _finalcalls;
            RadHtmlChart1.DataSource = _missedGraph;
            RadHtmlChart1.DataBind();
            RadHtmlChart2.DataSource = _missedGraph2;
            RadHtmlChart2.DataBind();

            try
            {
                try
                {
                    // Markers are cleared, but a new tile layer is added on each pass.
                    RadMap1.MarkersCollection.Clear();
                }
                catch (Exception ex5)
                {
                }
                MapLayer mp = new MapLayer();
                mp.Type = Telerik.Web.UI.Map.LayerType.Tile;
                mp.Key = "YOUR_BING_MAPS_KEY";
                RadMap1.LayersCollection.Add(mp);

                // Up to 12 lookups run at once, and each worker adds its marker through addpoint,
                // which locks the shared collection. A row whose lookup or parsing throws gets no
                // marker.
                var options = new ParallelOptions { MaxDegreeOfParallelism = 12 };
                Parallel.ForEach(_callingLogs, options, r =>
                {
                    try
                    {
                        // Answered rows still hold raw URIs from the first pass, so the agent name
                        // is resolved here and their Workflow stays a URI. Missed rows were
                        // already resolved above, so their Agent is used as it is.
                        if (_answered.Contains(r.OCId))
                        {
                            try
                            {
                                string coordcity = Dlib.GetPageContent("https://geo-lookup.example/lookup/GetGEOFromNum.aspx?phone=" + r.Caller.TrimStart('+'));
                                // The first line of the lookup reply is read as comma-separated
                                // fields: latitude, longitude, then a location label whose double
                                // spaces are replaced by " ,".
                                string[] resultLocation = coordcity.Split('\n');
                                string[] location = resultLocation[0].Split(',');
                                string xycoords = location[0] + "," + resultLocation[0].Split(',')[1];
                                // The text parts are HTML-encoded before they go into the tooltip
                                // markup; CallTime is inserted without encoding.
                                string titlehover = "<strong>" + HttpUtility.HtmlEncode(getUserName("sip:" + r.Agent)) + "</strong><br/>" + HttpUtility.HtmlEncode(r.Caller) + "<br/>" + HttpUtility.HtmlEncode(resultLocation[0].Split(',')[2].Replace("  "," ,")) + " (Answered)<br/>" + r.CallTime + "<br/>" + HttpUtility.HtmlEncode(r.Workflow);
                                if (string.IsNullOrEmpty(xycoords))
                                {
                                }
                                else
                                {
                                    // Answered calls get a green marker; missed calls get a large
                                    // red one in the branch below.
                                    addpoint(xycoords, titlehover, RadMap1, "green-shape");
                                }
                            }
                            catch (Exception ex29)
                            {
                            }
                        }
                        else
                        {
                            try
                            {
                                string coordcity = Dlib.GetPageContent("https://geo-lookup.example/lookup/GetGEOFromNum.aspx?phone=" + r.Caller.TrimStart('+'));
                                string[] resultLocation = coordcity.Split('\n');
                                string[] location = resultLocation[0].Split(',');
                                string xycoords = location[0] + "," + resultLocation[0].Split(',')[1];
                                string titlehover = "<strong>" + HttpUtility.HtmlEncode(r.Agent) + "</strong><br/>" + HttpUtility.HtmlEncode(r.Caller) + "<br/>" + HttpUtility.HtmlEncode(resultLocation[0].Split(',')[2].Replace("  ", " ,")) + " (Missed)<br/>" + r.CallTime + "<br/>" + HttpUtility.HtmlEncode(r.Workflow);
                                if (string.IsNullOrEmpty(xycoords))
                                {
                                }
                                else
                                {
                                    addpoint(xycoords, titlehover, RadMap1, "red-shape-large");
                                }
                            }
                            catch (Exception ex29)
                            {
                            }
                        }
                        
                    }
                    catch (Exception ex9)
                    {
                    }
                }
                );
                

            }
            catch (Exception exmap)
            {

            }
        }
    }

    /// <summary>
    /// Guards the map's marker collection, which the Parallel.ForEach workers add to at the same
    /// time.
    /// </summary>
    private readonly object markerLock = new object();

    private void addpoint(string coord, string title, RadMap map, string _shape)
    {
        try
        {
            MapMarker p1 = new MapMarker();
            p1.TooltipSettings.Callout = true;
            p1.TooltipSettings.Content = title;
            p1.Shape = _shape;
            p1.LocationSettings.Latitude = Convert.ToDouble(coord.Split(',')[0]);
            p1.LocationSettings.Longitude = Convert.ToDouble(coord.Split(',')[1]);
            p1.Title = title;
            lock (markerLock)
            {
                map.MarkersCollection.Add(p1);
            }
        }
        catch (Exception ex2)
        {
        }
    }
    /// <summary>
    /// Shows msg as a browser alert by adding a script block to the page. JavaScriptStringEncode
    /// escapes quotes and line breaks so the message cannot end the string literal early.
    /// </summary>
    private void MessageBox(string msg)
    {
        try
        {
            Label lbl = new Label();
            lbl.Text = @"<script language='javascript'>" + Environment.NewLine + "window.alert('" + HttpUtility.JavaScriptStringEncode(msg) + "')</script>";
            Page.Controls.Add(lbl);
        }
        catch (Exception exmsg)
        {

        }
    }
    /// <summary>
    /// Builds a SQL login connection string for catalog dbname from the server, user and password
    /// values in the named cookie, with a 7-second connect timeout. Missing values become empty
    /// strings, and any builder error makes it return "".
    /// </summary>
    private string makeDBConnString(string cookieName, string dbname)
    {
        string sConnString = "";
        try
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.InitialCatalog = dbname;
            builder.DataSource = getCookieValue(cookieName, "server");
            builder.ConnectTimeout = 7;
            builder.UserID = getCookieValue(cookieName, "user");
            builder.Password = getCookieValue(cookieName, "password");
            sConnString = builder.ConnectionString;
        }
        catch (Exception ex)
        {

        }
        return sConnString;
    }
    /// <summary>
    /// Returns the decrypted value of key val in the named cookie, or "" when the cookie is absent
    /// or decryption throws.
    /// </summary>
    private string getCookieValue(string cookiename, string val)
    {
        string _cookieVal = "";
        try
        {
            HttpCookie aCookie = Request.Cookies[cookiename];

            if (aCookie != null)
            {
                _cookieVal = DR.StringCipher.Decrypt(aCookie[val], "CookieKeyPlaceholder");
            }
        }
        catch (Exception exinfo)
        {
            _cookieVal = "";
        }
        return _cookieVal;
    }

    
     /// <summary>
     /// Lookup lists of "uri^name" strings. getWorkflows and getUsers fill them, and getRGName and
     /// getUserName search them by prefix.
     /// </summary>
     List<string> RGUri = new List<string>();
     List<string> UsersUri = new List<string>();

    /// <summary>
    /// Reloads the workflow list from the rgsconfig catalog on each request; a row with a null URI
    /// or name is skipped by the per-row catch.
    /// </summary>
    private void getWorkflows()
    {
        RGUri.Clear();
        RGConfigString = makeDBConnString("BOCRGSSettings", "rgsconfig");
        using (SqlConnection workflowsvr = new SqlConnection(RGConfigString))
        {
            try
            {
                workflowsvr.Open();
                SqlCommand ReportCommand = new SqlCommand();
                ReportCommand.Connection = workflowsvr;
                ReportCommand.CommandText = "select PrimaryUri, Name from Workflows";
                SqlDataReader returnedData = null;
                returnedData = ReportCommand.ExecuteReader();
                if (returnedData.HasRows)
                {
                    while (returnedData.Read())
                    {
                        try
                        {
                            RGUri.Add(returnedData.GetString(0) + "^" + returnedData.GetString(1));
                        }
                        catch
                        {
                        }
                    }
                }
                workflowsvr.Close();
            }
            catch (Exception ex)
            {
                MessageBox(ex.Message);
            }
        }
    }

    /// <summary>
    /// Works like getWorkflows, but loads the principals in the mgc catalog that have a display
    /// name.
    /// </summary>
    private void getUsers()
    {
        UsersUri.Clear();
        RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
        using (SqlConnection workflowsvr = new SqlConnection(RGConfigString))
        {
            try
            {
                workflowsvr.Open();
                SqlCommand ReportCommand = new SqlCommand();
                ReportCommand.Connection = workflowsvr;
                ReportCommand.CommandText = "select prinUri, prinDisplayName from tblPrincipal where prinDisplayName is not null";
                SqlDataReader returnedData = null;
                returnedData = ReportCommand.ExecuteReader();
                if (returnedData.HasRows)
                {
                    while (returnedData.Read())
                    {
                        try
                        {
                            UsersUri.Add(returnedData.GetString(0) + "^" + returnedData.GetString(1));
                        }
                        catch
                        {
                        }
                    }
                }
                workflowsvr.Close();
            }
            catch (Exception ex)
            {
                MessageBox(ex.Message);
            }
        }
    }

    /// <summary>
    /// Returns the name part of the first entry whose "uri^" prefix matches, ignoring case. For
    /// example, "sip:a@x" matches "SIP:A@x^Ann" and returns "Ann"; with no match it returns "Name
    /// NA". Only the text up to a second '^' is returned.
    /// </summary>
    private string getUserName(string uri)
    {
        string _name = "Name NA";
        foreach (string u in UsersUri)
        {
            try
            {
                if (u.ToUpper().StartsWith(uri.ToUpper() + "^"))
                {
                    return u.Split('^')[1];
                }
            }
            catch
            {
            }
        }
        return _name;
    }

    /// <summary>
    /// Works like getUserName on the workflow list, except that the prefix match is case-sensitive.
    /// </summary>
    private string getRGName(string uri)
    {
        string _name = "Name NA";
        foreach (string u in RGUri)
        {
            try
            {
                if (u.StartsWith(uri + "^"))
                {
                    return u.Split('^')[1];
                }
            }
            catch
            {
            }
        }
        return _name;
    }


    /// <summary>
    /// Counts one missed call for agent name n: inGraph increments an existing entry, and otherwise
    /// a new entry starts at 1. Agents A, B, A give A=2 and B=1. Names are compared
    /// case-sensitively.
    /// </summary>
    private void addGraph(string n)
    {
        try
        {
            if (!inGraph(n))
            {
                _missedGraph.Add(new GraphClass(n, 1, false));
            }
        }
        catch
        {

        }
    }

    /// <summary>
    /// Does the same counting for workflow names into _missedGraph2.
    /// </summary>
    private void addGraph2(string n)
    {
        try
        {
            if (!inGraph2(n))
            {
                _missedGraph2.Add(new GraphClass(n, 1, false));
            }
        }
        catch
        {

        }
    }

    /// <summary>
    /// Besides reporting a match, it increments the matching entry's Val before returning true, so
    /// callers must not count that call again.
    /// </summary>
    private bool inGraph(string n)
    {
        bool returner = false;

        foreach (GraphClass g in _missedGraph)
        {
            try
            {
                if (g.Name == n)
                {
                    g.Val = g.Val + 1;
                    return true;
                }
            }
            catch
            {

            }
            



        }
        return returner;
    }

    /// <summary>
    /// Counterpart of inGraph for _missedGraph2, with the same increment on a match.
    /// </summary>
    private bool inGraph2(string n)
    {
        bool returner = false;

        foreach (GraphClass g in _missedGraph2)
        {
            try
            {
                if (g.Name == n)
                {
                    g.Val = g.Val + 1;
                    return true;
                }
            }
            catch
            {

            }




        }
        return returner;
    }
}
