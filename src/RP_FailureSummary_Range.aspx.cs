/*
 * Charts failure counts from lcsCDR over a date range and bucket size the user picks. Page_Load
 * runs the same license and cookie connection setup as Default2. It reads the range from two date
 * pickers and the bucket size from RadComboBox1, then shifts the range by the server's UTC offset.
 * It walks the range in steps and calls adddata once per bucket. adddata runs
 * CdrAggregateFailureSummary for that bucket and appends a point per returned row to eight series
 * lists. Page_Load then thins the X-axis labels and binds each list to its chart.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;
using System.Data;
using System.Data.SqlClient;
using DR;

//IRequiresSessionState is required to access Session object when EnableSessionState="ReadOnly".
public partial class RP_FailureSummary_Range : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    private string RGDyncString = "";
    private string RGConfigString = "";
    private string CDRString = "";

    /// <summary>
    /// One list per chart series. adddata appends to eight of them in a fixed order, so points line
    /// up by bucket unless a column read fails.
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
    /// Page_Load replaces these defaults before any bucket is queried.
    /// </summary>
    string inc = "Hourly";
    DateTime startdate = new DateTime(DateTime.Now.AddDays(-1).Year, DateTime.Now.AddDays(-1).Month, DateTime.Now.AddDays(-1).Day, DateTime.Now.AddDays(-1).Hour, 0, 0);
    DateTime enddate = DateTime.Now;

    protected void Page_Load(object sender, EventArgs e)
    {
        //check for license
        try
        {
            HttpCookie license = Request.Cookies["BOCLicenseSettings"];
            if (license == null)
            {
                // Same license rule as the live page: no cookie goes to Settings.aspx, and a past
                // expiry with good "False" goes to Expired.aspx. Decrypt or parse errors are
                // ignored.
                Response.Redirect("Settings.aspx");
            }
            else
            {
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
            RGDyncString = makeDBConnString("BOCRGSSettings", "rgsdyn");
            // Here the config string points at mgc; of the three strings, adddata reads only
            // CDRString.
            RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
            CDRString = makeDBConnString("BOCCDRSettings", "lcsCDR");

            //eventual UI customizations
            //First we check if the minorgridline is on or off
            string minor = "0";
            minor = getCookieValue("BOCThresholds", "minorgrid");
            // Minor grid lines on all eight charts are hidden only when the cookie value is
            // exactly "0".
            if (minor == "0")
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
        { }
        // Defaults are set only on the first load, so dates picked later survive postbacks: today
        // 00:00 to tomorrow 00:00.
        if (!this.Page.IsPostBack)
        {
            RadDatePicker1.SelectedDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            RadDatePicker2.SelectedDate = DateTime.Now.Date.AddDays(1);
        }
        // A cleared picker falls back to today or tomorrow at midnight.
        startdate = RadDatePicker1.SelectedDate ?? DateTime.Today;
        enddate = RadDatePicker2.SelectedDate ?? DateTime.Today.AddDays(1);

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

        // The value must equal one of the five strings tested below; any other value runs no loop,
        // and the charts bind empty.
        inc = RadComboBox1.SelectedValue;

        try
        {
            TimeSpan tsp = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
            // Subtracting the current UTC offset turns the picked local times into UTC; at UTC+2,
            // a start of 00:00 becomes 22:00 the day before. If this fails, the range stays in
            // local time.
            double off = -tsp.TotalHours;
            startdate = startdate.AddHours(off);
            enddate = enddate.AddHours(off);
        }
        catch
        { }
        if (inc == "Hourly")
        {
            // The upper bound is inclusive: today 00:00 to tomorrow 00:00 gives 25 hourly buckets,
            // the last covering tomorrow 00:00 to 01:00.
            for (DateTime i = startdate; i <= enddate; i = i.AddHours(1))
            {
                adddata(i, i.AddHours(1));
            }
        }

        if (inc == "Daily")
        {
            // With the same inclusive bound, a one-day range gives two daily buckets.
            for (DateTime i = startdate; i <= enddate; i = i.AddDays(1))
            {
                adddata(i, i.AddDays(1));
            }
        }
        if (inc == "Weekly")
        {
            for (DateTime i = startdate; i <= enddate; i = i.AddDays(7))
            {
                adddata(i, i.AddDays(7));
            }
        }
        if (inc == "Monthly")
        {
            // AddMonths keeps the day unless the month is shorter. A start on January 31 steps to
            // February 28 (29 in a leap year) and stays on that day afterwards.
            for (DateTime i = startdate; i <= enddate; i = i.AddMonths(1))
            {
                adddata(i, i.AddMonths(1));
            }
        }
        if (inc == "Yearly")
        {
            for (DateTime i = startdate; i <= enddate; i = i.AddYears(1))
            {
                adddata(i, i.AddYears(1));
            }
        }


        // Above 24 buckets, the label step is the _im count divided by 24 as an integer: 25 to 47
        // buckets give 1, 48 gives 2, 100 gives 4. The same step goes to all eight charts.
        if (_im.Count > 24)
        {
            try
            {
                RadHtmlChart1.PlotArea.XAxis.LabelsAppearance.Step = _im.Count / 24;
                RadHtmlChart2.PlotArea.XAxis.LabelsAppearance.Step = _im.Count / 24;
                RadHtmlChart3.PlotArea.XAxis.LabelsAppearance.Step = _im.Count / 24;
                RadHtmlChart4.PlotArea.XAxis.LabelsAppearance.Step = _im.Count / 24;
                RadHtmlChart7.PlotArea.XAxis.LabelsAppearance.Step = _im.Count / 24;
                RadHtmlChart8.PlotArea.XAxis.LabelsAppearance.Step = _im.Count / 24;
                RadHtmlChart9.PlotArea.XAxis.LabelsAppearance.Step = _im.Count / 24;
                RadHtmlChart10.PlotArea.XAxis.LabelsAppearance.Step = _im.Count / 24;
            }
            catch
            { }
        }



        // Every adddata call has returned by now, so each chart binds to a complete series list.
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
    /// Queries the bucket from st to end and appends a point per result row to each series,
    /// labelled with the bucket start. It opens a new connection per call, so a 30-day hourly range
    /// makes about 720 connections.
    /// </summary>
    private void adddata(DateTime st, DateTime end)
    {
        using (SqlConnection conn = new SqlConnection(CDRString))
        {
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                // The procedure gets the bucket bounds plus a fixed third argument of 10.
                cmd.CommandText = "exec CdrAggregateFailureSummary @startDate, @endDate, 10";
                cmd.Parameters.AddWithValue("@startDate", st);
                cmd.Parameters.AddWithValue("@endDate", end);

                SqlDataReader myrdr = null;
                // Call Read before accessing data.
                myrdr = cmd.ExecuteReader();

                // A bucket with no rows adds no point to any series, so it shows as a missing
                // category rather than a zero.
                if (myrdr.HasRows)
                {
                    while (myrdr.Read())
                    {
                        // For an Unspecified st, ToLocalTime treats it as UTC and adds the offset
                        // back, so 22:00 at UTC+2 is labelled 00:00. A Local st, as from the
                        // DateTime.Today fallback, is left unchanged.
                        string Ldt = st.ToLocalTime().ToString();
                        try
                        {
                            // Each column has its own try, so a NULL or non-bigint value drops
                            // only that point and the series can differ in length. Columns 3, 5, 7
                            // and 9 feed _ses, _im, _audio and _ap.
                            _ses.Add(new GraphClass(Ldt, Convert.ToDouble(myrdr.GetInt64(3)), false));

                        }
                        catch
                        { }

                        try
                        {
                            _im.Add(new GraphClass(Ldt, Convert.ToDouble(myrdr.GetInt64(5)), false));
                        }
                        catch
                        { }

                        try
                        {
                            _audio.Add(new GraphClass(Ldt, Convert.ToDouble(myrdr.GetInt64(7)), false));
                        }
                        catch
                        { }

                        try
                        {
                            _ap.Add(new GraphClass(Ldt, Convert.ToDouble(myrdr.GetInt64(9)), false));
                        }
                        catch
                        { }


                        try
                        {
                            // Columns 11, 13, 15 and 17 feed _conf, _imconf, _avconf and _apconf.
                            _conf.Add(new GraphClass(Ldt, Convert.ToDouble(myrdr.GetInt64(11)), false));
                        }
                        catch
                        { }
                        try
                        {
                            _imconf.Add(new GraphClass(Ldt, Convert.ToDouble(myrdr.GetInt64(13)), false));
                        }
                        catch
                        { }

                        try
                        {
                            _avconf.Add(new GraphClass(Ldt, Convert.ToDouble(myrdr.GetInt64(15)), false));
                        }
                        catch
                        { }

                        try
                        {
                            _apconf.Add(new GraphClass(Ldt, Convert.ToDouble(myrdr.GetInt64(17)), false));
                        }
                        catch
                        { }
                    }
                }
                conn.Close();
            }
            catch (Exception ex)
            {
                // A failed query shows an alert, and Page_Load's loop goes on with the next
                // bucket. That can stack one alert per bucket.
                MessageBox(ex.Message);
            }
        }
    }


    /// <summary>
    /// The message is JavaScript-encoded, so quotes in msg cannot end the alert string early.
    /// </summary>
    private void MessageBox(string msg)
    {
        try
        {
            Label lbl = new Label();
            lbl.Text = "<script language='javascript'>" + Environment.NewLine + "window.alert('" + HttpUtility.JavaScriptStringEncode(msg) + "')</script>";
            Page.Controls.Add(lbl);
        }
        catch
        { }
    }
    /// <summary>
    /// Uses a 7-second connect timeout and the decrypted server, user and password from the named
    /// cookie. Missing values stay empty, so the later Open fails and is reported by adddata.
    /// </summary>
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
    /// <summary>
    /// Returns "" when the cookie is missing or decryption throws; otherwise returns the decrypted
    /// value of the given key.
    /// </summary>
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

    /// <summary>
    /// Name holds the bucket-start label, Val the count, and IsExploded is always false here.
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
