/*
 * Builds a date-range report of the top 20 Workflows entries, ranked once by call count and once
 * by total minutes, and shows each ranking in a grid and a chart. Page_Load checks the license
 * cookie, builds connection strings from cookie values, and loads Workflows URIs and names into
 * RGUri. It then runs getdata and getdata2 against the CDR catalog, keeping only rows whose user
 * URI matches an RGUri entry. getgraph copies each grid list into its chart list, and binding
 * comes last because the controls hold the same list objects that these methods fill.
 */
using Telerik.Web.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;

public partial class RP_QueueTop20_Range : System.Web.UI.Page
{
    /// <summary>
    /// Connection strings set in Page_Load from settings-cookie values through makeDBConnString;
    /// they remain empty if the cookie is missing or the builder throws.
    /// </summary>
    string RGDyncString = "";
    /// <summary>
    /// Set to the mgc catalog in Page_Load, then replaced with the rgsconfig catalog by
    /// getWorkflows, and set back to mgc by getUsers.
    /// </summary>
    string RGConfigString = "";
    string CDRString = "";
    /// <summary>
    /// One chart point holding a label, a value and an exploded flag; getgraph creates every point
    /// with the flag set to false.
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
    /// One grid row: the name found for a matching URI and its ranked value, which is a call count
    /// in _data and minutes in _data2.
    /// </summary>
    public class DataClass
    {
        private string _name;
        private double _val;
        public DataClass(string name, double val)
        {
            _name = name;
            _val = val;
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
    }
    /// <summary>
    /// _chatsGraph and _data hold the call-count ranking, and _chatsGraph2 and _data2 hold the
    /// minutes ranking; these instances are the controls' data sources, so they are filled in place
    /// and never replaced.
    /// </summary>
    private List<GraphClass> _chatsGraph = new List<GraphClass>();
    private List<DataClass> _data = new List<DataClass>();
    private List<GraphClass> _chatsGraph2 = new List<GraphClass>();
    private List<DataClass> _data2 = new List<DataClass>();

    /// <summary>
    /// Entries take the form "uri^name". getWorkflows fills RGUri and getUsers fills UsersUri, and
    /// isRG, getRGName and getUserName search them by prefix.
    /// </summary>
    private List<string> RGUri = new List<string>();
    private List<string> UsersUri = new List<string>();
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            //BOCLicenseSettings cookies check and redirect if not found
            HttpCookie myCookie = Request.Cookies["BOCLicenseSettings"];
            if (myCookie == null)
            {
                Response.Redirect("Settings.aspx");
            }
            else
            {

                // A redirect needs all three conditions: expires is non-empty, it parses to a time
                // already past, and good equals "False"; a past date with any other good value
                // lets the page load, and an empty expires stops the check before DateTime.Parse.
                if ((!string.IsNullOrEmpty(DR.StringCipher.Decrypt(myCookie["expires"], "CookieKeyPlaceholder"))) && (DateTime.Parse(DR.StringCipher.Decrypt(myCookie["expires"], "CookieKeyPlaceholder")) < DateTime.Now) && (DR.StringCipher.Decrypt(myCookie["good"], "CookieKeyPlaceholder") == "False"))
                {
                    Response.Redirect("Expired.aspx");
                }

            }
        }
        catch { }


        try
        {
            RGDyncString = makeDBConnString("BOCRGSSettings", "rgsdyn");
            RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
            CDRString = makeDBConnString("BOCCDRSettings", "lcsCDR");

            // getCookieValue returns an empty string when the cookie is missing, so minor grid
            // lines are hidden only when the stored value is exactly "0"; otherwise they keep
            // their markup setting.
            string minGrid = "0";
            //Get rad chart minor griid display
            minGrid = getCookieValue("BOCThresholds", "minorgrid");
            if (minGrid == "0")
            {
                RadHtmlChart1.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart2.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart1.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart2.PlotArea.YAxis.MinorGridLines.Visible = false;
            }
        }
        catch { }


