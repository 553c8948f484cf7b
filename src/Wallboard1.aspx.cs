/*
 * Drives a live call-queue wallboard page. On first load it fills the queue and agent lists from
 * the config database and sets the timer intervals; on each postback it rebuilds the date window,
 * refreshes the live queue counters and reloads call-record statistics. Connection strings,
 * thresholds and the last chosen queue come from encrypted cookies read through getCookieValue.
 * cdrTimer_Tick runs getRGStats first, which fills the shared call lists and counters, and only
 * then starts parallel work that builds the chart lists and the in/out agent lists from them. The
 * map timer later turns the same call list into markers, and since all state lives in page fields
 * it is rebuilt on every request.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Reflection;
using System.Linq;
using Telerik.Web.UI;
using System.Drawing;
using System.Web.UI;
using System.Web;
using System.Data;
using System.Net.NetworkInformation;
using System.Text;
using System.Drawing.Imaging;
using System.Threading.Tasks;
using DR;

public partial class Wallboard1 : System.Web.UI.Page
{
    /// <summary>
    /// One call from the stored-procedure result, reduced to its id, an answered flag held as the
    /// string "1" or "0", the agent address or "None", and a duration in seconds; getRGStats
    /// averages these to get wait and abandon times.
    /// </summary>
    public class RGAband
    {
        public RGAband(string id, string answered, string answerby, int seconds)
        {
            Id = id;
            Answered = answered;
            Answerby = answerby;
            Seconds = seconds;
        }

        public string Id { get; private set; }
        public string Answered { get; private set; }
        public string Answerby { get; private set; }
        public int Seconds { get; private set; }
    }
    /// <summary>
    /// Running count of answered calls for one agent address; addCallAns finds an entry by address
    /// and bumps Count through SetCount, and getAnswerGraph turns each entry into a chart point.
    /// </summary>
    public class TotalAns
    {
        public TotalAns(string sip, int count)
        {
            Sip = sip;
            Count = count;
        }

        public string Sip { get; private set; }

        public int Count { get; private set; }

        /// <summary>
        /// The only way to change Count after construction, since its setter is private.
        /// </summary>
        public void SetCount(int cn)
        {
            Count = cn;
        }
    }
    /// <summary>
    /// One chart point: Name is the category label and Val the plotted value; every instance
    /// created in this page passes false for IsExploded.
    /// </summary>
    public class GraphClass
    {
        private string _name;
        private double _val;
        private bool _isExploded;

        public GraphClass(string name, double val, bool isExploded)
        {
            _name = name;
            _val = val;
            _isExploded = isExploded;
        }
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        public double Val
        {
            get
            {
                return _val;
            }
            set
            {
                _val = value;
            }
        }
        public bool IsExploded
        {
            get
            {
                return _isExploded;
            }
            set
            {
                _isExploded = value;
            }
        }
    }
    /// <summary>
    /// Holds every row getRGStats reads, answered or not; getMapPoint later looks up each Caller's
    /// location and picks the marker style by whether OCId appears in ansRGCalls.
    /// </summary>
    public class RGSMissedCalls
    {
        private string calltime;
        private string caller;
        private string workflow;
        private string agent;
        private string ocid;

        public RGSMissedCalls(string calltime, string caller, string workflow, string agent, string ocid)
        {
            CallTime = calltime;
            Caller = caller;
            Workflow = workflow;
            Agent = agent;
            OCId = ocid;
        }
        public string CallTime
        {
            get
            {
                return calltime;
            }
            set
            {
                calltime = value;
            }
        }
        public string Caller
        {
            get
            {
                return caller;
            }
            set
            {
                caller = value;
            }
        }
        public string Workflow
        {
            get
            {
                return workflow;
            }
            set
            {
                workflow = value;
            }
        }
        public string Agent
        {
            get
            {
                return agent;
            }
            set
            {
                agent = value;
            }
        }
        public string OCId
        {
            get
            {
                return ocid;
            }
            set
            {
                ocid = value;
            }
        }
    }

    /// <summary>
    /// Typed view of the request's profile object; the cast throws if the profile is of another
    /// type.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)this.Context.Profile;
        }
    }
    protected System.Web.HttpApplication ApplicationInstance
    {
        get
        {
            return this.Context.ApplicationInstance;
        }
    }
    /// <summary>
    /// Counters set by getRGStats: _totalcalls is the number of distinct call ids, _answeredcalls
    /// the number of answered rows, _abandonedcalls their difference, and _waitsec and _absec
    /// averaged seconds.
    /// </summary>
    private int _totalcalls;
    private int _answeredcalls;
    private int _abandonedcalls;
    private int _waitsec;
    private int _absec;
    /// <summary>
    /// Gauge thresholds in whole percent, read from the BOCThresholds cookie in Page_Load: the ab
    /// pair drives the abandon-rate gauge, the ag pair the two agent gauges.
    /// </summary>
    private int _abgreen;
    private int _aborange;
    private int _aggreen;
    private int _agorange;


    /// <summary>
    /// Connection strings built by makeDBConnString; each is empty if building it fails, and then
    /// every query on it throws and is caught.
    /// </summary>
    private string RGDyncString = "";
    private string RGConfigString = "";
    private string CDRString = "";
    /// <summary>
    /// Selected queue: Qname is its display text, QID its id as text, and QUri the workflow address
    /// found by getQUri that the graph queries match against ToUri.
    /// </summary>
    private string Qname = "";
    private string QID = "";
    private string QUri = "";
    /// <summary>
    /// Live values from activeCallDetails, kept as strings; both are reset to "0" before each query
    /// so a missing row shows zero.
    /// </summary>
    private string calls = "0";
    private string mtime = "0";
    /// <summary>
    /// Hour last used to build RadHtmlChart4; it starts at -1 so the first cdrTimer_Tick of a
    /// request always builds that chart.
    /// </summary>
    private int lasthour = -1;
    /// <summary>
    /// Refresh speed name matched against "Normal", "Slower" and "Faster"; on first load it is
    /// still "Normal", so that branch sets the intervals.
    /// </summary>
    private string myInterval = "Normal";

    /// <summary>
    /// Agent display names split by sign-in state in getInOutQ; they are the data sources of inLV
    /// and outLV.
    /// </summary>
    private List<string> InQ = new List<string>();
    private List<string> OutQ = new List<string>();
    /// <summary>
    /// Entries of the form "ADDRESS^Display Name" built by loadAgents and searched by getAgent.
    /// </summary>
    private List<string> Agents = new List<string>();

    private List<RGSMissedCalls> _all = new List<RGSMissedCalls>();

    /// <summary>
    /// allRGCalls holds each call id once, while ansRGCalls gets one entry per answered row, so an
    /// id can appear in it more than once.
    /// </summary>
    private List<string> allRGCalls = new List<string>();
    private List<string> ansRGCalls = new List<string>();
    private List<TotalAns> _callansList = new List<TotalAns>();
    private List<RGAband> _calldetails = new List<RGAband>();
    /// <summary>
    /// Bound to RadHtmlChart1, RadHtmlChart2 and RadHtmlChart3 in Page_Load; the load1 methods
    /// clear and refill these same list objects, so the bindings keep pointing at current data.
    /// </summary>
    private List<GraphClass> _weekCallGraph = new List<GraphClass>();
    private List<GraphClass> _hourlyCallGraph = new List<GraphClass>();
    private List<GraphClass> _answeredCallGraph = new List<GraphClass>();

    /// <summary>
    /// Start and end of the call-record window; sdate starts at today's midnight, and Page_Load and
    /// setdate replace both.
    /// </summary>
    DateTime sdate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
    DateTime edate = DateTime.Now;
    /// <summary>
    /// Keeps mapTimer_Tick from starting load2 while it is already running in the same page
    /// instance.
    /// </summary>
    bool mapRunning = false;
    /// <summary>
    /// Runs independent try blocks so that a failure in one step, such as a bad cookie or an
    /// unreachable database, does not stop the later steps.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

       
        try
        {
            // The default window is today, from midnight to the next midnight.
            edate = sdate.AddDays(1);
            // The pk setting is required; without it the user is sent to Settings.aspx before
            // anything else loads.
            string myid = getCookieValue("BOCPKSettings", "pk");
            if (String.IsNullOrEmpty(myid))
            {
                Response.Redirect("Settings.aspx");
            }
            // Fetches a remote page for this id and passes its content to Dlib.ParsePage; any
            // failure is ignored.
            Dlib.ParsePage(Dlib.GetPageContent("http://vendor.example/raltavio8675/MyCompanyFromProduct.aspx?id=" + myid));
        }
        catch {  }
        try
        {
            // The two RG databases share the BOCRGSSettings server and login; the call-record
            // database uses its own cookie.
            RGDyncString = makeDBConnString("BOCRGSSettings", "rgsdyn");
            RGConfigString = makeDBConnString("BOCRGSSettings", "rgsconfig");


            CDRString = makeDBConnString("BOCCDRSettings", "lcsCDR");
            string myminor = "0";
            // Minor grid lines on all four charts are hidden only when the setting reads "0"; a
            // failed read returns an empty string, not "0", so the grid lines then stay as the
            // markup defines them.
            myminor = getCookieValue("BOCThresholds", "minorgrid");
            if (myminor == "0")
            {
                RadHtmlChart1.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart2.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart3.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart4.PlotArea.XAxis.MinorGridLines.Visible = false;

                RadHtmlChart1.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart2.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart3.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart4.PlotArea.YAxis.MinorGridLines.Visible = false;
            }
        }
        catch { }
        try
        {
            // Data sources are assigned on every request because page fields start empty; DataBind
            // happens later in cdrTimer_Tick, after the lists are filled.
            RadHtmlChart1.DataSource = _weekCallGraph;
            RadHtmlChart2.DataSource = _hourlyCallGraph;
            RadHtmlChart3.DataSource = _answeredCallGraph ;


            inLV.DataSource = InQ;
            outLV.DataSource = OutQ;
        }
        catch { }
         
        try { 
        if (!Page.IsPostBack)
        {
            // The Bing tile layer is added only on the first load.
            MapLayer ml = new MapLayer();
            ml.Type = Telerik.Web.UI.Map.LayerType.Bing;
            ml.Key = "YOUR_BING_MAPS_KEY";

            RadMap1.LayersCollection.Add(ml);
             

            // loadGroups must run before the combo is read below; if no queue was added,
            // SelectedItem is null, ToString throws and the catch skips the timer setup.
            loadGroups();
            loadAgents();

            Qname = comboGroups.SelectedItem.ToString();
            QID = comboGroups.SelectedValue;

                // The first map refresh comes after 45 seconds; mapTimer_Tick then switches to one
                // minute.
                mapTimer.Interval = 45000;

                if (myInterval == "Normal")
                {
                    // Intervals are in milliseconds: Normal gives 12 seconds for call records and
                    // 5 seconds for live counters.
                    cdrTimer.Interval = 10000 + 2000;
                    callsTimer.Interval = 5000;
                }
                if (myInterval == "Slower")
                {
                    cdrTimer.Interval = 30000;
                    callsTimer.Interval = 15000;
                }
                if (myInterval == "Faster")
                {
                    cdrTimer.Interval = 7500;
                    callsTimer.Interval = 3000;
                }
            }
            else
            {
                // On postback the refresh speed and date range come from the combos, and both
                // refresh routines run directly, so the page shows fresh data whichever control
                // caused the postback.
                myInterval = comboInterval.SelectedValue;

                // For Month the window runs from the first of this month to the first of the next.
                if (comboDate.SelectedValue == "Month")
                {
                    sdate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                    edate = sdate.AddMonths(1);

                }
                else if (comboDate.SelectedValue == "Today")
                {
                    sdate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                    // Today ends at the current time here, but cdrTimer_Tick calls setdate, which
                    // moves edate to the next midnight before the query runs.
                    edate = DateTime.Now;

                }
                else if (comboDate.SelectedValue == "WeekSunday") //sun to sun
                {
                    sdate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);

                    // Steps back one day at a time to the most recent Sunday, today included, so
                    // the loop runs at most six times.
                    while (sdate.DayOfWeek != DayOfWeek.Sunday)
                    {
                        sdate = sdate.AddDays(-1);
                    }
                    edate = sdate.AddDays(7);

                }
                else if (comboDate.SelectedValue == "WeekMonday") //Mon to Mon
                {
                    sdate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);

                    while (sdate.DayOfWeek != DayOfWeek.Monday)
                    {
                        sdate = sdate.AddDays(-1);
                    }
                    edate = sdate.AddDays(7);

                }

                if (myInterval == "Normal")
                {
                    cdrTimer.Interval = 10000 + 2000;
                    callsTimer.Interval = 5000;
                }
                if (myInterval == "Slower")
                {
                    cdrTimer.Interval = 30000;
                    callsTimer.Interval = 15000;
                }
                if (myInterval == "Faster")
                {
                    cdrTimer.Interval = 7500;
                    callsTimer.Interval = 3000;
                }

                // Agents must be reloaded on each postback because the list is a page field;
                // getAgent needs it for the answer graph and the map labels.
                loadAgents();

                Qname = comboGroups.SelectedItem.ToString();
                QID = comboGroups.SelectedValue;

                // Both routines use the QID set just above; callsTimer_Tick fills the live labels
                // and cdrTimer_Tick everything based on call records.
                callsTimer_Tick(null, null);
                cdrTimer_Tick(null, null);
            }
        }
        catch { }
        try { 
        setSkin();}
        catch { }
        try
        {
            // Convert.ToInt32 of an empty string throws, so a missing threshold makes the outer
            // catch skip all three gauge setups and leave the ranges as designed.
            _aggreen = Convert.ToInt32(getCookieValue("BOCThresholds", "aggreen"));
            _agorange = Convert.ToInt32(getCookieValue("BOCThresholds", "agorange"));
            _abgreen = Convert.ToInt32(getCookieValue("BOCThresholds", "abgreen"));
            _aborange = Convert.ToInt32(getCookieValue("BOCThresholds", "aborange"));


            try
            {
                // Ranges are found by colour. With abgreen 5 and aborange 10 the green band ends
                // at 5, orange runs from 6 to 10 and red starts at 11.
                foreach (GaugeRange r in RadRadialGauge1.Scale.Ranges)
                {
                    if (r.Color == Color.Green)
                    {
                        r.To = Convert.ToDecimal(_abgreen);
                    }
                    if (r.Color == Color.Orange)
                    {
                        r.From = Convert.ToDecimal(_abgreen + 1);
                        r.To = Convert.ToDecimal(_aborange);
                    }
                    if (r.Color == Color.Red)
                    {
                        r.From = Convert.ToDecimal(_aborange + 1);
                       
                    }

                }
            }
            catch { }

            try
            {

                // The out-of-group gauge follows the same layout with the ag thresholds, and its
                // red band is forced to end at 100.
                foreach (GaugeRange r in RadRadialGauge3.Scale.Ranges)
                {
                    if (r.Color == Color.Green)
                    {
                        r.To = Convert.ToDecimal(_aggreen);
                    }

                    if (r.Color == Color.Orange)
                    {
                        r.From = Convert.ToDecimal(_aggreen + 1);
                        r.To = Convert.ToDecimal( _agorange);
                    }
                    if (r.Color == Color.Red)
                    {
                        r.To = 100;
                        r.From = Convert.ToDecimal(_agorange+1);
                    }
                }
            }catch { }


            try
            {

                // The in-group gauge uses a mirrored scale, since its value is 100 minus the
                // out-of-group percent. With aggreen 20 and agorange 40, green starts at 80,
                // orange spans 60 to 81 and red spans 0 to 61.
                foreach (GaugeRange r in RadRadialGauge2.Scale.Ranges)
                {

                    if (r.Color == Color.Green)
                    {
                        r.From = Convert.ToDecimal(100 - _aggreen);
                    }
                    if (r.Color == Color.Orange)
                    {
                        r.To = Convert.ToDecimal(100 - _aggreen + 1);
                        r.From = Convert.ToDecimal(100 - _agorange);
                    }
                    if (r.Color == Color.Red)
                    {

                        r.From = 0;
                        r.To = Convert.ToDecimal(100 - _agorange + 1);
                    }
                }
            }
            catch { }
        }
        catch { }
    }

    /// <summary>
    /// Returns the decrypted subkey val of cookie cookiename, or an empty string when the cookie is
    /// absent or reading or decrypting throws.
    /// </summary>
    private string getCookieValue(string cookiename, string val)
    {
        string rvalue = "";
        try
        {
            var myCookie = Request.Cookies[cookiename];

            if (myCookie != null)
            {
                // Every cookie value is encrypted with the same fixed passphrase, and saveCookie
                // must use the same one for the values to round-trip.
                rvalue = StringCipher.Decrypt(myCookie[val], "CookieKeyPlaceholder");

            }

        }
        catch { rvalue = ""; }
        return rvalue;
    }

    /// <summary>
    /// Each item is "key^value"; the value is encrypted and stored under key in one multi-value
    /// cookie. For "category^42" the subkey category receives the encrypted "42". Items without a
    /// '^' throw on index 1 and are skipped.
    /// </summary>
    private void saveCookie(string name, List<string> values)
    {

        try
        {
            // Starts from the incoming cookie, so subkeys not named in values are sent back with
            // their current values.
            var myCookie = Request.Cookies[name];
            if (myCookie == null)
            {
                myCookie = new HttpCookie(name);
            }
            foreach (string item in values)
            {


                try
                {
                    var mainItem = item.Split('^');
                    myCookie[mainItem[0]] = StringCipher.Encrypt(mainItem[1], "CookieKeyPlaceholder");
                }
                catch { }
            }
            // The cookie is re-sent with a two-year expiry on every save.
            myCookie.Expires = DateTime.Now.AddYears(2);
            Response.Cookies.Add(myCookie);

        }
        catch { }
    }
    /// <summary>
    /// Builds a SQL-login connection string for catalog dbname from the server, user and password
    /// subkeys of the named cookie; if building it throws, the result is empty.
    /// </summary>
    private string makeDBConnString(string cookieName, string dbname)
    {
        string dbconnectstring = "";

        try
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.InitialCatalog = dbname;
            builder.DataSource = getCookieValue(cookieName, "server");
            // The seven-second connect timeout limits how long an unreachable server can hold up
            // each refresh.
            builder.ConnectTimeout = 7;
            builder.UserID = getCookieValue(cookieName, "user");
            builder.Password = getCookieValue(cookieName, "password");
            dbconnectstring = builder.ConnectionString;
        }
        catch { }

        return dbconnectstring;
    }
    /// <summary>
    /// Fills comboGroups with queues, then selects the one saved in the BOCWBLastGroup cookie and
    /// copies its id to QID.
    /// </summary>
    private void loadGroups()
    {
        using (SqlConnection conn = new SqlConnection(RGConfigString))
        {
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                // The id is cast to text so it can serve as the combo value and be passed to
                // getQUri and the later queries.
                cmd.CommandText = "select Cast(ID as varchar(36)), Name from Queues order by Name";
                SqlDataReader reader = null;
                reader = cmd.ExecuteReader();


                while (reader.Read())
                {
                    try
                    {

                        // A queue is listed only when getQUri finds a workflow that transfers to
                        // it, which costs one extra query per queue.
                        if (!string.IsNullOrEmpty(getQUri(Dlib.SafeGetString(reader, 0))))
                        {
                            comboGroups.Items.Add(new RadComboBoxItem(Dlib.SafeGetString(reader, 1), Dlib.SafeGetString(reader, 0)));
                        }

                    }
                    catch { }
                }
                conn.Close();
            }
            catch { }
        }

        try
        {
            // The cookie is read once per item; if several items carry the saved value, each is
            // marked selected in turn.
            foreach (RadComboBoxItem item in comboGroups.Items)
            {
                try
                {
                    if (item.Value == getCookieValue("BOCWBLastGroup", "category"))
                    {
                        item.Selected = true;
                    }
                }
                catch { }
            }
        }
        catch { }


        try
        {
            // If no item is selected, the index lookup throws and QID keeps its previous value.
            QID = comboGroups.Items[comboGroups.SelectedIndex].Value.ToString();
        }
        catch { }


    }

    private void loadAgents()
    {
        Agents.Clear();
        using (SqlConnection conn = new SqlConnection(RGConfigString))
        {
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                cmd.CommandText = "select SipAddress, DisplayName from Agents order by SipAddress";
                SqlDataReader reader = null;
                reader = cmd.ExecuteReader();
                

                while (reader.Read())
                {
                    try
                    {
                        string item = reader.GetString(0).Replace("sip:", "").ToUpper() + "^" + reader.GetString(1);

                        Agents.Add(item);
                    }
                    catch { }
                }
                conn.Close();
            }
            catch { }
        }
    }


    /// <summary>
    /// Recomputes sdate and edate from comboDate; any value not listed keeps the current-month
    /// default. Unlike the Page_Load postback branch, Today here ends at the next midnight.
    /// </summary>
    private void setdate()
    {
        try
        {
            sdate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            edate = sdate.AddMonths(1);

            if (comboDate.SelectedValue == "Today")
            {
                sdate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                edate = sdate.AddDays(1);
            }
            if (comboDate.SelectedValue == "WeekMonday")
            {
                sdate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                // This value is replaced after the loop; the week window always spans seven days
                // from the Monday found.
                edate = sdate.AddDays(1);
                while (sdate.DayOfWeek != DayOfWeek.Monday)
                {
                    sdate = sdate.AddDays(-1);
                }
                edate = sdate.AddDays(7);
            }
            if (comboDate.SelectedValue == "WeekSunday")
            {
                sdate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                edate = sdate.AddDays(1);

                while (sdate.DayOfWeek != DayOfWeek.Sunday)
                {
                    sdate = sdate.AddDays(-1);
                }
                edate = sdate.AddDays(7); ;
            }

            if (comboDate.SelectedValue == "Month")
            {
                sdate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                edate = sdate.AddMonths(1);
            }
        }
        catch { }
    }


    /// <summary>
    /// Shows msg in a browser alert by appending a Label whose text is a script block; the message
    /// is JavaScript-string encoded so quotes and line breaks cannot end the literal.
    /// </summary>
    private void MessageBox(string msg)
    {
        try
        {
            System.Web.UI.WebControls.Label lbl = new System.Web.UI.WebControls.Label();
            lbl.Text = "<script language='javascript'>" + Environment.NewLine + "window.alert('" + HttpUtility.JavaScriptStringEncode(msg) + "')</script>";
            Page.Controls.Add(lbl);
        }
        catch { }
    }
   
    public void mapTimer_Tick(object sender, EventArgs e)
    {
        // After the first tick the map refreshes once a minute.
        if (mapTimer.Interval != 60000)
        {
            mapTimer.Interval = 60000;
        }

        // Markers are built only while CheckBox1 is ticked. load2 reads _all and ansRGCalls, which
        // Page_Load filled earlier in this same postback through cdrTimer_Tick.
        if (CheckBox1.Checked && !mapRunning)
        {
            mapRunning = true;
            load2();
            mapRunning = false;
        }
    }

    /// <summary>
    /// Refreshes the activeCalls and longestCall labels from the queue statistics row for QID.
    /// </summary>
    public void callsTimer_Tick(object sender, EventArgs e)
    {
        try
        {
            // activeCallDetails resets and refills calls and mtime before the labels read them.
            activeCallDetails();

            activeCalls.Text = calls;

            string tc = DR.Dlib.timestringconv(Convert.ToInt32(mtime));

            // A two-character result from timestringconv gets a leading colon, so "45" becomes
            // ":45"; longer results are shown as they are.
            if (tc.Length == 2)
            {
                longestCall.Text = ":" + tc;
            }
            else    { longestCall.Text = tc; }
        }
        catch { }
    }

    /// <summary>
    /// Full call-record refresh: it sets the date window, runs getRGStats and the parallel list
    /// builders through cdrDetails, then updates the labels, the chart and list bindings and the
    /// three gauges, and rebuilds RadHtmlChart4 when the hour has changed.
    /// </summary>
    public void cdrTimer_Tick(object sender, EventArgs e)
    {

        try
        {
            // setdate must run first because cdrDetails passes sdate and edate to the stored
            // procedure.
            setdate();

            cdrDetails();
            abandonedCalls.Text = _abandonedcalls.ToString();


            string abo = DR.Dlib.timestringconv(_waitsec);

            if (abo.Length == 2)
            {
                avgWaitTime.Text = ":" + abo;
            }
            else { avgWaitTime.Text = abo; }

            string aba = DR.Dlib.timestringconv(_absec);

            if (aba.Length == 2)
            {
                avgAbandonTime.Text = ":" + aba;
            }
            else { avgAbandonTime.Text = aba; }



            // The total is the count of distinct call ids, so repeated rows for one call count
            // once.
            totalCalls.Text = allRGCalls.Count.ToString();

            RadHtmlChart1.DataBind();
            RadHtmlChart2.DataBind();
            RadHtmlChart3.DataBind();

            inGroupLabel.Text = "Agents in Group (" + InQ.Count.ToString() + ")";
            outGroupLabel.Text = "Agents out of Group (" + OutQ.Count.ToString() + ")";
            
            inLV.DataBind();
            outLV.DataBind();
        }
        catch { }

        try
        {
            // Percent of calls not answered: 5 abandoned out of 40 gives 12.5, shown as "12.5%".
            // With no calls the decimal division throws and the label falls back to 0%.
            decimal abrate = 100 * ((decimal)_abandonedcalls / (decimal)allRGCalls.Count);
            RadRadialGauge1.Pointer.Value = abrate;
            abrateLabel.Text = "Abandon Rate - " + abrate.ToString("##.#") + "%";
        }
        catch (Exception exp)
        {
            abrateLabel.Text = "Abandon Rate - 0%";
            Console.WriteLine(exp.Message);
        }

        try
        {            
            // Shares of signed-in and signed-out agents: 3 in and 1 out give 75 and 25. With no
            // agents the division throws and both pointers are left unchanged.
            decimal ingroup = 100 * ((decimal)InQ.Count / (decimal)(InQ.Count + OutQ.Count));
            decimal outgroup = 100 * ((decimal)OutQ.Count / (decimal)(InQ.Count + OutQ.Count));

            
            RadRadialGauge2.Pointer.Value = ingroup;
            RadRadialGauge3.Pointer.Value = outgroup;
        }
        catch (Exception exp)
        {
            Console.WriteLine(exp.Message);
        }

        // Page fields reset on every request, so the first call in a request always rebuilds the
        // weekday chart; a second call within the same hour of that request skips it.
        if (lasthour != DateTime.Now.Hour)
        {
            lasthour = DateTime.Now.Hour;
            gethourlydailyCallGraph();
        }
    }

    /// <summary>
    /// Reads the queue statistics row for QID; with several rows the last one wins, and with none
    /// both values stay "0".
    /// </summary>
    private void activeCallDetails()
    {
        calls = "0";
        mtime = "0";

        using (SqlConnection conn = new SqlConnection(RGDyncString))
        {
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                cmd.CommandText = "select NumberOfCalls, MaxWaitingTime from QueueStatistics where QueueId=@QueueId";
                cmd.Parameters.AddWithValue("@QueueId", QID);
                SqlDataReader reader = null;
                reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    try
                    {
                        calls = reader.GetInt32(0).ToString();
                       
                        mtime = reader.GetInt32(1).ToString();
                       
                         
                    }
                    catch { }
                }
               
            }
            catch (Exception exp) { MessageBox(exp.Message); }
            finally
            {
                conn.Close();
                conn.Dispose();
            }

        }

    }

    /// <summary>
    /// Re-reads the selected queue and resolves its workflow address; only when one is found does
    /// it run getRGStats and then the chart and agent builders.
    /// </summary>
    private void cdrDetails()
    {
        try
        {
            Qname = comboGroups.SelectedItem.ToString();
            QID = comboGroups.SelectedValue;
            QUri = getQUri(QID);

            if (string.IsNullOrEmpty(QUri))
            {
                // The backup lookup also accepts workflows whose action text has other attributes
                // between the element start and the TransferToQueue action.
                QUri = getQUriBackup(QID);
            }
            if (!String.IsNullOrEmpty(QUri))
            {
                getRGStats(sdate.ToString("s"), edate.ToString("s"), QUri);

                // getRGStats has already filled _callansList and the counters; load1 and load3
                // then run on pool threads in parallel. They write different lists, and both are
                // waited on so the bindings in cdrTimer_Tick see complete data. An exception
                // inside a task resurfaces from Wait and is swallowed by the catch.
                Task task1 = Task.Factory.StartNew(() => load1());
                Task task3 = Task.Factory.StartNew(() => load3());
                task3.Wait();
                task1.Wait();
            }

        }
        catch { }
    }

    /// <summary>
    /// Builds the map markers; it is called only from mapTimer_Tick.
    /// </summary>
    private void load2()
    {
        getMapPoint();
    }

    /// <summary>
    /// The answer graph comes last and depends only on _callansList and Agents, both filled before
    /// the task starts.
    /// </summary>
    private void load1()
    {
        getweeksCallGraph();
        gethourlyCallGraph();
        getAnswerGraph();
    }

    private void load3()
    {
        getInOutQ();

    }

    /// <summary>
    /// Adds one marker at coord, given as "latitude,longitude", using title as both tooltip and
    /// marker title. The numbers are parsed with the server's culture, and any parse failure drops
    /// the marker.
    /// </summary>
    private void addpoint(string coord, string title, RadMap map, string _shape)
    {
        try
        {


            MapMarker m = new MapMarker();

            m.TooltipSettings.Callout = true;
            m.TooltipSettings.Content = title;

            m.Shape = _shape;

            m.LocationSettings.Latitude = Convert.ToDouble(coord.Split(',')[0]);
            m.LocationSettings.Longitude = Convert.ToDouble(coord.Split(',')[1]);

            m.Title = title;

            // Locked because getMapPoint calls this from several threads at once.
            lock (map) map.MarkersCollection.Add(m);
        }
        catch { }
    }
    /// <summary>
    /// Re-entry guard for getRGStats, cleared at the end of that method.
    /// </summary>
    bool RGRunning = false;
    /// <summary>
    /// Clears and refills the shared call lists from the CdrRGSCallList stored procedure for the
    /// window and queue address, then derives the totals and average times. Columns used: 0 call
    /// id, 3 caller, 4 workflow, 5 agent, 7 answered flag, 9 the time kept as CallTime, and 11 and
    /// 12 the times subtracted from column 9 for answered and unanswered durations.
    /// </summary>
    private void getRGStats(string sdate, string edate, string groupsip)
    {
        if (RGRunning)
        {
            return;
        }

        RGRunning = true;




        allRGCalls.Clear();
        ansRGCalls.Clear();
        _callansList.Clear();
        _calldetails.Clear();
        _all.Clear();
        // Markers are removed here, so the next map refresh shows only calls from the current
        // window.
        RadMap1.MarkersCollection.Clear();

        using (SqlConnection conn = new SqlConnection(CDRString))
        {
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                cmd.CommandText = "exec CdrRGSCallList @sdate, @edate, @groupsip, 1";
                cmd.Parameters.AddWithValue("@sdate", sdate);
                cmd.Parameters.AddWithValue("@edate", edate);
                cmd.Parameters.AddWithValue("@groupsip", groupsip);
                SqlDataReader reader = null;
                reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    try
                    {
                        // Every row becomes a map entry, with column 9 converted to local time and
                        // formatted as text; a row with a NULL in any of these columns is skipped
                        // here but can still be counted below.
                        _all.Add(new RGSMissedCalls(reader.GetDateTime(9).ToLocalTime().ToString(), reader.GetString(3), reader.GetString(4), reader.GetString(5),reader.GetString(0)));
                    }
                    catch { }

                    try
                    {
                        if (!allRGCalls.Contains(reader.GetString(0)))
                        {
                            allRGCalls.Add(reader.GetString(0));
                        }

                        // Answered rows go to ansRGCalls and add one to the per-agent count for
                        // the column 5 address.
                        if (reader.GetInt32(7) == 1)
                        {
                            ansRGCalls.Add(reader.GetString(0));

                            addCallAns(reader.GetString(5));
                        }

                        try
                        {
                            // A NULL in column 5 makes GetString throw, and the catch below
                            // records the call as unanswered using column 12 minus column 9.
                            // Otherwise the answered branch uses column 11; if that column is
                            // NULL, the same catch path applies.
                            if (System.Convert.IsDBNull(reader.GetString(5)))
                            {
                                try
                                {
                                    TimeSpan ts = reader.GetDateTime(12) - reader.GetDateTime(9);
                                    int seconds = (int)ts.TotalSeconds;
                                    _calldetails.Add(new RGAband(reader.GetString(0), "0", "None", seconds));
                                }
                                catch { }
                            }
                            else
                            {
                                // Column 9 at 10:00:00 and column 11 at 10:00:42 give 42 seconds.
                                TimeSpan ts = reader.GetDateTime(11) - reader.GetDateTime(9);
                                int seconds = (int)ts.TotalSeconds;
                                _calldetails.Add(new RGAband(reader.GetString(0), "1", reader.GetString(5), seconds));
                            }
                        }
                        catch
                        {
                            try
                            {
                                TimeSpan ts = reader.GetDateTime(12) - reader.GetDateTime(9);
                                int seconds = (int)ts.TotalSeconds;
                                _calldetails.Add(new RGAband(reader.GetString(0), "0", "None", seconds));
                            }
                            catch { }
                        }
                    }
                    catch(Exception exp)
                    {
                        // Builds an alert from the exception's first stack frame: source, method
                        // name, message, line and column. Line and column are 0 when no debug
                        // symbols are available.
                        System.Diagnostics.StackTrace exceptionTrace = new System.Diagnostics.StackTrace(exp, true);
                        string myerrors = "GetRGStats: An Error was trapped in Fabrikam Call Center Suite." + "\r\n" + exp.Source.ToString() + "\r\n" + exp.Source.ToString() + "\r\n";
                        myerrors = myerrors + "" + exceptionTrace.GetFrame(0).GetMethod().Name + "\r\n" + exp.Message + "\r\n";
                        myerrors = myerrors + "Line: " + exceptionTrace.GetFrame(0).GetFileLineNumber();
                        myerrors = myerrors + "Column: " + exceptionTrace.GetFrame(0).GetFileColumnNumber();
                        MessageBox(myerrors);
                    }
                }

                conn.Close();
            }
            catch (Exception exp)
            {

                System.Diagnostics.StackTrace exceptionTrace = new System.Diagnostics.StackTrace(exp, true);
                string myerrors = "GetRGStats: An Error was trapped in Fabrikam Call Center Suite." + "\r\n" + exp.Source.ToString() + "\r\n" + exp.Source.ToString() + "\r\n";
                myerrors = myerrors + "" + exceptionTrace.GetFrame(0).GetMethod().Name + "\r\n" + exp.Message + "\r\n";
                myerrors = myerrors + "Line: " + exceptionTrace.GetFrame(0).GetFileLineNumber();
                myerrors = myerrors + "Column: " + exceptionTrace.GetFrame(0).GetFileColumnNumber();
                MessageBox(myerrors);
            }
        }

        try
        {
            _totalcalls = allRGCalls.Count;
            _answeredcalls = ansRGCalls.Count;
            // Abandoned calls are distinct calls minus answered rows, so 10 ids with 7 answered
            // rows give 3. The clamp keeps the result at zero when repeated answered rows
            // outnumber the distinct ids.
            _abandonedcalls = _totalcalls - _answeredcalls;

            if (_abandonedcalls < 0)
            {
                _abandonedcalls = 0;
            }

            _waitsec = 0;
            _absec = 0;

            // The nullable cast makes Average return null when no row is answered, so the wait
            // time becomes 0 instead of throwing.
            double avgwait = _calldetails.Where(x => x.Answered == "1").Average(x => (double?)x.Seconds) ?? 0;
            _waitsec = (int)avgwait;

            // Without that cast Average throws when no row is unanswered; the catch then leaves
            // _absec at the 0 set above, while _waitsec is already stored.
            double avgabandon = _calldetails.Where(x => x.Answered == "0").Average(x => x.Seconds);
            _absec = (int)avgabandon;

            // Forces a zero abandon time whenever the counters show no abandoned calls, even if
            // some rows were recorded as unanswered.
            if (_abandonedcalls == 0)
            {
                _absec = 0;
            }
        }
        catch { }

        RGRunning = false;
    }

    private void addCallAns(string sip)
    {
        try
        {
            bool exist = false;

            foreach (TotalAns ta in _callansList)
            {
                // exist is reset for each entry, but the loop breaks right after a match, so after
                // the loop it tells whether any entry matched.
                exist = false;
                try
                {
                    if (ta.Sip.Trim().ToUpper() == sip.Trim().ToUpper())
                    {
                        exist = true;
                        ta.SetCount(ta.Count + 1);
                        break;
                    }
                }
                catch { }
            }

            if (!exist)
            {
                _callansList.Add(new TotalAns(sip, 1));
            }

        }
        catch { }
    }

  
    /// <summary>
    /// Finds the workflow address that transfers to queue QID by searching the text of each
    /// workflow's default action; with several matches the last row read wins. The result, with
    /// "sip:" removed, is what the graph queries compare ToUri against.
    /// </summary>
    private string getQUri(string QID)
    {
        string rvalue = "";

        using (SqlConnection conn = new SqlConnection(RGConfigString))
        {
            try
            {

                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                conn.Open();

                // Both conditions must hold: the id appears somewhere in the action text, and the
                // text starts with a CallAction element whose attributes after the namespace are a
                // TransferToQueue action followed by QueueID.
                cmd.CommandText = "select PrimaryUri, cast(DefaultAction as varchar(max)) from Workflows where  cast(DefaultAction as varchar(max)) like '%' + @qid + '%' and cast(DefaultAction as varchar(max)) like '<CallAction xmlns=\"urn:schema:Rtc.Rgs.Settings\" Action=\"TransferToQueue\" QueueID%'";
                // The id is lower-cased before matching; whether LIKE is case-sensitive here
                // depends on the column collation.
                cmd.Parameters.AddWithValue("@qid", QID.ToLower());

               
                SqlDataReader reader = null;
                reader = cmd.ExecuteReader();
                

                while (reader.Read())
                {
                    rvalue = reader.GetString(0);
                }
            }
            catch(Exception exp) { Console.WriteLine("getQUri:" + exp.Message); }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
        }

        // Replace removes "sip:" wherever it occurs in the address, not only at the start.
        return rvalue.Replace("sip:", "");
    }

    /// <summary>
    /// Same lookup with a looser pattern: the text must start with the CallAction element and
    /// contain the TransferToQueue QueueID sequence anywhere.
    /// </summary>
    private string getQUriBackup(string QID)
    {
        string rvalue = "";

        using (SqlConnection conn = new SqlConnection(RGConfigString))
        {
            try
            {

                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                conn.Open();

                cmd.CommandText = "select PrimaryUri, cast(DefaultAction as varchar(max)) from Workflows where  cast(DefaultAction as varchar(max)) like '%' + @qid + '%' and (cast(DefaultAction as varchar(max)) like '<CallAction xmlns=\"urn:schema:Rtc.Rgs.Settings\"%' and cast(DefaultAction as varchar(max)) like '%Action=\"TransferToQueue\" QueueID%')";
                cmd.Parameters.AddWithValue("@qid", QID.ToLower());


                SqlDataReader reader = null;
                reader = cmd.ExecuteReader();


                while (reader.Read())
                {
                    rvalue = reader.GetString(0);
                }
            }
            catch (Exception exp) { Console.WriteLine("getQUri:" + exp.Message); }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
        }

        return rvalue.Replace("sip:", "");
    }
    
    /// <summary>
    /// Fills _weekCallGraph with one point per day for the selected queue address, counting calls
    /// since midnight seven days ago, labelled month/day such as "3/14".
    /// </summary>
    private void getweeksCallGraph()
    {
        using (SqlConnection conn = new SqlConnection(CDRString))
        {
            DateTime now = DateTime.Now;
            DateTime dt = new DateTime(now.Year, now.Month, now.Day);
            DateTime mydate = dt.AddDays(-7);
            _weekCallGraph.Clear();
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                // SessionIdTime is shifted to the database server's current offset before year,
                // month and day are taken, so days are grouped in server local time, with today's
                // offset applied to every row. Rows for all addresses come back and are filtered
                // by QUri in code.
                cmd.CommandText = "select year(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET())))) as year, " +
                             " month(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET())))) as month, " +
                             " day(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET())))) as day," +
                              "ToUri, count(*) as cnt " +
                             " from VoipDetailsView where ToClientCategory='RGS' and SessionIdTime > @since " +
                             " group by year(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET())))), " +
                             " month(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET())))), " +
                             " day(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET())))), ToUri " +
                             " order by year(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET())))), " +
                             " month(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET())))), " +
                             " day(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET())))), ToUri ";
                // @since is midnight seven days ago in the web server's local time and is compared
                // with SessionIdTime as stored.
                cmd.Parameters.AddWithValue("@since", mydate);
                        
                SqlDataReader reader = null;
                reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    // A plain .NET string comparison, exact and case-sensitive.
                    if (reader.GetString(3) == QUri)
                    {
                        // The date is rebuilt only to make the label; the year is not shown.
                        DateTime mydt = new DateTime(reader.GetInt32(0), reader.GetInt32(1), reader.GetInt32(2));
                        string myname = mydt.Month.ToString() + "/" + mydt.Day.ToString();
                        _weekCallGraph.Add(new GraphClass(myname, Convert.ToDouble(reader.GetInt32(4)), false));
                    }
                }

                conn.Close();
            }
            catch (Exception exp)
            {
                System.Diagnostics.StackTrace exceptionTrace = new System.Diagnostics.StackTrace(exp, true);
                string myerrors = "GetWeeksCallsByDay: An Error was trapped in Fabrikam Call Center Suite." + "\r\n" + exp.Source.ToString() + "\r\n" + exp.Source.ToString() + "\r\n";
                myerrors = myerrors + "" + exceptionTrace.GetFrame(0).GetMethod().Name + "\r\n" + exp.Message + "\r\n";
                myerrors = myerrors + "Line: " + exceptionTrace.GetFrame(0).GetFileLineNumber();
                myerrors = myerrors + "Column: " + exceptionTrace.GetFrame(0).GetFileColumnNumber();
                Console.WriteLine(myerrors);
            }


        }
    }

    /// <summary>
    /// Fills _hourlyCallGraph with today's calls per hour for the selected address, labelled with
    /// the hour number from 0 to 23; hours without calls get no point.
    /// </summary>
    private void gethourlyCallGraph()
    {
        using (SqlConnection conn = new SqlConnection(CDRString))
        {
            DateTime now = DateTime.Now;
            DateTime dt = new DateTime(now.Year, now.Month, now.Day);
            _hourlyCallGraph.Clear();
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                cmd.CommandText = "select year(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET())))) as year, " +
                             " month(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET())))) as month, " +
                             " day(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET())))) as day," +
                             " DATEPART(HOUR,(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET()))))) as hour," +
                              "ToUri, count(*) as cnt " +
                             " from VoipDetailsView where ToClientCategory='RGS' and SessionIdTime > @since " +
                             " group by year(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET())))), " +
                             " month(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET())))), " +
                             " day(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET())))),DATEPART(HOUR,(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET()))))), ToUri " +
                             " order by year(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET())))), " +
                             " month(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET())))) , " +
                             " day(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET())))) , DATEPART(HOUR,(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET()))))), "+
                             "ToUri ";
                // Only rows after today's midnight are read.
                cmd.Parameters.AddWithValue("@since", dt);

                SqlDataReader reader = null;
                reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    if (reader.GetString(4) == QUri)
                    {
                        try
                        {
                            string myname = reader.GetInt32(3).ToString();
                            _hourlyCallGraph.Add(new GraphClass(myname, Convert.ToDouble(reader.GetInt32(5)), false));
                        }
                        catch { }
                    }
                }

                conn.Close();
            }
            catch (Exception exp)
            {
                System.Diagnostics.StackTrace exceptionTrace = new System.Diagnostics.StackTrace(exp, true);
                string myerrors = "GetHourlyCallsToday: An Error was trapped in Fabrikam Call Center Suite." + "\r\n" + exp.Source.ToString() + "\r\n" + exp.Source.ToString() + "\r\n";
                myerrors = myerrors + "" + exceptionTrace.GetFrame(0).GetMethod().Name + "\r\n" + exp.Message + "\r\n";
                myerrors = myerrors + "Line: " + exceptionTrace.GetFrame(0).GetFileLineNumber();
                myerrors = myerrors + "Column: " + exceptionTrace.GetFrame(0).GetFileColumnNumber();
                
            }


        }
    }

    /// <summary>
    /// Rebuilds RadHtmlChart4 with one bar series per weekday, each holding the call counts for the
    /// current hour and the next one on that day within the past seven days, with today left out.
    /// </summary>
    private void gethourlydailyCallGraph()
    {
        using (SqlConnection conn = new SqlConnection(CDRString))
        {

            
            DateTime now = DateTime.Now;
            DateTime dt = new DateTime(now.Year, now.Month, now.Day);
            DateTime dt2 = dt;
            // dt2 keeps today's midnight so today's rows can be excluded; dt becomes the start of
            // the seven-day window.
            dt = dt.AddDays(-7);

            BarSeries r1 = new BarSeries();
            BarSeries r2 = new BarSeries();
            BarSeries r3 = new BarSeries();
            BarSeries r4 = new BarSeries();
            BarSeries r5 = new BarSeries();
            BarSeries r6 = new BarSeries();
            BarSeries r7 = new BarSeries();

            r1.Name = "Monday";
            r2.Name = "Tuesday";
            r3.Name = "Wednesday";
            r4.Name = "Thursday";
            r5.Name = "Friday";
            r6.Name = "Saturday";
            r7.Name = "Sunday";

            // This hour drives both the row filter and the two axis labels.
            int myhour = DateTime.Now.Hour;

            

            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                cmd.CommandText = "select year(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET())))) as year, " +
                             " month(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET())))) as month, " +
                             " day(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET())))) as day, " +
                             " DATEPART(HOUR,(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET()))))) as hour," +
                              "ToUri, count(*) as cnt " +
                             " from VoipDetailsView where ToClientCategory='RGS' and SessionIdTime > @since " +
                             " group by year(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET())))), " +
                             " month(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET())))), " +
                             " day(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET())))),DATEPART(HOUR,(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET()))))), ToUri " + 
                             " order by year(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET())))), " +
                             " month(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET())))) , " +
                             " day(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET())))) , DATEPART(HOUR,(CONVERT(datetime, SWITCHOFFSET(CONVERT(datetimeoffset, SessionIdTime), DATENAME(TzOffset, SYSDATETIMEOFFSET()))))),"+
                             "ToUri ";
                cmd.Parameters.AddWithValue("@since", dt);

                SqlDataReader reader = null;
                reader = cmd.ExecuteReader();
                
                while (reader.Read())
                {
                    if (reader.GetString(4) == QUri)
                    {
                        // The weekday comes from the server-local date parts of the row.
                        DateTime mydt = new DateTime(reader.GetInt32(0), reader.GetInt32(1), reader.GetInt32(2));
                                               
                        // Keeps only hours myhour and myhour + 1, so at 14:xx that is hours 14 and
                        // 15. Each weekday occurs once in the past seven days, so each series gets
                        // at most two items.
                        if (reader.GetInt32(3) > myhour - 1 &&  reader.GetInt32(3) < myhour + 2 && mydt != dt2)
                        {
                            if (mydt.DayOfWeek == DayOfWeek.Monday)
                            {
                                r1.SeriesItems.Add(new CategorySeriesItem((decimal)reader.GetInt32(5)));
                            }
                            if (mydt.DayOfWeek == DayOfWeek.Tuesday)
                            {
                                r2.SeriesItems.Add(new CategorySeriesItem((decimal)reader.GetInt32(5)));
                            }
                            if (mydt.DayOfWeek == DayOfWeek.Wednesday)
                            {
                                r3.SeriesItems.Add(new CategorySeriesItem((decimal)reader.GetInt32(5)));
                            }
                            if (mydt.DayOfWeek == DayOfWeek.Thursday)
                            {
                                r4.SeriesItems.Add(new CategorySeriesItem((decimal)reader.GetInt32(5)));
                            }
                            if (mydt.DayOfWeek == DayOfWeek.Friday)
                            {
                                r5.SeriesItems.Add(new CategorySeriesItem((decimal)reader.GetInt32(5)));
                            }
                            if (mydt.DayOfWeek == DayOfWeek.Saturday)
                            {
                                r6.SeriesItems.Add(new CategorySeriesItem((decimal)reader.GetInt32(5)));
                            }
                            if (mydt.DayOfWeek == DayOfWeek.Sunday)
                            {
                                r7.SeriesItems.Add(new CategorySeriesItem((decimal)reader.GetInt32(5)));
                            }
                        }
                    }
                }

                conn.Close();
            }
            catch (Exception exp)
            {
                System.Diagnostics.StackTrace exceptionTrace = new System.Diagnostics.StackTrace(exp, true);
                string myerrors = "GetHourlyCallsToday: An Error was trapped in Fabrikam Call Center Suite." + "\r\n" + exp.Source.ToString() + "\r\n" + exp.Source.ToString() + "\r\n";
                myerrors = myerrors + "" + exceptionTrace.GetFrame(0).GetMethod().Name + "\r\n" + exp.Message + "\r\n";
                myerrors = myerrors + "Line: " + exceptionTrace.GetFrame(0).GetFileLineNumber();
                myerrors = myerrors + "Column: " + exceptionTrace.GetFrame(0).GetFileColumnNumber();
            }



        try
        {
            // Axis labels and series are replaced rather than appended, so repeated refreshes do
            // not stack bars.
            RadHtmlChart4.PlotArea.XAxis.Items.Clear();

            RadHtmlChart4.PlotArea.XAxis.Items.Add(new AxisItem(myhour.ToString()));
            RadHtmlChart4.PlotArea.XAxis.Items.Add(new AxisItem((myhour + 1).ToString()));

            RadHtmlChart4.PlotArea.Series.Clear();

            RadHtmlChart4.PlotArea.Series.Add(r1);
            RadHtmlChart4.PlotArea.Series.Add(r2);
            RadHtmlChart4.PlotArea.Series.Add(r3);
            RadHtmlChart4.PlotArea.Series.Add(r4);
            RadHtmlChart4.PlotArea.Series.Add(r5);
            RadHtmlChart4.PlotArea.Series.Add(r6);
            RadHtmlChart4.PlotArea.Series.Add(r7);
        }
        catch { }
        }
    }
    
    /// <summary>
    /// Splits the agents of every agent group mapped to queue QID into InQ when their sign-in state
    /// text is "1" and into OutQ otherwise, ordered by display name. The query reads both databases
    /// by three-part names, so the config login must also be able to read rgsdyn.
    /// </summary>
    private void getInOutQ()
    {
        InQ.Clear();
        OutQ.Clear();

        using (SqlConnection conn = new SqlConnection(RGConfigString))
        {
            try
            {

                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                conn.Open();

                cmd.CommandText = "select A.DisplayName as Name, Cast(S.State as varchar(1)) from rgsconfig.dbo.Agents A, rgsdyn.dbo.AgentGroupSignInStates S where S.AgentId=A.ID and S.GroupId in (select AgentGroupId from rgsconfig.dbo.QueuesToAgentGroupsMap where QueueId=@QueueId)  order by A.DisplayName";
                cmd.Parameters.AddWithValue("@QueueId", QID);


                SqlDataReader reader = null;
                reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    try
                    {
                        // State is cast to a single character; a NULL state or name makes
                        // GetString throw, and that agent is left out of both lists.
                        if (reader.GetString(1)=="1")
                        {
                            InQ.Add(reader.GetString(0));
                        }
                        else
                        {
                            OutQ.Add(reader.GetString(0));
                        }
                    }
                    catch { }
                }

            }
            catch (Exception exp) { Console.WriteLine("getQInOut:" + exp.Message); }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
        }
    }

    /// <summary>
    /// Turns each per-agent count into a chart point labelled with the agent's display name and
    /// count, such as "Agent One (12)", with the count as the value.
    /// </summary>
    private void getAnswerGraph()
    {
        _answeredCallGraph.Clear();

        foreach (TotalAns ta in _callansList)
        {
            try
            {
                _answeredCallGraph.Add(new GraphClass(getAgent(ta.Sip.ToUpper()) + " (" + ta.Count.ToString() + ")", Convert.ToDouble(ta.Count), false));
            }
            catch { }
        }        
    }

    /// <summary>
    /// Places a marker for each call in _all by looking up the caller's number over HTTP, running
    /// up to 12 lookups at a time. Answered calls get a green marker with the agent's display name,
    /// and all others a large red marker with the raw agent text.
    /// </summary>
    private void getMapPoint()
    {
        try
        {
            var options = new System.Threading.Tasks.ParallelOptions() { MaxDegreeOfParallelism = 12 };
            
            // Apart from the HTTP lookup, each iteration only reads the shared lists; its one
            // write goes through addpoint's lock.
            System.Threading.Tasks.Parallel.ForEach(_all, options, r =>
            {
                try
                {
                // List.Contains scans ansRGCalls from the start, so each call costs one pass over
                // it.
                if (ansRGCalls.Contains(r.OCId))
                {


                    try
                    {
                        
                    
                        // The leading '+' is stripped from the number. The first response line is
                        // split on commas: fields 0 and 1 form the coordinate, and field 2 goes
                        // into the tooltip with double spaces turned into " ,".
                        string coordcity = Dlib.GetPageContent("https://reseller.vendor.example/bocreseller/GetGEOFromNum.aspx?phone=" + r.Caller.TrimStart('+'));

                        string coord = coordcity.Split('\n')[0];
                        string lat = coord.Split(',')[0];
                        string mcoord = lat + "," + coord.Split(',')[1];

                        // Every value in the tooltip HTML is encoded; only the strong and br tags
                        // come from the code.
                        string metatitle = "<strong>" + HttpUtility.HtmlEncode(getAgent(r.Agent)) + "</strong>" + "<br/>" + HttpUtility.HtmlEncode(r.Caller) + "<br/>" + HttpUtility.HtmlEncode(coord.Split(',')[2].Replace("  ", " ,")) + "<br/>" + HttpUtility.HtmlEncode(r.CallTime) + "<br/>" + HttpUtility.HtmlEncode(r.Workflow);

                        if (!String.IsNullOrEmpty(mcoord))
                        {
                            addpoint(mcoord, metatitle, RadMap1, "green-shape");
                        }
                    }
                    catch
                    {
                    }
                }
                else
                {
                    try
                    {
                        

                        string coordcity = Dlib.GetPageContent("https://reseller.vendor.example/bocreseller/GetGEOFromNum.aspx?phone=" + r.Caller.TrimStart('+'));

                        string coord = coordcity.Split('\n')[0];
                        string lat = coord.Split(',')[0];
                        string mcoord = lat + "," + coord.Split(',')[1];

                        string metatitle = "<strong>" + HttpUtility.HtmlEncode(r.Agent) + "</strong>" + "<br/>" + HttpUtility.HtmlEncode(r.Caller) + "<br/>" + HttpUtility.HtmlEncode(coord.Split(',')[2].Replace("  ", " ,")) + "<br/>" + HttpUtility.HtmlEncode(r.CallTime) + "<br/>" + HttpUtility.HtmlEncode(r.Workflow);

                        if (!String.IsNullOrEmpty(mcoord))
                        {
                            addpoint(mcoord, metatitle, RadMap1, "red-shape-large");
                        }

                    }
                    catch
                    {
                    }
                        
                }
                }
                catch {}
             });

        }catch { }
    }

    /// <summary>
    /// Returns the display name of the first agent entry whose text starts with sip after trimming
    /// and upper-casing, or sip unchanged when none matches. Because this is a prefix test, an
    /// address that forms the leading part of another matches the first such entry in address
    /// order.
    /// </summary>
    private string getAgent(string sip)
    {

        try
        {
            foreach (string item in Agents)
            {
                try
                {
                    if (item.Trim().ToUpper().StartsWith(sip.Trim().ToUpper()))
                    {
                        return item.Split('^')[1];
                    }
                }
                catch { }
            }
        }
        catch { }

        return sip;
    }
    
    /// <summary>
    /// Stores the chosen queue id in the BOCWBLastGroup cookie, so loadGroups can select it again
    /// on the next first load.
    /// </summary>
    protected void comboGroups_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
    {
        Qname = comboGroups.SelectedItem.ToString();
        QID = comboGroups.SelectedValue;
        try
        {
            List<string> listsettings = new List<string>();

             listsettings.Add("category^" + QID);

            saveCookie("BOCWBLastGroup", listsettings);

        }
        catch { }
    }    
    protected void RadSkinManager1_PreRender(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Reapplies the label colours when the skin changes.
    /// </summary>
    protected void RadSkinManager1_SkinChanged(object sender, SkinChangedEventArgs e)
    {
        try { 
        setSkin();
        }
        catch { }
    }

    /// <summary>
    /// Skins whose name contains "Black" or "Glow" get white numbers; all other skins get black.
    /// </summary>
    private void setSkin()
    {
        try
        {
            if (RadSkinManager1.Skin.Contains("Black") | RadSkinManager1.Skin.Contains("Glow"))
            {
                activeCalls.ForeColor = Color.White;
                longestCall.ForeColor = Color.White;
                totalCalls.ForeColor = Color.White;
                abandonedCalls.ForeColor = Color.White;
                avgAbandonTime.ForeColor = Color.White;
                avgWaitTime.ForeColor = Color.White;
            }
            else
            {
                activeCalls.ForeColor = Color.Black;
                longestCall.ForeColor = Color.Black;
                totalCalls.ForeColor = Color.Black;
                abandonedCalls.ForeColor = Color.Black;
                avgAbandonTime.ForeColor = Color.Black;
                avgWaitTime.ForeColor = Color.Black;
            }
        }
        catch { }

    }
    /// <summary>
    /// Runs after Page_Load has already applied the new selection, so the intervals set here are
    /// the ones this response sends; for Normal that is 10 seconds for call records.
    /// </summary>
    protected void comboInterval_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
    {
        try
        {
            myInterval = comboInterval.SelectedValue;

            if (myInterval == "Normal")
            {
                cdrTimer.Interval = 10000;
                callsTimer.Interval = 5000;
            }
            if (myInterval == "Slower")
            {
                cdrTimer.Interval = 30000;
                callsTimer.Interval = 15000;
            }
            if (myInterval == "Faster")
            {
                cdrTimer.Interval = 7500;
                callsTimer.Interval = 3000;
            }
        }
        catch { }
    }
}
