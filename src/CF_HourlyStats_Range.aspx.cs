/*
 * Builds a page of seven area charts that show conference activity for one pool over a chosen date
 * range. Each request first checks the licence cookie and may redirect. It then builds connection
 * strings from encrypted settings cookies and applies the grid-line preference. On the first
 * request it seeds the two date pickers and the pool list. Every request, postbacks included, then
 * runs one stored-procedure query and splits each returned row into seven point lists, one list
 * per chart, and binds them.
 */
using System;
using System.Data;
using System.Linq;
using System.Drawing;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

using System.Collections.Generic;
using Telerik.Web.UI;
using Telerik.Web.UI.HtmlChart;

using DR;

using System.Web.Services;
using System.Web.Script.Serialization;

public class CF_HourlyStats_Range : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected RadFormDecorator RadFormDecorator1;
    protected RadSkinManager RadSkinManager1;
    protected Label Label8;
    protected Label Label10;
    protected RadComboBox RadComboBox1;
    protected RadDatePicker RadDatePicker1;
    protected Label Label17;
    protected RadDatePicker RadDatePicker2;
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
    protected RadAjaxManager RadAjaxManager1;
    protected RadAjaxLoadingPanel LoadingPanel1;

    /// <summary>
    /// Connection strings are rebuilt from cookies on every request. They stay empty when a cookie
    /// is missing or building the string fails.
    /// </summary>
    string RGDyncString = "";
    string RGConfigString = "";
    string CDRString = "";
    /// <summary>
    /// Seven parallel point lists, one per chart, filled row by row from the same result set, so
    /// they always hold equal counts.
    /// </summary>
    List<GraphClass> _confs = new List<GraphClass>();
    List<GraphClass> _confmsg = new List<GraphClass>();
    List<GraphClass> _avconf = new List<GraphClass>();
    List<GraphClass> _confmin = new List<GraphClass>();
    List<GraphClass> _confusermin = new List<GraphClass>();
    List<GraphClass> _confpart = new List<GraphClass>();
    List<GraphClass> _conforg = new List<GraphClass>();
  
    #region "Page Life Cycle"

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // With no licence cookie the user is sent to settings. The page redirects to
            // Expired.aspx only when a non-empty expiry date is in the past and the decrypted
            // "good" flag is the string "False". A parse or decrypt exception is swallowed and the
            // page carries on.
            HttpCookie licSett = Request.Cookies["BOCLicenseSettings"];
            if (licSett == null)
                Response.Redirect("Settings.aspx");
            else
            {
                if (!string.IsNullOrEmpty(StringCipher.Decrypt(licSett["expires"], "CookieKeyPlaceholder")))
                    if (DateTime.Parse(StringCipher.Decrypt(licSett["expires"], "CookieKeyPlaceholder")) < DateTime.Now && StringCipher.Decrypt(licSett["good"], "CookieKeyPlaceholder") == "False")
                        Response.Redirect("Expired.aspx");
            }
        }
        catch { }

        try
        {
            RGDyncString = makeDBConnString("BOCRGSSettings", "rgsdyn");
            RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
            CDRString = makeDBConnString("BOCCDRSettings", "lcsCDR");

            string graphoptimize = "0";
            // getCookieValue returns "" for a missing cookie, and that "" replaces the "0"
            // default, so minor grid lines are hidden only when the cookie really decrypts to "0".
            graphoptimize = getCookieValue("BOCThresholds", "minorgrid");

            if (graphoptimize == "0")
            {
                RadHtmlChart1.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart2.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart3.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart4.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart5.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart6.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart7.PlotArea.XAxis.MinorGridLines.Visible = false;

                RadHtmlChart1.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart2.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart3.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart4.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart5.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart6.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart7.PlotArea.YAxis.MinorGridLines.Visible = false;
            }
        }
        catch { }

        if (!Page.IsPostBack)
        {
            // First load defaults to today at midnight through tomorrow. loadgraphData later adds
            // another day to the end date.
            RadDatePicker1.SelectedDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            RadDatePicker2.SelectedDate = DateTime.Now.Date.AddDays(1);
            // getPools must run before loadgraphData so that the pool list has a selected value to
            // pass as @pool.
            getPools();
        }

        loadgraphData();
    }

    #endregion
    #region "Common Data Functions"

    /// <summary>
    /// Builds a SQL-authenticated connection string for the given catalog, taking server, user and
    /// password from the named cookie, with a 7-second connect timeout. It returns "" if the
    /// builder throws. With an empty string, Open fails and the error reaches MessageBox.
    /// </summary>
    string makeDBConnString(string cookieName, string dbname)
    {
        string connstring = "";

        try {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.InitialCatalog = dbname;
            builder.DataSource = getCookieValue(cookieName, "server");
            builder.ConnectTimeout = 7;
            builder.UserID = getCookieValue(cookieName, "user");
            builder.Password = getCookieValue(cookieName, "password");
            connstring = builder.ConnectionString;
        }
        catch {}
        return connstring;
    }

    /// <summary>
    /// Decrypts one value from a cookie. It returns "" when the cookie is absent or decryption
    /// throws, so callers treat "" as "not configured".
    /// </summary>
    string getCookieValue(string cookiename, string val)
    {
        string rt = "";
        try
        {
            HttpCookie myCookie = Request.Cookies[cookiename];
            if (myCookie != null)
            {
                rt = StringCipher.Decrypt(myCookie[val], "CookieKeyPlaceholder");
            }
        }
        catch
        {
            rt = "";
        }

        return rt;
    }

    #endregion
    #region "Setup"

    /// <summary>
    /// Fills the pool list from the CDR database, ordered by FQDN, with the FQDN used as both text
    /// and value. Query errors appear as a browser alert.
    /// </summary>
    private void getPools()
    {
        SqlConnection conn = new SqlConnection(CDRString);
        RadComboBox1.Items.Clear();
       
        try
        {
            conn.Open();
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            cmd.CommandText = "select PoolFQDN from Pools order by PoolFQDN";
            SqlDataReader rdr = null;
            rdr = cmd.ExecuteReader();
            if (rdr.HasRows)
            {
                while (rdr.Read())
                {
                    RadComboBox1.Items.Add(new RadComboBoxItem(rdr.GetString(0), rdr.GetString(0)));
                }
            }

            conn.Close();
        }
        catch (Exception ex)
        {

            MessageBox(ex.Message);
        }
        finally
        {
            if (conn != null)
            {
                conn.Dispose();
            }
        }
        // An empty list makes Items[0] throw. That exception is swallowed and nothing is selected.
        try
        {
            RadComboBox1.Items[0].Selected = true;
        }
        catch { }
    }

    /// <summary>
    /// Shows msg as a browser alert by adding a script block to the page. JavaScriptStringEncode
    /// escapes quotes and newlines in msg so they cannot end the JavaScript string early.
    /// </summary>
    void MessageBox(string msg)
    {
        try
        {
            Label lbl = new Label();
            lbl.Text = "<script language='javascript'>" + Environment.NewLine + "window.alert('" + HttpUtility.JavaScriptStringEncode(msg) + "')</script>";
            Page.Controls.Add(lbl);
        }
        catch { }
    }

    #endregion
    #region "Load Data - CDR"

    /// <summary>
    /// Runs the report and fills and binds all seven charts. DataSource is assigned the list
    /// objects before they are filled. This works because the charts hold the same list references,
    /// and DataBind at the end reads the filled contents.
    /// </summary>
    private void loadgraphData()
    {
        RadHtmlChart1.DataSource = _confs;
        RadHtmlChart2.DataSource = _avconf;
        RadHtmlChart3.DataSource = _confmsg;
        RadHtmlChart4.DataSource = _confmin;
        RadHtmlChart5.DataSource = _confusermin;
        RadHtmlChart6.DataSource = _confpart;
        RadHtmlChart7.DataSource = _conforg;

        _confs.Clear();
        _avconf.Clear();
        _confmsg.Clear();
        _confmin.Clear();
        _confusermin.Clear();
        _confpart.Clear();
        _conforg.Clear();

        //
        // CDR
        //

        SqlConnection conn = new SqlConnection(CDRString);

        try
        {
            conn.Open();
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            // One day is added to the end date so that the whole end day falls in the range. With
            // the defaults (start today, end tomorrow) the query covers today and tomorrow and
            // stops at midnight of the following day.
            DateTime cdate = RadDatePicker2.SelectedDate ?? DateTime.Today.AddDays(1);
            cdate = cdate.AddDays(1);
            cmd.CommandText = "exec CdrConfActSumReport @startDate, @endDate, @pool, 60, 10";
            // Dates are sent as strings in the sortable "yyyy-MM-ddTHH:mm:ss" format, so they do
            // not depend on the culture.
            cmd.Parameters.AddWithValue("@startDate", (RadDatePicker1.SelectedDate ?? DateTime.Today).ToString("s"));
            cmd.Parameters.AddWithValue("@endDate", cdate.ToString("s"));
            cmd.Parameters.AddWithValue("@pool", RadComboBox1.SelectedValue);
            SqlDataReader rdr = null;
            rdr = cmd.ExecuteReader();
            if (rdr.HasRows)
            {
                while (rdr.Read())
                {
                    // Columns 1, 2 and 7 are read as Int32 and columns 3 to 6 as Int64. A null or
                    // a type mismatch makes the getter throw, and that point is plotted as 0
                    // instead of dropping the row.
                    double col1 = 0;
                    double col2 = 0;
                    double col3 = 0;
                    double col4 = 0;
                    double col5 = 0;
                    double col6 = 0;
                    double col7 = 0;
                    try
                    {
                        col1 = Convert.ToDouble(rdr.GetInt32(1));
                    }
                    catch { col1 = 0; }
                    try
                    {
                        col2 = Convert.ToDouble(rdr.GetInt32(2));
                    }
                    catch { col2 = 0; }
                    try
                    {
                        col3 = Convert.ToDouble(rdr.GetInt64(3));
                    }
                    catch { col3 = 0; }
                    try
                    {
                        col4 = Convert.ToDouble(rdr.GetInt64(4));
                    }
                    catch { col4 = 0; }
                    try
                    {
                        col5 = Convert.ToDouble(rdr.GetInt64(5));
                    }
                    catch { col5 = 0; }
                    try
                    {
                        col6 = Convert.ToDouble(rdr.GetInt64(6));
                    }
                    catch { col6 = 0; }
                    try
                    {
                        col7 = Convert.ToDouble(rdr.GetInt32(7));
                    }
                    catch { col7 = 0; }

                    // Column 0 must be a non-null datetime. Otherwise GetDateTime throws into the
                    // outer catch, reading stops, and the rows already collected are still
                    // charted. The label uses the server's current culture format.
                    string name = rdr.GetDateTime(0).ToString();

                    // Each row adds exactly one point to every list. _avconf goes to chart 2 and
                    // _confmsg to chart 3, which is not the order of the field declarations.
                    _confs.Add(new GraphClass(name, col1, false));
                    _avconf.Add(new GraphClass(name, col2, false));
                    _confmsg.Add(new GraphClass(name, col3, false));
                    _confmin.Add(new GraphClass(name, col4, false));
                    _confusermin.Add(new GraphClass(name, col5, false));
                    _confpart.Add(new GraphClass(name, col6, false));
                    _conforg.Add(new GraphClass(name, col7, false));
                }
            }
            conn.Close();
        }
        catch (Exception ex)
        {

            MessageBox(ex.Message);
        }
        finally
        {
            if (conn != null)
            {
                conn.Dispose();
            }
        }

        //
        // Graph
        //
        try
        {
            RadHtmlChart6.PlotArea.Series[0].TooltipsAppearance.Color = System.Drawing.Color.Black;

            // Above 24 points the label step is Count / 24 with integer division, which keeps
            // roughly 24 axis labels. For example, 168 hourly points give step 7, while 30 points
            // give step 1, so every label is still shown.
            if (_confs.Count > 24)
            {
                try
                {
                    RadHtmlChart1.PlotArea.XAxis.LabelsAppearance.Step = _confs.Count / 24;
                    RadHtmlChart2.PlotArea.XAxis.LabelsAppearance.Step = _confs.Count / 24;
                    RadHtmlChart3.PlotArea.XAxis.LabelsAppearance.Step = _confs.Count / 24;
                    RadHtmlChart4.PlotArea.XAxis.LabelsAppearance.Step = _confs.Count / 24;
                    RadHtmlChart5.PlotArea.XAxis.LabelsAppearance.Step = _confs.Count / 24;
                    RadHtmlChart6.PlotArea.XAxis.LabelsAppearance.Step = _confs.Count / 24;
                    RadHtmlChart7.PlotArea.XAxis.LabelsAppearance.Step = _confs.Count / 24;
                }
                catch { }

                try
                {
                    // Each cast fails if a chart's first series is not an AreaSeries. Because all
                    // seven casts share one try, a failure also leaves point labels on for every
                    // later chart.
                    AreaSeries AreaSeries0 = (AreaSeries)(this.RadHtmlChart1.PlotArea.Series[0]);
                    AreaSeries0.LabelsAppearance.Visible = false;
                    AreaSeries AreaSeries1 = (AreaSeries)(this.RadHtmlChart2.PlotArea.Series[0]);
                    AreaSeries1.LabelsAppearance.Visible = false;
                    AreaSeries AreaSeries2 = (AreaSeries)(this.RadHtmlChart3.PlotArea.Series[0]);
                    AreaSeries2.LabelsAppearance.Visible = false;
                    AreaSeries AreaSeries3 = (AreaSeries)(this.RadHtmlChart4.PlotArea.Series[0]);
                    AreaSeries3.LabelsAppearance.Visible = false;
                    AreaSeries AreaSeries4 = (AreaSeries)(this.RadHtmlChart5.PlotArea.Series[0]);
                    AreaSeries4.LabelsAppearance.Visible = false;
                    AreaSeries AreaSeries5 = (AreaSeries)(this.RadHtmlChart6.PlotArea.Series[0]);
                    AreaSeries5.LabelsAppearance.Visible = false;
                    AreaSeries AreaSeries6 = (AreaSeries)(this.RadHtmlChart7.PlotArea.Series[0]);
                    AreaSeries6.LabelsAppearance.Visible = false;
                }
                catch { }
            }
        }
        catch { }

        // Binding runs even after a failed query, so the charts render empty rather than keeping
        // stale data.
        RadHtmlChart1.DataBind();
        RadHtmlChart2.DataBind();
        RadHtmlChart3.DataBind();
        RadHtmlChart4.DataBind();
        RadHtmlChart5.DataBind();
        RadHtmlChart6.DataBind();
        RadHtmlChart7.DataBind();
    }

    #endregion

    /// <summary>
    /// One chart point: Name is the category label (the row's timestamp), Val is the plotted value,
    /// and IsExploded is always set to false by this page.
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
}
