/*
 * Builds a call-quality feedback report for a date range: a star-rating breakdown with
 * percentages, a grid of the 20 callers with the lowest average rating, ratings over time, monthly
 * averages and counts of reported issues. Page_Load sets connection strings from settings cookies,
 * defaults the date pickers and points the four charts at the shared GraphClass lists. It then
 * calls the get* methods, which fill those lists before the charts are bound. Each query method
 * opens its own connection to the QoEMetrics database, recreates the temporary table named by
 * tname from query, and aggregates it between the two picked dates. getUsers must run before
 * getWorstGrid, because getUserName looks callers up in UsersUri.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Web.SessionState;
using System.Data.SqlClient;
using Telerik.Web.UI;
using System.Web.UI.HtmlControls;

public partial class RP_RatingByURI_Range : System.Web.UI.Page
{
    private string RGDyncString = "";
    private string RGConfigString = "";
    private string CDRString = "";
    /// <summary>
    /// Connection string to QoEMetrics, the database every rating query reads.
    /// </summary>
    private string QOEString = "";

    #region PageInitialization

    protected void Page_Load(object sender, EventArgs e)
    {
        
        try
        {
            RGDyncString = makeDBConnString("BOCRGSSettings", "rgsdyn");
            RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
            CDRString = makeDBConnString("BOCCDRSettings", "lcsCDR");
            QOEString = makeDBConnString("BOCCDRSettings", "QoEMetrics");
            string minor = "0";
            // getCookieValue returns an empty string when the thresholds cookie is missing, so
            // minor grid lines are hidden only when the stored value is exactly "0".
            minor = getCookieValue("BOCThresholds", "minorgrid");
            if (minor == "0")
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
        catch { }
        // On first load the range defaults to midnight six days ago through midnight tomorrow,
        // which is seven whole days including today. Postbacks keep the dates the user picked.
        if (!this.Page.IsPostBack)
        {
            DateTime start = DateTime.Now.AddDays(-6);
            DateTime end = DateTime.Now.AddDays(1);
            RadDatePicker1.SelectedDate = new DateTime(start.Year, start.Month, start.Day);
            RadDatePicker2.SelectedDate = new DateTime(end.Year, end.Month, end.Day);
        }
        // The data sources are the list objects themselves, still empty at this point. The get*
        // calls below add to these same lists, so the charts see the rows when DataBind runs.
        RadHtmlChart2.DataSource = _GraphRating;
        RadHtmlChart1.DataSource = _GraphTime;
        RadHtmlChart3.DataSource = _GraphMonth;
        RadHtmlChart4.DataSource = _GraphIssue;
        // The table is dropped before and after the queries, and dropTable ignores errors, such as
        // when no table with that name exists.
        dropTable(tname);
        getUsers();
        getRatingStars();
        getWorstGrid();
        getRatingTime();
        getRatingMonthly();
        getRatingIssue();
        // The checks run in rising order, so the last match wins. For example, 30 time points pass
        // the >6, >12 and >24 tests in turn, setting steps of 10, 5 and then 2, so every second
        // label is shown. With 10 points only the first test passes, giving a step of 10 / 3 = 3.
        if (_GraphTime.Count > 6)
            try { RadHtmlChart1.PlotArea.XAxis.LabelsAppearance.Step = _GraphTime.Count / 3; } catch { }
        if (_GraphMonth.Count > 6)
            try { RadHtmlChart3.PlotArea.XAxis.LabelsAppearance.Step = _GraphMonth.Count / 3; } catch { }
        if (_GraphTime.Count > 12)
            try { RadHtmlChart1.PlotArea.XAxis.LabelsAppearance.Step = _GraphTime.Count / 6; } catch { }
        if (_GraphMonth.Count > 12)
            try { RadHtmlChart3.PlotArea.XAxis.LabelsAppearance.Step = _GraphMonth.Count / 6; } catch { }
        if (_GraphTime.Count > 24)
            try { RadHtmlChart1.PlotArea.XAxis.LabelsAppearance.Step = _GraphTime.Count / 12; } catch { }
        if (_GraphMonth.Count > 24)
            try { RadHtmlChart3.PlotArea.XAxis.LabelsAppearance.Step = _GraphMonth.Count / 12; } catch { }

        // Labels stay horizontal on the time, month and issue charts.
        RadHtmlChart1.PlotArea.XAxis.LabelsAppearance.RotationAngle = 0;
        RadHtmlChart3.PlotArea.XAxis.LabelsAppearance.RotationAngle = 0;
        RadHtmlChart4.PlotArea.XAxis.LabelsAppearance.RotationAngle = 0;

        RadHtmlChart2.DataBind();
        RadHtmlChart1.DataBind();
        RadHtmlChart3.DataBind();
        RadHtmlChart4.DataBind();
        dropTable(tname);
    }
    /// <summary>
    /// Builds a SQL Server connection string from the server, user and password held in the named
    /// cookie, with a 7-second open timeout; missing values become empty parts.
    /// </summary>
    private string makeDBConnString(string cookieName, string dbname)
    {
        string retVal = "";
        try
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.InitialCatalog = dbname ?? "";
            builder.DataSource = getCookieValue(cookieName, "server") ?? "";
            builder.ConnectTimeout = 7;
            builder.UserID = getCookieValue(cookieName, "user") ?? "";
            builder.Password = getCookieValue(cookieName, "password") ?? "";
            retVal = builder.ConnectionString;
        }
        catch { }
        return retVal;
    }
    /// <summary>
    /// Returns the decrypted value of one key in the named cookie, or "" when the cookie is absent
    /// or decryption throws.
    /// </summary>
    private string getCookieValue(string cookiename, string val)
    {
        string retVal = "";
        try
        {
            HttpCookie cookie = Request.Cookies[cookiename];
            if (cookie != null)
                retVal = DR.StringCipher.Decrypt(cookie[val], "CookieKeyPlaceholder");
        }
        catch
        {
            retVal = "";
        }
        return retVal;
    }
    #endregion PageInitialization

    #region Get User Uris & Name
    /// <summary>
    /// Holds entries of the form "uri^displayName"; getUsers rebuilds it on every load and
    /// getUserName searches it.
    /// </summary>
    private List<string> UsersUri = new List<string>();

    /// <summary>
    /// Loads every principal that has a display name from the mgc database. A row whose read
    /// throws, such as one with a null uri, is skipped without stopping the rest.
    /// </summary>
    private void getUsers()
    {
        UsersUri.Clear();
        RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
        using (SqlConnection conn = new SqlConnection(RGConfigString))
        {
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;

                cmd.CommandText = "select prinUri, prinDisplayName from tblPrincipal where prinDisplayName is not null";
                SqlDataReader reader = null;
                reader = cmd.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        try
                        {
                            UsersUri.Add(reader.GetString(0) + "^" + reader.GetString(1));
                        }
                        catch
                        {

                        }
                    }
                }
                conn.Close();
            }
            catch (Exception ex)
            {
                MessageBox(ex.Message);
            }
        }
    }
    /// <summary>
    /// Looks a uri up without regard to case: "sip:a@x" matches the entry "SIP:A@X^Ann" and returns
    /// "Ann", the text between the first and second caret. The caret added to the test keeps
    /// "sip:a@x" from matching "sip:a@xy^…". Returns "Name NA" when no entry matches.
    /// </summary>
    private string getUserName(string uri)
    {
        string retVal = "Name NA";
        foreach (string s in UsersUri)
        {
            try
            {
                if(s.ToUpper().StartsWith(uri.ToUpper() + "^"))
                    return s.Split('^')[1];
            }
            catch { }
        }
        return retVal;
    }
    #endregion 

    /// <summary>
    /// Runs "drop table" with the given name on its own connection to the CDR database and swallows
    /// any error.
    /// </summary>
    private void dropTable(string name)
    {
        using (SqlConnection conn = new SqlConnection(CDRString))
        {
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                cmd.CommandText = "drop table " + name;
                cmd.ExecuteNonQuery();
                conn.Close();
            }
            catch { }
        }
    }
    /// <summary>
    /// A name made from the current millisecond, 0 to 999, such as "#Temp437", and set afresh for
    /// each page instance. The '#' makes it a SQL Server local temporary table, which exists only
    /// for the connection that created it and is removed when that connection closes.
    /// </summary>
    string tname = "#Temp" + DateTime.Now.Millisecond.ToString();
    /// <summary>
    /// A template that copies into #Temp one row per joined feedback token for each caller's
    /// feedback; callers replace "#Temp" with tname before running it. Every query method runs it
    /// again on its own connection, because the temporary table does not outlive the connection
    /// that made it.
    /// </summary>
    private string query = "select * into #Temp from (SELECT s.ConferenceDateTime ,Caller.URI as Caller ,CallerCqf.FeedbackText ,CallerCqf.Rating ,CallerCqfTokenDef.TokenDescription ,CallerCqfToken.TokenValue " +
        "FROM [Session] s WITH (NOLOCK) " +
        "INNER JOIN [MediaLine] AS m WITH (NOLOCK) ON m.ConferenceDateTime = s.ConferenceDateTime AND m.SessionSeq = s.SessionSeq " +
        "INNER JOIN [AudioStream] AS a WITH (NOLOCK) ON  a.MediaLineLabel = m.MediaLineLabel and a.ConferenceDateTime = m.ConferenceDateTime and a.SessionSeq = m.SessionSeq and a.SenderIsCallerPAI = 1 " +
        "INNER JOIN [CallQualityFeedback] AS CallerCqf WITH (NOLOCK) ON CallerCqf.ConferenceDateTime  = s.ConferenceDateTime and CallerCqf.SessionSeq = s.SessionSeq " +
        "INNER JOIN [CallQualityFeedbackToken] AS CallerCqfToken WITH (NOLOCK) ON CallerCqfToken.ConferenceDateTime  = s.ConferenceDateTime and CallerCqfToken.SessionSeq = s.SessionSeq and CallerCqfToken.FromURI = CallerCqf.FromURI " +
        "INNER JOIN [CallQualityFeedbackTokenDef] AS CallerCqfTokenDef WITH (NOLOCK) ON CallerCqfTokenDef.TokenId = CallerCqfToken.TokenId and CallerCqfToken.TokenId < 20 " +
        "INNER JOIN [User] AS Caller WITH (NOLOCK) ON Caller.UserKey = CallerCqf.FromURI  ) data";

    private void getTempTable()
    {
        using (SqlConnection conn = new SqlConnection(CDRString))
        {
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                string q = "";
                q = query;
                q = q.Replace("#Temp", tname);
                Response.Write(q + "\r\n");
                cmd.CommandText = q;
                cmd.ExecuteNonQuery();
                conn.Close();
            }
            catch (Exception ex)
            {
                Response.Write(ex.Message);
            }
        }
    }
    /// <summary>
    /// Bars for the star chart (RadHtmlChart2), one per rating value returned.
    /// </summary>
    private List<GraphClass> _GraphRating = new List<GraphClass>();
    
    /// <summary>
    /// Counts rows per rating in the date range and maps ratings 5 down to 1 onto Excellent, Good,
    /// Fair, Poor and Really Bad for the chart. It also writes each rating's share of the total to
    /// Label10, 12, 14, 16 and 18.
    /// </summary>
    private void getRatingStars()
    {
        using (SqlConnection conn = new SqlConnection(QOEString))
        {
            string label = "";
            double value;
            int five = 0;
            int four = 0;
            int three = 0;
            int two = 0;
            int one = 0;
            int total = 0;
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                string q = "";
                q = query;
                q = q.Replace("#Temp", tname);
                cmd.CommandText = q;
                cmd.ExecuteNonQuery();

                // count(*)/5 is integer division, so 12 rows give 2 and 4 rows give 0. Rows are
                // ordered by count, largest first, and that order sets the bar order.
                cmd.CommandText = "select Rating, count(*)/5 as cnt from " + tname + " where ConferenceDateTime >= @fromDate and ConferenceDateTime <= @toDate group by Rating order by count(*) desc";
                // SelectedDate is nullable; a null becomes DBNull, and a comparison with NULL
                // matches no rows.
                cmd.Parameters.AddWithValue("@fromDate", (object)RadDatePicker1.SelectedDate ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@toDate", (object)RadDatePicker2.SelectedDate ?? DBNull.Value);
                SqlDataReader reader = null;
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    try
                    {
                        value = Convert.ToDouble(reader.GetInt32(1));
                        total += (int)value;
                        if (reader.GetInt32(0).ToString() == "5")
                        {
                            five += (int)value;
                            label = "Excellent";
                        }
                        if (reader.GetInt32(0).ToString() == "4")
                        {
                            four += (int)value;
                            label = "Good";
                        }
                        if (reader.GetInt32(0).ToString() == "3")
                        {
                            three += (int)value;
                            label = "Fair";
                        }
                        if (reader.GetInt32(0).ToString() == "2")
                        {
                            two += (int)value;
                            label = "Poor";
                        }
                        if (reader.GetInt32(0).ToString() == "1")
                        {
                            one += (int)value;
                            label = "Really Bad";
                        }
                        _GraphRating.Add(new GraphClass(label, value, false));
                    }
                    catch
                    {
                       
                    }
                }
                // Skipped when nothing was counted, which avoids dividing by zero. Percentages are
                // truncated: five = 7 out of total = 9 gives 700 / 9 = 77%, so the five labels can
                // add up to less than 100.
                if (total > 0)
                {
                    int fivepercent = (100 * five) / total;
                    Label10.Text = fivepercent.ToString() + "%";
                    int fourpercent = (100 * four) / total;
                    Label12.Text = fourpercent.ToString() + "%";
                    int threepercent = (100 * three) / total;
                    Label14.Text = threepercent.ToString() + "%";
                    int twopercent = (100 * two) / total;
                    Label16.Text = twopercent.ToString() + "%";
                    int onepercent = (100 * one) / total;
                    Label18.Text = onepercent.ToString() + "%";
                }

                conn.Close();
            }
            catch (Exception ex)
            {
                // Errors are written straight into the response body.
                Response.Write(ex.Message);
            }
        }
    }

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
    /// A row for the worst-callers grid, holding a display name, an average rating and a RadRating
    /// control whose value is that average.
    /// </summary>
    public class GridClass
    {
        private string _name;
        private double _val;
        private RadRating _rating;
        public GridClass(string name, double val)
        {
            RadRating rate = new RadRating();
            rate.Value = Convert.ToDecimal(val);
            _name = name;
            _val = val;
            _rating = rate;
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
    /// <summary>
    /// Binds RadGrid1 to the 20 callers with the lowest average rating in the range, lowest first.
    /// Each caller's uri is turned into a display name through getUserName.
    /// </summary>
    private void getWorstGrid()
    {
        using (SqlConnection conn = new SqlConnection(QOEString))
        {
            List<GridClass> RGrid = new List<GridClass>();
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                string q = "";
                q = query;
                q = q.Replace("#Temp", tname);
                cmd.CommandText = q;
                cmd.ExecuteNonQuery();
                // Casting Rating to decimal before avg keeps the fraction, so ratings 4 and 5
                // average to 4.5 rather than the integer result 4.
                cmd.CommandText = "select top 20 Caller, avg(Cast(Rating as decimal)) as Rate from " + tname + " where ConferenceDateTime >= @fromDate and ConferenceDateTime <= @toDate group by Caller order by avg(Cast(Rating as decimal))";
                cmd.Parameters.AddWithValue("@fromDate", (object)RadDatePicker1.SelectedDate ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@toDate", (object)RadDatePicker2.SelectedDate ?? DBNull.Value);
                SqlDataReader reader = null;
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    try
                    {
                        RGrid.Add(new GridClass(getUserName(reader.GetString(0)), Convert.ToDouble(reader.GetDecimal(1))));
                    }
                    catch
                    {

                    }
                }
                RadGrid1.DataSource = RGrid;
                RadGrid1.DataBind();
                conn.Close();
            }
            catch (Exception ex)
            {
                Response.Write(ex.Message);
            }
        }
    }

    
    /// <summary>
    /// Points for the ratings-over-time chart (RadHtmlChart1), one per distinct pair of session
    /// time and rating, oldest first.
    /// </summary>
    private List<GraphClass> _GraphTime = new List<GraphClass>();
    private void getRatingTime()
    {
        using (SqlConnection conn = new SqlConnection(QOEString))
        {
            string label = "";
            double value;
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                string q = "";
                q = query;
                q = q.Replace("#Temp", tname);
                cmd.CommandText = q;
                cmd.ExecuteNonQuery();
                cmd.CommandText = "select distinct ConferenceDateTime, Rating from " + tname + " where ConferenceDateTime >= @fromDate and ConferenceDateTime <= @toDate order by ConferenceDateTime";
                cmd.Parameters.AddWithValue("@fromDate", (object)RadDatePicker1.SelectedDate ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@toDate", (object)RadDatePicker2.SelectedDate ?? DBNull.Value);
                SqlDataReader reader = null;
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    try
                    {
                        value = Convert.ToDouble(reader.GetInt32(1));
                        // ToLocalTime treats the Unspecified-kind value read from the database as
                        // UTC when shifting it to the web server's zone. The label uses the
                        // current culture's default format.
                        label = reader.GetDateTime(0).ToLocalTime().ToString();
                        _GraphTime.Add(new GraphClass(label, value, false));
                    }
                    catch
                    {

                    }
                }
                conn.Close();
            }
            catch (Exception ex)
            {
                Response.Write(ex.Message);
            }
        }
    }
    /// <summary>
    /// Points for the monthly chart (RadHtmlChart3).
    /// </summary>
    private List<GraphClass> _GraphMonth = new List<GraphClass>();
    private void getRatingMonthly()
    {
        using (SqlConnection conn = new SqlConnection(QOEString))
        {
            string label = "";
            double value;
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                string q = "";
                q = query;
                q = q.Replace("#Temp", tname);
                cmd.CommandText = q;
                cmd.ExecuteNonQuery();
                // Returns one averaged row per calendar month, in date order; the decimal cast
                // keeps fractional averages.
                cmd.CommandText = "select year(ConferenceDateTime), month(ConferenceDateTime), avg(Cast(Rating as decimal)) as Rate from " + tname + " where ConferenceDateTime >= @fromDate and ConferenceDateTime <= @toDate group by year(ConferenceDateTime), month(ConferenceDateTime) order by year(ConferenceDateTime), month(ConferenceDateTime)";
                cmd.Parameters.AddWithValue("@fromDate", (object)RadDatePicker1.SelectedDate ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@toDate", (object)RadDatePicker2.SelectedDate ?? DBNull.Value);
                SqlDataReader reader = null;
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    try
                    {
                        value = Convert.ToDouble(reader.GetDecimal(2));
                        // The label is the year, a dash, then the month without a leading zero, so
                        // month 3 ends in "-3".
                        label = reader.GetInt32(0).ToString() + "-" + reader.GetInt32(1).ToString();
                        _GraphMonth.Add(new GraphClass(label, value, false));
                    }
                    catch
                    {

                    }
                }
                conn.Close();
            }
            catch (Exception ex)
            {
                Response.Write(ex.Message);
            }
        }
    }

    /// <summary>
    /// Bars for the issue chart (RadHtmlChart4).
    /// </summary>
    private List<GraphClass> _GraphIssue = new List<GraphClass>();
    private void getRatingIssue()
    {
        using (SqlConnection conn = new SqlConnection(QOEString))
        {
            string label = "";
            double value;
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                string q = "";
                q = query;
                q = q.Replace("#Temp", tname);
                cmd.CommandText = q;
                cmd.ExecuteNonQuery();
                // Counts, for each token description, the rows whose TokenValue is 1, with the
                // most reported issue first.
                cmd.CommandText = "select  TokenDescription, count(*) as Cnt from " + tname + " where ConferenceDateTime >= @fromDate and ConferenceDateTime <= @toDate and TokenValue=1 group by TokenDescription order by count(*) desc";
                cmd.Parameters.AddWithValue("@fromDate", (object)RadDatePicker1.SelectedDate ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@toDate", (object)RadDatePicker2.SelectedDate ?? DBNull.Value);
                SqlDataReader reader = null;
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    try
                    {
                        value = Convert.ToDouble(reader.GetInt32(1));
                        label = reader.GetString(0);
                        _GraphIssue.Add(new GraphClass(label, value, false));
                    }
                    catch
                    {

                    }
                }
                conn.Close();
            }
            catch (Exception ex)
            {
                Response.Write(ex.Message);
            }
        }
    }

    /// <summary>
    /// A chart point holding a category name, a numeric value and an exploded flag; every caller in
    /// this class passes false for the flag.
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
