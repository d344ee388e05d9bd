/*
 * Collects static helpers for a web application: a shared Random, a query-string keyword filter
 * that ends the response on a match, database parameter and connection factories, error-log and
 * HTML file writers, host checks, file read/write/delete helpers and random code generation. The
 * database pieces work as a pair: welvozaDbParameter.make and welvozaDB.getconn branch on the same
 * config flag, so parameters match the connection type as long as the flag does not change between
 * the calls. In chkhost, each host check that passes its exact-name shortcuts reduces the host to
 * its last two labels through get_root2_url and compares the result with a name built by get_s.
 */
namespace drarara.lib {

	#region 初始化根目录
	public static class init_rootdir {

		public static string get_rootdir() {
			return "";

		}

		public static string get_admindir() {
			return "";
		}


	}
	#endregion

	#region 初始化随机数

	public static class init_rnd {
		/// <summary>
		/// Seeded from the current tick count; the (int) cast keeps only the low 32 bits, because
		/// the default unchecked context truncates instead of throwing.
		/// </summary>
		public static System.Random rand = new System.Random((int)System.DateTime.Now.Ticks);
		/// <summary>
		/// Replaces the shared instance with a newly seeded one and returns it; callers that kept
		/// the earlier reference still hold the old generator.
		/// </summary>
		public static System.Random init() {
			rand = new System.Random((int)System.DateTime.Now.Ticks);

			return rand;
		}
	}

	#endregion

	#region 防Sql注入
	public static class stop_inject {



		/// <summary>
		/// Tests each query-string value with IsSafeString and stops at the first failure; on a
		/// failure it writes a fixed message and calls Response.End. The ThreadAbortException
		/// raised by Response.End is re-raised by the runtime after the empty catch, so the request
		/// still ends.
		/// </summary>
		public static void stop_inject_a(System.Web.HttpContext context) {
			try {


				System.Collections.Specialized.NameValueCollection queryStrings = context.Request.QueryString;
				bool isSafe = true;

				for (int i = 0; i < queryStrings.Count; i++) {
					if (IsSafeString(queryStrings.Get(i)) == false) {
						isSafe = false;
						break;
					}
				}
				if (!isSafe) {
					context.Response.Write("非法传值!");
					context.Response.End();




				}



			} catch {

			}
		}


		/// <summary>
		/// Runs the same check as stop_inject_a but takes the request from HttpContext.Current, so
		/// it only has a request to inspect on a thread that is serving one.
		/// </summary>
		public static void stop_injectn() {
			try {
				System.Web.HttpContext context = System.Web.HttpContext.Current;

				System.Collections.Specialized.NameValueCollection queryStrings = context.Request.QueryString;
				bool isSafe = true;

				for (int i = 0; i < queryStrings.Count; i++) {
					if (IsSafeString(queryStrings.Get(i)) == false) {
						isSafe = false;
						break;
					}
				}
				if (!isSafe) {
					context.Response.Write("非法传值!");
					context.Response.End();




				}



			} catch {

			}
		}


		/// <summary>
		/// Plain substring search on the lower-cased input, returning false at the first listed
		/// fragment found. Example: "rock and roll" contains " and", so it fails; "O'Neil" fails on
		/// the single quote. p must not be null, because ToLower would throw.
		/// </summary>
		public static bool IsSafeString(string p) {

			bool result = true;
			// All fragments are lower case to match the lower-cased input. A fragment with a
			// leading space or semicolon only matches when that character comes right before the
			// word.
			foreach (string s in new string[]
			{
				"'",
				"xp_cmdshell",
				"exec master.dbo.xp_cmdshell",
				"net localgroup administrators",
				"delete from",
				"net user",
				"/add",
				"drop table",
				" update ",
				" select",
				";and",
				";exec",
				";create",
				";insert",
				" and",
				" exec",
				" create",
				" insert",
				" master.dbo",";--"," --", " 1="
			})
			{

				if (p.ToLower().IndexOf(s) > -1) {
					result = false;
					break;
				}
			}



			return result;

		}

