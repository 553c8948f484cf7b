/*
 * Charts registration counts for one pool over a chosen date range. Page_Load repeats the
 * license-cookie check, builds connection strings and hides minor grid lines according to a
 * cookie. It sets a default range of today to tomorrow on the first request and shifts the range
 * to UTC. On the first request it also fills the pool list through getPools, then calls adddata.
 * adddata runs CdrRegistrationSummary and fills four GraphClass lists, which are bound to four
 * RadHtmlCharts. getPools must run before adddata, because adddata passes the combo box's selected
 * value as @pool.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using DR;

public partial class RP_RegistrationSummary_Range : System.Web.UI.Page
{
    /// <summary>
    /// One chart point: Name is the x-axis label (a local time string) and Val is the count. Every
    /// point built here has IsExploded set to false.
    /// </summary>
    public class GraphClass
    {
        private String _name;
        private Double _val;
        private Boolean _isExploded;

        public GraphClass(String name, Double val, Boolean isExploded)
        {
            this._name = name;
            this._val = val;
            this._isExploded = isExploded;
        }

        public String Name
        {
            set { this._name = value; }
            get { return this._name; }
        }

        public Double Val
        {
            set { this._val = value; }
            get { return this._val; }
        }

        public bool IsExploded
        {
            set { this._isExploded = value; }
            get { return this._isExploded; }
        }
    }

    private String RGDyncString = "";
    private String RGConfigString = "";
    private String CDRString = "";
    /// <summary>
    /// Each result row adds to each list whose column reads as an int. If a single read fails, only
    /// that list skips the row, so the four lists can differ in length.
    /// </summary>
    private List<GraphClass> _total = new List<GraphClass>();
    private List<GraphClass> _users = new List<GraphClass>();
    private List<GraphClass> _internal = new List<GraphClass>();
    private List<GraphClass> _external = new List<GraphClass>();
    private String inc = "Hourly";
    /// <summary>
    /// Starts at the top of the hour one day back, but Page_Load always overwrites both startdate
    /// and enddate before use.
    /// </summary>
    DateTime startdate = new DateTime(DateTime.Now.AddDays(-1).Year, DateTime.Now.AddDays(-1).Month, DateTime.Now.AddDays(-1).Day, DateTime.Now.AddDays(-1).Hour, 0, 0);
    DateTime enddate = DateTime.Now;
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            HttpCookie cookieReq;
            cookieReq = Request.Cookies["BOCLicenseSettings"];

            if (cookieReq == null)
            {
                Response.Redirect("Settings.aspx");
            }
            else
            {
                if (!String.IsNullOrEmpty(StringCipher.Decrypt(cookieReq["expires"], "CookieKeyPlaceholder")))
                {
                    if (DateTime.Parse(StringCipher.Decrypt(cookieReq["expires"], "CookieKeyPlaceholder")) < DateTime.Now)
                    {
                        if ((StringCipher.Decrypt(cookieReq["good"], "CookieKeyPlaceholder")) == "False")
                        {
                            Response.Redirect("Expired.aspx");
                        }
                    }
                }
            }

        }
        catch
        { }

        try
        {
            RGDyncString = makeDBConnString("BOCRGSSettings", "rgsdyn");

            RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");

            CDRString = makeDBConnString("BOCCDRSettings", "lcsCDR");
            String val = "0";
            val = this.getCookieValue("BOCThresholds", "minorgrid");
            // getCookieValue returns "" when the cookie is missing, so grid lines are hidden only
            // when the value decrypts to exactly "0".
            if (val == "0")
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
        catch
        {
        }
        // Defaults are set only on the first request, so on postback the pickers keep the user's
        // choice. The default runs from today's midnight to tomorrow's midnight, covering today.
        if (!Page.IsPostBack)
        {
            RadDatePicker1.SelectedDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            RadDatePicker2.SelectedDate = DateTime.Now.Date.AddDays(1);
        }
        // Falls back to today and tomorrow if a picker has been cleared.
        startdate = RadDatePicker1.SelectedDate ?? DateTime.Today;
        enddate = RadDatePicker2.SelectedDate ?? DateTime.Today.AddDays(1);

        try
        {
            
            // Converts the picked local times to UTC by subtracting the web server's current UTC
            // offset. For example, at UTC+2 hrs is -2, so a start of 00:00 becomes 22:00 the
            // previous day. The offset for the current moment is applied to both ends, even when
            // the range crosses a daylight-saving change.
            TimeSpan span = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
            double hrs = -span.TotalHours;
            startdate = startdate.AddHours(hrs);
            enddate = enddate.AddHours(hrs);
        }
        catch { }
        // Pools are loaded only on the first request; later requests use whatever RadComboBox1
        // holds.
        if (!Page.IsPostBack)
        {
            getPools();
        }
        adddata(startdate, enddate);

        // With more than 24 points, every Nth x-axis label is shown, where N is the count divided
        // by 24 with integer division. For example, 72 points give a step of 3, or about 24
        // labels, while 30 points give a step of 1. _users.Count sets the step for all four
        // charts.
        if (_users.Count > 24)
        {
            try
            {
                RadHtmlChart1.PlotArea.XAxis.LabelsAppearance.Step = _users.Count/24;
                RadHtmlChart2.PlotArea.XAxis.LabelsAppearance.Step = _users.Count / 24;
                RadHtmlChart3.PlotArea.XAxis.LabelsAppearance.Step = _users.Count / 24;
                RadHtmlChart4.PlotArea.XAxis.LabelsAppearance.Step = _users.Count / 24;
            }
            catch { }
        }
        RadHtmlChart1.DataSource = _total;
        RadHtmlChart1.DataBind();

        RadHtmlChart2.DataSource = _users;
        RadHtmlChart2.DataBind();

        RadHtmlChart3.DataSource = _internal;
        RadHtmlChart3.DataBind();

        RadHtmlChart4.DataSource = _external;
        RadHtmlChart4.DataBind();
    }

    /// <summary>
    /// Runs CdrRegistrationSummary for st to end and the selected pool, with the last two arguments
    /// fixed at 1. In each row, column 0 is the time label and columns 1 to 4 are counts for
    /// _total, _users, _internal and _external.
    /// </summary>
    private void adddata(DateTime st, DateTime end)
    {
        SqlConnection sqlConnection1 = new SqlConnection(CDRString);

        try
        {
            sqlConnection1.Open();



            SqlCommand cmd = new SqlCommand();
            SqlDataReader reader;

            cmd.CommandText = "exec CdrRegistrationSummary @st, @end, @pool, 1, 1";
            cmd.Parameters.AddWithValue("@st", st);
            cmd.Parameters.AddWithValue("@end", end);
            cmd.Parameters.AddWithValue("@pool", RadComboBox1.SelectedValue);

            cmd.Connection = sqlConnection1;

            reader = null;


            reader = cmd.ExecuteReader();
            if (reader.HasRows)
            {

                while (reader.Read())
                {
                    try
                    {
                        // If column 0 cannot be read as a DateTime, the label falls back to the
                        // current time so the row still gets one. ToLocalTime treats a value of
                        // Unspecified kind as UTC and shifts it into the web server's zone.
                        String locat = DateTime.Now.ToString();
                        try
                        {
                            locat = reader.GetDateTime(0).ToLocalTime().ToString();
                        }
                        catch 
                        {}

                        // Each series has its own try block, because GetInt32 throws on a null or
                        // non-int column; such a failure drops the point from that series only.
                        try
                        {
                            _total.Add(new GraphClass(locat, Convert.ToDouble(reader.GetInt32(1)), false));
                        }
                        catch { }
                        try
                        {
                            _users.Add(new GraphClass(locat, Convert.ToDouble(reader.GetInt32(2)), false));
                        }
                        catch { }
                        try
                        {
                            _internal.Add(new GraphClass(locat, Convert.ToDouble(reader.GetInt32(3)), false));
                        }
                        catch { }
                        try
                        {
                            _external.Add(new GraphClass(locat, Convert.ToDouble(reader.GetInt32(4)), false));
                        }
                        catch { }

                    }
                    catch
                    {
                        
                    }

                }

            }


            sqlConnection1.Close();

        }
        catch (System.Exception e)
        {
            MessageBox(e.Message);
        }
        finally
        {
            if (sqlConnection1 != null)
                sqlConnection1.Dispose();
        }

    }

    /// <summary>
    /// Emits a window.alert script block; JavaScriptStringEncode keeps msg inside the single-quoted
    /// literal.
    /// </summary>
    private void MessageBox(String msg)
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


    #region connFunctions
    /// <summary>
    /// Builds the connection string from cookie cookieName's server, user and password with a
    /// 7-second timeout. Returns "" if the builder throws.
    /// </summary>
    private String makeDBConnString(String cookieName, String dbname)
    {
        
        String connectString = "";
        try
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.InitialCatalog = dbname;
            builder.DataSource = getCookieValue(cookieName, "server");
            builder.ConnectTimeout = 7;
            builder.UserID = getCookieValue(cookieName, "user");
            builder.Password = getCookieValue(cookieName, "password");
            connectString = builder.ConnectionString;
        }
        catch
        { }

        return connectString;
    }
    #endregion

    /// <summary>
    /// Clears and refills RadComboBox1 with each PoolFQDN in sorted order, using the same string as
    /// both text and value.
    /// </summary>
    private void getPools()
    {
        SqlConnection sqlConnection1 = new SqlConnection(CDRString);
        RadComboBox1.Items.Clear();
        try
        {
            sqlConnection1.Open();



            SqlCommand cmd = new SqlCommand();
            SqlDataReader reader;

            cmd.CommandText = "select PoolFQDN from Pools order by PoolFQDN";

            cmd.Connection = sqlConnection1;

            reader = null;


            reader = cmd.ExecuteReader();
            if (reader.HasRows)
            {

                while (reader.Read())
                {
                    RadComboBox1.Items.Add(new Telerik.Web.UI.RadComboBoxItem(reader.GetString(0), reader.GetString(0)));
                }

            }


            sqlConnection1.Close();

        }
        catch (System.Exception e)
        {
            MessageBox(e.Message);
        }
        finally
        {
            if (sqlConnection1 != null)
                sqlConnection1.Dispose();
        }
        try
        {
            // Selects the first pool so adddata has a value for @pool. When no pools were loaded,
            // the indexer throws and the catch leaves nothing selected.
            RadComboBox1.Items[0].Selected = true;
        }
        catch { }
    }

    /// <summary>
    /// Returns the decrypted value of key val from cookie cookiename. Returns "" when the cookie is
    /// absent or when decryption throws.
    /// </summary>
    private String getCookieValue(String cookiename,String val)
    {
        String retval = "";
        try
        {
            HttpCookie cookieReq;
            cookieReq = Request.Cookies[cookiename];

            if (cookieReq != null)
            {
                retval = StringCipher.Decrypt(cookieReq[val], "CookieKeyPlaceholder");
            }
        }
        catch
        {
            retval = "";
        }

        return retval;
    }

}
