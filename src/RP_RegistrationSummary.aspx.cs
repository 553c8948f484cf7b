/*
 * Charts registration counts for one pool over the last day, read from the lcsCDR catalog through
 * the CdrRegistrationSummary procedure. Page_Load reads connection settings and a gridline switch
 * from request cookies. On the first request only, it fills the pool combo box through getPools.
 * It then runs a single adddata query for the whole window, converted to UTC. adddata turns each
 * result row into one point in each of four lists, which are then bound to four charts. Database
 * errors surface as a browser alert through MessageBox.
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

public partial class RP_RegistrationSummary : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    private string RGDyncString = "";
    private string RGConfigString = "";
    private string CDRString = "";

    /// <summary>
    /// Chart data item holding a label, a value and a flag; points built here always pass false for
    /// the flag.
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
    /// One list per chart, taken from result columns 1 to 4 in that order; filled only by adddata.
    /// </summary>
    private  List<GraphClass> _total = new List<GraphClass>();
    private  List<GraphClass> _users = new List<GraphClass>();
    private  List<GraphClass> _internal = new List<GraphClass>();
    private  List<GraphClass> _external = new List<GraphClass>();

    private string inc = "Hourly";

    /// <summary>
    /// The current hour one day back with zero minutes and seconds, of Unspecified kind; Page_Load
    /// converts it with ToUniversalTime, which treats Unspecified as local time.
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
    /// Order matters: the pool list must exist before adddata reads RadComboBox1.SelectedValue, and
    /// the charts are bound only after adddata has filled the lists.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            RGDyncString = makeDBConnString("BOCRGSSettings", "rgsdyn");
            RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
            CDRString = makeDBConnString("BOCCDRSettings", "lcsCDR");

            string ShowMinor = "0";

            // A missing cookie yields "", so minor gridlines are hidden only when the stored value
            // is exactly "0".
            ShowMinor = getCookieValue("BOCThresholds", "minorgrid");

            if (ShowMinor == "0")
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


        // Pools are loaded only on the first request, so a postback does not reset the user's
        // choice to the first pool.
        if (!Page.IsPostBack) 
        {
            getPools();
        }

        // One query covers the whole day: at UTC+2 a 14:00 local start becomes 12:00 UTC, and the
        // current end time is converted the same way.
        adddata(startdate.ToUniversalTime(), enddate.ToUniversalTime());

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
    /// Runs the registration summary for the selected pool over the given UTC window and appends
    /// one point per row to each of the four lists; errors surface as an alert.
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

                // The pool name is bound as the @pool parameter, while the dates and the two
                // trailing 1 arguments are part of the command text.
                sCmd.CommandText = "exec CdrRegistrationSummary '" + st.ToString("s") + "','" + end.ToString("s") + "', @pool ,1 ,1";
                sCmd.Parameters.AddWithValue("@pool", RadComboBox1.SelectedValue);

                SqlDataReader myReader = null;

                myReader = sCmd.ExecuteReader();

                if (myReader.HasRows)
                {
                    while (myReader.Read())
                    {
                        try
                        {
                            // Fallback label, used when column 0 is null or not a datetime, so the
                            // point still carries the request time.
                            string item = DateTime.Now.ToString();

                            try
                            {
                                // GetDateTime returns an Unspecified-kind value, which ToLocalTime
                                // treats as UTC, so the labels show local time.
                                item = myReader.GetDateTime(0).ToLocalTime().ToString();
                            }
                            catch { }

                            try
                            {
                                // Each series is guarded separately: a null or non-Int32 column
                                // skips only that list's point, so the lists can differ in length.
                                _total.Add(new GraphClass(item, Convert.ToDouble(myReader.GetInt32(1)), false));
                            }
                            catch { }
                            try
                            {
                                _users.Add(new GraphClass(item, Convert.ToDouble(myReader.GetInt32(2)), false));
                            }
                            catch { }
                            try
                            {
                                _internal.Add(new GraphClass(item, Convert.ToDouble(myReader.GetInt32(3)), false));
                            }
                            catch { }
                            try
                            {
                                _external.Add(new GraphClass(item, Convert.ToDouble(myReader.GetInt32(4)), false));
                            }
                            catch { }
                        }
                        catch { }
                    }
                }

                pConn.Close();
            }
            catch (System.Exception ex)
            {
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
    /// Adds a script Label that shows msg in a browser alert when the page renders; the encode call
    /// keeps the text inside the quoted argument.
    /// </summary>
    private void MessageBox(string msg)
    {
        try
        {
            Label lbl = new Label();
            lbl.Text = "<script language='javascript'>" + Environment.NewLine + "window.alert('" + HttpUtility.JavaScriptStringEncode(msg) + "')</script>";
            Page.Controls.Add(lbl);
        }
        catch { }
    }

    /// <summary>
    /// Builds the connection string for catalog dbname from the named cookie's server, user and
    /// password entries; returns "" if the builder throws.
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
    /// Reloads RadComboBox1 from the Pools table in PoolFQDN order, using each name as both text
    /// and value, then selects the first entry; the box is cleared before the query, so a failure
    /// leaves it empty.
    /// </summary>
    private void getPools()
    {
        using (SqlConnection pConn = new SqlConnection(CDRString))
        {
            RadComboBox1.Items.Clear();

            try
            {
                pConn.Open();

                SqlCommand sCmd = new SqlCommand();
                sCmd.Connection = pConn;

                sCmd.CommandText = "select PoolFQDN from Pools order by PoolFQDN";

                SqlDataReader myReader = null;

                myReader = sCmd.ExecuteReader();

                if (myReader.HasRows)
                {
                    while (myReader.Read())
                    {
                        RadComboBox1.Items.Add(new RadComboBoxItem(myReader.GetString(0), myReader.GetString(0)));
                    }
                }

                pConn.Close();
            }
            catch (System.Exception ex)
            {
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

        try
        {
            // Throws when no pools were read; the catch leaves the box with nothing selected.
            RadComboBox1.Items[0].Selected = true;
        }
        catch { }
    }

    /// <summary>
    /// Returns the DR.StringCipher.Decrypt result for one cookie entry with a fixed key, or "" when
    /// the cookie is absent or any step throws.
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
