/*
 * Shows the instant messages logged in a call-detail database for a chosen date range, in a
 * Telerik grid. Page_Load builds three connection strings from encrypted cookie values and turns
 * the two date pickers into a query window shifted by the server's UTC offset. It then fills
 * UsersUri with URI-to-display-name pairs before calling RadGrid1_NeedDataSource, because that
 * method resolves sender and recipient names from that list. Each kept message becomes an rClass
 * row in mydata, which is then bound to RadGrid1.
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

#region // Telerik.Web.UI //
using Telerik.Web.UI;
using Telerik.Web.UI.HtmlChart;
using Telerik.Web.UI.HtmlChart.PlotArea;
#endregion

public partial class RP_IMList_Range : System.Web.UI.Page
{
    /// <summary>
    /// These stay empty until Page_Load builds them, and they are also empty when the settings
    /// cookies are absent.
    /// </summary>
    private string RGDyncString = "";
    private string RGConfigString = "";
    private string CDRString = "";
    private List<string> UsersUri = new List<string>();
    /// <summary>
    /// Page_Load always overwrites startdate and enddate before any query, so these initial values
    /// never reach the database.
    /// </summary>
    private DateTime startdate = new DateTime(DateTime.Now.AddDays(-1).Year, DateTime.Now.AddDays(-1).Month, DateTime.Now.AddDays(-1).Day, DateTime.Now.AddDays(-1).Hour, 0, 0);
    private DateTime enddate = DateTime.Now;

    /// <summary>
    /// This list collects the grid rows for the current request and is bound as RadGrid1's data
    /// source.
    /// </summary>
    private List<rClass> mydata = new List<rClass>();

    //***************************************************************************************************************
    protected void Page_Load(object sender, EventArgs e)
    {
        ///******************************************************************************************
        try
        {
            // Each catalog name is combined with the server, user and password stored in the named
            // cookie.
            this.RGDyncString = makeDBConnString("BOCRGSSettings", "rgsdyn");
            this.RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
            this.CDRString = makeDBConnString("BOCCDRSettings", "LcsLog");    
        }
        catch
        {}
        //*******************************************************************************************

        if (!Page.IsPostBack)
        {
            // Setting the pickers only on the first request keeps the user's choice across
            // postbacks, and the default window runs from today's midnight to tomorrow's.
            RadDatePicker1.SelectedDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            RadDatePicker2.SelectedDate = new DateTime(DateTime.Now.AddDays(1).Year, DateTime.Now.AddDays(1).Month, DateTime.Now.AddDays(1).Day);
        }
        this.startdate = RadDatePicker1.SelectedDate ?? DateTime.Today;
        this.enddate = RadDatePicker2.SelectedDate ?? DateTime.Today.AddDays(1);
        try
        {
            //******* adjust timezone *********
            TimeSpan tspan = TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now);
            // The grid later calls ToLocalTime on MessageIdTime, so stored times are treated as
            // UTC. On a server at UTC+2, for example, val is -2 and a 00:00 local bound becomes
            // 22:00 of the day before.
            double val = -tspan.TotalHours;
            this.startdate = this.startdate.AddHours(val);
            this.enddate = this.enddate.AddHours(val);
        }
        catch
        {

        }
        // This must run before the grid is filled, because getUserName reads UsersUri.
        getUsers();

        // The method ignores its sender and e arguments, so passing nulls is enough.
        RadGrid1_NeedDataSource(null, null);
    }



    protected void RadGrid1_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
    {
        SqlConnection objConn = new SqlConnection(CDRString);
        try
        {
            objConn.Open();


            SqlCommand objCmd = new SqlCommand();
            objCmd.Connection = objConn;
            // SQL applies only the lower bound, and the upper bound is checked per row below.
            // Reader columns are 0 time, 1 content type id, 2 content type, 3 FromId, 4 ToId and 5
            // Body.
            objCmd.CommandText = "select a.MessageIdTime, a.ContentTypeId, d.ContentType, b.UserUri as FromId, c.UserUri as ToId, Body from [Messages] a, Users b, Users c, ContentTypes d where b.UserId= a.FromId and c.UserId = a.ToId and d.ContentTypeId=a.ContentTypeId and a.MessageIdTime > @startdate order by MessageIdTime desc";
            objCmd.Parameters.AddWithValue("@startdate", this.startdate);
            SqlDataReader objRs = null;
            objRs = objCmd.ExecuteReader();
            if (objRs.HasRows)
            {
                while (objRs.Read())
                {
                    // Rows arrive newest first, so rows past enddate come before the ones in
                    // range, and continue, not break, is needed to reach them.
                    if (objRs.GetDateTime(0) >= this.enddate)
                    {
                        continue;
                    }
                    string messagebody = "";
                    // Bodies of content type 3 are kept as stored, and every other type is run
                    // through the RadEditor conversion and then RemoveHTML.
                    if (objRs.GetInt32(1) != 3)
                    {
                        messagebody = HTML2PlainText(objRs.GetString(5));
                        messagebody = RemoveHTML(messagebody);
                    }
                    else
                    {
                        messagebody = objRs.GetString(5);
                    }
                    
                    
                    
                    try
                    {
                        // The sip: prefix lets bare UserUri values match the prinUri keys. A row
                        // that throws here, such as one with a NULL column read by GetString, is
                        // dropped without notice.
                        mydata.Add(new rClass(objRs.GetDateTime(0).ToLocalTime().ToString(), objRs.GetString(3), getUserName("sip:" + objRs.GetString(3)), objRs.GetString(4), getUserName("sip:" + objRs.GetString(4)), messagebody));
                    }
                    catch 
                    {
                    }
                }
            }
            objConn.Close();
        }
        catch (Exception ex)
        {
            // The failure is shown as a browser alert, and the grid is still bound with whatever
            // rows were collected.
            MessageBox(ex.Message);
        }
        finally
        {
            if (objConn != null)
                objConn.Dispose();
        }
        RadGrid1.DataSource = mydata;
        RadGrid1.DataBind();
    }

    private void MessageBox(string msg)
    {
        try
        {
            Label lbl = new Label();
            // JavaScriptStringEncode escapes quotes and line breaks so the message stays inside
            // the alert's string literal.
            lbl.Text = "<script language='javascript'>" + Environment.NewLine + "window.alert('" + HttpUtility.JavaScriptStringEncode(msg) + "')</script>";
            Page.Controls.Add(lbl);
        }
        catch
        {

        }

    }

    //******* BUILD CONNECTION STRING ********************************************
    private string makeDBConnString(string cookieName, string dbname)
    {
        // An exception while building leaves this empty string as the result.
        string constring = "";

        try
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.InitialCatalog = dbname ?? "";
            builder.DataSource = getCookieValue(cookieName, "server") ?? "";
            // This is a seven-second connect timeout.
            builder.ConnectTimeout = 7;
            builder.UserID = getCookieValue(cookieName, "user") ?? "";
            builder.Password = getCookieValue(cookieName, "password") ?? "";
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
            HttpCookie _cookie = Request.Cookies[cookiename];
            if (_cookie != null)
            {
                // Every sub-value is decrypted with the same fixed key. A missing cookie or any
                // decryption error yields "", so the ?? fallbacks in makeDBConnString only matter
                // when Decrypt returns null.
                cookievalue = StringCipher.Decrypt(_cookie[val], "CookieKeyPlaceholder");
            }
        }
        catch
        {
            cookievalue = "";
        }

        return cookievalue;
    }
    


    //********* get users *************************
    private void getUsers()
    {
        UsersUri.Clear();

        // This rebuilds the same string Page_Load built, so the method does not depend on that
        // earlier call.
        RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
        SqlConnection objConn = new SqlConnection(RGConfigString);
        try
        {
            objConn.Open();


            SqlCommand objCmd = new SqlCommand();
            objCmd.Connection = objConn;

            objCmd.CommandText = "select prinUri, prinDisplayName from tblPrincipal where prinDisplayName is not null";
            SqlDataReader objRs = null;
            objRs = objCmd.ExecuteReader();
            if (objRs.HasRows)
            {
                while (objRs.Read())
                {
                    try
                    {
                        // Entries are stored as "uri^name" for getUserName's prefix match, and a
                        // row with a NULL column throws and is skipped.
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
        // This text is returned when no entry matches.
        string returnName = "Name NA";
        foreach (string u in UsersUri)
        {
            try
            {
                // The match ignores case and includes the caret, so "sip:ann" does not match
                // "sip:anna^Anna". Only the text up to the next caret is returned as the name.
                // Each call scans the whole list.
                if (u.ToUpper().StartsWith(uri.ToUpper() + "^"))
                {
                    return u.Split('^')[1];
                }
            }
            catch
            {
            }
        }
        return returnName;
    }
    private string HTML2PlainText(string htmlText)
    {

        // The editor control is used only to turn HTML content into its plain Text.
        RadEditor re = new RadEditor();
        re.Content = htmlText;
        return re.Text;
    }

    private string RemoveHTML(string in_HTML)
    {
        string result = in_HTML;
        // Only bodies containing the \fs20 marker change, keeping the first element
        // Dlib.GetStringInBetween returns for the \fs20 and \ markers.
        if (in_HTML.Contains("\\fs20"))
        {
              result = Dlib.GetStringInBetween("\\fs20","\\", in_HTML, false, false)[0];
        }
        
        return result;
    }


    protected void RadGrid1_PreRender(object sender, EventArgs e)
    {
        // GetColumn looks the column up by its unique name, so a grid without a MessageBody column
        // would leave this null.
        GridColumn column = RadGrid1.MasterTableView.GetColumn("MessageBody");
        column.HeaderStyle.Width = Unit.Pixel(700);
    }

    //***************************************************************************************************************
    public class rClass
    {
        private string messagetime;
        private string fromid;
        private string fromname;
        private string toid;
        private string toname;
        private string messagebody;


        /// <summary>
        /// Every field is a string, including MessageTime, which is already formatted as local
        /// time. The property names are the names the grid binds to, such as MessageBody.
        /// </summary>
        public rClass(string messagetime, string fromid, string fromname, string toid, string toname, string messagebody)
        {
            this.MessageTime = messagetime;
            this.FromId = fromid;
            this.FromName = fromname;
            this.ToId = toid;
            this.ToName = toname;
            this.MessageBody = messagebody;
        }

        public string MessageTime
        {
            get { return messagetime; }
            set { messagetime = value; }
        }
        public string FromId
        {
            get { return fromid; }
            set { fromid = value; }
        }
        public string FromName
        {
            get { return fromname; }
            set { fromname = value; }
        }

        public string ToId
        {
            get { return toid; }
            set { toid = value; }
        }

        public string ToName
        {
            get { return toname; }
            set { toname = value; }
        }

        public string MessageBody
        {
            get { return messagebody; }
            set { messagebody = value; }
        }
        
    }
}