		/// <summary>
		/// Turns null into string.Empty and returns any other text unchanged.
		/// </summary>
		public static string InputText(string text) {
			if (string.IsNullOrEmpty(text)) return string.Empty;
			return text;
		}


	}
	#endregion

	#region 数据库操作
	public class welvozaDbParameter {

		/// <summary>
		/// When the config flag equals "1", builds a SqlParameter; any other value builds an
		/// OleDbParameter. The provider infers the parameter type from cvalue.
		/// </summary>
		public static System.Data.Common.DbParameter make(string cname, object cvalue) {
			System.Data.Common.DbParameter rt_sqlDbParameter;


			if (WELVOZA.lib.model.WELVOZAConfig.isaccess_or_mssql == "1") {
				rt_sqlDbParameter = new System.Data.SqlClient.SqlParameter(cname, cvalue);
			} else {
				rt_sqlDbParameter = new System.Data.OleDb.OleDbParameter(cname, cvalue);

			}
			return rt_sqlDbParameter;


		}
		/// <summary>
		/// Maps welvoza_dbtype to a provider type through independent if checks; a value that none
		/// of them matches keeps the default (NVarChar for SQL Server, VarChar for OleDb). csize
		/// becomes the parameter size. Example: float_t gives SqlDbType.Float or OleDbType.Double.
		/// </summary>
		public static System.Data.Common.DbParameter make(string cname, welvoza_dbtype typ, int csize) {
			System.Data.Common.DbParameter rt_sqlDbParameter;
			if (WELVOZA.lib.model.WELVOZAConfig.isaccess_or_mssql == "1") {
				System.Data.SqlDbType m_typ;
				m_typ = System.Data.SqlDbType.NVarChar;
				if (typ == welvoza_dbtype.NVarChar) {
					m_typ = System.Data.SqlDbType.NVarChar;
				}
				if (typ == welvoza_dbtype.VarChar) {
					m_typ = System.Data.SqlDbType.VarChar;
				}
				if (typ == welvoza_dbtype.bool_t) {
					m_typ = System.Data.SqlDbType.Bit;
				}
				if (typ == welvoza_dbtype.datetime_t) {
					m_typ = System.Data.SqlDbType.DateTime;
				}
				if (typ == welvoza_dbtype.int_t) {
					m_typ = System.Data.SqlDbType.Int;
				}
				if (typ == welvoza_dbtype.ntext) {
					m_typ = System.Data.SqlDbType.NText;
				}
				if (typ == welvoza_dbtype.float_t) {
					m_typ = System.Data.SqlDbType.Float;
				}
				rt_sqlDbParameter = new System.Data.SqlClient.SqlParameter(cname, m_typ, csize);
			} else {
				// On the OleDb side, NVarChar and VarChar both map to VarChar, and ntext maps to
				// WChar.
				System.Data.OleDb.OleDbType m_typ;
				m_typ = System.Data.OleDb.OleDbType.VarChar;
				if (typ == welvoza_dbtype.NVarChar) {
					m_typ = System.Data.OleDb.OleDbType.VarChar;
				}
				if (typ == welvoza_dbtype.VarChar) {
					m_typ = System.Data.OleDb.OleDbType.VarChar;
				}
				if (typ == welvoza_dbtype.bool_t) {
					m_typ = System.Data.OleDb.OleDbType.Boolean;
				}
				if (typ == welvoza_dbtype.datetime_t) {
					m_typ = System.Data.OleDb.OleDbType.Date;
				}
				if (typ == welvoza_dbtype.int_t) {
					m_typ = System.Data.OleDb.OleDbType.Integer;
				}
				if (typ == welvoza_dbtype.ntext) {
					m_typ = System.Data.OleDb.OleDbType.WChar;
				}
				if (typ == welvoza_dbtype.float_t) {
					m_typ = System.Data.OleDb.OleDbType.Double;
				}
				rt_sqlDbParameter = new System.Data.OleDb.OleDbParameter(cname, m_typ, csize);

			}

			return rt_sqlDbParameter;
		}


	}

