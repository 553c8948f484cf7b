/*
 * Builds a call-quality report page. On each load it assembles SQL Server connection strings from
 * values held in encrypted cookies, then runs one bucketing query twice over call detail and QoE
 * audio-stream data. Each dialog gets a quality score from its lowest average degradation, and the
 * scores are counted in percentage ranges. getdata binds those counts to a grid, while getgraph
 * fills the shared _chatsGraph list for one chart and sums the counts into good and bad totals for
 * a second chart and two percentage labels. Database errors are shown as a browser alert through
 * MessageBox.
 */
using DR;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.WebControls;
using Telerik.Web.UI;

public partial class RP_CallQuality : System.Web.UI.Page
{
    string RGDyncString = "";
    string RGConfigString = "";
    /// <summary>
    /// Connection string for the lcsCDR catalog; it is the only one the two queries open, and it is
    /// empty if building it failed.
    /// </summary>
    string CDRString = "";
    /// <summary>
    /// The same list instance is bound to RadHtmlChart1 before getgraph fills it, so the later
    /// DataBind sees the rows getgraph added.
    /// </summary>
    private List<GraphClass> _chatsGraph = new List<GraphClass>();   

    /// <summary>
    /// A name/value data item with an exploded flag, used as the row type for both charts.
    /// </summary>
    public class GraphClass {
        private string _name;
        private double _val;
        private bool _isExploded;

