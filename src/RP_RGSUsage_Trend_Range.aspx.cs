/*
 * Draws nine trend charts from rows returned by the CdrRGSUsageTrend procedure for a date range
 * picked by the user. On each request Page_Load checks the license cookie and reads connection
 * settings and chart options from encrypted cookies through getCookieValue and makeDBConnString.
 * It then shifts the picked dates to UTC and calls adddata, which appends one GraphClass point per
 * row to each of nine lists. Each list is then bound to the chart at the same position, so the
 * charts array, the sources array and the reader columns must stay in the same order.
 */
namespace dravinia {
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Web;
    using System.Web.UI.WebControls;
    using Telerik.Web.UI;


    public partial class RP_RGSUsage_Trend_Range : System.Web.UI.Page {

        private const string CipherKey = "CookieKeyPlaceholder";

        private string RGDyncString = "";
        private string RGConfigString = "";
        private string CDRString = "";
        /// <summary>
        /// Each list gets its points from one reader column in adddata and feeds one chart in
        /// Page_Load; a failed read skips only that point, so the lists can end up with different
        /// lengths.
        /// </summary>
        private List<GraphClass> _soc = new List<GraphClass>();
        private List<GraphClass> _foc = new List<GraphClass>();
        private List<GraphClass> _sac = new List<GraphClass>();
        private List<GraphClass> _fac = new List<GraphClass>();
        private List<GraphClass> _slc = new List<GraphClass>();
        private List<GraphClass> _flc = new List<GraphClass>();
        private List<GraphClass> _avgdur = new List<GraphClass>();
        private List<GraphClass> _stc = new List<GraphClass>();
        private List<GraphClass> _ftc = new List<GraphClass>();
        private string inc = "Hourly";
        private DateTime startdate = new DateTime(DateTime.Now.AddDays(-1).Year, DateTime.Now.AddDays(-1).Month, DateTime.Now.AddDays(-1).Day, DateTime.Now.AddDays(-1).Hour, 0, 0);
        private DateTime enddate = DateTime.Now;

        protected void Page_Load(object sender, EventArgs e) {
            try {
                // A missing license cookie sends the user to Settings.aspx. The user goes to
                // Expired.aspx only when the decrypted expiry is non-empty and already past and
                // the decrypted "good" flag is "False".
                HttpCookie license = Request.Cookies["BOCLicenseSettings"];
                if (license == null) {
                    Response.Redirect("Settings.aspx");
                } else if (!string.IsNullOrEmpty(DR.StringCipher.Decrypt(license["expires"], CipherKey))
                           && DateTime.Parse(DR.StringCipher.Decrypt(license["expires"], CipherKey)) < DateTime.Now
                           && DR.StringCipher.Decrypt(license["good"], CipherKey) == "False") {
                    Response.Redirect("Expired.aspx");
                }
            } catch {
            }

            RadHtmlChart[] charts = {
                RadHtmlChart1, RadHtmlChart2, RadHtmlChart3, RadHtmlChart4, RadHtmlChart5,
                RadHtmlChart6, RadHtmlChart7, RadHtmlChart8, RadHtmlChart9
            };

            try {
                RGDyncString = makeDBConnString("BOCRGSSettings", "rgsdyn");
                RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
                CDRString = makeDBConnString("BOCCDRSettings", "LcsCDR");
                // Minor grid lines are hidden only for the exact value "0"; a missing cookie
                // yields "", so the grid stays visible.
                string minorGrid = getCookieValue("BOCThresholds", "minorgrid");
                if (minorGrid == "0") {
                    foreach (RadHtmlChart chart in charts) {
                        chart.PlotArea.XAxis.MinorGridLines.Visible = false;
                    }
                    foreach (RadHtmlChart chart in charts) {
                        chart.PlotArea.YAxis.MinorGridLines.Visible = false;
                    }
                }
            } catch {
            }

            // Defaults are set only on the first load, so a postback keeps the user's picked
            // range.
            if (!Page.IsPostBack) {
                RadDatePicker1.SelectedDate = DateTime.Today;
                RadDatePicker2.SelectedDate = DateTime.Today.AddDays(1);
            }
            startdate = RadDatePicker1.SelectedDate ?? DateTime.Today;
            enddate = RadDatePicker2.SelectedDate ?? DateTime.Today.AddDays(1);

            try {
                TimeSpan offset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
                double hours = -offset.TotalHours;
                startdate = startdate.AddHours(hours);
                enddate = enddate.AddHours(hours);
            } catch {
            }

            try {
                adddata(startdate, enddate);
            } catch {
            }

            // Integer division keeps about 24 axis labels. For example, 72 rows give a step of 3,
            // and 30 rows give a step of 1.
            if (_soc.Count > 24) {
                try {
                    foreach (RadHtmlChart chart in charts) {
                        chart.PlotArea.XAxis.LabelsAppearance.Step = _soc.Count / 24;
                    }
                } catch {
                }
            }

            // Chart i is bound to sources[i], so this order must match the charts array.
            List<GraphClass>[] sources = { _soc, _foc, _sac, _fac, _slc, _flc, _avgdur, _stc, _ftc };
            for (int i = 0; i < charts.Length; i++) {
                charts[i].DataSource = sources[i];
                charts[i].DataBind();
            }
        }

