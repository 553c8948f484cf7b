/*
 * Builds a call-quality feedback report page from encrypted cookie settings and the QoEMetrics
 * feedback tables. Each report method opens its own connection, re-creates a session temp table
 * from the shared feedback query and runs one aggregate over it. The table is rebuilt per
 * connection because a # table lives only in the session that made it. Results fill per-request
 * lists that are already chart data sources, so Page_Load fills them before DataBind. The user
 * list loads before the grid, which maps caller URIs to display names through it.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;

using Telerik.Web.UI;
using Telerik.Charting;

using DR;
using Telerik.Web.UI.HtmlChart.PlotArea;

public partial class RP_RatingByURI : System.Web.UI.Page
{
    /// <summary>
    /// Connection strings are rebuilt on every load from cookie values; they stay empty if building
    /// fails.
    /// </summary>
    private string RGDyncString = "";
    private string RGConfigString = "";
    private string CDRString = "";
    private string QOEString = "";

    /// <summary>
    /// One list per chart. Page_Load hands these same list objects to the charts before they are
    /// filled, so rows added later still appear at DataBind.
    /// </summary>
    List<GraphClass> _GraphRating = new List<GraphClass>();
    List<GraphClass> _GraphTime = new List<GraphClass>();
    List<GraphClass> _GraphMonth = new List<GraphClass>();
    List<GraphClass> _GraphIssue = new List<GraphClass>();

    /// <summary>
    /// Entries are stored as "uri^displayname", the format getUserName splits on.
    /// </summary>
    List<String> UsersUri = new List<String>();

    /// <summary>
    /// Millisecond gives suffixes 0 to 999, so names range from "#Temp0" to "#Temp999". The leading
    /// # makes it a local temp table.
    /// </summary>
    private string tname = "#Temp" + DateTime.Now.Millisecond.ToString();
    /// <summary>
    /// Yields one row per feedback token that has a TokenId below 20, joined to the caller's URI
    /// and the audio stream sent by the caller. A single feedback can therefore appear on several
    /// rows. Each caller swaps the literal "#Temp" for tname before running it.
    /// </summary>
    private string query = @"select * into #Temp from (SELECT s.ConferenceDateTime ,Caller.URI as Caller ,CallerCqf.FeedbackText ,CallerCqf.Rating ,CallerCqfTokenDef.TokenDescription ,CallerCqfToken.TokenValue FROM [Session] s WITH (NOLOCK) INNER JOIN [MediaLine] AS m WITH (NOLOCK) ON m.ConferenceDateTime = s.ConferenceDateTime AND m.SessionSeq = s.SessionSeq INNER JOIN [AudioStream] AS a WITH (NOLOCK) ON  a.MediaLineLabel = m.MediaLineLabel and a.ConferenceDateTime = m.ConferenceDateTime and a.SessionSeq = m.SessionSeq and a.SenderIsCallerPAI = 1 INNER JOIN [CallQualityFeedback] AS CallerCqf WITH (NOLOCK) ON CallerCqf.ConferenceDateTime  = s.ConferenceDateTime and CallerCqf.SessionSeq = s.SessionSeq INNER JOIN [CallQualityFeedbackToken] AS CallerCqfToken WITH (NOLOCK) ON CallerCqfToken.ConferenceDateTime  = s.ConferenceDateTime and CallerCqfToken.SessionSeq = s.SessionSeq and CallerCqfToken.FromURI = CallerCqf.FromURI INNER JOIN [CallQualityFeedbackTokenDef] AS CallerCqfTokenDef WITH (NOLOCK) ON CallerCqfTokenDef.TokenId = CallerCqfToken.TokenId and CallerCqfToken.TokenId < 20 INNER JOIN [User] AS Caller WITH (NOLOCK) ON Caller.UserKey = CallerCqf.FromURI  ) data";

    protected void Page_Load(object sender, EventArgs e)
    {
        try{
            RGDyncString = makeDBConnString("BOCRGSSettings", "rgsdyn");
            RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
            CDRString = makeDBConnString("BOCCDRSettings", "lcsCDR");
            QOEString = makeDBConnString("BOCCDRSettings", "QoEMetrics");

            string cv = "0";

            // getCookieValue returns "" when the cookie is missing, so gridlines are hidden only
            // when the stored value decrypts to exactly "0".
            cv = getCookieValue("BOCThresholds", "minorgrid");

            if (cv == "0") { // remove gridlines
                RadHtmlChart1.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart2.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart3.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart4.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart1.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart2.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart3.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart4.PlotArea.YAxis.MinorGridLines.Visible = false;
            }

        } catch { }

        // Binding is deferred to the DataBind calls below, after the get methods have filled these
        // lists.
        RadHtmlChart2.DataSource = _GraphRating;       
        RadHtmlChart1.DataSource = _GraphTime;       
        RadHtmlChart3.DataSource = _GraphMonth;
        RadHtmlChart4.DataSource = _GraphIssue;

        // dropTable swallows every error, so a table that does not exist leaves no trace.
        dropTable(tname);
              
        // Must run before getWorstGrid, which resolves names through UsersUri.
        getUsers();
        getRatingStars();
        getWorstGrid();

        getRatingTime();
        getRatingMonthly();
        getRatingIssue();

        // Thin out x-axis labels on long series. The >24 checks run later and override these, e.g.
        // 20 points give step 20/3 = 6, while 48 points first get 16 and then 48/12 = 4.
        if (_GraphTime.Count > 6)
        {
            try
            {
            RadHtmlChart1.PlotArea.XAxis.LabelsAppearance.Step = _GraphTime.Count / 3;
            }catch{}
        }

        if (_GraphMonth.Count > 6)
        {
            try
            {
            RadHtmlChart3.PlotArea.XAxis.LabelsAppearance.Step = _GraphMonth.Count / 3;
             }catch{}

        }

        if (_GraphTime.Count > 24)
        {
            try
            {
            RadHtmlChart1.PlotArea.XAxis.LabelsAppearance.Step = _GraphTime.Count / 12;
             }catch{}

        }

        if (_GraphMonth.Count > 24)
        {
            try
            {
            RadHtmlChart3.PlotArea.XAxis.LabelsAppearance.Step = _GraphMonth.Count / 12;
             }catch{}

        }

        RadHtmlChart1.PlotArea.XAxis.LabelsAppearance.RotationAngle = 0;
        RadHtmlChart3.PlotArea.XAxis.LabelsAppearance.RotationAngle = 0;
        RadHtmlChart4.PlotArea.XAxis.LabelsAppearance.RotationAngle = 0;

        RadHtmlChart2.DataBind();
        RadHtmlChart1.DataBind();
        RadHtmlChart3.DataBind();
        RadHtmlChart4.DataBind();

        dropTable(tname);
        
    }

    #region Functions

    /// <summary>
    /// Builds a SQL Server login string from the named cookie's server, user and password values. A
    /// missing cookie yields empty parts, and any exception yields "", which makes the later Open
    /// fail inside each caller's catch.
    /// </summary>
    private string makeDBConnString(string cookieName, string dbname)
    {
        string connString = "";
        try
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.InitialCatalog = dbname ?? "";
            builder.DataSource = getCookieValue(cookieName, "server") ?? "";
            // Seconds; keeps a wrong server in the cookie from stalling the page for long.
            builder.ConnectTimeout = 7;
            builder.UserID = getCookieValue(cookieName, "user") ?? "";
            builder.Password = getCookieValue(cookieName, "password") ?? "";
            connString = builder.ConnectionString;
        }
        catch { }
        return connString;
    }

    /// <summary>
    /// Reads one sub-value of a multi-value cookie and passes it through StringCipher.Decrypt. A
    /// missing cookie or a decrypt error returns "" rather than null.
    /// </summary>
    private string getCookieValue(string cookiename, string val)
    {
        string to = "";
        try
        {
            HttpCookie cookie = Request.Cookies[cookiename];
            if (cookie != null)
            {
                to = StringCipher.Decrypt(cookie[val], "CookieKeyPlaceholder");
            }
        }
        catch
        {
            to = "";
        }
        return to;
    }

    /// <summary>
    /// Loads principals with a display name from the mgc database into UsersUri. A row whose URI is
    /// null throws in GetString and is skipped by the inner catch, while a connection failure is
    /// shown as a browser alert.
    /// </summary>
    private void getUsers()
    {
        UsersUri.Clear();
        RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
        using (SqlConnection con = new SqlConnection(RGConfigString))
        {
            try
            {
                con.Open();

                SqlCommand cmd = new SqlCommand();
                cmd.Connection = con;
                cmd.CommandText = "select prinUri, prinDisplayName from tblPrincipal where prinDisplayName is not null";
                SqlDataReader dr = null;

                dr = cmd.ExecuteReader();

                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        try
                        {
                            UsersUri.Add(dr.GetString(0) + "^" + dr.GetString(1));
                        }
                        catch
                        { }
                    }
                }                

                con.Close();

            }
            catch (Exception ex)
            {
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
    /// Linear, case-insensitive lookup. The "^" appended to the uri stops "sip:ann@x" from matching
    /// "sip:anna@x". Split keeps only the text up to the next '^', and an unmatched uri returns
    /// "Name NA".
    /// </summary>
    private string getUserName(string uri)
    {
        string name = "Name NA";
        foreach(string u in UsersUri)
        {
            try
            {
                if (u.ToUpper().StartsWith(uri.ToUpper() + "^"))
                {
                    return u.Split('^')[1];
                }
            }catch{}
        }

        return name;
    }

    /// <summary>
    /// Builds "drop table " plus the given name and runs it against the CDR database.
    /// </summary>
    private void dropTable(string name)
    {
        using (SqlConnection con = new SqlConnection(CDRString))
        {
            try
            {
                con.Open();

                SqlCommand cmd = new SqlCommand();
                cmd.Connection = con;
                cmd.CommandText = "drop table " + name;

                cmd.ExecuteNonQuery();

                con.Close();

            }
            catch
            {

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

    private void getTempTable()
    {

        using (SqlConnection con = new SqlConnection(CDRString))
        {
            try
            {
                con.Open();

                SqlCommand cmd = new SqlCommand();
                cmd.Connection = con;
                string query2 = query;
                query2 = query2.Replace("#Temp", tname);

                Response.Write(query2 + "\r\n");

                cmd.CommandText = query2;


                cmd.ExecuteNonQuery();
               
                con.Close();

            }
            catch (Exception ex)
            {
                Response.Write(ex.Message);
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
    /// Counts ratings 1 to 5 for the pie chart and the five percentage labels. Because the temp
    /// table belongs to this connection, it is recreated here first.
    /// </summary>
    private void getRatingStars()
    {

        using (SqlConnection con = new SqlConnection(QOEString))
        {
            string val = "";
            double cnt = 0;
            int ex = 0;
            int g = 0;
            int fr = 0;
            int po = 0;
            int rd = 0;
            int total = 0;
            try
            {
                con.Open();

                SqlCommand cmd = new SqlCommand();
                cmd.Connection = con;

                string query2 = query;
                query2 = query2.Replace("#Temp", tname);

                cmd.CommandText = query2;

                cmd.ExecuteNonQuery();

                // Integer division on the row count, e.g. 12 token rows for a rating give 2. Order
                // by count only affects the slice order.
                cmd.CommandText = "select Rating, count(*)/5 as cnt from " + tname + " group by Rating order by count(*) desc";

                SqlDataReader dr = null;

                dr = cmd.ExecuteReader();
                
                while (dr.Read())
                {
                    try
                    {
                        cnt = Convert.ToDouble(dr.GetInt32(1));
                        // total includes every row read, so the percentages are shares of all
                        // counted ratings.
                        total += Convert.ToInt32(cnt);
                        // val names the rating for the chart: 5 Excellent, 4 Good, 3 Fair, 2 Poor,
                        // 1 Really Bad.
                        if (dr.GetInt32(0).ToString() == "5")
                        {
                            ex += Convert.ToInt32(cnt);
                            val = "Excellent";
                        }

                        if (dr.GetInt32(0).ToString() == "4")
                        {
                            g += Convert.ToInt32(cnt);
                            val = "Good";
                        }

                        if (dr.GetInt32(0).ToString() == "3")
                        {
                            fr += Convert.ToInt32(cnt);
                            val = "Fair";
                        }

                        if (dr.GetInt32(0).ToString() == "2")
                        {
                            po += Convert.ToInt32(cnt);
                            val = "Poor";
                        }

                        if (dr.GetInt32(0).ToString() == "1")
                        {
                            rd += Convert.ToInt32(cnt);
                            val = "Really Bad";
                        }

                        _GraphRating.Add(new GraphClass(val, cnt, false));                    

                        
                    }catch{}
                }
                // Skipped when no rows were read, which also avoids dividing by zero. Integer
                // percentages truncate, e.g. 3 of 7 gives 300/7 = 42, so the five labels can sum
                // to less than 100.
                if (total > 0)
                {
                    int ex2 = (100 * ex) / total;
                    Label10.Text = ex2.ToString() + "%";

                    int g2 = (100 * g) / total;
                    Label12.Text = g2.ToString() + "%";

                    int fr2 = (100 * fr) / total;
                    Label14.Text = fr2.ToString() + "%";

                    int po2 = (100 * po) / total;
                    Label16.Text = po2.ToString() + "%";

                    int rd2 = (100 * rd) / total;
                    Label18.Text = rd2.ToString() + "%";
                }
                con.Close();

            }
            catch (Exception err)
            {
                Response.Write(err.Message);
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
    /// Emits a script label that raises a browser alert. JavaScriptStringEncode escapes quotes and
    /// backslashes so the message stays inside the alert's string literal. The label is appended to
    /// the page's control tree and renders at its end.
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
    /// Fills the grid with the 20 callers whose average rating is lowest, lowest first, named
    /// through getUserName.
    /// </summary>
    private void getWorstGrid()
    {

        using (SqlConnection con = new SqlConnection(QOEString))
        {
            List<GridClass> gdata = new List<GridClass>();
            try
            {
                con.Open();

                SqlCommand cmd = new SqlCommand();
                cmd.Connection = con;

                string query2 = query;
                query2 = query2.Replace("#Temp", tname);

                cmd.CommandText = query2;

                cmd.ExecuteNonQuery();

                // The cast to decimal keeps fractions, e.g. ratings 4 and 5 average 4.5 instead of
                // integer 4. The average is taken over token rows, so a feedback with more tokens
                // weighs more.
                cmd.CommandText = "select top 20 Caller, avg(Cast(Rating as decimal)) as Rate from " + tname + " group by Caller order by avg(Cast(Rating as decimal))";

                SqlDataReader dr = null;

                dr = cmd.ExecuteReader();

                while (dr.Read())
                {
                    try
                    {
                        gdata.Add(new GridClass(getUserName(dr.GetString(0)), Convert.ToDouble(dr.GetDecimal(1))));

                    }
                    catch { }
                }

                RadGrid1.DataSource = gdata;
                RadGrid1.DataBind();

                con.Close();

            }
            catch (Exception ex)
            {
                Response.Write(ex.Message);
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
    /// One line-chart point per distinct time and rating pair, in time order.
    /// </summary>
    private void getRatingTime()
    {

        using (SqlConnection con = new SqlConnection(QOEString))
        {
            string val = "";
            double cnt = 0;

            try
            {
                con.Open();

                SqlCommand cmd = new SqlCommand();
                cmd.Connection = con;

                string query2 = query;
                query2 = query2.Replace("#Temp", tname);

                cmd.CommandText = query2;

                cmd.ExecuteNonQuery();

                cmd.CommandText = "select distinct ConferenceDateTime, Rating from " + tname + " order by ConferenceDateTime";

                SqlDataReader dr = null;

                dr = cmd.ExecuteReader();

                while (dr.Read())
                {
                    try
                    {
                        cnt = Convert.ToDouble(dr.GetInt32(1));
                        // GetDateTime returns an Unspecified kind, which ToLocalTime treats as
                        // UTC, so the value is shifted by the server's offset. The label follows
                        // the server culture's date format.
                        val = dr.GetDateTime(0).ToLocalTime().ToString();

                        _GraphTime.Add(new GraphClass(val, cnt, false));

                    }
                    catch { }
                }

                con.Close();
            }
            catch (Exception ex)
            {
                Response.Write(ex.Message);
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
    /// Average rating per calendar month for the monthly chart.
    /// </summary>
    private void getRatingMonthly()
    {

        using (SqlConnection con = new SqlConnection(QOEString))
        {
            string val = "";
            double cnt = 0;
            try
            {
                con.Open();

                SqlCommand cmd = new SqlCommand();
                cmd.Connection = con;

                string query2 = query;
                query2 = query2.Replace("#Temp", tname);

                cmd.CommandText = query2;

                cmd.ExecuteNonQuery();

                // Ordering happens in SQL on the numeric year and month, so the chart is
                // chronological even though labels such as "2023-10" would sort before "2023-9" as
                // text.
                cmd.CommandText = "select year(ConferenceDateTime), month(ConferenceDateTime), avg(Cast(Rating as decimal)) as Rate from " + tname + " group by year(ConferenceDateTime), month(ConferenceDateTime) order by year(ConferenceDateTime), month(ConferenceDateTime)";

                SqlDataReader dr = null;

                dr = cmd.ExecuteReader();

                while (dr.Read())
                {
                    try
                    {
                        cnt = Convert.ToDouble(dr.GetDecimal(2));
                        // Month is not zero-padded, e.g. year 2023 and month 7 give "2023-7".
                        val = dr.GetInt32(0).ToString() + "-" + dr.GetInt32(1).ToString();

                        _GraphMonth.Add(new GraphClass(val, cnt, false));

                    }
                    catch { }
                }

                con.Close();

            }
            catch (Exception ex)
            {
                Response.Write(ex.Message);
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
    /// Counts, for each issue token flagged with value 1, how many rows carry it, most frequent
    /// first.
    /// </summary>
    private void getRatingIssue()
    {

        using (SqlConnection con = new SqlConnection(QOEString))
        {

            string val = "";
            double cnt = 0;
            try
            {
                con.Open();

                SqlCommand cmd = new SqlCommand();
                cmd.Connection = con;

                string query2 = query;
                query2 = query2.Replace("#Temp", tname);

                cmd.CommandText = query2;

                cmd.ExecuteNonQuery();


                cmd.CommandText = "select  TokenDescription, count(*) as Cnt from " + tname + " where TokenValue=1 group by TokenDescription order by count(*) desc";

                SqlDataReader dr = null;

                dr = cmd.ExecuteReader();

                while (dr.Read())
                {
                    try
                    {
                        cnt = Convert.ToDouble(dr.GetInt32(1));
                        val = dr.GetString(0);

                        _GraphIssue.Add(new GraphClass(val, cnt, false));

                    }
                    catch { }
                }

                con.Close();

            }
            catch (Exception ex)
            {
                Response.Write(ex.Message);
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
    /// Chart point: Name is the category label and Val the value. Every call in this page passes
    /// false for IsExploded.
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
    /// Grid row: caller name and average rating, plus a RadRating control whose Value is set to
    /// that average when the row is built.
    /// </summary>
    public class GridClass
    {
        private string _name;
        private double _val;
        private RadRating _rating;

        public GridClass(string name, double val)
        {
            RadRating r = new RadRating();
            r.Value = Convert.ToDecimal(val);
            _name = name;
            _val = val;
            _rating = r;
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

    #endregion

   
}
