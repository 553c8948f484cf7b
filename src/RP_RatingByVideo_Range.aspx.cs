/*
 * Shows caller feedback ratings for video calls within a date range picked on the page, as four
 * charts and a grid of the lowest-rated callers. Page_Load builds connection strings from
 * encrypted cookie values and sets the default range on first load. It then loads the user name
 * list first, because the grid looks caller names up in it, and runs each loader in turn. Each
 * loader rebuilds a feedback temp table on its own connection, runs one aggregate query limited by
 * the two date pickers, and appends rows to a list field that a chart is already bound to. All the
 * lists and strings are instance fields, so they last for one request only.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Collections.Generic;

using DR;

public partial class RP_RatingByVideo_Range : System.Web.UI.Page
{
    #region "Declaration"
    /// <summary>
    /// Control fields matching the page markup; Page_Load reads the date pickers and sets chart
    /// axes, and the loaders fill the percentage labels and the grid.
    /// </summary>
    protected Telerik.Web.UI.RadFormDecorator RadFormDecorator1;
    protected Telerik.Web.UI.RadSkinManager RadSkinManager1;
    protected Label Label8;
    protected Telerik.Web.UI.RadDatePicker RadDatePicker1;
    protected Label Label20;
    protected Telerik.Web.UI.RadDatePicker RadDatePicker2;
    protected Telerik.Web.UI.RadHtmlChart RadHtmlChart1;
    protected Telerik.Web.UI.RadHtmlChart RadHtmlChart3;
    protected Telerik.Web.UI.RadHtmlChart RadHtmlChart4;
    protected Label Label9;
    protected Label Label10;
    protected Label Label11;
    protected Label Label12;
    protected Label Label13;
    protected Label Label14;
    protected Label Label15;
    protected Label Label16;
    protected Label Label17;
    protected Label Label18;
    protected Telerik.Web.UI.RadHtmlChart RadHtmlChart2;
    protected Label Label19;
    protected Telerik.Web.UI.RadGrid RadGrid1;
    protected Telerik.Web.UI.RadAjaxManager RadAjaxManager1;
    protected Telerik.Web.UI.RadAjaxLoadingPanel LoadingPanel1;

    /// <summary>
    /// Connection strings rebuilt from cookies on every load; they stay empty if the cookies are
    /// missing.
    /// </summary>
    private string RGDyncString = "";
    private string RGConfigString = "";
    private string CDRString = "";
    private string QOEString = "";
    /// <summary>
    /// Entries take the form "uri^display name", filled by getUsers and searched by getUserName.
    /// </summary>
    private List<string> UsersUri = new List<string>();
    /// <summary>
    /// The four chart series, filled by the loaders and bound to the charts in Page_Load.
    /// </summary>
    private List<GraphClass> _GraphRating = new List<GraphClass>();
    private List<GraphClass> _GraphTime = new List<GraphClass>();
    private List<GraphClass> _GraphMonth = new List<GraphClass>();
    private List<GraphClass> _GraphIssue = new List<GraphClass>();
    /// <summary>
    /// Gives one row per feedback token, so a single rating is repeated once for each token row
    /// that has TokenId above 20. Only video streams sent by the caller are included.
    /// </summary>
    private string query = "select * into #Temp from (SELECT s.ConferenceDateTime,Caller.URI as Caller,CallerCqf.FeedbackText ,CallerCqf.Rating ,CallerCqfTokenDef.TokenDescription ,CallerCqfToken.TokenValue FROM " +
                            "[Session] s WITH (NOLOCK) INNER JOIN [MediaLine] AS m WITH (NOLOCK) ON m.ConferenceDateTime = s.ConferenceDateTime AND m.SessionSeq = s.SessionSeq " +
                            "INNER JOIN [VideoStream] AS v WITH (NOLOCK) ON v.MediaLineLabel = m.MediaLineLabel and v.ConferenceDateTime = m.ConferenceDateTime and v.SessionSeq = m.SessionSeq  and v.SenderIsCallerPAI = 1 " +
                            "INNER JOIN [CallQualityFeedback] AS CallerCqf WITH (NOLOCK) ON CallerCqf.ConferenceDateTime  = s.ConferenceDateTime and CallerCqf.SessionSeq = s.SessionSeq " +
                            "INNER JOIN [CallQualityFeedbackToken] AS CallerCqfToken WITH (NOLOCK) ON  CallerCqfToken.ConferenceDateTime  = s.ConferenceDateTime and CallerCqfToken.SessionSeq = s.SessionSeq and CallerCqfToken.FromURI = CallerCqf.FromURI " +
                            "INNER JOIN [CallQualityFeedbackTokenDef] AS CallerCqfTokenDef WITH (NOLOCK) ON CallerCqfTokenDef.TokenId = CallerCqfToken.TokenId and CallerCqfToken.TokenId > 20 " +
                            "INNER JOIN [User] AS Caller WITH (NOLOCK) ON Caller.UserKey = CallerCqf.FromURI) data";
    /// <summary>
    /// The millisecond count is 0 to 999, so this gives a name such as "#Temp417". Because of the
    /// leading '#', SQL Server keeps it as a local temp table that only the connection creating it
    /// can see.
    /// </summary>
    private string tname = "#Temp" + DateTime.Now.Millisecond.ToString();
    #endregion

    #region "Properties"
    protected DefaultProfile Profile
    {
        get { return (DefaultProfile)Context.Profile; }
    }

    protected HttpApplication ApplicationInstance
    {
        get { return Context.ApplicationInstance; }

    }

    #endregion

    #region "Events"
    /// <summary>
    /// Cookie or chart errors in the setup block are swallowed, so the page still loads data when
    /// settings are incomplete.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            RGDyncString = makeDBConnString("BOCRGSSettings", "rgsdyn");
            RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
            CDRString = makeDBConnString("BOCCDRSettings", "lcsCDR");
            QOEString = makeDBConnString("BOCCDRSettings", "QoEMetrics");
            string minorGrid = "0";

            minorGrid = getCookieValue("BOCThresholds", "minorgrid");

            // The value "0" hides minor grid lines on both axes of all four charts. An empty value
            // from a missing or unreadable cookie leaves the markup settings as they are.
            if (minorGrid == "0")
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
        { }
        // The default range is the six previous days plus today. Both ends are cut to midnight,
        // and the end is tomorrow's midnight, so all of today falls within the inclusive filter.
        if (!Page.IsPostBack)
        {
            DateTime start = DateTime.Now.AddDays(-6);
            DateTime end = DateTime.Now.AddDays(1);
            RadDatePicker1.SelectedDate = new DateTime(start.Year, start.Month, start.Day);
            RadDatePicker2.SelectedDate = new DateTime(end.Year, end.Month, end.Day);
        }
        // Each chart is bound to its list reference before the loaders run. The loaders add to
        // these same lists, so the rows appear when DataBind is called later.
        RadHtmlChart2.DataSource = _GraphRating;
        RadHtmlChart1.DataSource = _GraphTime;
        RadHtmlChart3.DataSource = _GraphMonth;
        RadHtmlChart4.DataSource = _GraphIssue;
        // Clears any leftover table with this name first. A failed drop is ignored.
        dropTable(tname);
        // Must come before getWorstGrid, which resolves caller URIs through UsersUri.
        getUsers();
        getRatingStars();
        getWorstGrid();
        getRatingTime();
        getRatingMonthly();
        getRatingIssue();

        //graph parameters

        if (_GraphTime.Count > 6)
        {
            try
            {
                // The larger thresholds are checked later and overwrite this step, so the last
                // matching block wins. For example, 30 points set 10, then 5, then 2, so every
                // second label is shown.
                RadHtmlChart1.PlotArea.XAxis.LabelsAppearance.Step = _GraphTime.Count / 3;
            }
            catch
            { }
        }
        if (_GraphMonth.Count > 6)
        {
            try
            {
                RadHtmlChart3.PlotArea.XAxis.LabelsAppearance.Step = _GraphMonth.Count / 3;
            }
            catch
            { }
        }
        if (_GraphTime.Count > 12)
        {
            try
            {
                RadHtmlChart1.PlotArea.XAxis.LabelsAppearance.Step = _GraphTime.Count / 6;
            }
            catch
            { }
        }
        if (_GraphMonth.Count > 12)
        {
            try
            {
                RadHtmlChart3.PlotArea.XAxis.LabelsAppearance.Step = _GraphMonth.Count / 6;
            }
            catch
            { }
        }
        if (_GraphTime.Count > 24)
        {
            try
            {
                RadHtmlChart1.PlotArea.XAxis.LabelsAppearance.Step = _GraphTime.Count / 12;
            }
            catch
            { }
        }
        if (_GraphMonth.Count > 24)
        {
            try
            {
                RadHtmlChart3.PlotArea.XAxis.LabelsAppearance.Step = _GraphMonth.Count / 12;
            }
            catch
            { }
        }
        RadHtmlChart1.PlotArea.XAxis.LabelsAppearance.RotationAngle = 0;
        RadHtmlChart3.PlotArea.XAxis.LabelsAppearance.RotationAngle = 0;
        RadHtmlChart4.PlotArea.XAxis.LabelsAppearance.RotationAngle = 0;


        // Binding happens after all the loaders, so each chart renders the full list gathered
        // above.
        RadHtmlChart2.DataBind();
        RadHtmlChart1.DataBind();
        RadHtmlChart3.DataBind();
        RadHtmlChart4.DataBind();
        // Second drop after use; as with the first, any error is swallowed.
        dropTable(tname);

    }
    /// <summary>
    /// Reads server, user and password from the named cookie with a 7-second connect timeout.
    /// Missing cookie values become empty strings, and the method returns "" only if the builder
    /// throws.
    /// </summary>
    private string makeDBConnString(string cookieName, string dbname)
    {
        string conString = "";
        try
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.InitialCatalog = dbname;
            builder.DataSource = getCookieValue(cookieName, "server");
            builder.ConnectTimeout = 7;
            builder.UserID = getCookieValue(cookieName, "user");
            builder.Password = getCookieValue(cookieName, "password");
            conString = builder.ConnectionString;
        }
        catch
        { }
        return conString;
    }

    /// <summary>
    /// Returns the decrypted sub-value, or "" if the cookie is absent or decryption fails.
    /// </summary>
    private string getCookieValue(string cookiename, string val)
    {
        string value = "";
        try
        {
            HttpCookie reqCookies = Request.Cookies[cookiename];

            if (reqCookies != null)
            {
                value = StringCipher.Decrypt(reqCookies[val], "CookieKeyPlaceholder");
            }
        }
        catch (Exception exp)
        {
            value = "";
        }
        return value;
    }

    /// <summary>
    /// Clears the list first so repeated calls don't duplicate entries.
    /// </summary>
    private void getUsers()
    {
        UsersUri.Clear();
        // Rebuilds the config connection string here, so this call does not depend on Page_Load
        // having set it.
        RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
        SqlConnection connection = new SqlConnection(RGConfigString);
        try
        {
            connection.Open();
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
            // Principals with no display name are excluded. A row whose URI is null throws in
            // GetString and is skipped by the inner catch.
            command.CommandText = "select prinUri, prinDisplayName from tblPrincipal where prinDisplayName is not null";
            SqlDataReader sqldatareader = null;
            sqldatareader = command.ExecuteReader();
            if (sqldatareader.HasRows)
            {
                while (sqldatareader.Read())
                {
                    try
                    {
                        UsersUri.Add(sqldatareader.GetString(0) + "^" + sqldatareader.GetString(1));
                    }
                    catch
                    { }
                }
            }
            connection.Close();
        }
        catch (Exception exp)
        {
            // Connection or query failures show as a browser alert instead of stopping the page.
            MessageBox(exp.Message);
        }
        finally
        {
            if (connection != null)
                connection.Dispose();
        }
    }
    private string getUserName(string uri)
    {
        string username = "Name NA";
        foreach (string str in UsersUri)
        {
            try
            {
                if (str.ToUpper().StartsWith(uri.ToUpper() + "^"))
                {
                    // Only the text between the first and second '^' is returned, so a display
                    // name containing '^' is cut short.
                    return str.Split('^')[1];
                }
            }
            catch
            { }
        }
        return username;
    }

    /// <summary>
    /// The name is added straight into the SQL text, so it has to be a valid table name. Errors,
    /// such as a table that does not exist, are ignored.
    /// </summary>
    private void dropTable(string name)
    {
        SqlConnection connection = new SqlConnection(CDRString);
        try
        {
            connection.Open();
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
            command.CommandText = "drop table " + name;
            command.ExecuteNonQuery();
            connection.Close();

        }
        catch
        { }
        finally
        {
            if (connection != null)
                connection.Dispose();
        }
    }
    private void getTempTable()
    {
        SqlConnection connection = new SqlConnection(CDRString);
        try
        {
            connection.Open();
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
            string q = "";
            q = query;
            q = q.Replace("#Temp", tname);
            Response.Write(q + "\r\n");
            command.CommandText = q;
            command.ExecuteNonQuery();
            connection.Close();

        }
        catch (Exception exp)
        {
            Response.Write(exp.Message);
        }
        finally
        {
            if (connection != null)
                connection.Dispose();
        }
    }
    /// <summary>
    /// Counts feedback per star rating, adds one pie slice per rating, and sets five percentage
    /// labels.
    /// </summary>
    private void getRatingStars()
    {
        SqlConnection connection = new SqlConnection(QOEString);
        string val = "";
        double cnt = 0;
        int c1 = 0;
        int c2 = 0;
        int c3 = 0;
        int c4 = 0;
        int c5 = 0;
        int total = 0;
        try
        {
            connection.Open();
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
            string q = "";
            q = query;
            // The temp table belongs to a single connection, so it is rebuilt here before the
            // aggregate query can read it.
            q = q.Replace("#Temp", tname);
            command.CommandText = q;
            command.ExecuteNonQuery();


            //query to get data for graph_Rating
            command.CommandText = "select Rating, count(*)/5 as cnt from " + tname + " where ConferenceDateTime >= @start" +
                                                " and ConferenceDateTime <= @end group by Rating order by count(*) desc";
            // A null picked date is sent as DBNull, and a comparison with NULL matches no rows,
            // which leaves the series empty.
            command.Parameters.AddWithValue("@start", (object)RadDatePicker1.SelectedDate ?? DBNull.Value);
            command.Parameters.AddWithValue("@end", (object)RadDatePicker2.SelectedDate ?? DBNull.Value);
            SqlDataReader sqldatareader = null;
            sqldatareader = command.ExecuteReader();
            while (sqldatareader.Read())
            {
                try
                {
                    cnt = Convert.ToDouble(sqldatareader.GetInt32(1));
                    total += (int)cnt;
                    // Maps ratings 5 to 1 onto the labels Excellent to Really Bad. Each rating
                    // adds to its own counter: c1 holds rating 5 and c5 holds rating 1.
                    if (sqldatareader.GetInt32(0).ToString() == "5")
                    {
                        c1 += (int)cnt;
                        val = "Excellent";
                    }
                    if (sqldatareader.GetInt32(0).ToString() == "4")
                    {
                        c2 += (int)cnt;
                        val = "Good";
                    }
                    if (sqldatareader.GetInt32(0).ToString() == "3")
                    {
                        c3 += (int)cnt;
                        val = "Fair";
                    }
                    if (sqldatareader.GetInt32(0).ToString() == "2")
                    {
                        c4 += (int)cnt;
                        val = "Poor";
                    }
                    if (sqldatareader.GetInt32(0).ToString() == "1")
                    {
                        c5 += (int)cnt;
                        val = "Really Bad";
                    }
                    _GraphRating.Add(new GraphClass(val, cnt, false));
                }
                catch
                { }
            }

            // Uses integer percentages, which are truncated. For example, c1=7 and total=9 give
            // 700/9 = 77%. If total is 0, the labels keep their markup text and no division by
            // zero happens.
            if (total > 0)
            {
                int t1 = 100 * c1 / total;
                Label10.Text = t1.ToString() + "%";
                int t2 = 100 * c2 / total;
                Label12.Text = t2.ToString() + "%";
                int t3 = 100 * c3 / total;
                Label14.Text = t3.ToString() + "%";
                int t4 = 100 * c4 / total;
                Label16.Text = t4.ToString() + "%";
                int t5 = 100 * c5 / total;
                Label18.Text = t5.ToString() + "%";
            }
            connection.Close();
        }
        catch (Exception exp)
        {
            Response.Write(exp.Message);
        }
        finally
        {
            if (connection != null)
                connection.Dispose();
        }
    }

    /// <summary>
    /// Adds a Label holding a script block to the page, so the alert runs when the page renders.
    /// </summary>
    private void MessageBox(string msg)
    {
        try
        {
            Label lbl = new Label();
            // JavaScriptStringEncode escapes quotes and backslashes, so the message stays inside
            // the alert's string literal.
            lbl.Text = "<script language='javascript'>" + Environment.NewLine + "window.alert('" + HttpUtility.JavaScriptStringEncode(msg) + "')</script>";
            Page.Controls.Add(lbl);
        }
        catch
        { }
    }
    /// <summary>
    /// Fills the grid with up to 20 callers with the lowest average rating, worst first.
    /// </summary>
    private void getWorstGrid()
    {
        SqlConnection connection = new SqlConnection(QOEString);
        List<GridClass> _Grid = new List<GridClass>();
        try
        {
            connection.Open();
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
            string q = "";
            q = query;
            q = q.Replace("#Temp", tname);
            command.CommandText = q;
            command.ExecuteNonQuery();

            //query to get grid data
            command.CommandText = "select top 20 Caller, avg(Cast(Rating as decimal)) as Rate from " + tname + " where ConferenceDateTime >= @start" +
                                                " and ConferenceDateTime <= @end group by Caller order by avg(Cast(Rating as decimal))";
            command.Parameters.AddWithValue("@start", (object)RadDatePicker1.SelectedDate ?? DBNull.Value);
            command.Parameters.AddWithValue("@end", (object)RadDatePicker2.SelectedDate ?? DBNull.Value);
            SqlDataReader sqldatareader = null;
            sqldatareader = command.ExecuteReader();
            while (sqldatareader.Read())
            {
                try
                {
                    // Shows the display name in place of the URI, or "Name NA" when there is no
                    // match. A row that fails to convert is dropped.
                    _Grid.Add(new GridClass(getUserName(sqldatareader.GetString(0)), Convert.ToDouble(sqldatareader.GetDecimal(1))));
                }
                catch
                { }
            }
            RadGrid1.DataSource = _Grid;
            RadGrid1.DataBind();
            connection.Close();
        }
        catch (Exception exp)
        {
            Response.Write(exp.Message);
        }
        finally
        {
            if (connection != null)
                connection.Dispose();
        }
    }

    /// <summary>
    /// Adds one chart point per distinct feedback time and rating pair, in time order.
    /// </summary>
    private void getRatingTime()
    {
        SqlConnection connection = new SqlConnection(QOEString);
        string val = "";
        double cnt = 0;
        try
        {
            connection.Open();
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
            string q = "";
            q = query;
            q = q.Replace("#Temp", tname);
            command.CommandText = q;
            command.ExecuteNonQuery();
            // query to get Graph data for Time
            command.CommandText = "select distinct ConferenceDateTime, Rating from " + tname + " where ConferenceDateTime >= @start" +
                                                            " and ConferenceDateTime <= @end order by ConferenceDateTime";
            command.Parameters.AddWithValue("@start", (object)RadDatePicker1.SelectedDate ?? DBNull.Value);
            command.Parameters.AddWithValue("@end", (object)RadDatePicker2.SelectedDate ?? DBNull.Value);
            SqlDataReader sqldatareader = null;
            sqldatareader = command.ExecuteReader();
            while (sqldatareader.Read())
            {
                try
                {
                    cnt = Convert.ToDouble(sqldatareader.GetInt32(1));
                    // The value comes back with an unspecified Kind, which ToLocalTime treats as
                    // UTC. It is converted to the server's local time zone and formatted in the
                    // current culture.
                    val = sqldatareader.GetDateTime(0).ToLocalTime().ToString();
                    _GraphTime.Add(new GraphClass(val, cnt, false));
                }
                catch
                { }
            }
            connection.Close();
        }
        catch (Exception exp)
        {
            Response.Write(exp.Message);
        }
        finally
        {
            if (connection != null)
                connection.Dispose();
        }
    }

    /// <summary>
    /// Adds one point per calendar month with that month's average rating.
    /// </summary>
    private void getRatingMonthly()
    {
        SqlConnection connection = new SqlConnection(QOEString);
        string val = "";
        double cnt = 0;
        try
        {
            connection.Open();
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
            string q = "";
            q = query;
            q = q.Replace("#Temp", tname);
            command.CommandText = q;
            command.ExecuteNonQuery();

            // query to get Query for graph for monthly avg
            command.CommandText = "select year(ConferenceDateTime), month(ConferenceDateTime), avg(Cast(Rating as decimal)) as Rate from " + tname + " where ConferenceDateTime >= @start" +
                                                            " and ConferenceDateTime <= @end group by year(ConferenceDateTime), month(ConferenceDateTime) order by year(ConferenceDateTime), month(ConferenceDateTime)";
            command.Parameters.AddWithValue("@start", (object)RadDatePicker1.SelectedDate ?? DBNull.Value);
            command.Parameters.AddWithValue("@end", (object)RadDatePicker2.SelectedDate ?? DBNull.Value);
            SqlDataReader sqldatareader = null;
            sqldatareader = command.ExecuteReader();
            while (sqldatareader.Read())
            {
                try
                {
                    cnt = Convert.ToDouble(sqldatareader.GetDecimal(2));
                    // The label is year and month joined by a dash, with no zero padding, so March
                    // of year Y reads "Y-3".
                    val = sqldatareader.GetInt32(0).ToString() + "-" + sqldatareader.GetInt32(1).ToString();
                    _GraphMonth.Add(new GraphClass(val, cnt, false));
                }
                catch
                { }
            }
            connection.Close();
        }
        catch (Exception exp)
        {
            Response.Write(exp.Message);
        }
        finally
        {
            if (connection != null)
                connection.Dispose();
        }
    }
    /// <summary>
    /// Counts how often each issue token was flagged (TokenValue=1) and adds one bar per token,
    /// most frequent first.
    /// </summary>
    private void getRatingIssue()
    {
        SqlConnection connection = new SqlConnection(QOEString);
        string val = "";
        double cnt = 0;
        try
        {
            connection.Open();
            SqlCommand command = new SqlCommand();
            command.Connection = connection;
            string q = "";
            q = query;
            q = q.Replace("#Temp", tname);
            command.CommandText = q;
            command.ExecuteNonQuery();
            //query to get data for graph issues
            command.CommandText = "select  TokenDescription, count(*) as Cnt from " + tname + " where ConferenceDateTime >= @start" +
                                                " and ConferenceDateTime <= @end and TokenValue=1 group by TokenDescription order by count(*) desc";
            command.Parameters.AddWithValue("@start", (object)RadDatePicker1.SelectedDate ?? DBNull.Value);
            command.Parameters.AddWithValue("@end", (object)RadDatePicker2.SelectedDate ?? DBNull.Value);
            SqlDataReader sqldatareader = null;
            sqldatareader = command.ExecuteReader();
            while (sqldatareader.Read())
            {
                try
                {
                    cnt = Convert.ToDouble(sqldatareader.GetInt32(1));
                    val = sqldatareader.GetString(0);
                    _GraphIssue.Add(new GraphClass(val, cnt, false));
                }
                catch
                { }
            }
            connection.Close();
        }
        catch (Exception exp)
        {
            Response.Write(exp.Message);
        }
        finally
        {
            if (connection != null)
                connection.Dispose();
        }
    }
    #endregion
    #region "classes"
    /// <summary>
    /// One chart data point with a label and a value. Every point built in this page passes false
    /// for IsExploded.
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
    /// One grid row holding the caller name, the average rating, and a RadRating control built from
    /// that average.
    /// </summary>
    public class GridClass
    {
        private string _name;
        private double _val;
        private Telerik.Web.UI.RadRating _rating;

        public GridClass(string name, double val)
        {
            Telerik.Web.UI.RadRating rr = new Telerik.Web.UI.RadRating();
            // The double average is converted to decimal for the rating control's Value. For
            // example, 2.5 is shown as two and a half stars, within the control's own precision.
            rr.Value = Convert.ToDecimal(val);
            _name = name;
            _val = val;
            _rating = rr;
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
        public Telerik.Web.UI.RadRating Rating
        {
            get { return _rating; }
            set { _rating = value; }
        }
    }
    #endregion
}
