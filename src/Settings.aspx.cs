/*
 * Lets a user enter connection details for three SQL Server instances, a product key and four
 * numeric thresholds, and keeps every value as an encrypted entry in a browser cookie instead of
 * on the server. On the first load, Page_Load decrypts those cookies back into the text boxes,
 * checks the key and the stored license cookie against a remote feature page, and tests each saved
 * connection to set a green or red status image. The click handlers write cookies through
 * saveCookie using 'key^value' strings, then test the connections again through testSQLConn.
 * updateLicense looks up company and expiry on remote pages, stores them in a license cookie and
 * sends a summary message to a remote page.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data.SqlClient;
using Telerik.Web.UI;

public class Settings : System.Web.UI.Page
{
    protected RadSkinManager RadSkinManager1;
    protected RadFormDecorator RadFormDecorator1;
    protected System.Web.UI.WebControls.Label Label6;
    protected System.Web.UI.WebControls.HyperLink HyperLink1;
    protected RadButton RadSave0;
    protected System.Web.UI.WebControls.Label Label20;
    protected System.Web.UI.WebControls.Label Label9;
    protected System.Web.UI.WebControls.Label Label22;
    protected RadTextBox RadPK;
    protected System.Web.UI.WebControls.Label companyLabel;
    protected System.Web.UI.WebControls.Button Button1;
    protected System.Web.UI.WebControls.Label Label23;
    protected System.Web.UI.WebControls.Label expireLabel;
    protected System.Web.UI.WebControls.Image ImageDRAVINIA;
    protected System.Web.UI.WebControls.Label Label21;
    protected System.Web.UI.WebControls.Label Label7;
    protected System.Web.UI.WebControls.Label Label10;
    protected System.Web.UI.WebControls.Label Label12;
    protected RadTextBox RadRTCInstance;
    protected RadTextBox RadRTCUser;
    protected RadTextBox RadRTCPassword;
    protected RadButton RadButtonRTC;
    protected System.Web.UI.WebControls.Image ImageRTC;
    protected System.Web.UI.WebControls.Label Label8;
    protected System.Web.UI.WebControls.Label Label11;
    protected System.Web.UI.WebControls.Label Label13;
    protected RadTextBox RadCDRInstance;
    protected RadTextBox RadCDRUser;
    protected RadTextBox RadCDRPassword;
    protected RadButton RadCDRTest;
    protected System.Web.UI.WebControls.Image ImageCDR;
    protected System.Web.UI.WebControls.Label Label24;
    protected System.Web.UI.WebControls.Label Label25;
    protected System.Web.UI.WebControls.Label Label26;
    protected RadTextBox RadARCInstance;
    protected RadTextBox RadARCUser;
    protected RadTextBox RadARCPassword;
    protected RadButton RadARCTest;
    protected System.Web.UI.WebControls.Image ImageARC;
    protected System.Web.UI.WebControls.Label Label14;
    protected System.Web.UI.WebControls.Label Label15;
    protected System.Web.UI.WebControls.Label Label16;
    /// <summary>
    /// The four combo boxes hold the values 1 to 101, and each selected index is one less than the
    /// threshold it stands for, so index 4 means 5.
    /// </summary>
    protected RadComboBox ABGreenCombo;
    protected System.Web.UI.WebControls.Label Label17;
    protected RadComboBox ABOrangeCombo;
    protected System.Web.UI.WebControls.Label Label18;
    protected RadComboBox AGGreenCombo;
    protected System.Web.UI.WebControls.Label Label19;
    protected RadComboBox AGOrangeCombo;
    protected System.Web.UI.WebControls.CheckBox CheckBox1;
    protected RadButton RadSave;

    /// <summary>
    /// Cookie reads, connection tests and combo filling run only on the first load; on a postback
    /// only the focus calls at the end run here.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

        if (this.Page.IsPostBack == false)
        {
            // Each cookie group is read in its own try block, so a missing or undecryptable entry
            // leaves that group's boxes partly or wholly empty without stopping the other groups.
            try
            {
                HttpCookie cookie4 = Request.Cookies["BOCRGSSettings"];
                if (cookie4 != null)
                {
                    RadRTCInstance.Text = DR.StringCipher.Decrypt(cookie4["server"], "CookieKeyPlaceholder");
                    RadRTCUser.Text = DR.StringCipher.Decrypt(cookie4["user"], "CookieKeyPlaceholder");
                    RadRTCPassword.Text = DR.StringCipher.Decrypt(cookie4["password"], "CookieKeyPlaceholder");
                }
            }
            catch
            {

            }
            try
            {
                HttpCookie cookie5 = Request.Cookies["BOCCDRSettings"];
                if (cookie5 != null)
                {
                    RadCDRInstance.Text = DR.StringCipher.Decrypt(cookie5["server"], "CookieKeyPlaceholder");
                    RadCDRUser.Text = DR.StringCipher.Decrypt(cookie5["user"], "CookieKeyPlaceholder");
                    RadCDRPassword.Text = DR.StringCipher.Decrypt(cookie5["password"], "CookieKeyPlaceholder");
                }
            }
            catch
            {

            }
            try
            {
                HttpCookie cookie6 = Request.Cookies["BOCARCSettings"];
                if (cookie6 != null)
                {
                    RadARCInstance.Text = DR.StringCipher.Decrypt(cookie6["server"], "CookieKeyPlaceholder");
                    RadARCUser.Text = DR.StringCipher.Decrypt(cookie6["user"], "CookieKeyPlaceholder");
                    RadARCPassword.Text = DR.StringCipher.Decrypt(cookie6["password"], "CookieKeyPlaceholder");
                }
            }
            catch
            {

            }
            try
            {
                HttpCookie cookie7 = Request.Cookies["BOCPKSettings"];
                // The key is decrypted twice, once to test for an empty value and once to fill the
                // box; an empty key skips both the feature check and the license display.
                if (cookie7 != null && String.IsNullOrEmpty(DR.StringCipher.Decrypt(cookie7["pk"], "CookieKeyPlaceholder")) == false)
                {


                    RadPK.Text = DR.StringCipher.Decrypt(cookie7["pk"], "CookieKeyPlaceholder");

                    try
                        {
                        // The key goes into the query of the remote feature page, and a response
                        // that contains the feature string gives the green image; a network
                        // failure leaves the image unset.
                        if (DR.Dlib.GetPageContent("https://reseller.licensing.example/reseller/DIFeatures.aspx?pk=" + RadPK.Text).Contains("DRAVINIA"))
                        {
                            ImageDRAVINIA.ImageUrl = "~/Images/greencheck.png";
                        }
                        else
                        {
                            ImageDRAVINIA.ImageUrl = "~/Images/redx.png";
                        }

                        
                    }
                    catch
                    {

                    }
                    try
                    {
                        

                        // updateLicense writes this cookie. If it is absent, the labels show
                        // yesterday's date and 'None Found' and the image turns red, which
                        // replaces a green result from the feature check above.
                        HttpCookie license = Request.Cookies["BOCLicenseSettings"];

                        if (license == null)
                        {
                            expireLabel.Text = DateTime.Now.AddDays(-1).ToString();
                            companyLabel.Text = "None Found";
                            ImageDRAVINIA.ImageUrl = "~/Images/redx.png";
                        }
                        else if (String.IsNullOrEmpty(DR.StringCipher.Decrypt(license["expires"], "CookieKeyPlaceholder")) == false)
                        {
                            expireLabel.Text = DR.StringCipher.Decrypt(license["expires"], "CookieKeyPlaceholder");
                            companyLabel.Text = DR.StringCipher.Decrypt(license["company"], "CookieKeyPlaceholder");
                            

                            try
                            {
                                // An expiry in the past, or one that DateTime.Parse cannot read,
                                // turns the image red, and a future date keeps what the feature
                                // check set; a stored expiry one day before now gives red even
                                // when the feature page matched.
                                if (DateTime.Parse(DR.StringCipher.Decrypt(license["expires"], "CookieKeyPlaceholder")) < DateTime.Now)
                                {
                                    ImageDRAVINIA.ImageUrl = "~/Images/redx.png";
                                }
                            }
                            catch
                            {
                                ImageDRAVINIA.ImageUrl = "~/Images/redx.png";
                            }

                        }



                    }
                    catch
                    {

                    }
                        
                }

               
                



                
            }
            catch
            {

            }


            // Each saved connection is probed against master. With no cookie the boxes are empty,
            // so the probe fails, the image turns red and testSQLConn adds an alert. Each probe
            // has a seven-second connect timeout, so unreachable servers can slow the first load
            // by that much per server.
            try
            {
                if (testSQLConn(RadCDRInstance.Text, "master", RadCDRUser.Text, RadCDRPassword.Text))
                {
                    ImageCDR.ImageUrl = "~/Images/greencheck.png";
                    
                }
                else
                {
                    ImageCDR.ImageUrl = "~/Images/redx.png";
                }
            }
            catch
            {

            }

        
            try
            {
                if (testSQLConn(RadRTCInstance.Text, "master", RadRTCUser.Text, RadRTCPassword.Text))
                {
                    ImageRTC.ImageUrl = "~/Images/greencheck.png";

                }
                else
                {
                    ImageRTC.ImageUrl = "~/Images/redx.png";
                }
            }
            catch
            {

            }

            try
            {
                if (testSQLConn(RadARCInstance.Text, "master", RadARCUser.Text, RadARCPassword.Text))
                {
                    ImageARC.ImageUrl = "~/Images/greencheck.png";

                }
                else
                {
                    ImageARC.ImageUrl = "~/Images/redx.png";
                }
            }
            catch
            {

            }
        }

        if (!this.Page.IsPostBack)
        {
            try
            {
                AGGreenCombo.Items.Clear();
                AGOrangeCombo.Items.Clear();
                ABGreenCombo.Items.Clear();
                ABOrangeCombo.Items.Clear();
                // Items are the strings 1 to 101, so index n holds the value n+1.
                for (int i = 1; i <= 101; i++)
                {
                    
                    ABGreenCombo.Items.Add(new RadComboBoxItem(i.ToString()));
                    ABOrangeCombo.Items.Add(new RadComboBoxItem(i.ToString()));
                    AGGreenCombo.Items.Add(new RadComboBoxItem(i.ToString()));
                    AGOrangeCombo.Items.Add(new RadComboBoxItem(i.ToString()));
                }

            }
            catch
            {
                
            }

            try
            {
                // These defaults, the values 5, 20, 25 and 65, stay when there is no thresholds
                // cookie. If a decrypt throws partway, that combo and the ones after it keep their
                // defaults and the checkbox step is skipped. A stored 20 becomes index 19.
                ABGreenCombo.SelectedIndex = 4;
                ABOrangeCombo.SelectedIndex = 19;
                AGGreenCombo.SelectedIndex = 24;
                AGOrangeCombo.SelectedIndex = 64;

                HttpCookie cookie = Request.Cookies["BOCThresholds"];
                if (cookie != null)
                {
                    ABGreenCombo.SelectedIndex = Convert.ToInt32(DR.StringCipher.Decrypt(cookie["abgreen"], "CookieKeyPlaceholder")) - 1;
                    ABOrangeCombo.SelectedIndex = Convert.ToInt32(DR.StringCipher.Decrypt(cookie["aborange"], "CookieKeyPlaceholder")) - 1;
                    AGGreenCombo.SelectedIndex = Convert.ToInt32(DR.StringCipher.Decrypt(cookie["aggreen"], "CookieKeyPlaceholder")) - 1;
                    AGOrangeCombo.SelectedIndex = Convert.ToInt32(DR.StringCipher.Decrypt(cookie["agorange"], "CookieKeyPlaceholder")) - 1;
                }

                try
                {
                    // This also runs when the cookie is absent; the indexer call then throws, and
                    // the inner catch leaves the checkbox as it is. Only a stored value of 1 ticks
                    // it.
                    if (Convert.ToInt32(DR.StringCipher.Decrypt(cookie["minorgrid"], "CookieKeyPlaceholder")) == 1)
                    {
                        CheckBox1.Checked = true;
                    }
                    else
                    {
                        CheckBox1.Checked = false;
                    }
                }
                catch
                {

                }

            }
            catch
            {

            }
        }

        try
        {
            // This runs on every request, postbacks included, and the final call targets the save
            // button.
            RadCDRPassword.Focus();
            RadRTCPassword.Focus();
            RadSave.Focus();
        }
        catch
        {

        }
    }



    /// <summary>
    /// First sets the labels to 'None Found' and yesterday's date, so a failed lookup leaves a
    /// license that already looks expired. It then fills the labels from two remote lookups keyed
    /// by the product key text and removes the 'Result:' prefix from each parsed reply. Each step
    /// has its own try block, so one failing step does not stop the cookie write or the summary
    /// message.
    /// </summary>
    private void updateLicense()
    {
        // imIt collects the summary lines sent at the end; company and user count go into it, the
        // expiry does not.
        string imIt = "New DRAVINIA License Update:\r\n";
        companyLabel.Text = "None Found";
        expireLabel.Text = DateTime.Now.AddDays(-1).ToString();
        try
        {
            string html = DR.Dlib.ParsePage(DR.Dlib.GetPageContent("http://licensing.example/portal/MyCompanyFromProduct.aspx?id=" + RadPK.Text));

            companyLabel.Text = html.Replace("Result:", "");
            imIt += "Company: " + companyLabel.Text + "\r\n";
        }
        catch
        {

        }

        try
        {
            string html2 = DR.Dlib.ParsePage(DR.Dlib.GetPageContent("http://licensing.example/portal/ContractEndsFromProduct.aspx?id=" + RadPK.Text));

            expireLabel.Text = html2.Replace("Result:", "");

            
        }
        catch
        {

        }


        try
        {
            // With a key, 'good' becomes True only when the expiry parses to a future date and the
            // feature page matches. With no key, the cookie records company None, yesterday's
            // expiry and False.
            if (String.IsNullOrEmpty(RadPK.Text) == false)
            {
                string enabled = "False";

                try
                {
                    // An expiry that cannot be parsed throws into the catch, leaving enabled as
                    // False and the image unchanged, but the cookie below is still written.
                    if (DateTime.Parse(expireLabel.Text) > DateTime.Now)
                    {

                        if (DR.Dlib.GetPageContent("https://reseller.licensing.example/reseller/DIFeatures.aspx?pk=" + RadPK.Text).Contains("DRAVINIA"))
                        {
                            enabled = "True";
                            
                            ImageDRAVINIA.ImageUrl = "~/Images/greencheck.png";
                        }
                        else
                        {
                            ImageDRAVINIA.ImageUrl = "~/Images/redx.png";
                        }
                        
                    }
                }
                catch
                {

                }

                // Page_Load reads company and expires from this cookie; no code in this page reads
                // the 'good' entry.
                List<string> l2 = new List<string>();
                l2.Add("company^" + companyLabel.Text);
                l2.Add("expires^" + expireLabel.Text);
                l2.Add("good^" + enabled);
                saveCookie("BOCLicenseSettings", l2);




            }
            else
            {

                List<string> l2 = new List<string>();
                l2.Add("company^None");
                l2.Add("expires^" + DateTime.Now.AddDays(-1).ToString());
                l2.Add("good^False");
                saveCookie("BOCLicenseSettings", l2);
                



            }
        }
        catch
        {

        }

        try
        {
            // Counts rows of AbDnMapping in the rtcab database, using the credentials typed into
            // the form, not those in the cookie; GetUserCount returns "0" on failure.
            imIt += "Users: " + GetUserCount(RadRTCInstance.Text, "rtcab", RadRTCUser.Text, RadRTCPassword.Text);
        }
        catch
        {

        }

        try
        {
            // Only spaces are escaped in the query value, and the response is ignored.
            DR.Dlib.GetPageContent("https://reseller.licensing.example/reseller/AlertIM.aspx?m=" + imIt.Replace(" ", "%20"));
        }
        catch
        {

        }

    }
    /// <summary>
    /// Saves the typed server, user and password along with a fixed database name before the test,
    /// so the values are kept even when the test fails; the test itself connects to master.
    /// </summary>
    protected void RadButtonRTC_Click(object sender, EventArgs e)
    {
        try
        {
            List<string> l = new List<string>();
            l.Add("server^" + RadRTCInstance.Text);
            l.Add("user^" + RadRTCUser.Text);
            l.Add("password^" + RadRTCPassword.Text);
            l.Add("db^rgsconfig");
            saveCookie("BOCRGSSettings", l);
        }
        catch
        {

        }

        if (testSQLConn(RadRTCInstance.Text, "master", RadRTCUser.Text, RadRTCPassword.Text))
        {
            ImageRTC.ImageUrl = "~/Images/greencheck.png";

        }
        else
        {
            ImageRTC.ImageUrl = "~/Images/redx.png";
            MessageBox("Sorry but there is something wrong with your connection please try again");
        }
    }
    /// <summary>
    /// Follows the same steps as the RTC handler, with its own cookie and images.
    /// </summary>
    protected void RadCDRTest_Click(object sender, EventArgs e)
    {
        try
        {
            List<string> l = new List<string>();
            l.Add("server^" + RadCDRInstance.Text);
            l.Add("user^" + RadCDRUser.Text);
            l.Add("password^" + RadCDRPassword.Text);
            l.Add("db^lcscdr");
            saveCookie("BOCCDRSettings", l);
        }
        catch
        {

        }
        if (testSQLConn(RadCDRInstance.Text, "master", RadCDRUser.Text, RadCDRPassword.Text))
        {
            ImageCDR.ImageUrl = "~/Images/greencheck.png";

        }
        else
        {
            ImageCDR.ImageUrl = "~/Images/redx.png";
            MessageBox("Sorry but there is something wrong with your connection please try again");
        }
    }
    /// <summary>
    /// Follows the same steps as the RTC handler, and stores the same fixed database name as the
    /// CDR group.
    /// </summary>
    protected void RadARCTest_Click(object sender, EventArgs e)
    {
        try
        {
            List<string> l = new List<string>();
            l.Add("server^" + RadARCInstance.Text);
            l.Add("user^" + RadARCUser.Text);
            l.Add("password^" + RadARCPassword.Text);
            l.Add("db^lcscdr");
            saveCookie("BOCARCSettings", l);
        }
        catch
        {

        }
        if (testSQLConn(RadARCInstance.Text, "master", RadARCUser.Text, RadARCPassword.Text))
        {
            ImageARC.ImageUrl = "~/Images/greencheck.png";

        }
        else
        {
            ImageARC.ImageUrl = "~/Images/redx.png";
            MessageBox("Sorry but there is something wrong with your connection please try again");
        }
    }

    /// <summary>
    /// Returns true only when the connection opens and the query on information_schema.tables
    /// returns a row. An open or query failure shows the error text in a browser alert through
    /// MessageBox and returns false. Null arguments become empty strings, so an empty server name
    /// fails at Open.
    /// </summary>
    private bool testSQLConn(string server, string db, string user, string pw)
    {
        bool res = false;
        try
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.InitialCatalog = db ?? "";
            builder.DataSource = server ?? "";
            builder.ConnectTimeout = 7;
            builder.UserID = user ?? "";
            builder.Password = pw ?? "";
            SqlConnection conn = new SqlConnection(builder.ConnectionString);
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand();

                cmd.Connection = conn;

                cmd.CommandText = "SELECT top 1 * FROM information_schema.tables";

                SqlDataReader dataReader = null;

                dataReader = cmd.ExecuteReader();

                if (dataReader.HasRows)
                {
                    res = true;
                }
            }
            catch (Exception t)
            {
                MessageBox("Error:" + t.Message);
            }
            finally
            {
                // The finally block releases the connection even when Open or the query throws.
                conn.Close();
                conn.Dispose();
            }
        }
        catch
        {

        }

        return res;
    }

    /// <summary>
    /// Starts from the request's cookie of the same name, so keys not given here keep the values
    /// the browser sent, then encrypts each value and sets the cookie to expire in two years. Text
    /// before the first '^' is the key and the text after it is the value; an entry with no '^'
    /// throws on parts[1] and is skipped.
    /// </summary>
    private void saveCookie(string name, List<string> values)
    {
        try
        {


            HttpCookie cookie = Request.Cookies[name];

            if (cookie == null)
            {
                cookie = new HttpCookie(name);
            }

            foreach (string s in values)
            {
                try
                {
                    string[] parts = s.Split("^".ToCharArray());
                    cookie[parts[0]] = DR.StringCipher.Encrypt(parts[1], "CookieKeyPlaceholder");
                }
                catch
                {

                }
            }

            cookie.Expires = DateTime.Now.AddYears(2);

            Response.Cookies.Add(cookie);
        }
        catch
        {

        }
    }

    /// <summary>
    /// Adds a label whose text is a script block calling window.alert, so the message appears when
    /// the page renders. JavaScriptStringEncode keeps quotes and line breaks inside the string
    /// literal, and several calls in one request add several alerts.
    /// </summary>
    private void MessageBox(string msg)
    {
        try
        {
            System.Web.UI.WebControls.Label lbl = new System.Web.UI.WebControls.Label();

            lbl.Text = "<script language='javascript'>" + Environment.NewLine + "window.alert('" + HttpUtility.JavaScriptStringEncode(msg) + "')</script>";

            Page.Controls.Add(lbl);
        }
        catch
        {

        }
    }
    /// <summary>
    /// The key is written only when it is not empty, so clearing the box keeps the previous key
    /// cookie. Thresholds are stored as index plus one to match the minus one in Page_Load, so
    /// index 19 is stored as 20.
    /// </summary>
    protected void RadSave_Click(object sender, EventArgs e)
    {

        try
        {
            if (String.IsNullOrEmpty(RadPK.Text) == false)
            {
                List<string> l = new List<string>();
                l.Add("pk^" + RadPK.Text);

                saveCookie("BOCPKSettings", l);
            }
        }
        catch
        {

        }

        try
        {
            List<string> l = new List<string>();
            l.Add("abgreen^" + (ABGreenCombo.SelectedIndex + 1).ToString());
            l.Add("aborange^" + (ABOrangeCombo.SelectedIndex + 1).ToString());
            l.Add("aggreen^" + (AGGreenCombo.SelectedIndex + 1).ToString());
            l.Add("agorange^" + (AGOrangeCombo.SelectedIndex + 1).ToString());
            if (CheckBox1.Checked)
            {
                l.Add("minorgrid^1");
            }
            else
            {
                l.Add("minorgrid^0");
            }

            saveCookie("BOCThresholds", l);
        }
        catch
        {

        }
        try
        {
            // Reuses the three test handlers with null arguments, which save and test each
            // connection again; each failing connection can add two alerts.
            RadButtonRTC_Click(null, null);
            RadCDRTest_Click(null, null);
            RadARCTest_Click(null, null);
            
        }
        catch
        {

        }

    }
    protected void RadComboBox1_SelectedIndexChanged(object sender, Telerik.Web.UI.RadComboBoxSelectedIndexChangedEventArgs e)
    {

    }
    /// <summary>
    /// Only refreshes the license; the result shows in the labels and is stored in the license
    /// cookie.
    /// </summary>
    protected void Button1_Click(object sender, EventArgs e)
    {
        updateLicense();
    }

    /// <summary>
    /// Returns the count as text, or "0" when the connection, query or read fails. Unlike
    /// testSQLConn, it writes errors to the console and not to an alert.
    /// </summary>
    private String GetUserCount(string server, string db, string user, string pw)
    {
        String res = "0";
        try
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.InitialCatalog = db ?? "";
            builder.DataSource = server ?? "";
            builder.ConnectTimeout = 7;
            builder.UserID = user ?? "";
            builder.Password = pw ?? "";
            SqlConnection conn = new SqlConnection(builder.ConnectionString);
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand();

                cmd.Connection = conn;

                cmd.CommandText = "SELECT count(*) as cnt from AbDnMapping";

                SqlDataReader dataReader = null;

                dataReader = cmd.ExecuteReader();

                if (dataReader.HasRows)
                {
                    dataReader.Read();
                    // count(*) returns one row of type int whenever the query runs, so reading it
                    // with GetInt32 matches that type.
                    res = dataReader.GetInt32(0).ToString();



                }
            }
            catch (Exception t)
            {
                Console.WriteLine(t.Message);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
        }
        catch
        {

        }
        return res;

    }
    /// <summary>
    /// Expires every cookie the browser sent, then redirects to this page. That fresh load finds no
    /// settings, so it shows empty boxes, the default thresholds and red connection images.
    /// </summary>
    protected void RadSave0_Click(object sender, EventArgs e)
    {
        try
        {
            String[] myCookies = Request.Cookies.AllKeys;
            foreach (String cookieName in myCookies)
            {
                // Indexing Response.Cookies by name creates an outgoing cookie, so this expired
                // copy replaces the browser's copy.
                Response.Cookies[cookieName].Expires = DateTime.Now.AddDays(-1);
            }
        }
        catch
        {

        }
        Response.Redirect("Settings.aspx");
    }
}
