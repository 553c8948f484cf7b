/*
 * Shows live per-queue call counts in a grid and a chart, and reloads them on every callsTimer
 * tick. Page_Load checks an encrypted license cookie, builds SQL connection strings from encrypted
 * settings cookies, attaches the two instance lists as data sources and calls getQ. getQ reads the
 * queue list from rgsconfig and hands each queue to getQCalls. getQCalls reads that queue's
 * statistics from rgsdyn and appends a grid row and a chart point. DataBind runs only at the end
 * of getQ, after all queues have been read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;
using System.Data;
using System.Data.SqlClient;
using DR;
//IRequiresSessionState is required to access Session object when EnableSessionState="ReadOnly".
public partial class Default2 : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Each connection string stays empty if makeDBConnString fails. conn.Open then throws, and
    /// getQ or getQCalls turns that into a browser alert.
    /// </summary>
    private string RGDyncString = "";
    private string RGConfigString = "";
    private string CDRString = "";
    
    public Default2()
    {

    }
    /// <summary>
    /// Holds the grid rows in the name order getQ reads them. ASP.NET builds a new page instance
    /// for each request, so the list starts empty every time.
    /// </summary>
    private List<Rgcalls> Qlist = new List<Rgcalls>();
    private List<GraphClass> _callsGraph = new List<GraphClass>();

    protected void Page_Load(object sender, EventArgs e)
    {
        //check for license
        try
        {
            HttpCookie license = Request.Cookies["BOCLicenseSettings"];
            // A missing license cookie sends the user to Settings.aspx before any database work.
            if (license == null)
            {
                Response.Redirect("Settings.aspx");
            }
            else
            {
                // The page redirects only when expires decrypts to a past date and good decrypts
                // to "False". An expired date with good "True" stays on the page. Decrypt or
                // DateTime.Parse errors fall into the empty catch, and the page loads normally.
                if (!string.IsNullOrEmpty(StringCipher.Decrypt(license["expires"], "CookieKeyPlaceholder")))
                {
                    if ((DateTime.Parse(StringCipher.Decrypt(license["expires"], "CookieKeyPlaceholder")) < DateTime.Now) && StringCipher.Decrypt(license["good"], "CookieKeyPlaceholder") == "False")
                    {
                        Response.Redirect("Expired.aspx");
                    }
                }
            }
        }
        catch
        { }

        try
        {
            // Server, user and password come from the named cookie; the two BOCRGSSettings strings
            // differ only in catalog name.
            RGDyncString = makeDBConnString("BOCRGSSettings", "rgsdyn");
            RGConfigString = makeDBConnString("BOCRGSSettings", "rgsconfig");
            CDRString = makeDBConnString("BOCCDRSettings", "lcsCDR");

            //eventual UI customizations
            //First we check if the minorgridline is on or off
            string minor = "0";
            minor = getCookieValue("BOCThresholds", "minorgrid");
            // Only the exact value "0" hides the minor grid lines. A missing cookie gives "" from
            // getCookieValue, so the lines stay visible.
            if (minor == "0")
            {
                RadHtmlChart1.PlotArea.XAxis.MinorGridLines.Visible = false;

                RadHtmlChart1.PlotArea.YAxis.MinorGridLines.Visible = false;
            }
        }
        catch
        { }

        // These are the same list objects getQ fills later, so its rows appear when it calls
        // DataBind.
        RadGrid1.DataSource = Qlist;
        RadHtmlChart1.DataSource = _callsGraph;
        // 5000 ms; each tick posts back, which runs Page_Load (and its getQ) again and then
        // callsTimer_Tick.
        callsTimer.Interval = 5000;
        callsTimer.Enabled = true;
        getQ();
    }
    private string makeDBConnString(string cookieName, string dbname)
    {
        string val = "";
        try
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.InitialCatalog = dbname;
            builder.DataSource = getCookieValue(cookieName, "server");
            builder.ConnectTimeout = 7;
            builder.UserID = getCookieValue(cookieName, "user");
            builder.Password = getCookieValue(cookieName, "password");
            val = builder.ConnectionString;
        }
        catch
        { }
        return val;
    }
    private string getCookieValue(string cookiename, string val)
    {
        string temp = "";
        try
        {
            HttpCookie cookie = Request.Cookies[cookiename];
            if (cookie != null)
            {
                temp = StringCipher.Decrypt(cookie[val], "CookieKeyPlaceholder");
            }
        }
        catch
        {
            temp = "";
        }
        return temp;
    }
    private void getQ()
    {
        // A timer postback calls getQ twice on one instance, once from Page_Load and once from
        // callsTimer_Tick. Without clearing, every queue would appear twice.
        Qlist.Clear();
        _callsGraph.Clear();

        // This reader stays open while getQCalls runs, so each nested statistics query uses its
        // own RGDyncString connection.
        using (SqlConnection conn = new SqlConnection(RGConfigString))
        {
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                cmd.CommandText = "select Name, ID from Queues order by Name";

                SqlDataReader myrdr = null;
                // Call Read before accessing data.
                myrdr = cmd.ExecuteReader();

                while (myrdr.Read())
                {
                    // A failure for one queue shows an alert, and the loop moves on to the next
                    // queue.
                    try
                    {
                        getQCalls(myrdr.GetGuid(1).ToString(), myrdr.GetString(0));
                    }
                    catch (Exception ex)
                    {
                        MessageBox(ex.Message);
                    }

                }
                conn.Close();
            }
            catch (Exception ex)
            {
                MessageBox(ex.Message);
            }
        }
        RadGrid1.DataBind();
        RadHtmlChart1.DataBind();
    }

    private void getQCalls(string ID, string name)
    {

        using (SqlConnection conn = new SqlConnection(RGDyncString))
        {
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;

                cmd.CommandText = "select QueueId, NumberOfCalls, MaxWaitingTime from QueueStatistics where QueueId=@queueId";
                cmd.Parameters.AddWithValue("@queueId", ID.ToLower());
                SqlDataReader myrdr = null;
                myrdr = cmd.ExecuteReader();

                // Call Read before accessing data.
                if (myrdr.HasRows)
                {
                    while (myrdr.Read())
                    {
                        try
                        {

                            // Column 2 (MaxWaitingTime) supplies both the raw value and the
                            // Dlib.timestringconv text; column 1 (NumberOfCalls) becomes Callers.
                            // GetInt32 throws on NULL or non-int data, and the empty catch drops
                            // that row without an alert.
                            Qlist.Add(new Rgcalls(name, ID, myrdr.GetInt32(2).ToString(), Dlib.timestringconv(myrdr.GetInt32(2)), myrdr.GetInt32(1).ToString()));
                            _callsGraph.Add(new GraphClass(name, Convert.ToDouble(myrdr.GetInt32(1)), false));
                        }
                        catch
                        { }
                    }
                }
                else
                {
                    // A queue with no statistics row still gets zero entries, with "0:00" as the
                    // formatted wait, so it stays listed.
                    Qlist.Add(new Rgcalls(name, ID, "0", "0:00", "0"));
                    _callsGraph.Add(new GraphClass(name, 0, false));
                }
                conn.Close();
            }
            catch (Exception ex)
            {
                // On failure only the grid gets a zero row, so the chart can end up with fewer
                // points than the grid has rows.
                Qlist.Add(new Rgcalls(name, ID, "0", "0:00", "0"));
                MessageBox(ex.Message);
            }
        }
    }

    /// <summary>
    /// Adds a Label whose text is a script calling window.alert. Several failures in one pass add
    /// several labels and several alerts.
    /// </summary>
    private void MessageBox(string msg)
    {
        try
        {
            Label lbl = new Label();
            // JavaScriptStringEncode escapes quotes and control characters, so msg stays inside
            // the single-quoted alert argument.
            lbl.Text = "<script language='javascript'>" + Environment.NewLine + "window.alert('" + HttpUtility.JavaScriptStringEncode(msg) + "')</script>";
            Page.Controls.Add(lbl);
        }
        catch
        { }
    }
    protected void callsTimer_Tick(object sender, EventArgs e)
    {
        getQ();
    }
    /// <summary>
    /// One grid row with every value stored as text, exactly as getQCalls formatted it.
    /// </summary>
    public class Rgcalls
    {
        String name;
        String id;
        String maxwaitingtime;
        String maxtimeeasy;
        String callers;

        /// <summary>
        /// getQCalls passes the raw wait before its formatted form, matching this argument order.
        /// </summary>
        public Rgcalls(string name, string id, string maxwaitingtime, string maxtimeeasy, string callers)
        {
            Name = name;
            Id = id;
            Maxwaitingtime = maxwaitingtime;
            Maxtimeeasy = maxtimeeasy;
            Callers = callers;

        }
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }
        public string Maxwaitingtime
        {
            get
            {
                return maxwaitingtime;
            }

            set
            {
                maxwaitingtime = value;
            }
        }
        public string Maxtimeeasy
        {
            get
            {
                return maxtimeeasy;
            }

            set
            {
                maxtimeeasy = value;
            }
        }
        public string Callers
        {
            get
            {
                return callers;
            }

            set
            {
                callers = value;
            }
        }
    }
    /// <summary>
    /// One chart point: Name is the category label, Val the plotted number, and IsExploded is
    /// passed false everywhere on this page.
    /// </summary>
    public class GraphClass
    {
        String _name;
        double _val;
        bool _isExploded;

        public GraphClass(String name, double val, bool isExploded)
        {
            this._name = name;
            this._val = val;
            this._isExploded = isExploded;

        }
        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public double Val
        {
            get { return _val; }
            set { _val = value; }
        }

        public bool IsExploded
        {
            get { return _isExploded; }
            set { _isExploded = value; }
        }
    }
}
