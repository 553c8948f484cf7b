/*
 * Builds eleven hourly usage charts covering roughly the last 24 hours from a call-detail
 * database. Page_Load builds connection strings from encrypted cookies and may hide minor grid
 * lines. It then clears the eleven series lists and shifts the time window by the local UTC
 * offset. Next it calls adddata once per hour, and each call runs a stored procedure and appends
 * one point per returned row to the lists. Finally each list is bound to its chart. The lists and
 * the startdate/enddate fields are shared state, so the window must be shifted before the hourly
 * loop reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data;
using Telerik.Web.UI;

public class RP_UsageSummary : System.Web.UI.Page
{
    /// <summary>
    /// Controls are tied to the page markup by ID. In Page_Load, RadHtmlChart1 through
    /// RadHtmlChart11 are bound, in that order, to the eleven lists declared below.
    /// </summary>
    protected RadFormDecorator RadFormDecorator1;
    protected RadSkinManager RadSkinManager1;
    protected Label Label8;
    protected Label Label9;
    protected RadHtmlChart RadHtmlChart1;
    protected Label Label11;
    protected RadHtmlChart RadHtmlChart2;
    protected Label Label12;
    protected RadHtmlChart RadHtmlChart3;
    protected Label Label13;
    protected RadHtmlChart RadHtmlChart4;
    protected Label Label14;
    protected RadHtmlChart RadHtmlChart5;
    protected Label Label15;
    protected RadHtmlChart RadHtmlChart6;
    protected Label Label16;
    protected RadHtmlChart RadHtmlChart7;
    protected Label Label17;
    protected RadHtmlChart RadHtmlChart8;
    protected Label Label18;
    protected RadHtmlChart RadHtmlChart9;
    protected Label Label19;
    protected RadHtmlChart RadHtmlChart10;
    protected Label Label20;
    protected RadHtmlChart RadHtmlChart11;
    protected RadAjaxManager RadAjaxManager1;
    protected RadAjaxLoadingPanel LoadingPanel1;

    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return ((System.Web.Profile.DefaultProfile)(this.Context.Profile)); }
    }
    protected System.Web.HttpApplication ApplicationInstance
    {
        get { return this.Context.ApplicationInstance; }
    }

    // Data connections

    private string RGDyncString = "";               // RGS dynamic data database
    private string RGConfigString = "";             // RGS controller config database
    private string CDRString = "";                  // RGS controller CDR database
    /// <summary>
    /// Each series list gets one GraphClass per returned row per hour from adddata. A list can end
    /// up shorter than the others when its column fails to read.
    /// </summary>
    private List<GraphClass> _ses = new List<GraphClass>();
    private List<GraphClass> _im = new List<GraphClass>();
    private List<GraphClass> _audio = new List<GraphClass>();
    private List<GraphClass> _ap = new List<GraphClass>();
    private List<GraphClass> _video = new List<GraphClass>();
    private List<GraphClass> _audiodur = new List<GraphClass>();
    private List<GraphClass> _conf = new List<GraphClass>();
    private List<GraphClass> _imconf = new List<GraphClass>();
    private List<GraphClass> _avconf = new List<GraphClass>();
    private List<GraphClass> _apconf = new List<GraphClass>();
    private List<GraphClass> _audiodurconf = new List<GraphClass>();
    /// <summary>
    /// The hourly loop runs only when this equals "Hourly". Any other value leaves every list
    /// empty, and the charts are bound with no points.
    /// </summary>
    private string inc = "Hourly";
    /// <summary>
    /// This is one day ago, truncated to the hour, with an unspecified Kind. For example, at 14:37
    /// it is 14:00 the previous day, while enddate is 14:37 today.
    /// </summary>
    private DateTime startdate = new DateTime(DateTime.Now.AddDays(-1).Year, DateTime.Now.AddDays(-1).Month, DateTime.Now.AddDays(-1).Day, DateTime.Now.AddDays(-1).Hour, 0, 0);
    private DateTime enddate = DateTime.Now;

    /// <summary>
    /// One chart point, holding a label, a numeric value and an exploded flag. adddata always
    /// passes false for the flag.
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

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Set up database Connections
            RGDyncString = makeDBConnString("BOCRGSSettings", "rgsdyn");     // RGS dynamic data database
            RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");     // RGS controller config database
            CDRString = makeDBConnString("BOCCDRSettings", "lcsCDR");     // CDR database

            // getCookieValue returns "" for a missing cookie or subkey. So grid lines are hidden
            // only when the decrypted "minorgrid" value is exactly "0".
            string valGrids = "0";
            valGrids = getCookieValue("BOCThresholds", "minorgrid");
            if (valGrids == "0")
            {
                
                RadHtmlChart1.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart2.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart3.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart4.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart5.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart6.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart7.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart8.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart9.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart10.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart11.PlotArea.XAxis.MinorGridLines.Visible = false;

                RadHtmlChart1.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart2.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart3.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart4.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart5.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart6.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart7.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart8.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart9.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart10.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart11.PlotArea.YAxis.MinorGridLines.Visible = false;

            }
        }
        catch { }

        _ses.Clear();
        _im.Clear();
        _audio.Clear();
        _ap.Clear();
        _video.Clear();
        _audiodur.Clear();
        _conf.Clear();
        _imconf.Clear();
        _avconf.Clear();
        _apconf.Clear();
        _audiodurconf.Clear();

        try
        {
            // adjust is the negated local UTC offset. With an offset of +2h, 14:00 local becomes
            // 12:00, so the query runs against UTC-valued times. adddata later labels each point
            // with ToLocalTime. That call treats startdate's unspecified Kind as UTC, which
            // restores the local hour.
            TimeSpan ts = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
            double adjust = -ts.TotalHours;
            startdate = startdate.AddHours(adjust);
            enddate = enddate.AddHours(adjust);
        }
        catch { }

        if (inc == "Hourly")
        {
            // The bound is inclusive and startdate sits exactly 24 whole hours before enddate's
            // hour. That gives 25 windows: a 12:00 start against a 12:37 end yields starts from
            // 12:00 through 12:00 the next day. The last window runs past enddate. Each window
            // opens its own connection.
            for (DateTime d = startdate; d <= enddate; d = d.AddHours(1))
            {
                adddata(d, d.AddHours(1));
            }
        }
        
        RadHtmlChart1.DataSource = _ses;
        RadHtmlChart1.DataBind();

        RadHtmlChart2.DataSource = _im;
        RadHtmlChart2.DataBind();

        RadHtmlChart3.DataSource = _audio;
        RadHtmlChart3.DataBind();

        RadHtmlChart4.DataSource = _ap;
        RadHtmlChart4.DataBind();

        RadHtmlChart5.DataSource = _video;
        RadHtmlChart5.DataBind();

        RadHtmlChart6.DataSource = _audiodur;
        RadHtmlChart6.DataBind();

        RadHtmlChart7.DataSource = _conf;
        RadHtmlChart7.DataBind();

        RadHtmlChart8.DataSource = _imconf;
        RadHtmlChart8.DataBind();

        RadHtmlChart9.DataSource = _avconf;
        RadHtmlChart9.DataBind();

        RadHtmlChart10.DataSource = _apconf;
        RadHtmlChart10.DataBind();

        RadHtmlChart11.DataSource = _audiodurconf;
        RadHtmlChart11.DataBind();
    }



    /// <summary>
    /// Runs CdrAggregateUsageSummary for one window, passing start and end as sortable "s" strings
    /// (yyyy-MM-ddTHH:mm:ss) and a fixed third argument of 10. Every row returned appends a point
    /// to each list whose column reads as Int64. Columns 2–7 feed the first six lists, 9–12 the
    /// next four, and 14 the last, while columns 0, 1, 8 and 13 are not read. Several rows for one
    /// window give several points with the same label.
    /// </summary>
    private void adddata(DateTime st, DateTime end) {
        SqlConnection con = new SqlConnection(CDRString);
        try
        {
            con.Open();

            SqlCommand comm = new SqlCommand();
            comm.Connection = con;
            comm.CommandText = "exec CdrAggregateUsageSummary @start, @end, 10";
            comm.Parameters.AddWithValue("@start", st.ToString("s"));
            comm.Parameters.AddWithValue("@end", end.ToString("s"));

            SqlDataReader dr = null;
            dr = comm.ExecuteReader();

            if (dr.HasRows)
            {
                while (dr.Read())
                {
                    // The label is the window start as a local time, so all rows from one call
                    // share it.
                    string n = st.ToLocalTime().ToString();

                    // Each column is read in its own try block. A null or non-Int64 value then
                    // drops only that series' point for this row, and the other lists still get
                    // theirs.
                    try
                    {
                        _ses.Add(new GraphClass(n, Convert.ToDouble(dr.GetInt64(2)), false));
                    }
                    catch { }

                    try
                    {
                        _im.Add(new GraphClass(n, Convert.ToDouble(dr.GetInt64(3)), false));
                    }
                    catch { }

                    try
                    {
                        _audio.Add(new GraphClass(n, Convert.ToDouble(dr.GetInt64(4)), false));
                    }
                    catch { }

                    try
                    {
                        _ap.Add(new GraphClass(n, Convert.ToDouble(dr.GetInt64(5)), false));
                    }
                    catch { }

                    try
                    {
                        _video.Add(new GraphClass(n, Convert.ToDouble(dr.GetInt64(6)), false));
                    }
                    catch { }


                    try
                    {
                        _audiodur.Add(new GraphClass(n, Convert.ToDouble(dr.GetInt64(7)), false));
                    }
                    catch { }


                    try
                    {
                        _conf.Add(new GraphClass(n, Convert.ToDouble(dr.GetInt64(9)), false));
                    }
                    catch { }

                    try
                    {
                        _imconf.Add(new GraphClass(n, Convert.ToDouble(dr.GetInt64(10)), false));
                    }
                    catch { }

                    try
                    {
                        _avconf.Add(new GraphClass(n, Convert.ToDouble(dr.GetInt64(11)), false));
                    }
                    catch { }

                    try
                    {
                        _apconf.Add(new GraphClass(n, Convert.ToDouble(dr.GetInt64(12)), false));
                    }
                    catch { }

                    try
                    {
                        _audiodurconf.Add(new GraphClass(n, Convert.ToDouble(dr.GetInt64(14)), false));
                    }
                    catch { }
                }

            }
            con.Close();

        }
        catch (Exception ex)
        {
            // A failure to open or query shows a browser alert. Because adddata runs per hour, an
            // unreachable server can add up to one alert per window, with 7 seconds of connect
            // timeout each.
            MessageBox(ex.Message);
        }
        finally
        {
            if (con != null) con.Dispose();
        }
    }

    /// <summary>
    /// Injects a script block by adding a Label whose text is rendered as markup.
    /// JavaScriptStringEncode escapes quotes and backslashes so the message stays inside the
    /// single-quoted alert argument. Any exception while adding the control is ignored.
    /// </summary>
    private void MessageBox(string msg)
    {
        try
        {
            Label lbl = new Label();
            lbl.Text = @"<script language='javascript'>" + Environment.NewLine + "window.alert('" + HttpUtility.JavaScriptStringEncode(msg) + "')</script>";
            Page.Controls.Add(lbl);
        }
        catch { }
    }

    /// <summary>
    /// make a valid database conn string from given database, cookie name, and current cookie information
    /// </summary>
    private string makeDBConnString(string cookieName, string dbname) {
        // Reads the server, user and password subkeys through getCookieValue, and the caller
        // chooses the database name. A missing cookie yields empty fields, not an exception, so
        // the error only appears when adddata opens the connection. If the builder throws, "" is
        // returned.
        string retval = "";

        try
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.InitialCatalog = dbname;
            builder.DataSource = getCookieValue(cookieName, "server");
            builder.ConnectTimeout = 7;
            builder.UserID = getCookieValue(cookieName, "user");
            builder.Password = getCookieValue(cookieName, "password");
            retval = builder.ConnectionString;
            
        }
        catch { }
        
        return retval;
    }

    /// <summary>
    /// Get a value from the cookie the right way
    /// </summary>
    /// <param name="cookiename">Name of the cookie</param>
    /// <param name="val">The value to be returned</param>
    private string getCookieValue(string cookiename, string val) {
        string retval = "";
        try
        {
            System.Web.HttpCookie cookie = Request.Cookies[cookiename];
            if (cookie != null)
                retval = DR.StringCipher.Decrypt(cookie[val], "CookieKeyPlaceholder");
        }
        catch { retval = ""; }

        return retval;
    }
                
}
