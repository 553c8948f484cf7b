/*
 * Ranks users by how many chat records they have and shows the top 20 twice, once in a grid and
 * once in a chart. Page_Load first checks the license cookie and may redirect. It then builds
 * connection strings from encrypted cookie values. Next, getdata binds the grid and getgraph fills
 * the list that the chart reads. Both queries count rows of tblChat per user, join tblPrincipal
 * for the display name, and read the database named by RGConfigString.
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
using DR;
using System.Data.SqlClient;
using System.Data.Sql;
using System.Text;
using System.Collections.Generic;
using Telerik.Web.UI;

public partial class RP_CHAT_Top20 : System.Web.UI.Page
{
    /// <summary>
    /// Each string stays empty when the settings cookie is absent, because makeDBConnString and
    /// getCookieValue swallow their errors.
    /// </summary>
    private string RGDyncString = "";
    private string RGConfigString = "";
    private string CDRString = "";

    /// <summary>
    /// One chart point: a display name, a chat count held as a double, and a flag that getgraph
    /// always sets to false.
    /// </summary>
    public class GraphClass
    {
        private string _name;
        private double _val;
        private bool _isExploded;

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
    /// The chart's data source. It is emptied and refilled by getgraph on every load, so it only
    /// ever holds the current query's rows.
    /// </summary>
    List<GraphClass> _chatsGraph = new List<GraphClass>();


    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // A missing license cookie sends the user to the settings page. Any exception raised
            // while reading or decrypting the cookie is caught, and the page carries on loading.
            HttpCookie myLicenseSettings = Request.Cookies["BOCLicenseSettings"];
            if (myLicenseSettings == null)
            {
                Response.Redirect("Settings.aspx");
            }
            else
            {
                //check license
                if (!String.IsNullOrEmpty(StringCipher.Decrypt(myLicenseSettings["expires"], "CookieKeyPlaceholder")))
                {
                    // Redirects only when both conditions hold: the decrypted expiry date is in
                    // the past, and the decrypted "good" value is exactly "False". An empty expiry
                    // value skips this check entirely.
                    if (DateTime.Parse(StringCipher.Decrypt(myLicenseSettings["expires"], "CookieKeyPlaceholder")) < DateTime.Now && StringCipher.Decrypt(myLicenseSettings["good"], "CookieKeyPlaceholder") == "False")
                    {
                        Response.Redirect("Expired.aspx");
                    }
                }
            }
        }
        catch
        {

        }
        try
        {
            RGDyncString = makeDBConnString("BOCRGSSettings", "rgsdyn");
            RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
            CDRString = makeDBConnString("BOCCDRSettings", "lcsCDR");
        }
        catch
        {
        }

        // This assigns the list by reference before getgraph fills it, so the rows added later are
        // still what the chart sees.
        RadHtmlChart1.DataSource = _chatsGraph;
        getdata();
        getgraph();
        // Must run after getgraph. Binding earlier would render the chart from an empty list.
        RadHtmlChart1.DataBind();

    }
    /// <summary>
    /// The server, user and password come from one encrypted settings cookie, while dbname picks
    /// the catalog. With no cookie every value is empty, so Open fails later and that failure is
    /// caught by the caller.
    /// </summary>
    private string makeDBConnString(string cookieName, string dbname)
    {
        string retVal = "";

        try
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.InitialCatalog = dbname ?? "";
            builder.DataSource = getCookieValue(cookieName, "server") ?? "";
            // The timeout is in seconds.
            builder.ConnectTimeout = 7;
            builder.UserID = getCookieValue(cookieName, "user") ?? "";
            builder.Password = getCookieValue(cookieName, "password") ?? "";
            retVal = builder.ConnectionString;
        }
        catch
        {
        }
        return retVal;
    }
    /// <summary>
    /// Returns an empty string when the cookie is absent or when decryption throws. Callers
    /// therefore never receive an exception from here.
    /// </summary>
    private string getCookieValue(string cookiename, string val)
    {
        string retVal = "";
        try
        {
            HttpCookie aCookie = Request.Cookies[cookiename];


            if (aCookie != null)
            {
                retVal = StringCipher.Decrypt(aCookie[val], "CookieKeyPlaceholder");
            }
        }
        catch
        {
            retVal = "";

        }
        return retVal;
    }
    private void getdata()
    {
        SqlConnection IconnectRGS = new SqlConnection(RGConfigString);
        try
        {
            IconnectRGS.Open();

            SqlCommand icommandRGS = new SqlCommand();
            icommandRGS.Connection = IconnectRGS;
            // The column aliases ID, Name and NumberOfChats are the names the grid binds to. At
            // most 20 rows come back, in descending order of chat count.
            icommandRGS.CommandText = "select top 20 a.userId as ID, b.prinDisplayName as Name, count(*) as NumberOfChats from tblChat a, tblPrincipal b where b.prinID=a.userId group by a.userId, b.prinDisplayName order by count(*) desc";
            SqlDataAdapter sda2 = new SqlDataAdapter(icommandRGS);
            DataTable dtServerList2 = new DataTable("HGIn");
            sda2.Fill(dtServerList2);

            // Any failure to open or query is swallowed, and the grid is then never bound on this
            // load.
            RadGrid1.DataSource = dtServerList2.DefaultView;
            RadGrid1.DataBind();

            IconnectRGS.Close();
        }
# pragma warning disable 0168
        catch (Exception ex)
        {

        }
# pragma warning restore 0168
        finally
        {
            if (IconnectRGS != null)
            {
                IconnectRGS.Dispose();
            }

        }
    }


    private void getgraph()
    {
        // Clearing first keeps the list from holding rows left over from an earlier call.
        _chatsGraph.Clear();
        SqlConnection IconnectRGS = new SqlConnection(RGConfigString);
        try
        {
            IconnectRGS.Open();

            SqlCommand icommandRGS = new SqlCommand();
            icommandRGS.Connection = IconnectRGS;
            icommandRGS.CommandText = "select top 20 a.userId, b.prinDisplayName, count(*) from tblChat a, tblPrincipal b where b.prinID=a.userId group by a.userId, b.prinDisplayName order by count(*) desc";
            SqlDataReader Reader = null;
            Reader = icommandRGS.ExecuteReader();
            if (Reader.HasRows)
            {
                while (Reader.Read())
                {
                    try
                    {
                        // Column 1 is the display name and column 2 is count(*), which arrives as
                        // an int and becomes a double for the chart. A null name makes GetString
                        // throw, and that row is then skipped by the empty catch.
                        _chatsGraph.Add(new GraphClass(Reader.GetString(1), Convert.ToDouble(Reader.GetInt32(2)),false));
                    }
                    catch
                    {

                    }
                }
            }
           IconnectRGS.Close();
        }
        catch (Exception ex)
        {
            System.Console.WriteLine(ex.Message);
        }
        finally
        {
            if (IconnectRGS != null)
            {
                IconnectRGS.Dispose();
            }

        }

    }



    /// <summary>
    /// Adds a label whose text is a script block, so the browser shows an alert when the page
    /// renders. JavaScriptStringEncode escapes quotes and line breaks in msg, so a message such as
    /// it's keeps the string literal intact.
    /// </summary>
    private void MessageBox(string msg)
    {
        try
        {
            Label lbl = new Label();
            lbl.Text = "<script language='javascript'>" + Environment.NewLine + "window.alert('" + HttpUtility.JavaScriptStringEncode(msg) + "')</script>";
            Page.Controls.Add(lbl);
        }
        catch
        {

        }


    }
}