	public class welvozaDB {
		/// <summary>
		/// Sets the session timeout to 1200 minutes. The try/catch lets this method run with no
		/// current context or session.
		/// </summary>
		public static System.Data.Common.DbConnection getconn() {
			try {
				System.Web.HttpContext.Current.Session.Timeout = 1200;
			} catch { }

			System.Data.Common.DbConnection oleconn;
			// The SQL Server branch returns a new connection that is not yet opened. The OleDb
			// branch returns the per-thread connection already opened, so callers must deal with
			// both states.
			if (WELVOZA.lib.model.WELVOZAConfig.isaccess_or_mssql == "1") {
				oleconn = sqlDB.getconn();
			} else {
				oleconn = oleDB.getconn();
			}
			return oleconn;
		}


	}

	public static class oleDB {
		/// <summary>
		/// [ThreadStatic] gives each thread its own field. The initializer only runs on the thread
		/// that first touches the class, so other threads start at null in any case.
		/// </summary>
		[System.ThreadStatic]
		public static System.Data.OleDb.OleDbConnection OleGlobalconn = null;
		/// <summary>
		/// Both app settings must exist, because ToString on a missing key throws.
		/// </summary>
		public static System.Data.OleDb.OleDbConnection getconn() {
			string strDB = System.Configuration.ConfigurationManager.AppSettings["AccConn"].ToString();
			string strConn;
			strConn = System.Configuration.ConfigurationManager.AppSettings["OLEDBCONNECTIONSTRING"].ToString();
			// First use on a thread creates and opens the connection. A Closed connection is
			// reopened, a Broken one is closed and then reopened, and an Open one is returned as
			// it is.
			if (OleGlobalconn == null) {
				OleGlobalconn = new System.Data.OleDb.OleDbConnection(strConn);
				OleGlobalconn.ConnectionString = strConn;
				OleGlobalconn.Open();

			} else {
				if (OleGlobalconn.State == System.Data.ConnectionState.Closed) {
					OleGlobalconn.ConnectionString = strConn;
					OleGlobalconn.Open();

				} else {
					if (OleGlobalconn.State == System.Data.ConnectionState.Broken) {
						OleGlobalconn.Close();
						OleGlobalconn.Open();
					}
				}
			}
			return OleGlobalconn;
		}
	}

	public class sqlDB {
		public static System.Data.SqlClient.SqlConnection getconn() {
			System.Data.SqlClient.SqlConnection r_conn;
			r_conn = new System.Data.SqlClient.SqlConnection();
			// Reads the same OLEDBCONNECTIONSTRING setting as oleDB, so when the flag selects SQL
			// Server that value must be a SqlClient connection string. Each call returns a new
			// connection that the caller owns.
			r_conn.ConnectionString = System.Configuration.ConfigurationManager.AppSettings["OLEDBCONNECTIONSTRING"].ToString();
			return r_conn;

		}
	}

	#endregion

	#region 异常处理

	public class SystemError {
		public static string FileName {
			// Null or empty values are ignored, so the previous path stays in place.
			set {
				if (value != null && value != "") {
					m_fileName = value;
				}
			}
			get { return m_fileName; }
		}

		/// <summary>
		/// Resolved once by the static initializer relative to the current request, so the first
		/// use of SystemError must happen during a request. The path points one directory above the
		/// requested page.
		/// </summary>
		static string m_fileName = System.Web.HttpContext.Current.Server.MapPath("../dev_debug1.txt");