        // The lists are still empty here, but getdata, getdata2 and getgraph fill these same
        // objects before DataBind runs below.
        RadHtmlChart1.DataSource = _chatsGraph;
        RadGrid1.DataSource = _data;
        RadHtmlChart2.DataSource = _chatsGraph2;
        RadGrid2.DataSource = _data2;
        //if this is first time load then set date time picker to defalt values
        if (!this.Page.IsPostBack)
        {
            // On first load the range runs from today's midnight to tomorrow's midnight, covering
            // the current day; postbacks keep the dates the user picked.
            RadDatePicker1.SelectedDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            RadDatePicker2.SelectedDate = DateTime.Today.AddDays(1);
        }
        try
        {
            // Must run before getdata and getdata2 because isRG and getRGName search RGUri; if
            // RGUri stays empty, isRG is false for every row and both grids come out empty.
            getWorkflows();
        }
        catch { }
        getdata();
        RadGrid1.DataBind();
        getdata2();
        RadGrid2.DataBind();
        // getgraph copies _data and _data2, so it has to follow both queries.
        getgraph();
        RadHtmlChart1.DataBind();
        RadHtmlChart2.DataBind();
    }
    // build the database connection strings
    private string makeDBConnString(string cookieName, string dbname)
    {
        string strConn = "";
        try
        {
            // Server, user and password come from the named cookie, and a 7-second ConnectTimeout
            // limits how long each Open waits. The ?? guards keep a null from getCookieValue out
            // of the builder's setters, and any builder error makes the method return an empty
            // string.
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.InitialCatalog = dbname ?? "";
            builder.DataSource = getCookieValue(cookieName, "server") ?? "";
            builder.ConnectTimeout = 7;
            builder.UserID = getCookieValue(cookieName, "user") ?? "";
            builder.Password = getCookieValue(cookieName, "password") ?? "";
            strConn = builder.ConnectionString;
        }
        catch { }
        return strConn;
    }
    /// <summary>
    /// Returns the named value of the named cookie after passing it through
    /// DR.StringCipher.Decrypt; returns an empty string when the cookie is absent or that call
    /// throws.
    /// </summary>
    private string getCookieValue(string cookiename, string val)
    {
        string returnval = "";
        try
        {
            HttpCookie myCookie = Request.Cookies[cookiename];
            if (myCookie != null)
            {
                returnval = DR.StringCipher.Decrypt(myCookie[val], "CookieKeyPlaceholder");
            }
        }
        catch
        {
            returnval = "";
        }
        return returnval;
    }

    /// <summary>
    /// Fills _data with up to 20 rows ranked by call count. The inner query counts sessions and
    /// sums their seconds per user, once joining on User2Id and once on User1Id. The outer query
    /// adds the two halves for each UserUri, and SessionEndTime must fall strictly between the two
    /// picked dates.
    /// </summary>
    private void getdata()
    {

        SqlConnection conn = new SqlConnection(CDRString);

        try
        {
            conn.Open();
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            // totalMinutes uses integer division, so a user with 150 summed seconds gets 2
            // minutes.
            cmd.CommandText = "select sum(numberOfCalls) as numberOfCalls, sum(totalSeconds) / 60 as totalMinutes, UserUri from (select count(1) as numberOfCalls, sum(datediff(second, InviteTime, SessionEndTime)) as totalSeconds, u.UserUri from SessionDetails s " +
                "inner join Users u on s.User2Id = u.UserId " +
                "where s.MediaTypes in (16, 32, 48) and SessionEndTime > @startDate and SessionEndTime < @endDate " +
                "group by u.UserUri " +
                "union " +
                "select count(1) as numberOfCalls, sum(datediff(second, InviteTime, SessionEndTime)) as totalSeconds, u.UserUri from SessionDetails s " +
                "inner join Users u on s.User1Id = u.UserId " +
                "where s.MediaTypes in (16, 32, 48) and SessionEndTime > @startDate and SessionEndTime < @endDate " +
                "group by u.UserUri) tbl0 " +
                "group by UserUri " +
                "order by numberOfCalls desc";
            // SelectedDate is nullable; when no date is picked, the boxed value is null, and the
            // ?? sends DBNull to SQL instead.
            cmd.Parameters.AddWithValue("@startDate", (object)RadDatePicker1.SelectedDate ?? DBNull.Value);
            cmd.Parameters.AddWithValue("@endDate", (object)RadDatePicker2.SelectedDate ?? DBNull.Value);
            SqlDataReader dr = null;
            // Execute the command
            dr = cmd.ExecuteReader();

            // Process results
            if (dr.HasRows)
            {
                while (dr.Read())
                {

                    // The cap counts only kept rows, so the reader can go past 20 rows when some
                    // URIs match no Workflows entry. Rows arrive in descending numberOfCalls
                    // order, so the first 20 matches are the top 20.
                    if (_data.Count == 20)
                    {
                        break;
                    }

                    //add only rg
                    try
                    {
                        // UserUri is prefixed with "sip:" so it can be compared with the
                        // PrimaryUri values in RGUri; a row that throws here is reported through
                        // MessageBox and the loop continues.
                        if (isRG( "sip:" +dr.GetString(2)) )
                        {
                            // Column 0 is numberOfCalls, converted to double for DataClass.
                            _data.Add(new DataClass(getRGName("sip:" + dr.GetString(2)), Convert.ToDouble(dr.GetInt32(0))));
                        }
                    }
                    catch (Exception dre)
                    {
                        MessageBox(dre.Message);
                    }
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
            conn = null;
        }

    }
    /// <summary>
    /// Runs the same query as getdata but orders by totalMinutes and then numberOfCalls. For
    /// example, two entries with 12 minutes each are ordered by their call counts.
    /// </summary>
    private void getdata2()
    {

        SqlConnection conn = new SqlConnection(CDRString);

        try
        {
            conn.Open();
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            cmd.CommandText = "select sum(numberOfCalls) as numberOfCalls, sum(totalSeconds) / 60 as totalMinutes, UserUri from (select count(1) as numberOfCalls, sum(datediff(second, InviteTime, SessionEndTime)) as totalSeconds, u.UserUri from SessionDetails s " +
                "inner join Users u on s.User2Id = u.UserId " +
                "where s.MediaTypes in (16, 32, 48) and SessionEndTime > @startDate and SessionEndTime < @endDate " +
                "group by u.UserUri " +
                "union " +
                "select count(1) as numberOfCalls, sum(datediff(second, InviteTime, SessionEndTime)) as totalSeconds, u.UserUri from SessionDetails s " +
                "inner join Users u on s.User1Id = u.UserId " +
                "where s.MediaTypes in (16, 32, 48) and SessionEndTime > @startDate and SessionEndTime < @endDate " +
                "group by u.UserUri) tbl0 " +
                "group by UserUri " +
                "order by totalMinutes desc, numberOfCalls desc";
            cmd.Parameters.AddWithValue("@startDate", (object)RadDatePicker1.SelectedDate ?? DBNull.Value);
            cmd.Parameters.AddWithValue("@endDate", (object)RadDatePicker2.SelectedDate ?? DBNull.Value);
            SqlDataReader dr = null;
            // Execute the command
            dr = cmd.ExecuteReader();

            // Process results
            if (dr.HasRows)
            {
                while (dr.Read())
                {

                    if (_data2.Count == 20)
                    {
                        break;
                    }

                    //add only rg
                    try
                    {
                        if (isRG("sip:" + dr.GetString(2)))
                        {
                            // Column 1 is totalMinutes, so this list ranks and shows minutes
                            // instead of calls.
                            _data2.Add(new DataClass(getRGName("sip:" + dr.GetString(2)), Convert.ToDouble(dr.GetInt32(1))));
                        }
                    }
                    catch (Exception dre)
                    {
                        MessageBox(dre.Message);
                    }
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
            conn = null;
        }

    }
    /// <summary>
    /// Rebuilds both chart lists from the grid lists in the same order; clearing them first stops
    /// repeated calls from duplicating points.
    /// </summary>
    private void getgraph()
    {
        _chatsGraph.Clear();
        foreach (DataClass dp in _data)
        {
            _chatsGraph.Add(new GraphClass(dp.Name ,dp.Val, false));
        }

        _chatsGraph2.Clear();
        foreach (DataClass dp in _data2)
        {
            _chatsGraph2.Add(new GraphClass(dp.Name, dp.Val, false));
        }
    }
    /// <summary>
    /// Shows msg in a browser alert by adding a Label whose text is a script block.
    /// JavaScriptStringEncode escapes quotes and line breaks, so a message such as it's down cannot
    /// end the alert string early.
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
    /// Loads PrimaryUri and Name from the Workflows table in the rgsconfig catalog into RGUri as
    /// "PrimaryUri^Name"; GetString throws on a row with a null column, and that row is skipped.
    /// </summary>
    private void getWorkflows()
    {
        RGUri.Clear();
        RGConfigString = makeDBConnString("BOCRGSSettings", "rgsconfig");
        SqlConnection conn = new SqlConnection(RGConfigString);

        try
        {
            conn.Open();
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            cmd.CommandText = "select PrimaryUri, Name from Workflows";
            SqlDataReader dr = null;
            // Execute the command
            dr = cmd.ExecuteReader();

            // Process results
            if (dr.HasRows)
            {
                while (dr.Read())
                {
                    try { RGUri.Add(dr.GetString(0) + "^" + dr.GetString(1)); }
                    catch { }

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
            conn = null;
        }


    }
    /// <summary>
    /// Loads principal URIs and display names from tblPrincipal in the mgc catalog into UsersUri,
    /// using the same "uri^name" form for getUserName to search.
    /// </summary>
    private void getUsers()
    {
        UsersUri.Clear();
        RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
        SqlConnection conn = new SqlConnection(RGConfigString);

        try
        {
            conn.Open();
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            cmd.CommandText = "select prinUri, prinDisplayName from tblPrincipal where prinDisplayName is not null";
            SqlDataReader dr = null;
            // Execute the command
            dr = cmd.ExecuteReader();

            // Process results
            if (dr.HasRows)
            {
                while (dr.Read())
                {
                    try { UsersUri.Add(dr.GetString(0) + "^" + dr.GetString(1)); }
                    catch { }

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
            conn = null;
        }


    }
    /// <summary>
    /// Returns the text after the first caret in the first UsersUri entry that starts with uri plus
    /// a caret, or "Name NA" when no entry does.
    /// </summary>
    private string getUserName(string uri)
    {
        string name = "Name NA";
        foreach (string str in UsersUri)
        {
            try
            {
                if (str.StartsWith(uri + "^"))
                {
                    return str.Split('^')[1];
                }
            }
            catch { }

        }
        return name;
    }
    /// <summary>
    /// Adding the caret makes the match exact: for uri "sip:a@x", the entry "sip:a@x^Sales" yields
    /// Sales, but "sip:a@xy^Other" does not match. Split('^')[1] returns the text between the first
    /// and second caret.
    /// </summary>
    private string getRGName(string uri)
    {
        string name = "Name NA";
        foreach (string str in RGUri)
        {
            try
            {
                if (str.StartsWith(uri + "^"))
                {
                    return str.Split('^')[1];
                }
            }
            catch { }

        }
        return name;
    }
    /// <summary>
    /// Uses the same prefix test as getRGName, returns true at the first match, and returns false
    /// when RGUri is empty.
    /// </summary>
    private bool isRG(string uri)
    {
        bool found = false;
        foreach (string str in RGUri)
        {
            try
            {
                if (str.StartsWith(uri + "^"))
                {
                    found = true;
                    break;
                }
            }
            catch { }

        }
        return found;
    }
}
