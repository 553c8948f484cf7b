/*
 * Builds a report page of caller feedback ratings for video calls. Connection strings come from
 * encrypted cookie values, and each of five loaders opens its own connection, fills a session temp
 * table from the joined feedback query, then reads one aggregate from it. Four loaders append
 * GraphClass items to lists that Page_Load has already set as chart data sources, so the charts
 * show them only because DataBind runs after all loaders finish; the worst-callers loader binds
 * its grid itself. getUsers must run before getWorstGrid, because caller URIs are turned into
 * display names through the UsersUri list it fills.
 */
using System;
using System.Data;
using DR;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using System.Collections.Generic;


public partial class RP_RatingByVideo : System.Web.UI.Page
{

    /// <summary>
    /// One chart point: Name is the category or axis label and Val the plotted number. Every loader
    /// shown passes false for IsExploded.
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
    /// One row of the worst-callers grid. The constructor also builds a RadRating whose Value is
    /// val converted to decimal, so an average of 2.5 is shown as two and a half stars next to the
    /// name.
    /// </summary>
    public class GridClass
    {
        private string _name;
        private double _val;
        private RadRating _rating;
        public GridClass(string name, double val)
        {
            RadRating rating = new RadRating();
            rating.Value = Convert.ToDecimal(val);
            _name = name;
            _val = val;
            _rating = rating;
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
        public RadRating Rating
        {
            get { return _rating; }
            set { _rating = value; }
        }
    }

    #region globals
    string RGDyncString = "";
    string RGConfigString = "";
    string CDRString = "";
    string QOEString = "";
    /// <summary>
    /// Each entry is "uri^displayname", filled by getUsers and searched by getUserName.
    /// </summary>
    List<string> UsersUri = new List<string>();
    /// <summary>
    /// Selects one row per feedback token with TokenId above 20, for video streams sent by the
    /// caller, joined to the caller's URI. Each loader replaces "#Temp" with tname and runs this
    /// again on its own connection, because a '#' table exists only for the connection that made
    /// it.
    /// </summary>
    string query = "select * into #Temp from (SELECT s.ConferenceDateTime,Caller.URI as Caller,CallerCqf.FeedbackText ,CallerCqf.Rating ,CallerCqfTokenDef.TokenDescription ,CallerCqfToken.TokenValue FROM [Session] s WITH (NOLOCK) INNER JOIN [MediaLine] AS m WITH (NOLOCK) ON m.ConferenceDateTime = s.ConferenceDateTime AND m.SessionSeq = s.SessionSeq INNER JOIN [VideoStream] AS v WITH (NOLOCK) ON v.MediaLineLabel = m.MediaLineLabel and v.ConferenceDateTime = m.ConferenceDateTime and v.SessionSeq = m.SessionSeq  and v.SenderIsCallerPAI = 1 INNER JOIN [CallQualityFeedback] AS CallerCqf WITH (NOLOCK) ON CallerCqf.ConferenceDateTime  = s.ConferenceDateTime and CallerCqf.SessionSeq = s.SessionSeq INNER JOIN [CallQualityFeedbackToken] AS CallerCqfToken WITH (NOLOCK) ON  CallerCqfToken.ConferenceDateTime  = s.ConferenceDateTime and CallerCqfToken.SessionSeq = s.SessionSeq and CallerCqfToken.FromURI = CallerCqf.FromURI INNER JOIN [CallQualityFeedbackTokenDef] AS CallerCqfTokenDef WITH (NOLOCK) ON CallerCqfTokenDef.TokenId = CallerCqfToken.TokenId and CallerCqfToken.TokenId > 20 INNER JOIN [User] AS Caller WITH (NOLOCK) ON Caller.UserKey = CallerCqf.FromURI) data";
    private List<GraphClass> _GraphRating = new List<GraphClass>();
    private List<GraphClass> _GraphTime = new List<GraphClass>();
    private List<GraphClass> _GraphMonth = new List<GraphClass>();
    private List<GraphClass> _GraphIssue = new List<GraphClass>();
    /// <summary>
    /// Set when the page instance is created, so the suffix is the current millisecond, 0 to 999,
    /// which gives names such as "#Temp0" or "#Temp999".
    /// </summary>
    private string tname = "#Temp" + DateTime.Now.Millisecond.ToString();
    #endregion