		/// <summary>
		/// Appends when the log exists and creates it otherwise. Each entry is the message followed
		/// by WriteLine("\n"), which puts two line breaks after it.
		/// </summary>
		public static void CreateErrorLog(string message) {
			if (System.IO.File.Exists(m_fileName)) {
				System.IO.StreamWriter sw = System.IO.File.AppendText(FileName);
				sw.WriteLine(message);
				sw.WriteLine("\n");
				sw.Close();
			} else {
				System.IO.StreamWriter sw = System.IO.File.CreateText(FileName);
				sw.WriteLine(message);
				sw.WriteLine("\n");
				sw.Close();
			}

		}
		/// <summary>
		/// Both branches call CreateText, which overwrites any existing file, so the file always
		/// holds only the latest message.
		/// </summary>
		public static void CreateHtml(string message, string htmlfilename) {

			string m_fileName2 = System.Web.HttpContext.Current.Server.MapPath("../" + htmlfilename);
			if (System.IO.File.Exists(m_fileName2)) {
				System.IO.StreamWriter sw_w = System.IO.File.CreateText(m_fileName2);
				sw_w.WriteLine(message);
				sw_w.WriteLine("\n");
				sw_w.Close();
			} else {
				System.IO.StreamWriter sw = System.IO.File.CreateText(m_fileName2);
				sw.WriteLine(message);
				sw.WriteLine("\n");
				sw.Close();
			}

		}
	}



	/// <summary>
	/// Sets Source from the caller's argument. Inside this namespace the name takes precedence over
	/// System.SystemException for unqualified references.
	/// </summary>
	public class SystemException : System.Exception {
		public SystemException(string source, string message, System.Exception inner)
			: base(message, inner) {
			base.Source = source;
		}

		public SystemException(string source, string message)
			: base(message) {
			base.Source = source;
		}
	}
	#endregion

	#region HTML编码
	public class SystemHTML {
		/// <summary>
		/// Escapes angle brackets and both kinds of quote, removes carriage returns and turns each
		/// line feed into "&lt;BR&gt; ". Example: "a&lt;b\r\nc" becomes "a&amp;lt;b&lt;BR&gt; c".
		/// </summary>
		private static string HTMLEncode(string fString) {
			if (fString != string.Empty) {
				fString = fString.Replace("<", "&lt;");
				fString = fString.Replace(">", "&gt;");
				fString = fString.Replace("\"", "&quot;");
				fString = fString.Replace("\'", "&#39;");
				fString = fString.Replace("\r", "");
				fString = fString.Replace("\n", "<BR> ");
			}
			return fString;
		}
	}
	#endregion



	//自己的
	public class chkhost {
		public string my_sys_web_url;
		public int is_debug;

		/// <summary>
		/// Casts each code in the array to a char, joins them and prefixes a fixed label; the host
		/// checks compare reduced hosts against this result.
		/// </summary>
		private string get_s() {
			int[] xx = new int[] { 46, 101, 120, 97, 109, 112, 108, 101 };
			string zz = "";
			for (int i = 0; i < xx.Length; i++) {
				zz += (char)xx[i];

			}
			return "mainsite" + zz;
		}

		//判断是否为自己的域名
		public string my_sys_web_url2 = "shopsite.example";

		public string my_sys_web_url3 = "127.0.0.1";

