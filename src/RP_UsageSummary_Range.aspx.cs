/*
 * Builds a usage report page. On every request it checks a license cookie and builds connection
 * strings from encrypted cookies. It then turns the two date pickers and the interval combo box
 * into a run of time buckets and runs the stored procedure CdrAggregateUsageSummary once per
 * bucket. adddata appends one point per returned row to each of eleven GraphClass lists held in
 * page fields, and Page_Load then binds each list to its own RadHtmlChart. makeDBConnString must
 * run before adddata, because adddata connects with CDRString.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using Telerik.Web.UI;


public class RP_UsageSummary_Range : System.Web.UI.Page
{
    protected RadFormDecorator RadFormDecorator1;
    protected RadSkinManager RadSkinManager1;
    protected Label Label8;
    protected RadDatePicker RadDatePicker1;
    protected Label Label17;
    protected RadDatePicker RadDatePicker2;
    protected Label Label21;
    protected RadComboBox RadComboBox1;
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
    protected Label Label1;
    protected RadHtmlChart RadHtmlChart8;
    protected Label Label18;
    protected RadHtmlChart RadHtmlChart9;
    protected Label Label19;
    protected RadHtmlChart RadHtmlChart10;
    protected Label Label20;
    protected RadHtmlChart RadHtmlChart11;
    protected RadAjaxManager RadAjaxManager1;
    protected RadAjaxLoadingPanel LoadingPanel1;

    /// <summary>
    /// Connection strings that Page_Load fills from cookies. They stay empty if makeDBConnString
    /// fails; CDRString is the one adddata connects with.
    /// </summary>
    private string RGDyncString = "";
    private string RGConfigString = "";
    private string CDRString = "";
    /// <summary>
    /// One list per chart, each holding one GraphClass per row returned for each bucket.
    /// RadHtmlChart1 through RadHtmlChart11 are bound to these lists in field order, from _ses to
    /// _audiodurconf.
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
    /// Page_Load overwrites this with RadComboBox1.SelectedValue. Only Hourly, Daily, Weekly,
    /// Monthly and Yearly produce buckets; any other value leaves every chart empty.
    /// </summary>
    string inc = "Hourly";
    /// <summary>
    /// Default range from a day ago, truncated to the hour, up to now; at 14:37 the start is
    /// yesterday at 14:00. Page_Load replaces both values from the date pickers before any query.
    /// </summary>
    DateTime startdate = new DateTime(DateTime.Now.AddDays(-1).Year, DateTime.Now.AddDays(-1).Month, DateTime.Now.AddDays(-1).Day, DateTime.Now.AddDays(-1).Hour, 0, 0);
    DateTime enddate = DateTime.Now;
    

    /// <summary>
    /// Chart point: Name is the category label and Val the plotted value. Every point built here
    /// passes false for IsExploded.
    /// </summary>
    public class GraphClass
    {
        private String _name;
        private Double _val;
        private Boolean _isExploded;

        public GraphClass(String name, Double val, Boolean isExploded)
        {
            _name = name;
            _val = val;
            _isExploded = isExploded;
        }
        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public Double Val
        {
            get { return _val; }
            set { _val = value; }
        }
        public Boolean IsExploded
        {
            get { return _isExploded; }
            set { _isExploded = value; }
        }
    }

    /// <summary>
    /// Runs the whole report on every request, postbacks included, so each post re-queries every
    /// bucket for the current picker and combo box values.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        string licenseRedirect = null;
        // A missing license cookie, or any failure while decrypting or parsing it, sends the user
        // to Settings.aspx. Expired.aspx is chosen only when the decrypted expiry is in the past
        // and the good entry decrypts to False.
        try
        {
            System.Web.HttpCookie myLicCookie = Request.Cookies["BOCLicenseSettings"];
            if (myLicCookie == null)
            {
                licenseRedirect = "Settings.aspx";
            }
            else
            {
                if (DR.StringCipher.Decrypt(myLicCookie["expires"], "CookieKeyPlaceholder") != "")
                {
                    if ((DateTime.Parse(DR.StringCipher.Decrypt(myLicCookie["expires"], "CookieKeyPlaceholder")) < DateTime.Now) && DR.StringCipher.Decrypt(myLicCookie["good"], "CookieKeyPlaceholder") == "False")
                    {
                        licenseRedirect = "Expired.aspx";
                    }
                }
            }
        }
        catch
        {
            licenseRedirect = "Settings.aspx";
        }
        // The redirect is issued outside the try, so the response-ending exception from
        // Response.Redirect is not swallowed by the empty catch above.
        if (licenseRedirect != null)
        {
            Response.Redirect(licenseRedirect);
        }

        try
        {
            RGDyncString = makeDBConnString("BOCRGSSettings", "rgsdyn");
            RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
            CDRString = makeDBConnString("BOCCDRSettings", "lcsCDR");

            // A minorgrid value of 0 hides the minor grid lines on both axes of all eleven charts.
            // A missing cookie yields an empty string rather than 0, so the lines keep their
            // markup setting.
            string shgr = "0";
            shgr = getCookieValue("BOCThresholds", "minorgrid");
            if (shgr == "0")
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
        catch
        {
        }

        // Today through tomorrow is set only on first load, so a date chosen before a postback is
        // kept.
        if (!Page.IsPostBack)
        {
            RadDatePicker1.SelectedDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            RadDatePicker2.SelectedDate = DateTime.Now.Date.AddDays(1);
        }

        // A cleared picker falls back to today for the start or tomorrow for the end.
        startdate = RadDatePicker1.SelectedDate ?? DateTime.Today;
        enddate = RadDatePicker2.SelectedDate ?? DateTime.Today.AddDays(1);
        try
        {
            //adjust for local time
            TimeSpan curZoneSpan = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
            // Subtracts the local UTC offset to move the range to UTC; at UTC+2 a start of 00:00
            // becomes 22:00 the previous day. adddata turns each bucket start back with
            // ToLocalTime for its label.
            double offset = -curZoneSpan.TotalHours;
            startdate = startdate.AddHours(offset);
            enddate = enddate.AddHours(offset);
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

        inc = RadComboBox1.SelectedValue;

        // Each loop calls adddata for every bucket whose start is at or before enddate, so the
        // last bucket starts at enddate itself. Hourly from 00:00 to the next 00:00 gives 25
        // buckets.
        if (inc == "Hourly")
        {
            for (DateTime dt = startdate; dt <= enddate; dt = dt.AddHours(1))
            {
                adddata(dt, dt.AddHours(1));
            }
        }
        if (inc == "Daily")
        {
            for (DateTime dt = startdate; dt <= enddate; dt = dt.AddDays(1))
            {
                adddata(dt, dt.AddDays(1));
            }
        }
        if (inc == "Weekly")
        {
            for (DateTime dt = startdate; dt <= enddate; dt = dt.AddDays(7))
            {
                adddata(dt, dt.AddDays(7));
            }
        }
        if (inc == "Monthly")
        {
            // AddMonths clamps to the last day of a shorter month and the loop chains from the
            // clamped value. A start on 31 January goes to 28 February and then to 28 March.
            for (DateTime dt = startdate; dt <= enddate; dt = dt.AddMonths(1))
            {
                adddata(dt, dt.AddMonths(1));
            }
        }        
        if (inc == "Yearly")
        {
            for (DateTime dt = startdate; dt <= enddate; dt = dt.AddYears(1))
            {
                adddata(dt, dt.AddYears(1));
            }
        }
        // The label step is raised only when there are more than 24 points. It is Count/24 with
        // integer division, so 25 to 47 points still label every point and 72 points label every
        // third. _im's count is used for all eleven charts.
        if (_im.Count > 24)
        {
            try
            {
                RadHtmlChart1.PlotArea.XAxis.LabelsAppearance.Step = _im.Count / 24;
                RadHtmlChart2.PlotArea.XAxis.LabelsAppearance.Step = _im.Count / 24;
                RadHtmlChart3.PlotArea.XAxis.LabelsAppearance.Step = _im.Count / 24;
                RadHtmlChart4.PlotArea.XAxis.LabelsAppearance.Step = _im.Count / 24;
                RadHtmlChart5.PlotArea.XAxis.LabelsAppearance.Step = _im.Count / 24;
                RadHtmlChart6.PlotArea.XAxis.LabelsAppearance.Step = _im.Count / 24;
                RadHtmlChart7.PlotArea.XAxis.LabelsAppearance.Step = _im.Count / 24;
                RadHtmlChart8.PlotArea.XAxis.LabelsAppearance.Step = _im.Count / 24;
                RadHtmlChart9.PlotArea.XAxis.LabelsAppearance.Step = _im.Count / 24;
                RadHtmlChart10.PlotArea.XAxis.LabelsAppearance.Step = _im.Count / 24;
                RadHtmlChart11.PlotArea.XAxis.LabelsAppearance.Step = _im.Count / 24;
            }
            catch { }
 
        }
        // Binding also runs when a list is empty, for example after a failed query, which gives a
        // chart with no points.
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
    /// Runs the procedure for one bucket, from st to end, and appends one point per returned row to
    /// each list. Every row of a bucket gets the same label, so several rows give several points in
    /// one category.
    /// </summary>
    private void adddata(DateTime st, DateTime end)
    {
        using (SqlConnection con = new SqlConnection(CDRString))
        {
            try
            {
                con.Open();

                SqlCommand command = new SqlCommand();
                command.Connection = con;

                // The procedure receives its arguments by position: the bucket start, the bucket
                // end and a literal 10. AddWithValue sends the two bounds typed as DateTime.
                command.CommandText = "exec CdrAggregateUsageSummary @start, @end, 10";
                command.Parameters.AddWithValue("@start", st);
                command.Parameters.AddWithValue("@end", end);

                SqlDataReader reader = null;

                reader = command.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        // Each column is read in its own try, so a NULL or non-Int64 value drops
                        // only that chart's point; the lists can then differ in length. Columns 0,
                        // 1, 8 and 13 are not read.
                        string nm = st.ToLocalTime().ToString();
                        try
                        {
                            _ses.Add(new GraphClass(nm, Convert.ToDouble(reader.GetInt64(2)), false));
                        }
                        catch
                        {
                        }
                        try
                        {
                            _im.Add(new GraphClass(nm, Convert.ToDouble(reader.GetInt64(3)), false));
                        }
                        catch
                        {
                        }
                        try
                        {
                            _audio.Add(new GraphClass(nm, Convert.ToDouble(reader.GetInt64(4)), false));
                        }
                        catch
                        {
                        }
                        try
                        {
                            _ap.Add(new GraphClass(nm, Convert.ToDouble(reader.GetInt64(5)), false));
                        }
                        catch
                        {
                        }
                        try
                        {
                            _video.Add(new GraphClass(nm, Convert.ToDouble(reader.GetInt64(6)), false));
                        }
                        catch
                        {
                        }
                        try
                        {
                            _audiodur.Add(new GraphClass(nm, Convert.ToDouble(reader.GetInt64(7)), false));
                        }
                        catch
                        {
                        }


                        try
                        {
                            _conf.Add(new GraphClass(nm, Convert.ToDouble(reader.GetInt64(9)), false));
                        }
                        catch
                        {
                        }
                        try
                        {
                            _imconf.Add(new GraphClass(nm, Convert.ToDouble(reader.GetInt64(10)), false));
                        }
                        catch
                        {
                        }
                        try
                        {
                            _avconf.Add(new GraphClass(nm, Convert.ToDouble(reader.GetInt64(11)), false));
                        }
                        catch
                        {
                        }

                        try
                        {
                            _apconf.Add(new GraphClass(nm, Convert.ToDouble(reader.GetInt64(12)), false));
                        }
                        catch
                        {
                        }
                        try
                        {
                            _audiodurconf.Add(new GraphClass(nm, Convert.ToDouble(reader.GetInt64(14)), false));
                        }
                        catch
                        {
                        }
                        

                    }

                }
                con.Close();
            }
            catch (Exception ex)
            {
                // An open or query failure becomes a browser alert and ends this bucket with no
                // further points. The caller's loop goes on to the next bucket, so one alert can
                // be added per failing bucket.
                MessageBox(ex.Message);
            }
            finally
            {
                if (con != null)
                {
                    con.Dispose();
                }
            }
        }

    }

    /// <summary>
    /// Adds a Label whose text is a script block, which the Label renders as is, so the browser
    /// runs window.alert. JavaScriptStringEncode escapes quotes and line breaks so the message
    /// stays inside the string literal.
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
        {
        }
    }

    /// <summary>
    /// Builds a SQL login connection string from the server, user and password entries of the named
    /// cookie, with a 7 second connect timeout. A missing cookie leaves those parts empty, and any
    /// builder exception returns an empty string.
    /// </summary>
    private string makeDBConnString(string cookieName, string dbname)
    {
        string retstr = "";
        try
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.InitialCatalog = dbname;
            builder.DataSource = getCookieValue(cookieName, "server");
            builder.ConnectTimeout = 7;
            builder.UserID = getCookieValue(cookieName, "user");
            builder.Password = getCookieValue(cookieName, "password");
            retstr = builder.ConnectionString;
        }
        catch
        {
        }
        return retstr;
    }

    /// <summary>
    /// Returns entry val of cookie cookiename passed through DR.StringCipher.Decrypt, or an empty
    /// string when the cookie is absent or the call throws.
    /// </summary>
    private string getCookieValue(string cookiename, string val)
    {
        string retstr = "";

        try
        {
            System.Web.HttpCookie myCookie = Request.Cookies[cookiename];
            if (myCookie != null)
            {
                retstr = DR.StringCipher.Decrypt(myCookie[val], "CookieKeyPlaceholder");
            }
        }
        catch
        {
            retstr = "";
        }

        return retstr;
    }

}
