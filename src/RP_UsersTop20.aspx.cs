/*
 * Ranks users from call detail records in two top-20 lists, one by number of calls and one by
 * total minutes, each shown in a grid and a chart. Page_Load builds connection strings from
 * encrypted cookie values and loads a lookup of user URIs and display names. It then runs the two
 * ranking queries into _data and _data2, and getgraph copies those into the chart lists. Rows
 * whose URI is not in the lookup are skipped, so each list holds at most 20 known users.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Data.SqlClient;
using DR;

#region // Telerik.Web.UI //
using Telerik.Web.UI;
using Telerik.Web.UI.HtmlChart;
using Telerik.Web.UI.HtmlChart.PlotArea;
#endregion


public partial class RP_UsersTop20 : System.Web.UI.Page
{
    /// <summary>
    /// Rebuilt from cookies on every load; each stays empty if building the string fails.
    /// </summary>
    private string RGDyncString = "";
    private string RGConfigString = "";
    private string CDRString = "";

    /// <summary>
    /// The first ranking, by call count; the chart list is refilled from the grid list by getgraph.
    /// </summary>
    private List<GraphClass> _chatsGraph = new List<GraphClass>();
    private List<DataClass> _data = new List<DataClass>();

    /// <summary>
    /// The second ranking, by total minutes, filled the same way as the first.
    /// </summary>
    private List<GraphClass> _chatsGraph2 = new List<GraphClass>();
    private List<DataClass> _data2 = new List<DataClass>();

    /// <summary>
    /// Entries have the form "uri^name" and are searched by prefix in the lookup helpers below.
    /// </summary>
    private List<string> RGUri = new List<string>();
    private List<string> UsersUri = new List<string>();
    //***************************************************************************************************************
    protected void Page_Load(object sender, EventArgs e)
    {
        ///******************************************************************************************
        try
        {
            this.RGDyncString = makeDBConnString("BOCRGSSettings", "rgsdyn");
            this.RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
            this.CDRString = makeDBConnString("BOCCDRSettings", "lcsCDR");
            string showMinorGrid = "0";
            // getCookieValue returns "" when the cookie is missing, so only an explicit "0" hides
            // the minor grid lines.
            showMinorGrid = getCookieValue("BOCThresholds", "minorgrid");
            if (showMinorGrid == "0") //we will not show minor grid lines
            {
                RadHtmlChart1.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart2.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart1.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart2.PlotArea.YAxis.MinorGridLines.Visible = false;
            }
        }
        catch
        { }
        //*******************************************************************************************
        
        
        RadHtmlChart1.DataSource = this._chatsGraph;

        // These lists are bound before they are filled; because the same instances are filled in
        // place later, the DataBind calls below see the rows.
        RadGrid1.DataSource = this._data;
        RadHtmlChart2.DataSource = this._chatsGraph2;

        RadGrid2.DataSource = this._data2;
        
        // getUsers must run before the queries, because isUser and getUserName read UsersUri; if
        // it fails the list stays empty and both rankings come out empty.
        try
        {
            getUsers();
        }
        catch { }


        // Each grid is bound after its own query, and getgraph runs after both because it copies
        // from _data and _data2.
        getdata();
        RadGrid1.DataBind();
        getdata2();
        RadGrid2.DataBind();
        getgraph();
        RadHtmlChart1.DataBind();
        RadHtmlChart2.DataBind();
    }

    //******* BUILD CONNECTION STRING ********************************************
    private string makeDBConnString(string cookieName, string dbname)
    {
        string constring = "";

        try
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            // The ?? guards keep a null value from reaching the builder setters.
            builder.InitialCatalog = dbname ?? "";
            builder.DataSource = getCookieValue(cookieName, "server") ?? "";
            builder.ConnectTimeout = 7;
            builder.UserID = getCookieValue(cookieName, "user") ?? "";
            builder.Password = getCookieValue(cookieName, "password") ?? "";
            // On failure "" is returned, so the later Open throws and the error reaches the user
            // through MessageBox.
            constring = builder.ConnectionString;
        }
        catch
        {
            
        }
        return constring;
    }

    private string getCookieValue(string cookiename, string val)
    {
        string cookievalue = "";
        try
        {
        // Reads subkey val of the named cookie and decrypts it with a fixed key; a missing cookie,
        // a missing subkey or a decrypt error all give "".
        HttpCookie _cookie = Request.Cookies[cookiename];
        if (_cookie != null)
        {
            cookievalue = StringCipher.Decrypt(_cookie[val], "CookieKeyPlaceholder");
        }
        }
        catch
        {
            cookievalue = "";
        }
        
        return cookievalue;
    }


    //********* get top users by number of calls *************************
    private void getdata()
    {
        SqlConnection objConn = new SqlConnection(this.CDRString);
        try
        {
            objConn.Open();

            SqlCommand objCmd = new SqlCommand();
            objCmd.Connection = objConn;

            // Counts each user's sessions separately as User1 and as User2, then sums both;
            // minutes are the summed seconds from InviteTime to SessionEndTime divided by 60 as
            // integers, e.g. 150 seconds gives 2. Rows are ordered by call count.
            objCmd.CommandText = "select sum(numberOfCalls) as numberOfCalls, sum(totalSeconds) / 60 as totalMinutes, UserUri from (select count(1) as numberOfCalls, sum(datediff(second, InviteTime, SessionEndTime)) as totalSeconds, u.UserUri from SessionDetails s inner join Users u on s.User2Id = u.UserId where s.MediaTypes in (16, 32, 48) group by u.UserUri union select count(1) as numberOfCalls, sum(datediff(second, InviteTime, SessionEndTime)) as totalSeconds, u.UserUri from SessionDetails s inner join Users u on s.User1Id = u.UserId where s.MediaTypes in (16, 32, 48) group by u.UserUri) tbl0 group by UserUri order by numberOfCalls desc" ;
            SqlDataReader objRs = null;
            objRs = objCmd.ExecuteReader();
            if (objRs.HasRows)
            {
                while (objRs.Read())
                {
                    // Only accepted rows count toward the limit of 20, so more rows may be read
                    // when some are skipped.
                    if (_data.Count == 20)
                    {
                        break;
                    }
                    try
                    {
                        // The CDR UserUri is prefixed with "sip:" to match the lookup entries;
                        // getUserName runs only after isUser succeeds, so it finds a name.
                        if (isUser("sip:" + objRs.GetString(2)))
                        {
                            // Column 0 is numberOfCalls; a row that throws, e.g. on a null URI,
                            // raises one alert and the loop continues.
                            _data.Add(new DataClass(getUserName("sip:" + objRs.GetString(2)), Convert.ToDouble( objRs.GetInt32(0))));
                        }
                    }
                    catch (Exception er1)
                    {
                        MessageBox(er1.Message);
                    }
                }
            }
            objConn.Close();
        }
        catch (Exception ex)
        {
            MessageBox(ex.Message);
        }
        finally
        {
            if (objConn != null)
                objConn.Dispose();
        }
          
    }
    //********* get top users by total minutes *************************
    private void getdata2()
    {
        SqlConnection objConn = new SqlConnection(this.CDRString);
        try
        {
            objConn.Open();

            SqlCommand objCmd = new SqlCommand();
            objCmd.Connection = objConn;

            // Same query ordered by total minutes, with ties broken by call count.
            objCmd.CommandText = "select sum(numberOfCalls) as numberOfCalls, sum(totalSeconds) / 60 as totalMinutes, UserUri from (select count(1) as numberOfCalls, sum(datediff(second, InviteTime, SessionEndTime)) as totalSeconds, u.UserUri from SessionDetails s inner join Users u on s.User2Id = u.UserId where s.MediaTypes in (16, 32, 48) group by u.UserUri union select count(1) as numberOfCalls, sum(datediff(second, InviteTime, SessionEndTime)) as totalSeconds, u.UserUri from SessionDetails s inner join Users u on s.User1Id = u.UserId where s.MediaTypes in (16, 32, 48) group by u.UserUri) tbl0 group by UserUri order by totalMinutes desc, numberOfCalls desc";
            SqlDataReader objRs = null;
            objRs = objCmd.ExecuteReader();
            if (objRs.HasRows)
            {
                while (objRs.Read())
                {
                    if (_data2.Count == 20)
                    {
                        break;
                    }
                    try
                    {
                        if (isUser("sip:" + objRs.GetString(2)))
                        {
                            // Column 1 is totalMinutes, the value this ranking shows.
                            _data2.Add(new DataClass(getUserName("sip:" + objRs.GetString(2)), Convert.ToDouble( objRs.GetInt32(1))));
                        }
                    }
                    catch (Exception er1)
                    {
                        MessageBox(er1.Message);
                    }
                }
            }
            objConn.Close();
        }
        catch (Exception ex)
        {
            MessageBox(ex.Message);
        }
        finally
        {
            if (objConn != null)
                objConn.Dispose();
        }

    }
    //******* get graph data for chart in grid *****************
    private void getgraph()
    {
        // Clearing first keeps the chart lists in the same order and size as the grid lists on
        // each call; IsExploded is always false here.
        _chatsGraph.Clear();
        foreach (DataClass d in _data)
        {
            _chatsGraph.Add(new GraphClass(d.Name, d.Val, false));
        }
        _chatsGraph2.Clear();
        foreach (DataClass d in _data2)
        {
            _chatsGraph2.Add(new GraphClass(d.Name, d.Val, false));
        }

    }




    //********* message box
    private void MessageBox(string msg)
    {
        try
        {
            Label lbl = new Label();
            // The message is JavaScript-string-encoded so quotes in exception text cannot end the
            // alert string; each call adds its own label, so several errors show several alerts.
            lbl.Text = "<script language='javascript'>" + Environment.NewLine + "window.alert('" + HttpUtility.JavaScriptStringEncode(msg) + "')</script>";
            Page.Controls.Add(lbl);
        }
        catch
        {

        }

    }
    //********* get workflows *************************
    private void getWorkflows()
    {
        // Fills RGUri with "PrimaryUri^Name" from Workflows for getRGName and isRG, and overwrites
        // RGConfigString with the rgsconfig connection.
        RGUri.Clear();

        RGConfigString = makeDBConnString("BOCRGSSettings", "rgsconfig");
        SqlConnection objConn = new SqlConnection(RGConfigString);
        try
        {
            objConn.Open();


            SqlCommand objCmd = new SqlCommand();
            objCmd.Connection = objConn;

            objCmd.CommandText = "select PrimaryUri, Name from Workflows";
            SqlDataReader objRs = null;
            objRs = objCmd.ExecuteReader();
            if (objRs.HasRows)
            {
                while (objRs.Read())
                {
                    try
                    {
                        // A null column makes GetString throw, and that row is dropped silently.
                        RGUri.Add(objRs.GetString(0) + "^" + objRs.GetString(1));
                    }
                    catch (Exception er1)
                    {
                        
                    }
                }
            }
            objConn.Close();
        }
        catch (Exception ex)
        {
            MessageBox(ex.Message);
        }
        finally
        {
            if (objConn != null)
                objConn.Dispose();
        }
    }

    //********* get users *************************
    private void getUsers()
    {
        UsersUri.Clear();

        // Overwrites RGConfigString with the mgc connection string that Page_Load also built.
        RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
        SqlConnection objConn = new SqlConnection(RGConfigString);
        try
        {
            objConn.Open();


            SqlCommand objCmd = new SqlCommand();
            objCmd.Connection = objConn;

            // Only principals with a display name are loaded, so all other users fail isUser and
            // are left out of the rankings.
            objCmd.CommandText = "select prinUri, prinDisplayName from tblPrincipal where prinDisplayName is not null";
            SqlDataReader objRs = null;
            objRs = objCmd.ExecuteReader();
            if (objRs.HasRows)
            {
                while (objRs.Read())
                {
                    try
                    {
                        UsersUri.Add(objRs.GetString(0) + "^" + objRs.GetString(1));
                    }
                    catch (Exception er1)
                    {

                    }
                }
            }
            objConn.Close();
        }
        catch (Exception ex)
        {
            MessageBox(ex.Message);
        }
        finally
        {
            if (objConn != null)
                objConn.Dispose();
        }

    }

    private string getUserName(string uri)
    {
        string returnName = "Name NA";
        foreach (string wf in UsersUri)
        {
            try
            {

                if (wf.StartsWith(uri + "^"))
                {
                    return wf.Split(Convert.ToChar("^"))[1];
                }
            }
            catch
            {
            }
        }
        return returnName;
    }
    /// <summary>
    /// Same prefix lookup as getUserName, run over the workflow list instead.
    /// </summary>
    private string getRGName(string uri)
    {
        string returnName = "Name NA";
        foreach (string wf in RGUri)
        {
            try
            {

                if (wf.StartsWith(uri + "^"))
                {
                    return wf.Split(Convert.ToChar("^"))[1];
                }
            }
            catch
            {
            }
        }
        return returnName;
    }
    /// <summary>
    /// Uses the same uri-plus-"^" prefix rule over RGUri and stops at the first match.
    /// </summary>
    private bool isRG(string uri)
    {
        bool t = false;
        foreach (string wf in RGUri)
        {
            try
            {
                if (wf.StartsWith(uri + "^"))
                {
                    t = true;
                    break;
                }
            }
            catch
            {
            }
        }
        return t;
    }
    /// <summary>
    /// Uses the same prefix rule over UsersUri; the ranking loops use it to decide which rows to
    /// keep.
    /// </summary>
    private bool isUser(string uri)
    {
        bool t = false;
        foreach (string wf in UsersUri)
        {
            try
            {
                if (wf.StartsWith(uri + "^"))
                {
                    t = true;
                    break;
                }
            }
            catch
            {
            }
        }
        return t;
    }

    //***************************************************************************************************************
    /// <summary>
    /// chart class
    /// </summary>
    public class GraphClass
    {
        private string _name;
        private double _val;
        private bool _isExploded;

        /// <summary>
        /// One chart point, the name and value copied from a DataClass row, plus a flag that this
        /// page always sets to false.
        /// </summary>
        public GraphClass(string name, double val, bool isExploded)
        {
            this._name = name;
            this._val = val;
            this._isExploded = isExploded;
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
    /// grid data class
    /// </summary>
    public class DataClass
    {
        private string _name;
        private double _val;

        /// <summary>
        /// One grid row: the display name found through getUserName and either a call count or a
        /// minute total.
        /// </summary>
        public DataClass(string name, double val)
        {
            this._name= name;
            this._val= val;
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


}
