/*
 * Seeds tables through StandIn.Sql, then calls cj_data's methods and asserts on the rows they read
 * or change. Several cases pass ids or keywords with SQL fragments appended, which are expected to
 * match nothing. The shared collection keeps these tests from running in parallel, since each one
 * clears and reseeds the same tables. Cells come back as strings, so expected values are written
 * as strings.
 */
using System;
using System.Data;
using System.Linq;
using drarara.lib;
using Xunit;

/// <summary>cj_data's data calls, through the SQL Server stand-in, as the code joins them.</summary>
[Collection("stand-in")]
public class DataTests
{
    static cj_data Data()
    {
        Site.Request("127.0.0.1");
        return new cj_data();
    }

    static string[] Column(DataTable dt, string name)
    {
        return dt.Rows.Cast<DataRow>().Select(r => r[name].ToString()).ToArray();
    }

    [Fact]
    public void Addhits_moves_the_counters_and_hittime()
    {
        StandIn.Sql("delete from t2_xiaoshuos");
        DateTime old = DateTime.Now.AddDays(-40);
        string sql = "insert into t2_xiaoshuos (id, xiaoshuo_name, hits, dayhits, weekhits, monthhits, hittime) values (@p0, 'n', 5, 2, 3, 4, @p1)";
        StandIn.Sql(sql, 1, DateTime.Now.ToString());
        StandIn.Sql(sql, 2, old.ToString());
        cj_data d = Data();

        Assert.Equal("1", d.t2_addhits_xiaoshuo("1"));
        Assert.Equal("1", d.t2_addhits_xiaoshuo("2"));
        // An id with no row, or with SQL appended, is expected to give an empty string.
        Assert.Equal("", d.t2_addhits_xiaoshuo("0"));
        Assert.Equal("", d.t2_addhits_xiaoshuo("1 or 1=1"));

        DataTable dt = StandIn.Sql("select hits, dayhits, weekhits, monthhits, hittime from t2_xiaoshuos order by id");
        // Row 1 was hit today, so every counter rises by one: 5,2,3,4 become 6,3,4,5. Row 2's
        // hittime is 40 days old, so hits becomes 6, the day, week and month counters restart at
        // 1, and hittime becomes today.
        Assert.Equal(new object[] { "6", "3", "4", "5" }, dt.Rows[0].ItemArray.Take(4).ToArray());
        Assert.Equal(new object[] { "6", "1", "1", "1" }, dt.Rows[1].ItemArray.Take(4).ToArray());
        Assert.Equal(DateTime.Now.Date, DateTime.Parse(dt.Rows[1]["hittime"].ToString()).Date);
    }

    [Fact]
    public void Dayhits_ranking_gives_the_top_8_with_short_names()
    {
        StandIn.Sql("delete from t2_xiaoshuos");
        for (int i = 1; i <= 10; i++)
        {
            StandIn.Sql("insert into t2_xiaoshuos (id, xiaoshuo_name, dayhits) values (@p0, @p1, @p2)", i, "novel number " + i + " of the series", i * 3 % 10);
        }
        cj_data d = Data();

        DataTable dt = d.t2_get_contlist_by_dayhits("dayhits");
        // dayhits is i*3%10, so ids 3,6,9,2,5,8,1,4 hold 9 down to 2. Ids 7 and 10 (1 and 0) fall
        // outside the top 8. company2 is the name cut to its first 15 characters.
        Assert.Equal(new[] { "3", "6", "9", "2", "5", "8", "1", "4" }, Column(dt, "id"));
        Assert.Equal("novel number 3 of the series", dt.Rows[0]["company"]);
        Assert.Equal("novel number 3 ", dt.Rows[0]["company2"]);

        // An order text the method does not accept is expected to fall back to ids 10 down to 3.
        dt = d.t2_get_contlist_by_dayhits("dayhits desc; drop table t2_xiaoshuos");
        Assert.Equal(new[] { "10", "9", "8", "7", "6", "5", "4", "3" }, Column(dt, "id"));
    }

    [Fact]
    public void Keyword_search_highlights_the_excerpt()
    {
        StandIn.Sql("delete from t2_greentb");
        string sql = "insert into t2_greentb (id, company, about_keys, ishave_price) values (@p0, @p1, @p2, 0)";
        StandIn.Sql(sql, 1, "Green tea", "apple phone");
        StandIn.Sql(sql, 2, "Big sale: Red Apple Phone case", "");
        StandIn.Sql(sql, 3, "apple pie", "phone");
        cj_data d = Data();

        DataTable dt = d.t2_get_contlist_by_keyword("apple phone");
        // Row 3 holds the two words only in different columns and is expected to be left out.
        Assert.Equal(new[] { "2", "1" }, Column(dt, "id"));
        // This matches jiqu_key_str2 with around 6: Apple at 14 gives characters 8 to 24, and then
        // each word is wrapped in a font tag.
        Assert.Equal(": Red <font color=#c60a00>Apple</font> <font color=#c60a00>Phone</font>", dt.Rows[0]["company"]);
        Assert.Equal("Green tea", dt.Rows[1]["company"]);
        Assert.Equal("apple+phone", dt.Rows[0]["keyword"]);
    }

    [Fact]
    public void Login_checks_the_password()
    {
        StandIn.Sql("delete from nt_client_users");
        StandIn.Sql("insert into nt_client_users (username, pwd) values (@p0, @p1)", "bob", "pw1");
        cj_data d = Data();

        Assert.Equal(1, d.rpc_login_uid("bob", "pw1"));
        Assert.Equal(0, d.rpc_login_uid("bob", "pw2"));
        Assert.Equal(0, d.rpc_login_uid("bob", "' or ''='"));
    }

    [Fact]
    public void Device_states_are_listed_and_marked_handled()
    {
        StandIn.Sql("delete from nt_shebei_states");
        StandIn.Sql("insert into nt_shebei_states (ztid, updated) values (1, 1), (2, 0), (3, 1)");
        cj_data d = Data();

        Assert.Equal(new[] { "1", "3" }, Column(d.rpc_get_updated_shebei(), "ztid"));
        d.rpc_set_shebei_zhuantai_chulied("1");
        // An id with SQL appended is expected to mark nothing, so row 3 stays listed.
        d.rpc_set_shebei_zhuantai_chulied("3 or 1=1");
        Assert.Equal(new[] { "3" }, Column(d.rpc_get_updated_shebei(), "ztid"));
    }

    [Fact]
    public void Concentrators_of_an_address_come_newest_first()
    {
        StandIn.Sql("delete from nt_jizhongqis");
        StandIn.Sql("insert into nt_jizhongqis (id, jizhongqi_wai_addr) values (1, 'A1'), (2, 'B'), (3, 'A1')");
        cj_data d = Data();

        Assert.Equal(new[] { "3", "1" }, Column(d.get_jizhongqis_all_j("A1"), "id"));
        Assert.Empty(d.get_jizhongqis_all_j("A1' or '1'='1").Rows);
    }

    [Fact]
    public void A_foreign_host_is_refused()
    {
        var ctx = Site.Request("evil.test");
        new cj_data();
        Assert.Equal("未授权的域名访问:evil.test<br>访问被禁止", Site.Body(ctx));
    }
}