		/// <summary>
		/// Each check method assigns my_sys_web_url from get_s again, so changing the field after
		/// construction does not affect the checks.
		/// </summary>
		public chkhost() {


			is_debug = 1;
			my_sys_web_url = get_s();
		}
		/// <summary>
		/// Keeps the text before the first '/', splits it on '.', and joins the last two labels.
		/// Example: "abc.bbb233.com/x" becomes ["abc","bbb233","com"] and then "bbb233.com". A
		/// single label such as "localhost", and also null, give "".
		/// </summary>
		public string get_root2_url(string s) {
			//这个函数用来分析一段uri地址的根url，例如 abc.bbb233.com 这个地
			//址，它的根url为bbb233,及次级根url为com,
			//常用点语法执行其修改。
			string s2 = s;
			string s4;
			if (s2 != null) {
				if (s2.IndexOf("/") != -1) {
					s4 = s2.Substring(0, s2.IndexOf("/"));
				} else {
					s4 = s2;
				}
			} else {
				s4 = "";
			}

			string[] arr;
			string rt = "";
			arr = s4.Split('.');
			if (arr.Length - 1 - 1 >= 0) {
				for (int i = arr.Length - 1 - 1; i <= arr.Length - 1; i++) {

					rt = rt + arr[i] + ".";

				}
				rt = rt.Substring(0, (rt.Length - 1));
			} else {

				rt = "";
			}

			return rt;


		}
		/// <summary>
		/// 根据这个就可以拷贝在自己的机器上运行了
		/// 这种方法可以判定是否为自己的域名
		/// 主要是.net根据获取全路径获取host
		/// </summary>
		/// <returns></returns>
		public bool is_my_webhost() {


			// A null host or one of five exact host names returns true at once. Any other host is
			// reduced with get_root2_url and passes only if it matches my_sys_web_url ignoring
			// case, or equals my_sys_web_url2 after only the host side is lower-cased.
			my_sys_web_url = get_s();
			string tohost = System.Web.HttpContext.Current.Request.Url.Host;

			string fileName;
			string fileUrl = System.Web.HttpContext.Current.Request.Url.AbsoluteUri;

			if (tohost == null) {
				return true;//安全考虑就这样吧;

			}





			if (tohost == "www.portal.example") { return true; }
			if (tohost == "www.shopsite.example") { return true; }
			if (tohost == "portal.example") { return true; }
			if (tohost == "shopsite.example") { return true; }
			if (tohost == "127.0.0.1") { return true; }
			// Takes the part of the last URL segment before its final dot. A segment with no dot
			// makes the index -1, which throws inside the try and leaves fileName as "".
			try {
				fileName = fileUrl.Split('/')[fileUrl.Split('/').Length - 1];
				fileName = fileName.Split('.')[fileName.Split('.').Length - 2];
			} catch {
				fileName = "";
			}
			string my_in_host = this.get_root2_url(tohost);


			if (my_in_host == null || (my_in_host.ToLower() != my_sys_web_url.ToLower() && my_in_host.ToLower() != my_sys_web_url2) || my_in_host == "") {
				return false;     //只判断顶级域与二级域名是否为我的域名 后缀名还是根据asp.net官方文档修改而成的;
			} else {
				return true;
			}

		}
		/// <summary>
		/// Makes the same decision as is_my_webhost but reads the host from the context passed in,
		/// so it does not depend on HttpContext.Current.
		/// </summary>
		public bool is_my_webhost_hander(System.Web.HttpContext cct) {


			my_sys_web_url = get_s();
			string tohost = cct.Request.Url.Host;

			string fileName;
			string fileUrl = cct.Request.Url.AbsoluteUri;

			if (tohost == null) {
				return true;//安全考虑就这样吧;

			}





			if (tohost == "www.portal.example") { return true; }
			if (tohost == "www.shopsite.example") { return true; }
			if (tohost == "portal.example") { return true; }
			if (tohost == "shopsite.example") { return true; }
			if (tohost == "127.0.0.1") { return true; }
			try {
				fileName = fileUrl.Split('/')[fileUrl.Split('/').Length - 1];
				fileName = fileName.Split('.')[fileName.Split('.').Length - 2];
			} catch {
				fileName = "";
			}
			string my_in_host = this.get_root2_url(tohost);


			if (my_in_host == null || (my_in_host.ToLower() != my_sys_web_url.ToLower() && my_in_host.ToLower() != my_sys_web_url2) || my_in_host == "") {
				return false;     //只判断顶级域与二级域名是否为我的域名 后缀名还是根据asp.net官方文档修改而成的;
			} else {
				return true;
			}

		}

