/*
 * Ranks users over a chosen date range in two top-20 lists from the CDR catalog, one by number of
 * calls and one by total minutes, each shown in a grid and a chart. Page_Load checks the license
 * cookie and builds connection strings from the encrypted settings cookies. getUsers then loads
 * the display names, getdata and getdata2 fill the grid lists, and getgraph copies those into the
 * chart lists before binding. getUsers must run before either query, because only URIs found in
 * UsersUri are kept and named.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;

public partial class RP_UsersTop20_Range : Page
{
	/// <summary>
	/// Each connection string is rebuilt on every load by makeDBConnString and is empty if building
	/// it throws.
	/// </summary>
	string RGDyncString = "";
	string RGConfigString = "";
	string CDRString = "";

	/// <summary>
	/// One chart point; getgraph passes false for IsExploded on every point.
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

	private List<GraphClass> _chatsGraph = new List<GraphClass>();

	public class DataClass
	{
		private string _name;
		private double _val;

		public DataClass(string name, double val)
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
	/// Rows for RadGrid1: display name and call count, at most 20.
	/// </summary>
	private List<DataClass> _data = new List<DataClass>();

	private List<GraphClass> _chatsGraph2 = new List<GraphClass>();

	private List<DataClass> _data2 = new List<DataClass>();

	private List<string> RGUri = new List<string>();

	/// <summary>
	/// Entries of the form "uri^display name", filled by getUsers and searched by prefix in isUser
	/// and getUserName.
	/// </summary>
	private List<string> UsersUri = new List<string>();

	protected void Page_Load(object sender, EventArgs e)
	{
		try
		{
			// A missing cookie sends the user to Settings. The page goes to Expired only when the
			// decrypted expiry date has passed and "good" decrypts to "False". Any exception here,
			// such as a bad cookie or an unparsable date, is swallowed and the page carries on.
			HttpCookie myCookie = Request.Cookies["BOCLicenseSettings"];
			if (myCookie == null)
			{
				Response.Redirect("Settings.aspx");
			}
			else
			{
				if (!string.IsNullOrEmpty(DR.StringCipher.Decrypt(myCookie["expires"], "CookieKeyPlaceholder")))
				{
					if ((DateTime.Parse(DR.StringCipher.Decrypt(myCookie["expires"], "CookieKeyPlaceholder")) < DateTime.Now) && (DR.StringCipher.Decrypt(myCookie["good"], "CookieKeyPlaceholder") == "False"))
					{
						Response.Redirect("Expired.aspx");
					}
				}
			}
		}
		catch
		{ }

		try
		{
			RGDyncString = makeDBConnString("BOCRGSSettings", "rgsdyn");
			RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
			CDRString = makeDBConnString("BOCCDRSettings", "lcsCDR");

			string enableminor = "0";
			// Minor grid lines are hidden only when the value is exactly "0"; a missing cookie
			// gives "" and leaves them shown.
			enableminor = getCookieValue("BOCThresholds", "minorgrid");
			if (enableminor == "0")
			{

				RadHtmlChart1.PlotArea.XAxis.MinorGridLines.Visible = false;
				RadHtmlChart2.PlotArea.XAxis.MinorGridLines.Visible = false;
				RadHtmlChart1.PlotArea.YAxis.MinorGridLines.Visible = false;
				RadHtmlChart2.PlotArea.YAxis.MinorGridLines.Visible = false;
			}
		}
		catch
		{ }

		// The controls hold these same list objects, so rows added later appear when DataBind
		// runs.
		RadHtmlChart1.DataSource = _chatsGraph;
		RadGrid1.DataSource = _data;

		RadHtmlChart2.DataSource = _chatsGraph2;
		RadGrid2.DataSource = _data2;

		if (!Page.IsPostBack)
		{
			// The default range is today at midnight to tomorrow at midnight. It is set only on
			// the first load, so postbacks keep the user's picks.
			RadDatePicker1.SelectedDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
			RadDatePicker2.SelectedDate = DateTime.Now.Date.AddDays(1);
		}

		try
		{
			// If loading names fails, UsersUri stays empty, isUser rejects every row, and both
			// grids come out empty.
			getUsers();
		}
		catch
		{
		}

		getdata();
		RadGrid1.DataBind();

		getdata2();
		RadGrid2.DataBind();

		getgraph();
		RadHtmlChart1.DataBind();
		RadHtmlChart2.DataBind();

	}

	/// <summary>
	/// Cookie values that are missing or fail to decrypt become empty strings here.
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
		catch { }
		return conn;
	}


	private string getCookieValue(string cookiename, string val)
	{
		string r = "";
		try
		{
			HttpCookie myCookie = Request.Cookies[cookiename];

			if (myCookie != null)
			{
				// A missing key or a failed decryption lands in the catch and yields "".
				r = DR.StringCipher.Decrypt(myCookie[val], "CookieKeyPlaceholder");
			}
		}
		catch
		{
			r = "";
		}

		return r;
	}

	private void getdata()
	{
		using (SqlConnection cn = new SqlConnection(CDRString))
		{
			try
			{
				cn.Open();
				SqlCommand command = new SqlCommand();
				command.Connection = cn;
				// Calls are counted per user as User2Id and as User1Id, the two sets are joined
				// with a union, and the result is summed per UserUri. Minutes are whole: 150
				// seconds gives 2. Rows are ordered by call count.
				command.CommandText = "select sum(numberOfCalls) as numberOfCalls, sum(totalSeconds) / 60 as totalMinutes, UserUri from (select count(1) as numberOfCalls, sum(datediff(second, InviteTime, SessionEndTime)) as totalSeconds, u.UserUri from SessionDetails s  inner join Users u on s.User2Id = u.UserId where s.MediaTypes in (16, 32, 48) and SessionEndTime > @startDate and SessionEndTime < @endDate group by u.UserUri union select count(1) as numberOfCalls, sum(datediff(second, InviteTime, SessionEndTime)) as totalSeconds, u.UserUri from SessionDetails s inner join Users u on s.User1Id = u.UserId where s.MediaTypes in (16, 32, 48) and SessionEndTime > @startDate and SessionEndTime < @endDate group by u.UserUri) tbl0 group by UserUri order by numberOfCalls desc";
				// A date picker with no date sends DBNull, so the range matches no rows.
				command.Parameters.AddWithValue("@startDate", (object)RadDatePicker1.SelectedDate ?? DBNull.Value);
				command.Parameters.AddWithValue("@endDate", (object)RadDatePicker2.SelectedDate ?? DBNull.Value);

				SqlDataReader reader = null;
				reader = command.ExecuteReader();
				if (reader.HasRows)
				{
					while (reader.Read())
					{
						// The loop stops after 20 kept rows. Rows for URIs missing from UsersUri
						// are skipped and not counted, so the list can reach further down the
						// ranking.
						if (_data.Count == 20)
						{
							break;
						}

						try
						{
							// The CDR UserUri is matched with "sip:" put in front of it.
							if (isUser("sip:" + reader.GetString(2)))
							{
								// Column 0 is numberOfCalls. A failing row raises an alert and the
								// loop goes on to the next row.
								_data.Add(new DataClass(getUserName("sip:" + reader.GetString(2)), Convert.ToDouble(reader.GetInt32(0))));
							}
						}
						catch (Exception ex)
						{
							MessageBox(ex.Message);
						}
					}
				}

				cn.Close();
			}
			catch (Exception ex)
			{
				MessageBox(ex.Message);
			}
		}
	}



	private void getdata2()
	{
		using (SqlConnection cn = new SqlConnection(CDRString))
		{
			try
			{
				cn.Open();
				SqlCommand command = new SqlCommand();
				command.Connection = cn;
				// This is the same query as in getdata, but ordered by minutes first, with call
				// count breaking ties.
				command.CommandText = "select sum(numberOfCalls) as numberOfCalls, sum(totalSeconds) / 60 as totalMinutes, UserUri from (select count(1) as numberOfCalls, sum(datediff(second, InviteTime, SessionEndTime)) as totalSeconds, u.UserUri from SessionDetails s inner join Users u on s.User2Id = u.UserId where s.MediaTypes in (16, 32, 48) and SessionEndTime > @startDate and SessionEndTime < @endDate group by u.UserUri union select count(1) as numberOfCalls, sum(datediff(second, InviteTime, SessionEndTime)) as totalSeconds, u.UserUri from SessionDetails s inner join Users u on s.User1Id = u.UserId where s.MediaTypes in (16, 32, 48) and SessionEndTime > @startDate and SessionEndTime < @endDate group by u.UserUri) tbl0 group by UserUri order by totalMinutes desc, numberOfCalls desc";
				command.Parameters.AddWithValue("@startDate", (object)RadDatePicker1.SelectedDate ?? DBNull.Value);
				command.Parameters.AddWithValue("@endDate", (object)RadDatePicker2.SelectedDate ?? DBNull.Value);

				SqlDataReader reader = null;
				reader = command.ExecuteReader();
				if (reader.HasRows)
				{
					while (reader.Read())
					{
						if (_data2.Count == 20)
						{
							break;
						}

						try
						{
							if (isUser("sip:" + reader.GetString(2)))
							{
								// Column 1 is totalMinutes.
								_data2.Add(new DataClass(getUserName("sip:" + reader.GetString(2)), Convert.ToDouble(reader.GetInt32(1))));
							}
						}
						catch (Exception ex)
						{
							MessageBox(ex.Message);
						}
					}
				}

				cn.Close();
			}
			catch (Exception ex)
			{
				MessageBox(ex.Message);
			}
		}
	}

	private void getgraph()
	{
		// Clearing first makes the charts show only the current grid lists.
		_chatsGraph.Clear();
		foreach (var D in _data)
		{
			_chatsGraph.Add(new GraphClass(D.Name, D.Val, false));
		}

		_chatsGraph2.Clear();
		foreach (var D in _data2)
		{
			_chatsGraph2.Add(new GraphClass(D.Name, D.Val, false));
		}
	}

	private void MessageBox(string msg)
	{
		try
		{
			Label lbl = new Label();
			// The alert goes out as script in a Label. JavaScriptStringEncode keeps quotes in the
			// message from breaking the string, and each call adds another alert.
			lbl.Text = "<script language='javascript'>" + Environment.NewLine + "window.alert('" + HttpUtility.JavaScriptStringEncode(msg) + "')</script>";
			Page.Controls.Add(lbl);
		}
		catch
		{ }
	}

	private void getWorkflows()
	{
		RGUri.Clear();
		RGConfigString = makeDBConnString("BOCRGSSettings", "rgsconfig");
		using (SqlConnection cn = new SqlConnection(RGConfigString))
		{
			try
			{
				cn.Open();
				SqlCommand command = new SqlCommand();
				command.Connection = cn;
				command.CommandText = "select PrimaryUri, Name from Workflows";

				SqlDataReader reader = null;
				reader = command.ExecuteReader();
				if (reader.HasRows)
				{
					while (reader.Read())
					{
						try
						{
							RGUri.Add(reader.GetString(0) + "^" + reader.GetString(1));
						}
						catch
						{ }
					}
				}

				cn.Close();
			}
			catch (Exception ex)
			{
				MessageBox(ex.Message);
			}
		}
	}

	private void getUsers()
	{
		UsersUri.Clear();
		// This overwrites the shared RGConfigString with the mgc string.
		RGConfigString = makeDBConnString("BOCRGSSettings", "mgc");
		using (SqlConnection cn = new SqlConnection(RGConfigString))
		{
			try
			{
				cn.Open();
				SqlCommand command = new SqlCommand();
				command.Connection = cn;
				// Only principals that have a display name are read; rows whose columns can't be
				// read as strings are skipped.
				command.CommandText = "select prinUri, prinDisplayName from tblPrincipal where prinDisplayName is not null";

				SqlDataReader reader = null;
				reader = command.ExecuteReader();
				if (reader.HasRows)
				{
					while (reader.Read())
					{
						try
						{
							UsersUri.Add(reader.GetString(0) + "^" + reader.GetString(1));
						}
						catch
						{ }
					}
				}

				cn.Close();
			}
			catch (Exception ex)
			{
				MessageBox(ex.Message);
			}
		}
	}

	/// <summary>
	/// Returns the name from the first entry that starts with uri + "^". For example, "sip:a@x"
	/// matches "sip:a@x^Ann" and returns "Ann". The "^" keeps "sip:a@x" from matching
	/// "sip:a@xy...". If nothing matches, the result is "Name NA".
	/// </summary>
	private string getUserName(string uri)
	{
		string result = "Name NA";

		foreach (string user in UsersUri)
		{
			try
			{
				if (user.StartsWith(uri + "^"))
				{
					return user.Split('^')[1];
				}
			}
			catch
			{ }
		}

		return result;
	}

	private string getRGName(string uri)
	{
		string result = "Name NA";

		foreach (string user in RGUri)
		{
			try
			{
				if (user.StartsWith(uri + "^"))
				{
					return user.Split('^')[1];
				}
			}
			catch
			{ }
		}

		return result;
	}

	private bool isRG(string uri)
	{
		bool result = false;

		foreach (string user in RGUri)
		{
			try
			{
				if (user.StartsWith(uri + "^"))
				{
					result = true;
					break;
				}
			}
			catch
			{ }
		}

		return result;
	}

	/// <summary>
	/// Uses the same prefix rule as getUserName, so it returns true exactly when getUserName would
	/// find a name.
	/// </summary>
	private bool isUser(string uri)
	{
		bool result = false;

		foreach (string user in UsersUri)
		{
			try
			{
				if (user.StartsWith(uri + "^"))
				{
					result = true;
					break;
				}
			}
			catch
			{ }
		}

		return result;
	}
}