        /// <summary>
        /// Runs the query once, reads every row, and adds one point per row to each series. On a
        /// connection or command error it shows the message through MessageBox, and the lists stay
        /// empty.
        /// </summary>
        private void adddata(DateTime st, DateTime end) {
            using (SqlConnection connection = new SqlConnection(CDRString)) {
                try {
                    connection.Open();
                    SqlCommand command = new SqlCommand();
                    command.Connection = connection;
                    // The dates go in as sortable "s" strings (yyyy-MM-ddTHH:mm:ss). The last
                    // three procedure arguments are fixed.
                    command.CommandText = "exec CdrRGSUsageTrend @start, @end, '', 1, 1";
                    command.Parameters.AddWithValue("@start", st.ToString("s"));
                    command.Parameters.AddWithValue("@end", end.ToString("s"));
                    SqlDataReader reader = command.ExecuteReader();
                    if (reader.HasRows) {
                        while (reader.Read()) {
                            try {
                                // If column 0 can't be read, the label falls back to the current
                                // time, so the point is still plotted.
                                string label = DateTime.Now.ToString();
                                try {
                                    label = reader.GetDateTime(0).ToLocalTime().ToString();
                                } catch {
                                }
                                AddPoint(_soc, label, () => reader.GetInt32(1));
                                AddPoint(_foc, label, () => reader.GetInt32(2));
                                AddPoint(_sac, label, () => reader.GetInt32(3));
                                AddPoint(_fac, label, () => reader.GetInt32(4));
                                AddPoint(_slc, label, () => reader.GetInt32(5));
                                AddPoint(_flc, label, () => reader.GetInt32(6));
                                // Column 7 is read as a 64-bit integer. Unlike the other columns,
                                // a failed read adds a zero point instead of skipping the row.
                                try {
                                    _avgdur.Add(new GraphClass(label, Convert.ToDouble(reader.GetInt64(7)), false));
                                } catch {
                                    _avgdur.Add(new GraphClass(label, 0, false));
                                }
                                AddPoint(_stc, label, () => reader.GetInt32(8));
                                AddPoint(_ftc, label, () => reader.GetInt32(9));
                            } catch {
                            }
                        }
                    }
                    connection.Close();
                } catch (Exception ex) {
                    MessageBox(ex.Message);
                }
            }
        }

        /// <summary>
        /// The value is read inside the try, so a null or mistyped column drops just this point and
        /// leaves the other series unaffected.
        /// </summary>
        private static void AddPoint(List<GraphClass> list, string label, Func<int> read) {
            try {
                list.Add(new GraphClass(label, Convert.ToDouble(read()), false));
            } catch {
            }
        }

        /// <summary>
        /// Shows a browser alert by adding a Label whose text is a script block.
        /// JavaScriptStringEncode escapes quotes in the message so the alert string stays intact.
        /// </summary>
        private void MessageBox(string msg) {
            try {
                Label script = new Label();
                script.Text = "<script language='javascript'>" + Environment.NewLine + "window.alert('" + HttpUtility.JavaScriptStringEncode(msg) + "')</script>";
                Page.Controls.Add(script);
            } catch {
            }
        }

        /// <summary>
        /// Server, user and password come from the named cookie, and dbname is used as the catalog.
        /// The connect timeout is set to 7 seconds, and the method returns "" if the builder
        /// throws.
        /// </summary>
        private string makeDBConnString(string cookieName, string dbname) {
            string connectionString = "";
            try {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                builder.InitialCatalog = dbname;
                builder.DataSource = getCookieValue(cookieName, "server");
                builder.ConnectTimeout = 7;
                builder.UserID = getCookieValue(cookieName, "user");
                builder.Password = getCookieValue(cookieName, "password");
                connectionString = builder.ConnectionString;
            } catch {
            }
            return connectionString;
        }

        /// <summary>
        /// Returns the decrypted value, or "" when the cookie is absent or decryption throws.
        /// </summary>
        private string getCookieValue(string cookiename, string val) {
            string value = "";
            try {
                HttpCookie cookie = Request.Cookies[cookiename];
                if (cookie != null) {
                    value = DR.StringCipher.Decrypt(cookie[val], CipherKey);
                }
            } catch {
                value = "";
            }
            return value;
        }

        /// <summary>
        /// One chart point: Name is the time label and Val is the plotted value. Every point made
        /// here has IsExploded set to false.
        /// </summary>
        public class GraphClass {
            public GraphClass(string name, double val, bool isExploded) {
                Name = name;
                Val = val;
                IsExploded = isExploded;
            }

            public string Name { get; set; }

            public double Val { get; set; }

            public bool IsExploded { get; set; }
        }
    }
}