        public GraphClass(string name, double val, bool isExploded) {
            _name = name;
            _val = val;
            _isExploded = isExploded;
        }
        public string Name { get => _name; set => _name = value; }
        public double Val { get => _val; set => _val = value; }
        public bool IsExploded { get => _isExploded; set => _isExploded = value; }
    }

    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
    }

    protected HttpApplication ApplicationInstance
    {
        get
        {
            return this.Context.ApplicationInstance;
        }
    }

    /// <summary>
    /// Errors while reading settings are swallowed, so the queries still run, with whatever
    /// connection strings were built.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try {
            RGDyncString = makeDBConnString("BOCRGSSettings", "rgsdyn");
            RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
            CDRString = makeDBConnString("BOCCDRSettings", "lcsCDR");

            String minorgrid = "0";
            // getCookieValue returns an empty string when the cookie is missing, so the minor grid
            // lines stay visible unless the cookie holds exactly "0".
            minorgrid = getCookieValue("BOCThresholds", "minorgrid");
            if (minorgrid == "0") {
                RadHtmlChart1.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart2.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart1.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart2.PlotArea.YAxis.MinorGridLines.Visible = false;
            }
        } catch { }

        //start the data feeds
        RadHtmlChart1.DataSource = _chatsGraph;
        // getdata fills the grid and getgraph fills _chatsGraph and the second chart;
        // RadHtmlChart1 binds only after getgraph so its list is populated.
        getdata();
        getgraph();
        RadHtmlChart1.DataBind();
    }

    /// <summary>
    /// Uses SQL authentication with server, user and password taken from the named cookie, and a
    /// 7-second connect timeout; returns an empty string if the builder throws.
    /// </summary>
    private string makeDBConnString(string cookieName, string dbname)
    {
        string connstring = "";
        try
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.InitialCatalog = dbname;
            builder.DataSource = getCookieValue(cookieName, "server");
            builder.ConnectTimeout = 7;
            builder.UserID = getCookieValue(cookieName, "user");
            builder.Password = getCookieValue(cookieName, "password");
            connstring = builder.ConnectionString;
        }
        catch
        {
        }
        return connstring;
    }

    /// <summary>
    /// Reads one key from the named cookie and decrypts it with DR.StringCipher; a missing cookie
    /// or any decrypt failure yields an empty string.
    /// </summary>
    private string getCookieValue(string cookiename, string val)
    {
        string cookieval = "";
        try
        {
            //cookie settings
            HttpCookie KPICookie = Request.Cookies[cookiename];
            if (KPICookie != null)
            {
                cookieval = DR.StringCipher.Decrypt(KPICookie[val], "CookieKeyPlaceholder");
            }
        }
        catch
        {
            cookieval = "";
        }
        return cookieval;
    }

    /// <summary>
    /// Fills RadGrid1 with one row per quality range and its dialog count, ordered from 100 down to
    /// Unknown.
    /// </summary>
    private void getdata() {
        SqlConnection conn = new SqlConnection(this.CDRString);
        try {
            conn.Open();
            //get the report listing
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;

            // The innermost query scores each dialog as (1 - min DegradationAvg * 0.2) * 100, so
            // 0.1 gives 98 and lands in the '99-98' bucket, and the range label gets a '%' suffix
            // for display.
            cmd.CommandText = "select qualityRange +'%'  as QualityRange, count(1) as Count from (select case when tbl0.quality is null then 'Unknown' when tbl0.quality = 100 then '100' when tbl0.quality >= 98 then '99-98' when tbl0.quality >= 95 then '97-95' when tbl0.quality >= 91 then '94-91' when tbl0.quality >= 86 then '86-90' when tbl0.quality >= 80 then '85-80' when tbl0.quality >= 71 then '79-71' when tbl0.quality >= 62 then '70-62' when tbl0.quality >= 51 then '61-51' when tbl0.quality >= 40 then '50-40' else '39-1' end as qualityRange, case when tbl0.quality is null then 11 when tbl0.quality = 100 then 0 when tbl0.quality >= 98 then 1 when tbl0.quality >= 95 then 2 when tbl0.quality >= 91 then 3 when tbl0.quality >= 86 then 4 when tbl0.quality >= 80 then 5 when tbl0.quality >= 71 then 6 when tbl0.quality >= 62 then 7 when tbl0.quality >= 51 then 8 when tbl0.quality >= 40 then 9 else 10 end as qualityOrder from (select (1 - (min(a.DegradationAvg) * 0.2)) * 100 as quality from LcsCDR.dbo.SessionDetails s inner join LcsCDR.dbo.Dialogs d1 on s.SessionIdTime = d1.SessionIdTime and s.SessionIdSeq = d1.SessionIdSeq inner join QoEMetrics.dbo.Dialog d2 on d1.ExternalId = d2.DialogID inner join QoEMetrics.dbo.AudioStream a on d2.ConferenceDateTime = a.ConferenceDateTime and d2.SessionSeq = a.SessionSeq where s.SessionIdTime > '1914-01-01 00:00:00' and MediaTypes in (16, 32, 48) group by d2.DialogID) tbl0) tbl1 group by qualityRange, qualityOrder order by qualityOrder";
            var sqlr = new SqlDataAdapter(cmd);
            var dt = new DataTable("HGIn");
            sqlr.Fill(dt);
            this.RadGrid1.DataSource = dt.DefaultView;
            this.RadGrid1.DataBind();

            conn.Close();
        }
        catch (Exception x) { MessageBox(x.Message); }
        finally {
            if (conn != null) { conn.Dispose(); }
        }


    }

    /// <summary>
    /// Running totals for the good/bad split, reset at the start of each getgraph call.
    /// </summary>
    double bad = 0, good = 0;
    private void getgraph() {
        _chatsGraph.Clear();
        good = 0;
        bad = 0;

        SqlConnection conn = new SqlConnection(this.CDRString);
        try {
            conn.Open();
            //get the report listing
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;

            // Same query as getdata but without the '%' suffix, so the label can be compared to
            // "Unknown" and classified by its first character.
            cmd.CommandText = "select qualityRange as QualityRange, count(1) as Count from (select case when tbl0.quality is null then 'Unknown' when tbl0.quality = 100 then '100' when tbl0.quality >= 98 then '99-98' when tbl0.quality >= 95 then '97-95' when tbl0.quality >= 91 then '94-91' when tbl0.quality >= 86 then '86-90' when tbl0.quality >= 80 then '85-80' when tbl0.quality >= 71 then '79-71' when tbl0.quality >= 62 then '70-62' when tbl0.quality >= 51 then '61-51' when tbl0.quality >= 40 then '50-40' else '39-1' end as qualityRange, case when tbl0.quality is null then 11 when tbl0.quality = 100 then 0 when tbl0.quality >= 98 then 1 when tbl0.quality >= 95 then 2 when tbl0.quality >= 91 then 3 when tbl0.quality >= 86 then 4 when tbl0.quality >= 80 then 5 when tbl0.quality >= 71 then 6 when tbl0.quality >= 62 then 7 when tbl0.quality >= 51 then 8 when tbl0.quality >= 40 then 9 else 10 end as qualityOrder from (select (1 - (min(a.DegradationAvg) * 0.2)) * 100 as quality from LcsCDR.dbo.SessionDetails s inner join LcsCDR.dbo.Dialogs d1 on s.SessionIdTime = d1.SessionIdTime and s.SessionIdSeq = d1.SessionIdSeq inner join QoEMetrics.dbo.Dialog d2 on d1.ExternalId = d2.DialogID inner join QoEMetrics.dbo.AudioStream a on d2.ConferenceDateTime = a.ConferenceDateTime and d2.SessionSeq = a.SessionSeq where s.SessionIdTime > '1914-01-01 00:00:00' and MediaTypes in (16, 32, 48) group by d2.DialogID) tbl0) tbl1 group by qualityRange, qualityOrder order by qualityOrder";


            SqlDataReader r = null;
            r = cmd.ExecuteReader();

            if (r.HasRows) {
                while (r.Read()) {
                    try {
                        // Unknown counts are left out of the range chart.
                        if (r.GetString(0) != "Unknown") {
                            _chatsGraph.Add(new GraphClass(r.GetString(0), Convert.ToDouble(r.GetInt32(1)), false));
                        }
                        try {
                            // Labels starting with '1' or '9' ("100", "99-98", "97-95", "94-91")
                            // count as good, meaning scores of 91 and up; all other ranges except
                            // Unknown count as bad.
                            if (r.GetString(0).Substring(0, 1) == "1" | r.GetString(0).Substring(0, 1) == "9") {
                                good = good + Convert.ToDouble(r.GetInt32(1));
                            } else if (r.GetString(0).Substring(0, 1) != "U") {
                                bad = bad + Convert.ToDouble(r.GetInt32(1));
                            }
                        } catch { }
                    } catch { }
                }

                // Guards the percentage division against zero when only Unknown rows came back.
                if (good + bad > 0) {
                    try {
                        // The cast truncates, so good 2 and bad 1 give 66% and 34%; the low figure
                        // is derived so the two always sum to 100.
                        int highpcg = (int)(100 * good / (good + bad));
                        int lowpcg = 100 - highpcg;

                        Label10.Text = highpcg.ToString() + "%";
                        Label12.Text = lowpcg.ToString() + "%";

                        List<GraphClass> _doGraph = new List<GraphClass>();
                        _doGraph.Add(new GraphClass("Good", good, false));
                        // The Bad slice is flagged as exploded.
                        _doGraph.Add(new GraphClass("Bad", bad, true));
                        RadHtmlChart2.DataSource = _doGraph;
                        RadHtmlChart2.DataBind();
                    } catch { }
                }
            }

            conn.Close();
        } catch (Exception x) {
            MessageBox(x.Message);
        } finally {
            if (conn != null) { conn.Dispose(); }
        }
    }

    /// <summary>
    /// Shows a message by adding a label that holds a script calling window.alert.
    /// </summary>
    private void MessageBox(string msg) {
        try {
            Label lbl = new Label();
            // JavaScriptStringEncode escapes quotes and line breaks so the message stays inside
            // the single-quoted literal.
            lbl.Text = "<script language='javascript'>" + Environment.NewLine + "window.alert('" + HttpUtility.JavaScriptStringEncode(msg) + "')</script>";
            Page.Controls.Add(lbl);
        } catch { }
    }
}