		/// <summary>
		/// A null host returns true with tohost set to "". The six exact matches return true with
		/// tohost set to "localhost". Otherwise tohost becomes the reduced host, and the result is
		/// true only if the host matches as in is_my_webhost and the Referer also reduces to
		/// my_sys_web_url; my_sys_web_url2 is not accepted for the Referer.
		/// </summary>
		public bool is_in_myweb_hander(out string tohost, System.Web.HttpContext cct) {
			if (cct.Request.ServerVariables["CONTENT_TYPE"] == "text/xml") {
			}
			if (cct.Request.ServerVariables["CONTENT_TYPE"] == "application/x-www-form-urlencoded") {
			}





			my_sys_web_url = get_s();
			tohost = cct.Request.Url.Host;

			string fileName;
			string fileUrl;
			string my_web_host;
			if (tohost == null) {
				tohost = "";
				return true;//安全考虑就这样吧;

			}
			if (tohost == "localhost") { tohost = "localhost"; return true; }
			if (tohost == "127.0.0.1") { tohost = "localhost"; return true; }
			if (tohost == "portal.example") { tohost = "localhost"; return true; }
			if (tohost == "www.portal.example") { tohost = "localhost"; return true; }
			if (tohost == "shopsite.example") { tohost = "localhost"; return true; }
			if (tohost == "www.shopsite.example") { tohost = "localhost"; return true; }
			try {
				my_web_host = cct.Request.Headers["Referer"].Substring((7), (cct.Request.Headers["Referer"].Length - 7));
			} catch {
				my_web_host = "";
			}

			fileUrl = cct.Request.Url.AbsoluteUri;
			try {
				fileName = fileUrl.Split('/')[fileUrl.Split('/').Length - 1];
				fileName = fileName.Split('.')[fileName.Split('.').Length - 2];
			} catch {
				fileName = "";
			}
			string my_in_host = this.get_root2_url(tohost);
			tohost = my_in_host;



			if (my_in_host == null || (my_in_host.ToLower() != my_sys_web_url.ToLower() && my_in_host.ToLower() != my_sys_web_url2) || my_in_host == "") {
				return false;     //只判断顶级域与二级域名是否为我的域名 后缀名还是根据asp.net官方文档修改而成的;
			} else {
				// Calls get_root2_url up to three times on the same text, and each call returns
				// the same value.
				if (get_root2_url(my_web_host) == null || get_root2_url(my_web_host).ToLower() != my_sys_web_url.ToLower() || get_root2_url(my_web_host) == "") {
					return false;
				} else {
					return true;
				}

			}


		}



		/// <summary>
		/// 根据这个就可以拷贝在自己的机器上运行了
		/// 这种方法可以判定是否为自己的域名
		/// 主要是.net根据获取全路径获取host
		/// </summary>
		/// <returns></returns>
		public bool is_in_myweb(out string tohost) {
			// Follows the same flow as is_in_myweb_hander on HttpContext.Current, but the shortcut
			// list differs: localhost and two exact names, with no loopback-address entry.
			if (System.Web.HttpContext.Current.Request.ServerVariables["CONTENT_TYPE"] == "text/xml") {
			}
			if (System.Web.HttpContext.Current.Request.ServerVariables["CONTENT_TYPE"] == "application/x-www-form-urlencoded") {
			}





			my_sys_web_url = get_s();
			tohost = System.Web.HttpContext.Current.Request.Url.Host;

			string fileName;
			string fileUrl;
			string my_web_host;
			if (tohost == null) {
				tohost = "";
				return true;//安全考虑就这样吧;

			}
			if (tohost == "localhost") { tohost = "localhost"; return true; }
			if (tohost == "partner.example") { tohost = "localhost"; return true; }
			if (tohost == "www.partner.example") { tohost = "localhost"; return true; }
			try {
				my_web_host = System.Web.HttpContext.Current.Request.Headers["Referer"].Substring((7), (System.Web.HttpContext.Current.Request.Headers["Referer"].Length - 7));
			} catch {
				my_web_host = "";
			}

			fileUrl = System.Web.HttpContext.Current.Request.Url.AbsoluteUri;
			try {
				fileName = fileUrl.Split('/')[fileUrl.Split('/').Length - 1];
				fileName = fileName.Split('.')[fileName.Split('.').Length - 2];
			} catch {
				fileName = "";
			}
			string my_in_host = this.get_root2_url(tohost);
			tohost = my_in_host;



			if (my_in_host == null || (my_in_host.ToLower() != my_sys_web_url.ToLower() && my_in_host.ToLower() != my_sys_web_url2) || my_in_host == "") {
				return false;     //只判断顶级域与二级域名是否为我的域名 后缀名还是根据asp.net官方文档修改而成的;
			} else {
				if (get_root2_url(my_web_host) == null || get_root2_url(my_web_host).ToLower() != my_sys_web_url.ToLower() || get_root2_url(my_web_host) == "") {
					return false;
				} else {
					return true;
				}

			}


		}





	}
	public class file_rw {

