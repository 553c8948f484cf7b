/*
 * Builds a report of two top-20 rankings of workflow URIs taken from the lcsCDR database: one
 * ranked by number of calls, one by total minutes. Each ranking is shown in a grid and a chart.
 * Page_Load builds connection strings from cookie settings and loads every workflow URI and name
 * into RGUri. It then fills _data and _data2, keeping only rows whose URI is found in RGUri, and
 * getgraph copies both lists into the chart lists. The controls are handed these list instances
 * before they are filled, so filling must finish before DataBind. Failures are either swallowed or
 * reported through MessageBox as a browser alert.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Text;


public partial class RP_QueueTop20 : System.Web.UI.Page
{

    /// <summary>
    /// Chart point with a label, a value and an exploded flag; getgraph always passes false for the
    /// flag.
    /// </summary>
    public class GraphClass //collection for chart
    {
        private string _name;
        private double _val;
        private bool _isExploded;
        public GraphClass(string name, double val, bool isExploded) //class constructor
        {
            this._name = name;
            this._val = val;
            this._isExploded = isExploded;
        }
        public string Name
        {
            get { return this._name; }
            set { this._name = value; }
        }
        public double Val
        {
            get { return this._val; }
            set { this._val = value; }
        }
        public bool IsExploded
        {
            get { return this._isExploded; }
            set { this._isExploded = value; }
        }
    }
    /// <summary>
    /// Chart source for RadHtmlChart1; getgraph rebuilds it from _data.
    /// </summary>
    List<GraphClass> _chatsGraph = new List<GraphClass>();

    /// <summary>
    /// Grid row holding a workflow name and either a call count or a minute total.
    /// </summary>
    public class DataClass //collection for chart
    {
        private string _name;
        private double _val;
        public DataClass(string name, double val) //class constructor
        {
            this._name = name;
            this._val = val;
        }
        public string Name
        {
            get { return this._name; }
            set { this._name = value; }
        }
        public double Val
        {
            get { return this._val; }
            set { this._val = value; }
        }
    }
    /// <summary>
    /// Calls ranking, filled by getdata and bound to RadGrid1; it never holds more than 20 entries.
    /// </summary>
    List<DataClass> _data = new List<DataClass>();

    /// <summary>
    /// Minutes ranking: _data2 is filled by getdata2 for RadGrid2, and _chatsGraph2 is its chart
    /// copy for RadHtmlChart2.
    /// </summary>
    List<GraphClass> _chatsGraph2 = new List<GraphClass>();
    List<DataClass> _data2 = new List<DataClass>();

    /// <summary>
    /// Connection strings built in Page_Load; getWorkflows and getUsers overwrite RGConfigString
    /// with their own database before connecting.
    /// </summary>
    private string RGDyncString = "";
    private string RGConfigString = "";
    private string CDRString = "";
    /// <summary>
    /// Each entry is "uri^name", as joined by getWorkflows (RGUri) or getUsers (UsersUri).
    /// </summary>
    private List<string> RGUri = new List<string>();
    private List<string> UsersUri = new List<string>();


    /// <summary>
    /// Typed view of the request's profile, cast to DefaultProfile.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
    }


    protected HttpApplication ApplicationInstance
    {
        get { return this.Context.ApplicationInstance; }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // If the settings cookie is missing, each part comes back as "", so the later Open
            // calls fail and report through MessageBox.
            RGDyncString = makeDBConnString("BOCRGSSettings", "rgsdyn");
            RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
            CDRString = makeDBConnString("BOCCDRSettings", "lcsCDR");


            string gridstyle = "0";
            // getCookieValue returns "" for a missing cookie, so minor grid lines are hidden only
            // when the cookie holds exactly "0"; otherwise they keep their markup settings.
            gridstyle = getCookieValue("BOCThresholds", "minorgrid");
            if (gridstyle == "0")//normal gr1
            {
                RadHtmlChart1.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart2.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart1.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart2.PlotArea.YAxis.MinorGridLines.Visible = false;
            }
        }
        catch
        {

        }

        // The same list objects are filled further down, so these assignments already point at the
        // data that DataBind will use.
        this.RadHtmlChart1.DataSource = _chatsGraph;
        this.RadGrid1.DataSource = _data;

        this.RadHtmlChart2.DataSource = _chatsGraph2;
        this.RadGrid2.DataSource = _data2;


        try
        {
            // Must run before getdata and getdata2, which filter on RGUri. If it fails, RGUri
            // stays empty, isRG is false for every row, and both grids bind empty.
            getWorkflows();
        }
        catch
        {

        }

        getdata();
        this.RadGrid1.DataBind();
        getdata2();
        this.RadGrid2.DataBind();
        // Runs after both data methods because it copies _data and _data2 into the chart lists.
        getgraph();
        this.RadHtmlChart1.DataBind();
        this.RadHtmlChart2.DataBind();
        
    }//page_load

    /// <summary>
    /// Combines the server, user and password subkeys of the named cookie with the given catalog
    /// and a 7 second connect timeout. Returns "" if building the string throws.
    /// </summary>
    private string makeDBConnString(string cookieName, string dbname)
    {
        string conn = "";
        try
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.InitialCatalog = dbname;
            builder.DataSource = getCookieValue(cookieName, "server");
            builder.ConnectTimeout = 7;
            builder.UserID = getCookieValue(cookieName, "user");
            builder.Password = getCookieValue(cookieName, "password");
            conn = builder.ConnectionString;
        }
        catch
        {
        }

        return conn;

    }//makeDBConnString

    /// <summary>
    /// Reads one subkey of a request cookie and passes it through DR.StringCipher.Decrypt. Returns
    /// "" when the cookie is absent or any step throws.
    /// </summary>
    private string getCookieValue(string cookiename, string val)
    {
        string value = "";
        try
        {
            HttpCookie _cookie = Request.Cookies[cookiename];
            if (_cookie != null)
            {
                value = DR.StringCipher.Decrypt(_cookie[val], "CookieKeyPlaceholder");


            }
        }
        catch
        {
            value = "";
        }
        return value;
    }//get cookie value

    /// <summary>
    /// Fills _data with up to 20 workflows ranked by call count; only rows whose URI matches RGUri
    /// are kept.
    /// </summary>
    private void getdata()
    {
        SqlConnection con = new SqlConnection(CDRString);
        try
        {

            con.Open();
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = con;
            // Counts and durations are summed for a user on either side of a session (User2Id and
            // User1Id), then merged per UserUri. Integer division truncates minutes, e.g. 125
            // seconds gives 2.
            cmd.CommandText = "select sum(numberOfCalls) as numberOfCalls, sum(totalSeconds) / 60 as totalMinutes, UserUri " +
                                "from (select count(1) as numberOfCalls, sum(datediff(second, InviteTime, SessionEndTime)) as totalSeconds, u.UserUri " +
                                "from SessionDetails s inner join Users u on s.User2Id = u.UserId " +
                                "where s.MediaTypes in (16, 32, 48) group by u.UserUri " +
                                "union select count(1) as numberOfCalls, sum(datediff(second, InviteTime, SessionEndTime)) as totalSeconds, u.UserUri " +
                                ""+
                                "from SessionDetails s inner join Users u on s.User1Id = u.UserId " +
                                "where s.MediaTypes in (16, 32, 48) group by u.UserUri) tbl0 group by UserUri " +
                                "order by numberOfCalls desc";
            


            SqlDataReader dr = null;
            dr = cmd.ExecuteReader();


            if (dr.HasRows)
            {
                while (dr.Read())
                {
                    // The limit counts only added workflows, so non-workflow rows are skipped
                    // without using up one of the 20 places.
                    if (_data.Count == 20)
                    {
                        break;
                    }

                    try
                    {
                        // The CDR URIs are stored without the "sip:" prefix, so it is added before
                        // comparing with PrimaryUri values in RGUri.
                        if (isRG("sip:" + dr.GetString(2)) == true)
                        {
                            // Column 0 is numberOfCalls. A failure on one row raises an alert and
                            // the loop goes on to the next row.
                            _data.Add(new DataClass(getRGName("sip:" + dr.GetString(2)), Convert.ToDouble(dr.GetInt32(0))));
                        }


                    }
                    catch (Exception ex)
                    {
                        MessageBox(ex.Message);
                    }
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


    }//get data

    /// <summary>
    /// Same query and filter as getdata, but ordered by totalMinutes, with call count breaking
    /// ties, and it keeps column 1.
    /// </summary>
    private void getdata2()
    {
        SqlConnection con = new SqlConnection(CDRString);
        try
        {

            con.Open();
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = con;
            cmd.CommandText = "select sum(numberOfCalls) as numberOfCalls, sum(totalSeconds) / 60 as totalMinutes, UserUri " +
                                "from (select count(1) as numberOfCalls, sum(datediff(second, InviteTime, SessionEndTime)) as totalSeconds, u.UserUri " +
                                "from SessionDetails s inner join Users u on s.User2Id = u.UserId " +
                                "where s.MediaTypes in (16, 32, 48) group by u.UserUri " +
                                "union select count(1) as numberOfCalls, sum(datediff(second, InviteTime, SessionEndTime)) as totalSeconds, u.UserUri " +
                                " " +
                                "from SessionDetails s inner join Users u on s.User1Id = u.UserId " +
                                "where s.MediaTypes in (16, 32, 48) group by u.UserUri) tbl0 group by UserUri " +
                                " " +
                                "order by totalMinutes desc, numberOfCalls desc";



            SqlDataReader dr = null;
            dr = cmd.ExecuteReader();


            if (dr.HasRows)
            {
                while (dr.Read())
                {
                    if (_data2.Count == 20)
                    {
                        break;
                    }

                    try
                    {
                        if (isRG("sip:" + dr.GetString(2)) == true)
                        {
                            // Column 1 is totalMinutes, already truncated to whole minutes by the
                            // query.
                            _data2.Add(new DataClass(getRGName("sip:" + dr.GetString(2)), Convert.ToDouble(dr.GetInt32(1))));
                        }


                    }
                    catch (Exception ex)
                    {
                        MessageBox(ex.Message);
                    }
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


    }//get data2

    /// <summary>
    /// Clears and rebuilds both chart lists so each chart point matches a grid row in the same
    /// order.
    /// </summary>
    private void getgraph()
    {
        _chatsGraph.Clear();


        foreach (DataClass dt in _data)
        {
            _chatsGraph.Add(new GraphClass(dt.Name, dt.Val, false));
        }


        _chatsGraph2.Clear();


        foreach (DataClass dt in _data2)
        {
            _chatsGraph2.Add(new GraphClass(dt.Name, dt.Val, false));
        }
    }//get graph

    /// <summary>
    /// Adds a Label whose text is a script block, which runs window.alert when the page renders;
    /// each call adds a separate alert.
    /// </summary>
    private void MessageBox(string msg)
    {


        try
        {
            Label lbl = new Label();
            lbl.Text = "<script language='javascript'>" + Environment.NewLine +
                        "window.alert('" + HttpUtility.JavaScriptStringEncode(msg) + "')</script>";
            this.Page.Controls.Add(lbl);
        }
        catch
        {

        }
    }//msg box

    /// <summary>
    /// Reloads RGUri from the Workflows table of the rgsconfig database, which isRG and getRGName
    /// search.
    /// </summary>
    private void getWorkflows()
    {
        RGUri.Clear();
        RGConfigString = makeDBConnString("BOCRGSSettings", "rgsconfig");
        SqlConnection con = new SqlConnection(RGConfigString);


        try
        {

            con.Open();
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = con;
            cmd.CommandText = "select PrimaryUri, Name from Workflows";



            SqlDataReader dr = null;
            dr = cmd.ExecuteReader();


            if (dr.HasRows)
            {
                while (dr.Read())
                {
                    try
                    {
                        // GetString throws on NULL columns, so a workflow with a null URI or name
                        // is silently left out.
                        RGUri.Add(dr.GetString(0) + "^" + dr.GetString(1));
                    }
                    catch
                    {

                    }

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
    }//get workflows

    /// <summary>
    /// Reloads UsersUri from tblPrincipal in the mgc database, skipping principals without a
    /// display name. getUserName searches this list.
    /// </summary>
    private void getUsers()
    {
        UsersUri.Clear();
        RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
        SqlConnection con = new SqlConnection(RGConfigString);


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
                    {

                    }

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
    }//get users

    /// <summary>
    /// Case-insensitive search of UsersUri. Returns the text between the first and second '^' of
    /// the first match, or "Name NA".
    /// </summary>
    private string getUserName(string uri)
    {
        string reqname = "Name NA";
        foreach (string p in UsersUri)
        {
            try
            {
                // The trailing "^" keeps a URI from matching a longer one that starts with it,
                // e.g. "sip:q1" does not match "sip:q10^Sales".
                if (p.ToUpper().StartsWith(uri.ToUpper() + "^"))
                {
                    return (p.Split(new char[] { '^' })[1]);
                }
            }
            catch { };
        }
        return reqname;
    }//get name from uri

    /// <summary>
    /// Case-sensitive search of RGUri that returns the name part, e.g. "sip:q1^Sales" gives
    /// "Sales", or "Name NA" when nothing matches. In getdata and getdata2 it is called only after
    /// isRG matched the same prefix.
    /// </summary>
    private string getRGName(string uri)
    {
        string reqname = "Name NA";
        foreach (string p in RGUri)
        {
            try
            {
                if (p.StartsWith(uri + "^"))
                {
                    return (p.Split(new char[] { '^' })[1]);
                }
            }
            catch { };
        }
        return reqname;
    }//get name from uri

    /// <summary>
    /// True when RGUri has an entry whose URI part equals uri exactly, using the same
    /// case-sensitive "^"-terminated prefix test as getRGName.
    /// </summary>
    private Boolean isRG(string uri)
    {
        Boolean returnval = false;
        foreach (string p in RGUri)
        {
            try
            {
                if (p.StartsWith(uri + "^"))
                {
                    returnval = true;
                    break;
                }
            }
            catch { };
        }
        return returnval;
    }//is response group uri






}