    /// <summary>
    /// Order matters: connection strings must exist before any loader runs, getUsers must run
    /// before getWorstGrid, and all lists must be filled before the DataBind calls near the end.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        #region Minor Grid settings
        try
        {
            RGDyncString = makeDBConnString("BOCRGSSettings", "rgsdyn");
            RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
            CDRString = makeDBConnString("BOCCDRSettings", "lcsCDR");
            QOEString = makeDBConnString("BOCCDRSettings", "QoEMetrics");

            // getCookieValue returns "" when the cookie or key is missing, so minor gridlines are
            // hidden only when the decrypted value is exactly "0"; otherwise they keep the
            // settings from the markup.
            string showGrid = "0";
            showGrid = getCookieValue("BOCThresholds", "minorgrid");
            if (showGrid == "0")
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
        #endregion

        // The lists are passed by reference and are still empty here; the charts read them only
        // when DataBind is called after the loaders have filled them.
        RadHtmlChart2.DataSource = _GraphRating;
        RadHtmlChart1.DataSource = _GraphTime;
        RadHtmlChart3.DataSource = _GraphMonth;
        RadHtmlChart4.DataSource = _GraphIssue;

        // Failures such as the table not existing are swallowed inside dropTable, so this call
        // cannot stop the page.
        dropTable(tname);
        getUsers();
        getRatingStars();
        getWorstGrid();
        getRatingTime();
        getRatingMonthly();
        getRatingIssue();

        // Shows only about every third label on busy axes. With integer division, 12 points give a
        // step of 4.
        if (_GraphTime.Count > 6)
        {
            try
            {
                RadHtmlChart1.PlotArea.XAxis.LabelsAppearance.Step = _GraphTime.Count / 3;
            }
            catch
            {
            }
        }

        if (_GraphMonth.Count > 6)
        {
            try
            {
                RadHtmlChart3.PlotArea.XAxis.LabelsAppearance.Step = _GraphMonth.Count / 3;
            }
            catch
            {
            }
        }

        // Runs after the step of count/3 and overwrites it for more than 24 points, so 30 points
        // first get a step of 10, then 30/12 = 2.
        if (_GraphTime.Count > 24)
        {
            try
            {
                RadHtmlChart1.PlotArea.XAxis.LabelsAppearance.Step = _GraphTime.Count / 12;
            }
            catch
            {
            }
        }

        if (_GraphMonth.Count > 24)
        {
            try
            {
                RadHtmlChart3.PlotArea.XAxis.LabelsAppearance.Step = _GraphMonth.Count / 12;
            }
            catch
            {
            }
        }

        RadHtmlChart1.PlotArea.XAxis.LabelsAppearance.RotationAngle = 0;
        RadHtmlChart3.PlotArea.XAxis.LabelsAppearance.RotationAngle = 0;
        RadHtmlChart4.PlotArea.XAxis.LabelsAppearance.RotationAngle = 0;

        // Binding happens only now, after every loader has appended its points to the lists set as
        // data sources above.
        RadHtmlChart2.DataBind();
        RadHtmlChart1.DataBind();
        RadHtmlChart3.DataBind();
        RadHtmlChart4.DataBind();

        dropTable(tname);
    }
    /// <summary>
    /// Builds a SQL login connection string for catalog dbname, taking server, user and password
    /// from the named cookie. Any exception gives "", so later connections fail at Open and the
    /// loaders' catch blocks report it.
    /// </summary>
    private string makeDBConnString(string cookieName, string dbname)
    {
        string retVal = "";
        try
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.InitialCatalog = dbname;
            builder.DataSource = getCookieValue(cookieName, "server");
            // A 7-second timeout keeps an unreachable server from stalling the page for long.
            builder.ConnectTimeout = 7;
            builder.UserID = getCookieValue(cookieName, "user");
            builder.Password = getCookieValue(cookieName, "password");
            retVal = builder.ConnectionString;
        }
        catch
        {
        }
        return retVal;
    }
    /// <summary>
    /// Returns the decrypted value stored under key val in the named request cookie. A missing
    /// cookie gives "", and any exception, including a failed decrypt or a missing key, also gives
    /// "".
    /// </summary>
    private string getCookieValue(string cookiename, string val)
    {
        string returnValue = "";
        try
        {
            HttpCookie cookie = Request.Cookies[cookiename];
            if (cookie != null)
            {
                // Values are stored encrypted in the cookie and are decrypted here with the fixed
                // key passed to StringCipher.Decrypt.
                returnValue = StringCipher.Decrypt(cookie[val], "CookieKeyPlaceholder");
            }
            return returnValue;
        }
        catch
        {
            return "";
        }
    }
    /// <summary>
    /// Fills UsersUri from principals that have a display name. It clears the list first, so
    /// calling it again does not add duplicate entries. A failure in opening or querying is shown
    /// as a browser alert through MessageBox.
    /// </summary>
    private void getUsers()
    {
        UsersUri.Clear();
        // Rebuilds the configuration connection string from the cookie instead of relying on the
        // value Page_Load set.
        RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
        using (SqlConnection sqlcon = new SqlConnection(RGConfigString))
        {
            try
            {
                sqlcon.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = sqlcon;
                cmd.CommandText = "select prinUri, prinDisplayName from tblPrincipal where prinDisplayName is not null";
                SqlDataReader rdr = null;
                rdr = cmd.ExecuteReader();
                if (rdr.HasRows)
                {
                    while (rdr.Read())
                    {
                        try
                        {
                            // A row whose URI is NULL makes GetString throw; the inner catch skips
                            // only that row.
                            UsersUri.Add(rdr.GetString(0) + "^" + rdr.GetString(1));
                        }
                        catch
                        {
                        }
                    }
                }
                sqlcon.Close();
            }
            catch (System.Exception ex)
            {
                MessageBox(ex.Message);
            }
        }
    }
    /// <summary>
    /// Looks up a display name by URI without regard to case and returns "Name NA" when nothing
    /// matches.
    /// </summary>
    private string getUserName(string uri)
    {
        string retVal = "Name NA";
        foreach (string str in UsersUri)
        {
            try
            {
                // Adding "^" to the prefix stops "sip:a" from matching an entry for "sip:ab".
                if (str.ToUpper().StartsWith(uri.ToUpper() + "^"))
                {
                    // Only the text between the first and second '^' is returned, so a display
                    // name that itself contains '^' is cut short.
                    return str.Split('^')[1];
                }
            }
            catch
            {
            }
        }

        return retVal;
    }
    /// <summary>
    /// Drops the named table over a new connection to the CDR catalog and ignores every error.
    /// </summary>
    private void dropTable(string name)
    {
        using (SqlConnection sqlcon = new SqlConnection(CDRString))
        {
            try
            {
                sqlcon.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = sqlcon;
                cmd.CommandText = "drop table " + name;
                cmd.ExecuteNonQuery();
                sqlcon.Close();

            }
            catch
            {

            }
        }
    }
    private void getTempTable()
    {
        using (SqlConnection sqlcon = new SqlConnection(CDRString))
        {
            try
            {
                sqlcon.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = sqlcon;

                string tquery = "";
                tquery = query;
                tquery = tquery.Replace("#Temp", tname);
                Response.Write(tquery + "\r\n");
                cmd.CommandText = tquery;
                cmd.ExecuteNonQuery();

                sqlcon.Close();

            }
            catch (System.Exception ex)
            {
                Response.Write(ex.Message);
            }
        }
    }
    /// <summary>
    /// Counts feedback per star rating, adds one chart point per rating row, and fills five
    /// percentage labels from the same counts.
    /// </summary>
    private void getRatingStars()
    {
        using (SqlConnection sqlcon = new SqlConnection(QOEString))
        {
            string rating = "";
            double val = 0;
            int r5 = 0;
            int r4 = 0;
            int r3 = 0;
            int r2 = 0;
            int r1 = 0;
            int total = 0;
            try
            {
                sqlcon.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = sqlcon;
                string tquery = "";
                // Recreates the temp table on this connection; a table made by another loader's
                // connection is not visible here.
                tquery = query;
                tquery = tquery.Replace("#Temp", tname);

                cmd.CommandText = tquery;
                cmd.ExecuteNonQuery();

                // count(*)/5 is integer division in SQL, so a rating with 12 rows reports 2 and
                // one with 4 rows reports 0. Rows come back most frequent first, which sets the
                // order of the chart points.
                cmd.CommandText = "select Rating, count(*)/5 as cnt from " + tname + " group by Rating order by count(*) desc";
                SqlDataReader rdr = null;
                rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    try
                    {
                        // Each rating row is added to total and to the matching r1..r5 counter,
                        // and its text label is chosen from the same value.
                        val = Convert.ToDouble(rdr.GetInt32(1));
                        total = total + (int)val;
                        if (rdr.GetInt32(0).ToString() == "5")
                        {
                            r5 = r5 + (int)val;
                            rating = "Excellent";
                        }
                        if (rdr.GetInt32(0).ToString() == "4")
                        {
                            r4 = r4 + (int)val;
                            rating = "Good";
                        }
                        if (rdr.GetInt32(0).ToString() == "3")
                        {
                            r3 = r3 + (int)val;
                            rating = "Fair";
                        }
                        if (rdr.GetInt32(0).ToString() == "2")
                        {
                            r2 = r2 + (int)val;
                            rating = "Poor";
                        }
                        if (rdr.GetInt32(0).ToString() == "1")
                        {
                            r1 = r1 + (int)val;
                            rating = "Really Bad";
                        }
                        _GraphRating.Add(new GraphClass(rating, val, false));
                    }
                    catch
                    {
                    }
                }

                // The percentages use integer division and are computed only when some count was
                // read, which avoids dividing by zero. With r5 = 3 and total = 7, 300/7 gives
                // "42%", so the five labels can add up to less than 100.
                if (total > 0)
                {
                    int p5 = (100 * r5) / (total);
                    Label10.Text = p5.ToString() + "%";
                    int p4 = (100 * r4) / (total);
                    Label12.Text = p4.ToString() + "%";
                    int p3 = (100 * r3) / (total);
                    Label14.Text = p3.ToString() + "%";
                    int p2 = (100 * r2) / (total);
                    Label16.Text = p2.ToString() + "%";
                    int p1 = (100 * r1) / (total);
                    Label18.Text = p1.ToString() + "%";
                    sqlcon.Close();
                }
            }
            catch (System.Exception ex)
            {
                Response.Write(ex.Message);
            }
        }
    }
    /// <summary>
    /// Shows msg as a browser alert by adding a label that holds a script block to the page.
    /// </summary>
    private void MessageBox(string msg)
    {
        try
        {
            Label lbl = new Label();
            // JavaScriptStringEncode escapes quotes and line breaks so the message cannot end the
            // string literal in the alert call.
            lbl.Text = "<script language='javascript'>" + Environment.NewLine + "window.alert('" + HttpUtility.JavaScriptStringEncode(msg) + "')</script>";
            this.Page.Controls.Add(lbl);
        }
        catch
        {
        }
    }
    /// <summary>
    /// Binds RadGrid1 to the 20 callers with the lowest average rating, with names taken from
    /// UsersUri.
    /// </summary>
    private void getWorstGrid()
    {
        using (SqlConnection sqlcon = new SqlConnection(QOEString))
        {
            List<GridClass> gridClass = new List<GridClass>();
            try
            {
                sqlcon.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = sqlcon;
                string tquery = "";
                tquery = query;
                tquery = tquery.Replace("#Temp", tname);

                cmd.CommandText = tquery;
                cmd.ExecuteNonQuery();

                // Casting Rating to decimal keeps the fraction in the average, and ascending order
                // puts the lowest-rated callers first.
                cmd.CommandText = "select top 20 Caller, avg(Cast(Rating as decimal)) as Rate from " + tname + " group by Caller order by avg(Cast(Rating as decimal))";
                SqlDataReader rdr = null;
                rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    try
                    {
                        // A caller missing from UsersUri is listed as "Name NA"; a row that throws
                        // while being read is skipped.
                        gridClass.Add(new GridClass(getUserName(rdr.GetString(0)), Convert.ToDouble(rdr.GetDecimal(1))));
                    }
                    catch
                    {

                    }
                }
                RadGrid1.DataSource = gridClass;
                RadGrid1.DataBind();

                sqlcon.Close();
            }
            catch (System.Exception ex)
            {
                Response.Write(ex.Message);
            }
        }
    }
    /// <summary>
    /// Adds one chart point per distinct pair of conference time and rating, in time order, with
    /// the rating as the value.
    /// </summary>
    private void getRatingTime()
    {
        using (SqlConnection sqlcon = new SqlConnection(QOEString))
        {
            string rating = "";
            double val = 0;
            try
            {
                sqlcon.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = sqlcon;
                string tquery = "";
                tquery = query;
                tquery = tquery.Replace("#Temp", tname);

                cmd.CommandText = tquery;
                cmd.ExecuteNonQuery();

                // DISTINCT folds the several token rows of one feedback into a single point for
                // each time and rating.
                cmd.CommandText = "select distinct ConferenceDateTime, Rating from " + tname + " order by ConferenceDateTime";
                SqlDataReader rdr = null;
                rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    try
                    {
                        val = Convert.ToDouble(rdr.GetInt32(1));
                        // A DateTime read from SQL has an unspecified kind, which ToLocalTime
                        // treats as UTC before converting it to the server's local time.
                        rating = rdr.GetDateTime(0).ToLocalTime().ToString();
                        _GraphTime.Add(new GraphClass(rating, val, false));
                    }
                    catch
                    {
                    }
                }
                sqlcon.Close();
            }
            catch (System.Exception ex)
            {
                Response.Write(ex.Message);
            }
        }
    }
    /// <summary>
    /// Adds one chart point per calendar month holding the average rating, in year and month order.
    /// </summary>
    private void getRatingMonthly()
    {
        using (SqlConnection sqlcon = new SqlConnection(QOEString))
        {
            string rating = "";
            double val = 0;
            try
            {
                sqlcon.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = sqlcon;
                string tquery = "";
                tquery = query;
                tquery = tquery.Replace("#Temp", tname);

                cmd.CommandText = tquery;
                cmd.ExecuteNonQuery();

                cmd.CommandText = "select year(ConferenceDateTime), month(ConferenceDateTime), avg(Cast(Rating as decimal)) as Rate from " + tname + " group by year(ConferenceDateTime), month(ConferenceDateTime) order by year(ConferenceDateTime), month(ConferenceDateTime)";
                SqlDataReader rdr = null;
                rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    try
                    {
                        val = Convert.ToDouble(rdr.GetDecimal(2));
                        // The label is year and month with no zero padding, so month 7 gives a
                        // label ending in "-7". Order still comes from the SQL sort and not from
                        // the text.
                        rating = rdr.GetInt32(0).ToString() + "-" + rdr.GetInt32(1).ToString();
                        _GraphMonth.Add(new GraphClass(rating, val, false));
                    }
                    catch
                    {
                    }
                }
                sqlcon.Close();
            }
            catch (System.Exception ex)
            {
                Response.Write(ex.Message);
            }
        }
    }
    /// <summary>
    /// Counts, for each issue description, the token rows marked with TokenValue 1, most frequent
    /// first, and adds one chart point per description.
    /// </summary>
    private void getRatingIssue()
    {
        using (SqlConnection sqlcon = new SqlConnection(QOEString))
        {
            string rating = "";
            double val = 0;
            try
            {
                sqlcon.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = sqlcon;
                string tquery = "";
                tquery = query;
                tquery = tquery.Replace("#Temp", tname);

                cmd.CommandText = tquery;
                cmd.ExecuteNonQuery();

                // Only rows with TokenValue = 1 are counted, so a description whose tokens are
                // never 1 adds no point.
                cmd.CommandText = "select  TokenDescription, count(*) as Cnt from " + tname + " where TokenValue=1 group by TokenDescription order by count(*) desc";
                SqlDataReader rdr = null;
                rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    try
                    {
                        val = Convert.ToDouble(rdr.GetInt32(1));
                        rating = rdr.GetString(0);
                        _GraphIssue.Add(new GraphClass(rating, val, false));
                    }
                    catch
                    {
                    }
                }
                sqlcon.Close();
            }
            catch (System.Exception ex)
            {
                Response.Write(ex.Message);
            }
        }
    }
}