		/// <summary>
		/// Decodes with Encoding.Default, while write_a_file writes UTF-8, so non-ASCII text
		/// written by one and read by the other may not round-trip. The path is used as given, and
		/// exceptions propagate to the caller.
		/// </summary>
		public string read_a_file(string path) {

			System.IO.StreamReader sr;
			sr = new System.IO.StreamReader(System.IO.File.OpenRead(path), System.Text.Encoding.Default);
			string rt = "";
			rt = sr.ReadToEnd();
			sr.Close();
			return rt;



		}

		/// <summary>
		/// FileMode.Create truncates an existing file or creates a new one. On any exception the
		/// stream is closed if it was opened, and the method returns false.
		/// </summary>
		public bool write_a_file(string path, string cont) {
			System.IO.Stream s_w = null;
			try {
				s_w = new System.IO.FileStream(path, System.IO.FileMode.Create);
				System.IO.StreamWriter sw;
				sw = new System.IO.StreamWriter(s_w, System.Text.Encoding.GetEncoding("utf-8"));
				sw.Write(cont);
				sw.Close();
				return true;
			} catch {
				if (s_w != null) s_w.Close();
				return false;
			}
		}

		/// <summary>
		/// Resolves path with Server.MapPath, so it needs a current request and a virtual or
		/// relative path. It returns true when the file is absent too, and false on any exception.
		/// </summary>
		public bool delete_a_file(string path) {
			try {
				if (System.IO.File.Exists(System.Web.HttpContext.Current.Server.MapPath(path)) == true) {
					System.IO.File.Delete(System.Web.HttpContext.Current.Server.MapPath(path));
				}

				return true;
			} catch {
				return false;
			}

		}
	}

	#region 生成随机数
	public static class RandomStr {

		/// <summary>
		/// Splitting on commas gives 36 symbols for mixed codes and 10 for digits only.
		/// </summary>
		public static string codeSerial = "a,b,c,d,e,f,g,h,i,j,k,l,m,n,o,p,q,r,s,t,u,v,w,x,y,z,0,1,2,3,4,5,6,7,8,9";
		public static string codeSerialn = "0,1,2,3,4,5,6,7,8,9";
		/// <summary>
		/// A length of 0 becomes 4, and a negative length returns "" because the loop never runs.
		/// Each character is drawn on its own through NextIndex. Example: CreateRadNum(6, true)
		/// returns six digits.
		/// </summary>
		public static string CreateRadNum(int codeLen, bool isonly_num) {
			int rand_jishu = 4;
			if (codeLen == 0) { codeLen = rand_jishu; }

			string[] arr;

			if (isonly_num) {
				arr = codeSerialn.Split(',');
			} else {
				arr = codeSerial.Split(',');
			}
			string code = "";
			int randValue = -1;
			using (System.Security.Cryptography.RandomNumberGenerator rng = new System.Security.Cryptography.RNGCryptoServiceProvider()) {
				for (int i = 0; i < codeLen; i++) {
					randValue = NextIndex(rng, arr.Length);
					code += arr[randValue];
				}
			}
			return code;
		}

		private static int NextIndex(System.Security.Cryptography.RandomNumberGenerator rng, int max) {
			byte[] buf = new byte[4];
			// limit is the largest multiple of max that does not exceed uint.MaxValue, and draws
			// at or above it are rejected so every index is equally likely. Example with max 36:
			// 4294967295 % 36 = 3, so limit is 4294967292 and four values are redrawn. The result
			// v % max lies in [0, max).
			uint limit = uint.MaxValue - (uint.MaxValue % (uint)max);
			uint v;
			do {
				rng.GetBytes(buf);
				v = System.BitConverter.ToUInt32(buf, 0);
			} while (v >= limit);
			return (int)(v % (uint)max);
		}
	}
	#endregion


}
