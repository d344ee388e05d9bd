/*
 * Tests the web application's helpers through requests built by Site.Request, which also makes
 * each request the current context. Helpers that read HttpContext.Current therefore see the host,
 * query, cookies and session set up just before them. The tests cover host filtering, injection
 * guards, login lookup, SQL where building, parameter mapping, logging, file access, random codes
 * and XML config reads.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Web;
using drarara.lib;
using WELVOZA.lib.comm;
using WELVOZA.lib.model;
using Xunit;

/// <summary>The jobs of the web application that need no database.</summary>
public class WebTests
{
    [Fact]
    public void Handler_refuses_a_foreign_host_and_takes_127_0_0_1()
    {
        // A host outside the accepted ones gets the refusal text as the whole body.
        HttpContext ctx = Site.Request("evil.test", "fun=getmap_runers&changjing_id=1");
        new i_IHttpHandler().ProcessRequest(ctx);
        Assert.Equal("非法提交操作!", Site.Body(ctx));

        // Clearing the provider shows that an accepted request installs a cj_data provider itself
        // while writing nothing back.
        DbHelper.Provider = null;
        ctx = Site.Request("127.0.0.1", "fun=getmap_runers&changjing_id=1");
        new i_IHttpHandler().ProcessRequest(ctx);
        Assert.Equal("", Site.Body(ctx));
        Assert.IsType<cj_data>(DbHelper.Provider);
    }

    [Fact]
    public void Domain_check_takes_the_code_s_hosts_only()
    {
        chkhost ch = new chkhost();
        // The _hander variants read the host from the context passed in, while is_my_webhost reads
        // the current request, hence the bare Site.Request calls before it.
        Assert.True(ch.is_my_webhost_hander(Site.Request("127.0.0.1")));
        Assert.True(ch.is_my_webhost_hander(Site.Request("news.shopsite.example")));
        Assert.False(ch.is_my_webhost_hander(Site.Request("evil.test")));
        Assert.False(ch.is_my_webhost_hander(Site.Request("localhost")));
        Site.Request("www.portal.example");
        Assert.True(ch.is_my_webhost());
        Site.Request("shop.evil.test");
        Assert.False(ch.is_my_webhost());

        string tohost;
        Assert.True(ch.is_in_myweb_hander(out tohost, Site.Request("127.0.0.1")));
        Assert.Equal("localhost", tohost);
        Assert.False(ch.is_in_myweb_hander(out tohost, Site.Request("news.shopsite.example", "", "http://www.other.example/a.aspx")));
        // With a Referer from another site the call fails, yet tohost still holds the request
        // host's root domain: news.shopsite.example gives shopsite.example.
        Assert.Equal("shopsite.example", tohost);
        Site.Request("partner.example");
        Assert.True(ch.is_in_myweb(out tohost));
        Site.Request("127.0.0.1");
        Assert.False(ch.is_in_myweb(out tohost));

        // The subdomain and path are dropped, so abc.bbb233.com/x/y.aspx keeps bbb233.com, and a
        // single label such as localhost gives an empty string.
        Assert.Equal("bbb233.com", ch.get_root2_url("abc.bbb233.com/x/y.aspx"));
        Assert.Equal("", ch.get_root2_url("localhost"));
    }

    [Fact]
    public void Keyword_where_for_both_index_settings()
    {
        Site.Request("127.0.0.1");
        cj_data d = new cj_data();
        // Two space-separated words: each column must contain both, the columns are joined by or,
        // and the quote is doubled inside the SQL literal.
        d.keya = "apple o'neil";
        Assert.Equal(" ( ( (  a2.company like '%apple%'  and  a2.company like '%o''neil%'  )  or  (  a2.about_keys like '%apple%'  and  a2.about_keys like '%o''neil%'  )  )  ) ",
            d.get_sql_where_a("a2"));
        // With the full-text index switched on, the same words become one CONTAINS over every
        // column of the alias instead of LIKE tests.
        d.is_quanwen_suoyin_open = 1;
        Assert.Equal(" ( (CONTAINS(a2.*,'  \"apple\"   and  \"o''neil\" ' ))  ) ", d.get_sql_where_a("a2"));
    }

    [Fact]
    public void Injection_guard_stops_unsafe_query_strings()
    {
        // A single quote in a value makes the guard write the refusal text.
        HttpContext ctx = Site.Request("127.0.0.1", "id=1'");
        rcomm.stop_inject_a();
        Assert.Equal("非法传值!", Site.Body(ctx));
        // SQL words in a later parameter trigger it too, not only in the first.
        ctx = Site.Request("127.0.0.1", "a=1&b=drop%20table%20x");
        stop_inject.stop_injectn();
        Assert.Equal("非法传值!", Site.Body(ctx));
        ctx = Site.Request("127.0.0.1", "id=12&name=bob");
        stop_inject.stop_inject_a(ctx);
        Assert.Equal("", Site.Body(ctx));

        Assert.False(stop_inject.IsSafeString("x;exec y"));
        // The word and on its own fails IsSafeString, so ordinary prose can be rejected.
        Assert.False(stop_inject.IsSafeString("buy and sell"));
        Assert.True(stop_inject.IsSafeString("plain words"));
        Assert.Equal("", stop_inject.InputText(null));
    }

    [Fact]
    public void Logged_in_user_from_cookie_then_session()
    {
        // The cookie must hold an encrypted forms ticket, so a bare name in the same cookie yields
        // an empty name.
        Site.Request("127.0.0.1", "", null, "wzUserID=" + Ticket("alice"));
        Assert.Equal("alice", rcomm.get_logined_username());
        Site.Request("127.0.0.1", "", null, "wzUserID=alice");
        Assert.Equal("", rcomm.get_logined_username());
        // Without the cookie the session value is used, and with neither the result is empty.
        HttpContext ctx = Site.Request("127.0.0.1");
        ctx.Session["wzUserID"] = "bob";
        Assert.Equal("bob", rcomm.get_logined_username());
        Site.Request("127.0.0.1");
        Assert.Equal("", rcomm.get_logined_username());

        // For the admin name a valid ticket cookie wins over the session, and reading it adds no
        // avipUserID cookie to the response.
        ctx = Site.Request("127.0.0.1", "", null, "avipUserID=" + Ticket("root"));
        ctx.Session["avipUserID"] = "admin";
        Assert.Equal("root", rcomm.get_adminlogined_username());
        Assert.DoesNotContain("avipUserID", ctx.Response.Cookies.AllKeys);
        ctx = Site.Request("127.0.0.1");
        ctx.Session["avipUserID"] = "admin";
        Assert.Equal("admin", rcomm.get_adminlogined_username());
    }

    /// <summary>
    /// Builds a non-persistent ticket lasting 30 minutes, encrypted by FormsAuthentication so the
    /// code under test can read it back.
    /// </summary>
    static string Ticket(string name)
    {
        return System.Web.Security.FormsAuthentication.Encrypt(new System.Web.Security.FormsAuthenticationTicket(name, false, 30));
    }

    [Fact]
    public void Md5_four_times_and_alert()
    {
        HttpContext ctx = Site.Request("127.0.0.1");
        // The expected digest is uppercase hex and differs from the plain MD5 of the input.
        Assert.Equal("61634F4D35E61B4FD12E36AEAE440896", rcomm.md5("a"));
        rcomm.js_alert("hi");
        Assert.Equal("<script language=javascript>alert(\"hi\");</script>", Site.Body(ctx));
    }

    [Fact]
    public void Connections_and_parameters_for_sql_server()
    {
        Site.Request("127.0.0.1");
        // Nulling the cached flag makes the next read recompute it, and with no table prefix
        // configured it comes out as 1 with t2_ as the table prefix.
        WELVOZAConfig.isaccess_or_mssql = null;
        Assert.Null(DBConfig.TableNamePrefix);
        Assert.Equal("1", WELVOZAConfig.isaccess_or_mssql);
        Assert.Equal("t2_", WELVOZAConfig.dataTb_before);

        SqlConnection conn = Assert.IsType<SqlConnection>(welvozaDB.getconn());
        Assert.Equal(System.Configuration.ConfigurationManager.AppSettings["OLEDBCONNECTIONSTRING"], conn.ConnectionString);
        // The connection comes back unopened.
        Assert.Equal(ConnectionState.Closed, sqlDB.getconn().State);

        SqlParameter p = Assert.IsType<SqlParameter>(welvozaDbParameter.make("@a", 5));
        Assert.Equal(5, p.Value);
        // Each welvoza_dbtype maps to the SqlDbType at the same position in expected, for example
        // bool_t to Bit.
        welvoza_dbtype[] types = { welvoza_dbtype.NVarChar, welvoza_dbtype.VarChar, welvoza_dbtype.bool_t, welvoza_dbtype.datetime_t,
            welvoza_dbtype.int_t, welvoza_dbtype.ntext, welvoza_dbtype.float_t };
        SqlDbType[] expected = { SqlDbType.NVarChar, SqlDbType.VarChar, SqlDbType.Bit, SqlDbType.DateTime, SqlDbType.Int, SqlDbType.NText, SqlDbType.Float };
        Assert.Equal(expected, types.Select(t => ((SqlParameter)welvozaDbParameter.make("@b", t, 10)).SqlDbType).ToArray());
        Assert.Equal(10, welvozaDbParameter.make("@b", welvoza_dbtype.NVarChar, 10).Size);
    }

    [Fact]
    public void Error_log_html_and_files_in_the_site()
    {
        Site.Request("127.0.0.1");
        // The log lands in Site.Root because Site set that folder as the application's physical
        // path.
        string log = Path.Combine(Site.Root, "dev_debug1.txt");
        SystemError.CreateErrorLog("first");
        Assert.True(File.Exists(log));
        SystemError.CreateErrorLog("second");
        Assert.Contains("second", File.ReadAllText(log));

        SystemError.CreateHtml("<p>page</p>", "out.html");
        Assert.Contains("<p>page</p>", File.ReadAllText(Path.Combine(Site.Root, "out.html")));

        file_rw rw = new file_rw();
        string file = Path.Combine(Site.Root, "a.txt");
        Assert.True(rw.write_a_file(file, "text 文字"));
        Assert.Equal("text 文字", rw.read_a_file(file));
        // A missing directory makes write_a_file return false instead of throwing.
        Assert.False(rw.write_a_file(Path.Combine(Site.Root, "no/such/dir.txt"), "x"));
        // The relative path starts from the request's app folder, so .. reaches Site.Root, where
        // out.html was written.
        Assert.True(rw.delete_a_file("../out.html"));
        Assert.False(File.Exists(Path.Combine(Site.Root, "out.html")));
    }

    [Fact]
    public void Random_codes()
    {
        Assert.Matches("^[0-9]{6}$", RandomStr.CreateRadNum(6, true));
        // A length of 0 still gives four characters, and false switches to lowercase letters mixed
        // with digits.
        Assert.Matches("^[a-z0-9]{4}$", RandomStr.CreateRadNum(0, false));
        Random rand = init_rnd.init();
        // init returns the instance held in init_rnd.rand rather than a new one.
        Assert.Same(init_rnd.rand, rand);
    }

    [Fact]
    public void Config_value_from_an_xml_file()
    {
        string xml = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
        File.WriteAllText(xml, "<config><site><b>name</b> &amp; co</site></config>");
        // GetConfigValue keeps the element's inner markup and entities, while GetConfigValueb
        // gives its text with tags dropped and entities decoded.
        Assert.Equal("<b>name</b> &amp; co", BaseConfig.GetConfigValue("site", xml));
        Assert.Equal("name & co", BaseConfig.GetConfigValueb("site", xml));
        File.Delete(xml);
    }
}
