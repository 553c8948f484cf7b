/*
 * Shows seven charts of hourly conference activity for one server pool over the 24 hours up to
 * now. Page_Load rebuilds the database connection strings from encrypted cookies on every request.
 * It fills the pool list from the CDR database only on the first request, then always calls
 * loadgraphData. loadgraphData runs a stored procedure for the selected pool and splits each
 * result row into seven GraphClass points that share the row's time as their name, one list per
 * chart. getPools has to run before loadgraphData on the first request, because the query reads
 * the combo box's selected value.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.Common;
using DR;

public partial class CF_HourlyStats : System.Web.UI.Page
{
    #region constants

    /// <summary>
    /// Name/value point bound to the charts: Name is the category label, here a timestamp string,
    /// and Val is the plotted number. Every point built in this page passes false for IsExploded.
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

    /// <summary>
    /// Rebuilt from cookies at the start of every Page_Load; each stays empty if building it
    /// throws.
    /// </summary>
    private string RGDyncString = "";
    private string RGConfigString = "";
    private string CDRString = "";

    #endregion

    /// <summary>
    /// One series per chart, filled in step, so index i in every list comes from the same result
    /// row. loadgraphData shows which chart takes which list.
    /// </summary>
    private List<GraphClass> _confs = new List<GraphClass>();
    private List<GraphClass> _confmsg = new List<GraphClass>();
    private List<GraphClass> _avconf = new List<GraphClass>();
    private List<GraphClass> _confmin = new List<GraphClass>();
    private List<GraphClass> _confusermin = new List<GraphClass>();
    private List<GraphClass> _confpart = new List<GraphClass>();
    private List<GraphClass> _conforg = new List<GraphClass>();
    
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Server, user and password are read from the named cookie; the second argument is the
            // database (initial catalog) name.
            RGDyncString = makeDBConnString("BOCRGSSettings", "rgsdyn");
            RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
            CDRString = makeDBConnString("BOCCDRSettings", "lcsCDR");
            
            // getCookieValue returns an empty string when the cookie is missing or cannot be
            // decrypted, so only an explicit "0" hides the minor gridlines. Any other value leaves
            // all seven charts as configured in markup.
            string minor = "0";
            minor = getCookieValue("BOCThresholds", "minorgrid");
            if (minor == "0")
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

        // The pool list is loaded and its first item selected only on the first request. Postbacks
        // do not reload it, so loadgraphData, which runs on every request, reads whatever pool is
        // currently selected.
        if (!Page.IsPostBack)
        {
            getPools();
        }

        loadgraphData();
        
    }

    /// <summary>
    /// Builds a SQL Server connection string with a 7-second connect timeout from three cookie
    /// values; a missing value arrives as an empty string. If the builder throws, an empty string
    /// is returned, and the later Open then fails inside its try and is reported through
    /// MessageBox.
    /// </summary>
    private string makeDBConnString(string cookieName, string dbname)
    {
        string ret = "";
        try
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.InitialCatalog = dbname;
            builder.DataSource = getCookieValue(cookieName, "server");
            builder.ConnectTimeout = 7;
            builder.UserID = getCookieValue(cookieName, "user");
            builder.Password = getCookieValue(cookieName, "password");
            ret = builder.ConnectionString;
        }
        catch { }

        return ret;
    }

    /// <summary>
    /// Reads one key of the named cookie and passes it through StringCipher.Decrypt with a fixed
    /// key. Returns an empty string when the cookie is absent or when decryption throws, for
    /// example because the key is not in the cookie.
    /// </summary>
    private string getCookieValue(string cookiename, string val)
    {
        string ret = "";
        try
        {
            HttpCookie aCookie = Request.Cookies[cookiename];
            if (aCookie != null)
            {
                ret = StringCipher.Decrypt(aCookie[val], "CookieKeyPlaceholder");
            }
        }
        catch
        {
            ret = "";
        }

        return ret;
    }

    /// <summary>
    /// Fills RadComboBox1 with every pool FQDN in ascending order, using each name as both text and
    /// value, then selects the first entry. A query error is shown through MessageBox and leaves
    /// the list empty.
    /// </summary>
    private void getPools()
    {
        using (SqlConnection conn2 = new SqlConnection(CDRString))
        {
            RadComboBox1.Items.Clear();

            try
            {
                conn2.Open();

                SqlCommand sqlcmd = new SqlCommand();
                sqlcmd.Connection = conn2;

                sqlcmd.CommandText = "select PoolFQDN from Pools order by PoolFQDN";

                SqlDataReader dr = null;

                dr = sqlcmd.ExecuteReader();

                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        RadComboBox1.Items.Add(new RadComboBoxItem(dr.GetString(0), dr.GetString(0)));
                    }
                }
                conn2.Close();
            }
            catch (Exception ex)
            {
                MessageBox(ex.Message);
            }
        }
        
        // With no pools, Items[0] throws and the exception is ignored, so no item is selected.
        try
        {
            RadComboBox1.Items[0].Selected = true;
        }
        catch
        {
            //do nothing
        }
    }

    /// <summary>
    /// Shows msg as a browser alert by adding a label whose text is a script block.
    /// JavaScriptStringEncode escapes quotes and line breaks, so the message cannot end the
    /// JavaScript string literal early.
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
    /// The charts are pointed at the lists before the lists are cleared and refilled. Because the
    /// same list objects are kept, the DataBind calls at the end see the new rows. If the query
    /// fails, the lists stay empty and the charts are still bound.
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

        using (SqlConnection conn2 = new SqlConnection(CDRString))
        {
            try
            {
                conn2.Open();

                SqlCommand sqlcmd = new SqlCommand();
                sqlcmd.Connection = conn2;

                // Covers the 24 hours ending now for the selected pool; the two trailing numbers
                // are passed to the procedure as they stand.
                sqlcmd.CommandText = "exec CdrConfActSumReport @starttime, @endtime, @pool, 60, 10";
                sqlcmd.Parameters.AddWithValue("@starttime", DateTime.Now.AddDays(-1));
                sqlcmd.Parameters.AddWithValue("@endtime", DateTime.Now);
                sqlcmd.Parameters.AddWithValue("@pool", RadComboBox1.SelectedValue);

                SqlDataReader dr = null;

                dr = sqlcmd.ExecuteReader();

                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        double total = 0;
                        double avconf = 0;
                        double im = 0;
                        double conf = 0;
                        double confusers = 0;
                        double part = 0;
                        double org = 0;
                        // Each column is read in its own try, so a NULL or an unexpected type in
                        // one column turns only that value into 0 instead of dropping the row.
                        // Columns 1, 2 and 7 are read as 32-bit integers and columns 3 to 6 as
                        // 64-bit integers.
                        try
                        {
                            total = Convert.ToDouble(dr.GetInt32(1));
                        }
                        catch
                        {
                            total = 0;
                        }
                        try
                        {
                            avconf = Convert.ToDouble(dr.GetInt32(2));
                        }
                        catch
                        {
                            avconf = 0;
                        }
                        try
                        {
                            im = Convert.ToDouble(dr.GetInt64(3));
                        }
                        catch
                        {
                            im = 0;
                        }
                        try
                        {
                            conf = Convert.ToDouble(dr.GetInt64(4));
                        }
                        catch
                        {
                            conf = 0;
                        }
                        try
                        {
                            confusers = Convert.ToDouble(dr.GetInt64(5));
                        }
                        catch
                        {
                            confusers = 0;
                        }
                        try
                        {
                            part = Convert.ToDouble(dr.GetInt64(6));
                        }
                        catch
                        {
                            part = 0;
                        }
                        try
                        {
                            org = Convert.ToDouble(dr.GetInt32(7));
                        }
                        catch
                        {
                            org = 0;
                        }

                        // Column 0's time is formatted with the server's current culture and
                        // becomes the shared category name of all seven points.
                        string stime = dr.GetDateTime(0).ToString();
                        _confs.Add(new GraphClass(stime, total, false));
                        _avconf.Add(new GraphClass(stime, avconf, false));
                        _confmsg.Add(new GraphClass(stime, im, false));
                        _confmin.Add(new GraphClass(stime, conf, false));
                        _confusermin.Add(new GraphClass(stime, confusers, false));
                        _confpart.Add(new GraphClass(stime, part, false));
                        _conforg.Add(new GraphClass(stime, org, false));
                    }
                }
                conn2.Close();
            }
            catch (Exception ex)
            {
                MessageBox(ex.Message);
            }
        }
        // Binding runs even after a failed query, so each chart then renders with no points.
        RadHtmlChart1.DataBind();
        RadHtmlChart2.DataBind();
        RadHtmlChart3.DataBind();
        RadHtmlChart4.DataBind();
        RadHtmlChart5.DataBind();
        RadHtmlChart6.DataBind();
        RadHtmlChart7.DataBind();
    }
}
