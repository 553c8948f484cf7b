/*
 * Draws nine trend charts from a single stored-procedure call. Page_Load builds connection strings
 * from encrypted cookie values through makeDBConnString and getCookieValue, and may hide the minor
 * grid lines. It then shifts the default time window to UTC and calls adddata, which turns each
 * result row into one point in up to nine series lists. Those lists are per-request instance
 * state: adddata fills them, and Page_Load binds each one to its chart afterwards. Setup and
 * loading errors are caught, so the charts still bind, possibly to empty or partial lists.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using Telerik.Web.UI;
using DR;

public partial class RP_RGSUsage_Trend : System.Web.UI.Page
{
    private string RGDyncString = "";
    private string RGConfigString = "";
    private string CDRString = "";
    /// <summary>
    /// Each list is one chart series fed from one result column, in order: _soc takes column 1 and
    /// binds to RadHtmlChart1, through _ftc, which takes column 9 and binds to RadHtmlChart9.
    /// </summary>
    private List<GraphClass> _soc = new List<GraphClass>();
    private List<GraphClass> _foc = new List<GraphClass>();
    private List<GraphClass> _sac = new List<GraphClass>();
    private List<GraphClass> _fac = new List<GraphClass>();
    private List<GraphClass> _slc = new List<GraphClass>();
    private List<GraphClass> _flc = new List<GraphClass>();
    private List<GraphClass> _avgdur = new List<GraphClass>();
    private List<GraphClass> _stc = new List<GraphClass>();
    private List<GraphClass> _ftc = new List<GraphClass>();
    private string inc = "Hourly";
    /// <summary>
    /// The window starts one day back, truncated to the whole hour, so at 14:37 it starts at 14:00
    /// the previous day. Both bounds are local time until Page_Load shifts them.
    /// </summary>
    private DateTime startdate = new DateTime(DateTime.Now.AddDays(-1).Year, DateTime.Now.AddDays(-1).Month, DateTime.Now.AddDays(-1).Day, DateTime.Now.AddDays(-1).Hour, 0, 0);
    private DateTime enddate = DateTime.Now;

    /// <summary>
    /// One chart point: Name is the category label, a timestamp string here, and Val is the plotted
    /// value. This page always passes false for IsExploded.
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
        public string Name { get { return _name; } set { _name = value; } }
        public double Val { get { return _val; } set { _val = value; } }
        public bool IsExploded { get { return _isExploded; } set { _isExploded = value; } }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            RGDyncString = makeDBConnString("BOCRGSSettings", "rgsdyn");
            RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
            CDRString = makeDBConnString("BOCCDRSettings", "LcsCDR");

            string minorgrid = "0";
            // getCookieValue returns an empty string when the cookie or value is missing or cannot
            // be decrypted. The "0" default above is overwritten, so the grid lines are hidden
            // only when the stored value is exactly "0".
            minorgrid = getCookieValue("BOCThresholds", "minorgrid");
            if (minorgrid == "0")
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

                RadHtmlChart1.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart2.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart3.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart4.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart5.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart6.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart7.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart8.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart9.PlotArea.YAxis.MinorGridLines.Visible = false;
            }
        }
        catch { }

        try
        {
            // The offset is taken for the current moment and applied to both bounds. Negating it
            // converts local time to UTC: at UTC+2, hours is -2, so 14:00 local becomes 12:00.
            TimeSpan ts = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);

            double hours = -ts.TotalHours;
            startdate = startdate.AddHours(hours);
            enddate = enddate.AddHours(hours);

        }
        catch { }

        try
        {
            adddata(startdate, enddate);
        }
        catch { }

        RadHtmlChart1.DataSource = _soc;

        RadHtmlChart1.DataBind();

        RadHtmlChart2.DataSource = _foc;

        RadHtmlChart2.DataBind();

        RadHtmlChart3.DataSource = _sac;

        RadHtmlChart3.DataBind();

        RadHtmlChart4.DataSource = _fac;

        RadHtmlChart4.DataBind();

        RadHtmlChart5.DataSource = _slc;

        RadHtmlChart5.DataBind();

        RadHtmlChart6.DataSource = _flc;

        RadHtmlChart6.DataBind();

        RadHtmlChart7.DataSource = _avgdur;

        RadHtmlChart7.DataBind();

        RadHtmlChart8.DataSource = _stc;

        RadHtmlChart8.DataBind();

        RadHtmlChart9.DataSource = _ftc;

        RadHtmlChart9.DataBind();
    }
    private void adddata(DateTime st, DateTime end)
    {

        SqlConnection con = new SqlConnection(CDRString);
        try
        {
            con.Open();
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = con;
            cmd.CommandText = "exec CdrRGSUsageTrend @st, @end, '' ,1 ,1";
            cmd.Parameters.AddWithValue("@st", st);
            cmd.Parameters.AddWithValue("@end", end);
            SqlDataReader reader = null;
            reader = cmd.ExecuteReader();
            // Column 0 is the row's timestamp. Columns 1 to 6, 8 and 9 are read as Int32 and
            // column 7 as Int64, so a column of another type fails its read.
            if (reader.HasRows)
            {
                while (reader.Read())
                {
                    try
                    {
                        // The current time is the fallback label when column 0 cannot be read as a
                        // DateTime. A read timestamp is converted back to local time for display.
                        string ad = DateTime.Now.ToString();
                        try { ad = reader.GetDateTime(0).ToLocalTime().ToString(); }
                        catch { }

                        // Each column has its own try, so a null or wrong-typed value drops the
                        // point from that series only. The series can therefore end up with
                        // different lengths.
                        try { _soc.Add(new GraphClass(ad, Convert.ToDouble(reader.GetInt32(1)), false)); }
                        catch { }

                        try { _foc.Add(new GraphClass(ad, Convert.ToDouble(reader.GetInt32(2)), false)); }
                        catch { }

                        try { _sac.Add(new GraphClass(ad, Convert.ToDouble(reader.GetInt32(3)), false)); }
                        catch { }

                        try { _fac.Add(new GraphClass(ad, Convert.ToDouble(reader.GetInt32(4)), false)); }
                        catch { }

                        try { _slc.Add(new GraphClass(ad, Convert.ToDouble(reader.GetInt32(5)), false)); }
                        catch { }

                        try { _flc.Add(new GraphClass(ad, Convert.ToDouble(reader.GetInt32(6)), false)); }
                        catch { }

                        // Unlike the other columns, a failed read here adds zero, so this series
                        // always gets one point per row.
                        try { _avgdur.Add(new GraphClass(ad, Convert.ToDouble(reader.GetInt64(7)), false)); }
                        catch { _avgdur.Add(new GraphClass(ad, 0, false)); }

                        try { _stc.Add(new GraphClass(ad, Convert.ToDouble(reader.GetInt32(8)), false)); }
                        catch { }

                        try { _ftc.Add(new GraphClass(ad, Convert.ToDouble(reader.GetInt32(9)), false)); }
                        catch { }
                    }
                    catch { }
                }
            }
            con.Close();
        }
        catch (Exception ex)
        {
            // Connection or query errors appear as a browser alert. Any rows read before the
            // failure stay in the lists and are still charted.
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
    private void MessageBox(string msg)
    {
        try
        {
            Label lbl = new Label();

            // JavaScriptStringEncode escapes quotes and line breaks so the message fits inside the
            // single-quoted alert argument. The label is added after all existing page controls.
            lbl.Text = "<script language='javascript'>" + Environment.NewLine + "window.alert('" + HttpUtility.JavaScriptStringEncode(msg) + "')</script>";

            Page.Controls.Add(lbl);
        }
        catch { }
    }
    /// <summary>
    /// Reads server, user and password from the named cookie and sets a 7-second connect timeout. A
    /// missing value becomes an empty string, and if the builder throws, the method returns an
    /// empty string.
    /// </summary>
    private string makeDBConnString(string cookieName, string dbname)
    {
        string conn = "";
        try
        {
            SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder();
            csb.InitialCatalog = dbname;
            csb.DataSource = getCookieValue(cookieName, "server");
            csb.ConnectTimeout = 7;
            csb.UserID = getCookieValue(cookieName, "user");
            csb.Password = getCookieValue(cookieName, "password");
            conn = csb.ConnectionString;
        }
        catch { }
        return conn;
    }
    private string getCookieValue(string cookiename, string val)
    {
        string value = "";
        try
        {
            HttpCookie myCookie = Request.Cookies[cookiename];
            if (myCookie != null)
            {
                // Each named value is decrypted on its own with a fixed key. Any exception,
                // including one from a missing value, is caught below and yields an empty string.
                value = DR.StringCipher.Decrypt(myCookie.Values[val], "CookieKeyPlaceholder");
            }
        }
        catch
        {
            value = "";
        }
        return value;

    }
}
