/*
 * Shows two grids summarising the last month of lcsCDR data, one from GetJoinLauncherSummary and
 * one from GetJoinLauncherDiagnosticSummary. Page_Load builds connection strings from request
 * cookies through makeDBConnString and getCookieValue, then calls both grid handlers directly.
 * Each handler fills a DataTable through SqlDataAdapter and binds it to its grid. Any error is
 * swallowed, which leaves that grid unbound.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Web.Profile;
using System.Web.Security;
using System.Data.SqlClient;
using Telerik.Web.UI;
using System.Web;
using System.Data;

public partial class RP_WebApp_JoinLauncher : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    private string RGDyncString = "";
    private string RGConfigString = "";
    private string CDRString = "";

    protected DefaultProfile Profile
    {
        get
        {
            return ((DefaultProfile)(this.Context.Profile));
        }
    }

    protected HttpApplication ApplicationInstance
    {
        get
        {
            return this.Context.ApplicationInstance;
        }
    }

    /// <summary>
    /// Runs on every request, postbacks included; the handlers ignore sender and e, so passing null
    /// is enough to reload both grids.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            RGDyncString = makeDBConnString("BOCRGSSettings", "cpsdyn");
            RGConfigString = makeDBConnString("BOCRGSSettings", "rgsconfig");
            CDRString = makeDBConnString("BOCCDRSettings", "lcsCDR");
        }
        catch { }

        RadGrid1_NeedDataSource(null, null);
        RadGrid2_NeedDataSource(null, null);
    }

    protected void RadGrid1_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
    {
        using (SqlConnection pConn = new SqlConnection(CDRString))
        {
            try
            {
                pConn.Open();

                SqlCommand sCmd = new SqlCommand();
                sCmd.Connection = pConn;

                // The window runs from one month back to now in local server time, in the "s"
                // pattern; AddMonths clamps the day, so a run on day 31 starts on the last day of
                // a 30-day previous month.
                sCmd.CommandText = "exec GetJoinLauncherSummary '" + DateTime.Now.AddMonths(-1).ToString("s") + "','" + DateTime.Now.ToString("s") + "'";

                SqlDataAdapter sda = new SqlDataAdapter(sCmd);

                DataTable dt = new DataTable("HGIn");
                // Fill uses the already open connection and leaves it open; the table takes
                // whatever columns the procedure returns.
                sda.Fill(dt);

                RadGrid1.DataSource = dt.DefaultView;
                RadGrid1.DataBind();

                pConn.Close();
            }
            catch { }
            finally
            {
                if (pConn != null)
                {
                    pConn.Dispose();
                }
            }
        }

    }

    /// <summary>
    /// Same steps as RadGrid1_NeedDataSource, run against the diagnostic procedure with the same
    /// one-month window and the same silent failure.
    /// </summary>
    protected void RadGrid2_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
    {
        using (SqlConnection pConn = new SqlConnection(CDRString))
        {
            try
            {
                pConn.Open();

                SqlCommand sCmd = new SqlCommand();
                sCmd.Connection = pConn;

                sCmd.CommandText = "exec GetJoinLauncherDiagnosticSummary '" + DateTime.Now.AddMonths(-1).ToString("s") + "','" + DateTime.Now.ToString("s") + "'";

                SqlDataAdapter sda = new SqlDataAdapter(sCmd);

                DataTable dt = new DataTable("HGIn");
                sda.Fill(dt);

                RadGrid2.DataSource = dt.DefaultView;
                RadGrid2.DataBind();

                pConn.Close();
            }
            catch { }
            finally
            {
                if (pConn != null)
                {
                    pConn.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Builds a connection string for catalog dbname from the server, user and password entries of
    /// the named cookie; returns "" if the builder throws.
    /// </summary>
    private string makeDBConnString(string cookieName, string dbname)
    {
        string rstr = "";

        try
        {
            SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder();
            csb.InitialCatalog = dbname;
            csb.DataSource = getCookieValue(cookieName, "server");
            csb.ConnectTimeout = 7; //shorter than default
            csb.UserID = getCookieValue(cookieName, "user");
            csb.Password = getCookieValue(cookieName, "password");
            rstr = csb.ConnectionString;
        }
        catch { }

        return rstr;
    }

    /// <summary>
    /// Returns the DR.StringCipher.Decrypt result for one cookie entry with a fixed key, or "" when
    /// the cookie is absent or any step throws.
    /// </summary>
    private string getCookieValue(string cookiename, string val)
    {
        string rstr = "";
        try
        {
            HttpCookie aCookie = Request.Cookies[cookiename];

            if (aCookie != null)
            {
                rstr = DR.StringCipher.Decrypt(aCookie[val], "CookieKeyPlaceholder");
            }
        }
        catch
        {
            rstr = "";
        }
        return rstr;
    }
}
