/*
 * Renders eight charts of per-hour failure counts for the last day, read from the lcsCDR catalog
 * through the CdrAggregateFailureSummary procedure. Page_Load reads connection settings and a
 * gridline switch from request cookies through makeDBConnString and getCookieValue. It then shifts
 * the local time window to UTC and calls adddata once per hour. adddata appends one GraphClass
 * point per returned row to each of eight lists, labelled with that hour's local start time, and
 * Page_Load binds the lists to the charts after the loop. Database errors become a browser alert
 * through MessageBox; cookie and conversion errors are swallowed.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Web.Profile;
using System.Web.Security;
using System.Data.SqlClient;
using System.Collections.Generic;
using Telerik.Web.UI;
using System.Web;
using System.Data;

public partial class RP_FailureSummary : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    private string RGDyncString = "";
    private string RGConfigString = "";
    private string CDRString = "";

    /// <summary>
    /// Chart data item holding a label, a numeric value and a flag; every point created in this
    /// page passes false for the flag.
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

    /// <summary>
    /// One list per chart series, filled by adddata and bound in Page_Load; a list gains at most
    /// one point per row read, so a column that fails to convert leaves that list shorter than the
    /// others.
    /// </summary>
    private  List<GraphClass> _ses = new List<GraphClass>();
    private  List<GraphClass> _im = new List<GraphClass>();
    private  List<GraphClass> _audio = new List<GraphClass>();
    private  List<GraphClass> _ap = new List<GraphClass>();
    private  List<GraphClass> _video = new List<GraphClass>();
    private  List<GraphClass> _audiodur = new List<GraphClass>();

    private  List<GraphClass> _conf = new List<GraphClass>();
    private  List<GraphClass> _imconf = new List<GraphClass>();
    private  List<GraphClass> _avconf = new List<GraphClass>();
    private  List<GraphClass> _apconf = new List<GraphClass>();
    private  List<GraphClass> _audiodurconf = new List<GraphClass>();

    /// <summary>
    /// Chooses the stepping used in Page_Load; only "Hourly" produces any data, and nothing in this
    /// class assigns a different value.
    /// </summary>
    private string inc = "Hourly";

    /// <summary>
    /// Window start is the current hour one day back with minutes and seconds zeroed, so a request
    /// at 14:37 starts at 14:00 the day before; the constructor gives DateTimeKind.Unspecified,
    /// which adddata relies on.
    /// </summary>
    private DateTime startdate = new DateTime(DateTime.Now.AddDays(-1).Year, DateTime.Now.AddDays(-1).Month, DateTime.Now.AddDays(-1).Day, DateTime.Now.AddDays(-1).Hour, 0, 0);
    private DateTime enddate = DateTime.Now;

    protected DefaultProfile Profile
    {
        get
        {
            return ((DefaultProfile)(this.Context.Profile));
        }
    }

    protected HttpApplication ApplicationInstance
    {
        get
        {
            return this.Context.ApplicationInstance;
        }
    }

    /// <summary>
    /// Runs on every request, postbacks included, so each load reissues one query per hour of the
    /// window.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            RGDyncString = makeDBConnString("BOCRGSSettings", "rgsdyn");
            RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
            CDRString = makeDBConnString("BOCCDRSettings", "lcsCDR");

            string ShowMinor = "0";

            // getCookieValue returns "" when the cookie or entry is missing, so minor gridlines
            // are hidden only when the stored value is exactly "0"; any other value leaves the
            // markup's setting in place.
            ShowMinor = getCookieValue("BOCThresholds", "minorgrid");

            if (ShowMinor == "0")
            {
                RadHtmlChart1.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart2.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart3.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart4.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart7.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart8.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart9.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart10.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart1.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart2.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart3.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart4.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart7.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart8.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart9.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart10.PlotArea.YAxis.MinorGridLines.Visible = false;
            }
        }
        catch
        {
        }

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
            TimeSpan tmpts = System.TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
            // Negating the offset converts local time to UTC by hand: at UTC+2 the offset is 2
            // hours, hourdif is -2, and a 14:00 local start becomes 12:00.
            double hourdif = -tmpts.TotalHours;

            startdate = startdate.AddHours(hourdif);
            enddate = enddate.AddHours(hourdif);
        }
        catch { }

        if (inc == "Hourly")
        {
            // The bound is inclusive: a start of 14:00 the day before and an end of 14:37 today
            // gives 25 iterations, the last covering 14:00 to 15:00 today, each a separate adddata
            // call with its own connection.
            for (DateTime d = startdate; d <= enddate; d = d.AddHours(1))
            {
                adddata(d, d.AddHours(1));
            }
        }

        // Binding has to follow the loop because adddata fills the lists as a side effect.
        RadHtmlChart1.DataSource = _ses;
        RadHtmlChart1.DataBind();

        RadHtmlChart2.DataSource = _im;
        RadHtmlChart2.DataBind();

        RadHtmlChart3.DataSource = _audio;
        RadHtmlChart3.DataBind();

        RadHtmlChart4.DataSource = _ap;
        RadHtmlChart4.DataBind();

        RadHtmlChart7.DataSource = _conf;
        RadHtmlChart7.DataBind();

        RadHtmlChart8.DataSource = _imconf;
        RadHtmlChart8.DataBind();

        RadHtmlChart9.DataSource = _avconf;
        RadHtmlChart9.DataBind();

        RadHtmlChart10.DataSource = _apconf;
        RadHtmlChart10.DataBind();
    }

    /// <summary>
    /// Queries one hour window and appends to the eight series lists; a failure to open or read is
    /// reported through MessageBox, so each failing hour adds its own alert to the page.
    /// </summary>
    private void adddata(DateTime st, DateTime end)
    {
        using (SqlConnection pConn = new SqlConnection(CDRString))
        {
            try
            {
                pConn.Open();

                SqlCommand sCmd = new SqlCommand();
                sCmd.Connection = pConn;

                // Both bounds use the "s" pattern, yyyy-MM-ddTHH:mm:ss with no zone suffix, so the
                // procedure receives the UTC-shifted values as plain text.
                sCmd.CommandText = "exec CdrAggregateFailureSummary '" + st.ToString("s") + "','" + end.ToString("s") + "',10";

                SqlDataReader myReader = null;

                myReader = sCmd.ExecuteReader();

                if (myReader.HasRows)
                {
                    while (myReader.Read())
                    {
                        // st keeps startdate's Unspecified kind, which ToLocalTime treats as UTC,
                        // so this undoes the Page_Load shift and labels the point with the local
                        // hour start; every row from one call shares this label.
                        string item = st.ToLocalTime().ToString();

                        try
                        {
                            // Each series has its own try, so a null or non-Int64 column drops
                            // only that series' point for this row; columns 3, 5, 7 and so on up
                            // to 17 map in order to the eight lists.
                            _ses.Add(new GraphClass(item, Convert.ToDouble(myReader.GetInt64(3)), false));
                        }
                        catch { }

                        try
                        {
                            _im.Add(new GraphClass(item, Convert.ToDouble(myReader.GetInt64(5)), false));
                        }
                        catch { }

                        try
                        {
                            _audio.Add(new GraphClass(item, Convert.ToDouble(myReader.GetInt64(7)), false));
                        }
                        catch { }

                        try
                        {
                            _ap.Add(new GraphClass(item, Convert.ToDouble(myReader.GetInt64(9)), false));
                        }
                        catch { }

                        try
                        {
                            _conf.Add(new GraphClass(item, Convert.ToDouble(myReader.GetInt64(11)), false));
                        }
                        catch { }

                        try
                        {
                            _imconf.Add(new GraphClass(item, Convert.ToDouble(myReader.GetInt64(13)), false));
                        }
                        catch { }

                        try
                        {
                            _avconf.Add(new GraphClass(item, Convert.ToDouble(myReader.GetInt64(15)), false));
                        }
                        catch { }

                        try
                        {
                            _apconf.Add(new GraphClass(item, Convert.ToDouble(myReader.GetInt64(17)), false));
                        }
                        catch { }
                    }
                }

                pConn.Close();
            }
            catch (System.Exception ex)
            {
                // Only the exception message reaches the alert.
                MessageBox(ex.Message);
            }
            finally
            {
                if (pConn != null)
                {
                    pConn.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Queues a browser alert by adding a Label whose text is a script block; Label does not encode
    /// its Text, so the script runs when the page renders.
    /// </summary>
    private void MessageBox(string msg)
    {
        try
        {
            Label lbl = new Label();
            // JavaScriptStringEncode escapes quotes, backslashes and control characters, keeping
            // the message inside the single-quoted alert argument.
            lbl.Text = "<script language='javascript'>" + Environment.NewLine + "window.alert('" + HttpUtility.JavaScriptStringEncode(msg) + "')</script>";
            Page.Controls.Add(lbl);
        }
        catch { }
    }

    /// <summary>
    /// Builds a SQL Server connection string for catalog dbname from the server, user and password
    /// entries of the named cookie; missing entries come back from getCookieValue as empty strings,
    /// and a builder exception yields "", which makes Open fail inside the callers' try blocks.
    /// </summary>
    private string makeDBConnString(string cookieName, string dbname)
    {
        string rstr = "";

        try
        {
            SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder();
            csb.InitialCatalog = dbname;
            csb.DataSource = getCookieValue(cookieName, "server");
            csb.ConnectTimeout = 7; //shorter than default
            csb.UserID = getCookieValue(cookieName, "user");
            csb.Password = getCookieValue(cookieName, "password");
            rstr = csb.ConnectionString;
        }
        catch { }

        return rstr;
    }

    /// <summary>
    /// Returns the DR.StringCipher.Decrypt result for one entry of a request cookie, using a fixed
    /// key string; a missing cookie gives "", and any exception from lookup or decryption also
    /// gives "".
    /// </summary>
    private string getCookieValue(string cookiename, string val)
    {
        string rstr = "";
        try
        {
            HttpCookie aCookie = Request.Cookies[cookiename];

            if (aCookie != null)
            {
                rstr = DR.StringCipher.Decrypt(aCookie[val], "CookieKeyPlaceholder");
            }
        }
        catch
        {
            rstr = "";
        }
        return rstr;
    }
}
