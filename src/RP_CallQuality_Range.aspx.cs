/*
 * Reports call audio quality for a date range chosen with two date pickers. Page_Load first checks
 * an encrypted license cookie and may redirect, then builds connection strings from cookies and
 * defaults the range to today on the first request. On every request it calls getdata and then
 * getgraph. Both run the same query, which scores each dialog from its audio streams and counts
 * dialogs per quality band. getdata binds those counts to a grid, while getgraph builds a bar
 * series in _chatsGraph and a Good/Bad split that it shows as percentages and in a second chart.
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
using System.Data.Common;
using DR;

public partial class RP_CallQuality_Range : System.Web.UI.Page
{
    #region constants

    /// <summary>
    /// Name/value point for the charts: a quality band or the Good/Bad label, with its dialog
    /// count. IsExploded is true only for the Bad point built in getgraph.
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

        public string Name { get { return _name; } set { _name = value; } }
        public double Val { get { return _val; } set { _val = value; } }
        public bool IsExploded { get { return _isExploded; } set { _isExploded = value; } }
    }

    private string RGDyncString = "";
    private string RGConfigString = "";
    private string CDRString = "";
	
	#endregion

    /// <summary>
    /// Bars for RadHtmlChart1, one per known quality band. Page_Load binds the chart after getgraph
    /// has filled this list.
    /// </summary>
    private List<GraphClass> _chatsGraph = new List<GraphClass>();
    /// <summary>
    /// Dialog totals for the bands from 91 upward (good) and for the lower bands other than Unknown
    /// (bad). Both are reset at the start of each getgraph call.
    /// </summary>
    private double bad;
    private double good;
	
	protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            //check if licensed....
            HttpCookie llicense = Request.Cookies["BOCLicenseSettings"];
            // With no license cookie the user is sent to Settings.aspx. If the decrypted expiry
            // date has passed, Expired.aspx is shown only when the decrypted good flag is exactly
            // "False". An empty expiry skips the check. Decryption or date-parsing errors are
            // swallowed, and the page then goes on loading.
            if (llicense == null)
            {
                Response.Redirect("Settings.aspx");
            }
            else
            {
                if (!string.IsNullOrEmpty(StringCipher.Decrypt(llicense["expires"], "CookieKeyPlaceholder")))
                {
                    if (DateTime.Parse(StringCipher.Decrypt(llicense["expires"], "CookieKeyPlaceholder")) < DateTime.Now)
                    {
                        if (StringCipher.Decrypt(llicense["good"], "CookieKeyPlaceholder") == "False")
                            Response.Redirect("Expired.aspx");
                    }

                }
            }
        }
        catch { }
 
        try
        {

            // Server, user and password are read from the named cookie, and the second argument is
            // the database name. A failure leaves an empty string, so the queries below report an
            // error through MessageBox.
            RGDyncString = makeDBConnString("BOCRGSSettings", "rgsdyn");
            RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
            CDRString = makeDBConnString("BOCCDRSettings", "lcsCDR");
            
           // Only an explicit "0" hides the minor gridlines. A missing or undecryptable cookie
           // yields an empty string and leaves both charts as configured in markup.
           string minor = "0";
            minor = getCookieValue("BOCThresholds", "minorgrid");
            if ( minor == "0")
            {
                RadHtmlChart1.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart2.PlotArea.XAxis.MinorGridLines.Visible = false;
                RadHtmlChart1.PlotArea.YAxis.MinorGridLines.Visible = false;
                RadHtmlChart2.PlotArea.YAxis.MinorGridLines.Visible = false;
            }
        }
        catch { }

        // On the first request the range defaults to midnight today through midnight tomorrow. For
        // example, a visit at 15:00 on the 10th covers 00:00 on the 10th up to 00:00 on the 11th,
        // both ends exclusive in the query.
        if (!Page.IsPostBack)
        {

            RadDatePicker1.SelectedDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            RadDatePicker2.SelectedDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day).AddDays(1);
        }

        // The label and both queries read the pickers on every request, so a postback with new
        // dates redraws everything. The data source is set before getgraph refills the same list
        // object, and DataBind runs after it.
        Label8.Text = "Call Quality Breakdown - " + RadDatePicker1.SelectedDate.ToString() + " - " + RadDatePicker2.SelectedDate.ToString();
        RadHtmlChart1.DataSource = _chatsGraph;
        getdata();
        getgraph();
        RadHtmlChart1.DataBind();
    }

    private string makeDBConnString(string cookieName, string dbname)
    {
        string ret = "";
        try
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.InitialCatalog = dbname;
            builder.DataSource = getCookieValue(cookieName, "server");
            builder.ConnectTimeout = 7;
            builder.UserID = getCookieValue(cookieName, "user");
            builder.Password = getCookieValue(cookieName, "password");
            ret = builder.ConnectionString;
        }
        catch { }

        return ret;
    }

    private string getCookieValue(string cookiename, string val)
    {
        string ret = "";
        try
        {
            HttpCookie aCookie = Request.Cookies[cookiename];
            if (aCookie != null)
            {
                ret = StringCipher.Decrypt(aCookie[val], "CookieKeyPlaceholder");
            }
        }
        catch
        {
            ret = "";
        }

        return ret;
    }

    /// <summary>
    /// Runs the banding query and binds its rows (band label with a "%" suffix, dialog count) to
    /// RadGrid1, ordered from the best band down to Unknown. On failure the error is shown through
    /// MessageBox and the grid is not bound.
    /// </summary>
    private void getdata()
    {

        using (SqlConnection conn2 = new SqlConnection(CDRString))
        {
            try
            {
                conn2.Open();

                SqlCommand sqlcmd = new SqlCommand();
                sqlcmd.Connection = conn2;

                // The innermost query scores each dialog whose session started strictly between
                // the two dates and has one of the listed media types: quality = (1 - smallest
                // DegradationAvg of its audio streams × 0.2) × 100, so a minimum of 0.25 gives (1
                // - 0.05) × 100 = 95. The middle query maps each score to a band label and a sort
                // key by the first matching threshold (95 → "97-95", order 2; NULL → "Unknown",
                // order 11). The outer query counts dialogs per band.
                sqlcmd.CommandText = "select qualityRange +'%'  as QualityRange, count(1) as Count "
                                    + "from ( "
                                        + "select case when tbl0.quality is null then 'Unknown' "
                                            + "when tbl0.quality = 100 then '100' "
                                            + "when tbl0.quality >= 98 then '99-98' "
                                            + "when tbl0.quality >= 95 then '97-95' "
                                            + "when tbl0.quality >= 91 then '94-91' "
                                            + "when tbl0.quality >= 86 then '86-90' "
                                            + "when tbl0.quality >= 80 then '85-80' "
                                            + "when tbl0.quality >= 71 then '79-71' "
                                            + "when tbl0.quality >= 62 then '70-62' "
                                            + "when tbl0.quality >= 51 then '61-51' "
                                            + "when tbl0.quality >= 40 then '50-40' "
                                            + "else '39-1' end as qualityRange, "
                                        + "case when tbl0.quality is null then 11 "
                                            + "when tbl0.quality = 100 then 0 "
                                            + "when tbl0.quality >= 98 then 1 "
                                            + "when tbl0.quality >= 95 then 2 "
                                            + "when tbl0.quality >= 91 then 3 "
                                            + "when tbl0.quality >= 86 then 4 "
                                            + "when tbl0.quality >= 80 then 5 "
                                            + "when tbl0.quality >= 71 then 6 "
                                            + "when tbl0.quality >= 62 then 7 "
                                            + "when tbl0.quality >= 51 then 8 "
                                            + "when tbl0.quality >= 40 then 9 "
                                            + "else 10 end as qualityOrder "
                                        + "from ( "
                                            + "select (1 - (min(a.DegradationAvg) * 0.2)) * 100 as quality "
                                            + "from LcsCDR.dbo.SessionDetails s "
                                            + "inner join LcsCDR.dbo.Dialogs d1 on s.SessionIdTime = d1.SessionIdTime and s.SessionIdSeq = d1.SessionIdSeq "
                                            + "inner join QoEMetrics.dbo.Dialog d2 on d1.ExternalId = d2.DialogID "
                                            + "inner join QoEMetrics.dbo.AudioStream a on d2.ConferenceDateTime = a.ConferenceDateTime and d2.SessionSeq = a.SessionSeq "
                                            + "where s.SessionIdTime > @starttime and s.SessionIdTime < @endtime and MediaTypes in (16, 32, 48) "
                                            + "group by d2.DialogID "
                                        + ") tbl0 "
                                    + ") tbl1 "
                                    + "group by qualityRange, qualityOrder "
                                    + "order by qualityOrder";
                // SelectedDate is nullable, and an empty picker is sent as DBNull. A NULL bound
                // makes the time comparison unknown for every row, so the query then returns no
                // rows.
                sqlcmd.Parameters.AddWithValue("@starttime", (object)RadDatePicker1.SelectedDate ?? DBNull.Value);
                sqlcmd.Parameters.AddWithValue("@endtime", (object)RadDatePicker2.SelectedDate ?? DBNull.Value);

                using (SqlDataAdapter SqlDA = new SqlDataAdapter(sqlcmd))
                {
                    DataTable dtable = new DataTable("HGIn");
                    SqlDA.Fill(dtable);


                    // The table's default view is bound, so the rows keep the query's band order.
                    RadGrid1.DataSource = dtable.DefaultView;
                    RadGrid1.DataBind();

                    conn2.Close();
                }
            }
            catch (Exception ex) { MessageBox(ex.Message); }
        }

    }

    /// <summary>
    /// Reruns the banding query, this time without the "%" suffix, and reads it row by row. Every
    /// band except Unknown becomes a bar in _chatsGraph, and each count is also added to good or
    /// bad according to the band label. The split is then shown as percentages and bound to
    /// RadHtmlChart2 as two points.
    /// </summary>
    private void getgraph()
    {
        _chatsGraph.Clear();
        good = 0;
        bad = 0;
        using (SqlConnection conn2 = new SqlConnection(CDRString))
        {
            try
            {
                conn2.Open();

                SqlCommand sqlcmd = new SqlCommand();
                sqlcmd.Connection = conn2;

                sqlcmd.CommandText = "select qualityRange as QualityRange, count(1) as Count "
                                    + "from ( "
                                        + "select case when tbl0.quality is null then 'Unknown' "
                                            + "when tbl0.quality = 100 then '100' "
                                            + "when tbl0.quality >= 98 then '99-98' "
                                            + "when tbl0.quality >= 95 then '97-95' "
                                            + "when tbl0.quality >= 91 then '94-91' "
                                            + "when tbl0.quality >= 86 then '86-90' "
                                            + "when tbl0.quality >= 80 then '85-80' "
                                            + "when tbl0.quality >= 71 then '79-71' "
                                            + "when tbl0.quality >= 62 then '70-62' "
                                            + "when tbl0.quality >= 51 then '61-51' "
                                            + "when tbl0.quality >= 40 then '50-40' "
                                            + "else '39-1' end as qualityRange, "
                                        + "case when tbl0.quality is null then 11 "
                                            + "when tbl0.quality = 100 then 0 "
                                            + "when tbl0.quality >= 98 then 1 "
                                            + "when tbl0.quality >= 95 then 2 "
                                            + "when tbl0.quality >= 91 then 3 "
                                            + "when tbl0.quality >= 86 then 4 "
                                            + "when tbl0.quality >= 80 then 5 "
                                            + "when tbl0.quality >= 71 then 6 "
                                            + "when tbl0.quality >= 62 then 7 "
                                            + "when tbl0.quality >= 51 then 8 "
                                            + "when tbl0.quality >= 40 then 9 "
                                            + "else 10 end as qualityOrder "
                                        + "from ( "
                                            + "select (1 - (min(a.DegradationAvg) * 0.2)) * 100 as quality "
                                            + "from LcsCDR.dbo.SessionDetails s "
                                            + "inner join LcsCDR.dbo.Dialogs d1 on s.SessionIdTime = d1.SessionIdTime and s.SessionIdSeq = d1.SessionIdSeq "
                                            + "inner join QoEMetrics.dbo.Dialog d2 on d1.ExternalId = d2.DialogID "
                                            + "inner join QoEMetrics.dbo.AudioStream a on d2.ConferenceDateTime = a.ConferenceDateTime and d2.SessionSeq = a.SessionSeq "
                                            + "where s.SessionIdTime > @starttime and s.SessionIdTime < @endtime and MediaTypes in (16, 32, 48) "
                                            + "group by d2.DialogID "
                                        + ") tbl0 "
                                    + ") tbl1 "
                                    + "group by qualityRange, qualityOrder "
                                    + "order by qualityOrder";
                sqlcmd.Parameters.AddWithValue("@starttime", (object)RadDatePicker1.SelectedDate ?? DBNull.Value);
                sqlcmd.Parameters.AddWithValue("@endtime", (object)RadDatePicker2.SelectedDate ?? DBNull.Value);
                
                SqlDataReader dr = null;

                dr = sqlcmd.ExecuteReader();

                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        try
                        {
                            // Any row that throws while being read is skipped, and the bars
                            // already added stay in the list.
                            if (dr.GetString(0) != "Unknown") 
                                _chatsGraph.Add(new GraphClass(dr.GetString(0), Convert.ToDouble(dr.GetInt32(1)), false));
                            try
                            {
                                // Labels starting with "1" or "9" are the bands from 91 upward
                                // ("100", "99-98", "97-95", "94-91"). Every other label except
                                // "Unknown" counts as bad; for example, "86-90" starts with "8".
                                // The single | evaluates both comparisons.
                                if (dr.GetString(0).Substring(0,1) == "1" | dr.GetString(0).Substring(0, 1) == "9")
                                    good = good + Convert.ToDouble(dr.GetInt32(1));
                                else if (dr.GetString(0).Substring(0, 1) != "U")
                                    bad = bad + Convert.ToDouble(dr.GetInt32(1));
                            }
                            catch { }
                        }
                        catch { }
                    }
                    // Skipped when no known band has rows, which avoids dividing by zero and
                    // leaves the percentage labels and RadHtmlChart2 unchanged.
                    if (good + bad > 0)
                    {
                        try
                        {
                            // The cast truncates and the bad share is taken as the remainder, so
                            // the two percentages always add up to 100. For example, good 2 and
                            // bad 1 give (int)66.67 = 66% and 34%.
                            int highpcg = (int)(100 * good / (good + bad));
                            int lowpcg = 100 - highpcg;

                            Label10.Text = highpcg.ToString() + "%";
                            Label12.Text = lowpcg.ToString() + "%";
                            // Built locally and bound right away, so it does not depend on the
                            // Page_Load binding order used for chart 1.
                            List<GraphClass> _chatsGraph2 = new List<GraphClass>();
                            _chatsGraph2.Add(new GraphClass("Good", good, false));
                            _chatsGraph2.Add(new GraphClass("Bad", bad, true));
                            RadHtmlChart2.DataSource = _chatsGraph2;
                            RadHtmlChart2.DataBind();
                        }
                        catch { }
                    }
                }
                conn2.Close();
            }
            catch (Exception ex) { MessageBox(ex.Message); }
        }
    }

    /// <summary>
    /// Shows msg as a browser alert by adding a label that holds a script block.
    /// JavaScriptStringEncode escapes the text so that quotes or line breaks in a SQL error message
    /// cannot break the alert call.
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

}
