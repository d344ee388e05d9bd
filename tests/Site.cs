using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A request as the web server hands it to ASP.NET: a page one folder down from the site root, with
/// its Host header, and a Referer and cookies when given.
/// </summary>
class TestRequest : SimpleWorkerRequest
{
    readonly string page, host, referer, cookie;

    public TestRequest(string page, string query, string host, string referer, string cookie, TextWriter output)
        : base(page, query, output)
    {
        this.page = page;
        this.host = host;
        this.referer = referer;
        this.cookie = cookie;
    }

    public override string GetFilePath() { return "/" + page; }
    public override string GetPathInfo() { return ""; }
    public override string GetServerName() { return host; }

    public override string GetKnownRequestHeader(int index)
    {
        if (index == HeaderHost) return host;
        if (index == HeaderReferer) return referer;
        if (index == HeaderCookie) return cookie;
        return base.GetKnownRequestHeader(index);
    }
}

/// <summary>
/// The site the tests run in: a temporary folder with the tests' web.config, which Mono's System.Web
/// reads as a hosted application's.
/// </summary>
static class Site
{
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "drarara-tests-" + Guid.NewGuid().ToString("N"));

    static Site()
    {
        Directory.CreateDirectory(Path.Combine(Root, "app"));
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "web.config"), Path.Combine(Root, "web.config"));
        AppDomain.CurrentDomain.SetData(".appPath", Root + "/");
        AppDomain.CurrentDomain.SetData(".appVPath", "/");
        AppDomain.CurrentDomain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
    }

    /// <summary>A request to app/run.axd from the given host, made the current one.</summary>
    public static HttpContext Request(string host, string query = "", string referer = null, string cookie = null)
    {
        StringWriter output = new StringWriter();
        HttpContext ctx = new HttpContext(new TestRequest("app/run.axd", query, host, referer, cookie, output));
        ctx.Items["output"] = output;
        SessionStateUtility.AddHttpSessionStateToContext(ctx, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
            new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
        HttpContext.Current = ctx;
        return ctx;
    }

    /// <summary>What the response has written.</summary>
    public static string Body(HttpContext ctx)
    {
        ctx.Response.Flush();
        return ctx.Items["output"].ToString();
    }
}

/// <summary>
/// The SQL Server stand-in (stubs/sqlserver) on a new database, at the port of the tests' settings.
/// </summary>
public class StandIn : IDisposable
{
    readonly Process process;

    public StandIn()
    {
        Site.Request("127.0.0.1");
        string port = new SqlConnectionStringBuilder(ConfigurationManager.AppSettings["OLEDBCONNECTIONSTRING"]).DataSource.Split(',')[1];
        string bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
        string config = Path.GetFileName(Path.GetDirectoryName(bin));
        string dll = Path.GetFullPath(Path.Combine(bin, "../../../../stubs/sqlserver/bin", config, "net10.0/SqlServerStandIn.dll"));
        process = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" " + port + " \"" + Path.Combine(Site.Root, "test.db") + "\"")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true
        });
        if (process.StandardOutput.ReadLine() == null)
        {
            throw new InvalidOperationException("the SQL Server stand-in did not start");
        }
    }

    /// <summary>Runs a statement with its values as parameters @p0, @p1, ...; a select gives its rows.</summary>
    public static DataTable Sql(string sql, params object[] values)
    {
        using (SqlConnection conn = new SqlConnection(ConfigurationManager.AppSettings["OLEDBCONNECTIONSTRING"]))
        {
            SqlCommand cmd = new SqlCommand(sql, conn);
            for (int i = 0; i < values.Length; i++)
            {
                cmd.Parameters.AddWithValue("@p" + i, values[i]);
            }
            DataTable dt = new DataTable();
            new SqlDataAdapter(cmd).Fill(dt);
            return dt;
        }
    }

    public void Dispose()
    {
        process.Kill();
    }
}

[CollectionDefinition("stand-in")]
public class StandInCollection : ICollectionFixture<StandIn>
{
}
