/*
 * Serves HTTP requests that have passed a host check, and builds SQL for data access through
 * DbHelper. i_IHttpHandler rejects requests that chkhost refuses. For fun=getmap_runers it reads
 * changjing_id and constructs a cj_data. cj_data acts as the provider factory for DbHelper,
 * creating SqlClient or OleDb objects according to WELVOZAConfig.isaccess_or_mssql, and its
 * constructor registers the instance as DbHelper.Provider. Its search helpers share instance
 * state: keya holds the raw keyword text, zdlistg lists the columns to search, and
 * is_quanwen_suoyin_open chooses between full-text CONTAINS and LIKE clauses. Callers must set
 * keya before building any where or order clause.
 */
using System;
using System.Web;
using System.Data;
using System.Data.OleDb;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using WELVOZA.lib.comm;
using WELVOZA.lib.model;
using System.Data.Sql;
using System.Data.Common;

namespace drarara.lib
{
    public class i_IHttpHandler : IHttpHandler
    {
        /// <summary>
        /// 
        /// </summary>
        public bool IsReusable
        {
            // ASP.NET may reuse one instance across requests. The handler keeps no fields, so no
            // state carries from one request to the next.
            get { return true; }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="context"></param>
        public void ProcessRequest(HttpContext context)
        {
            chkhost ch = new chkhost();

            // A request that fails the check gets only this fixed message; nothing after it runs.
            if (!ch.is_my_webhost_hander(context))
            {
                context.Response.Write("非法提交操作!");
                return;
            }
            if (context.Request["fun"] == "getmap_runers")
            {
                 string changjing_id = context.Request["changjing_id"];
                 // Constructing cj_data registers it as DbHelper.Provider and loads the settings.
                 // This branch writes nothing to the response.
                 cj_data cj = new cj_data();
            }
            
        }
    }


    public class cj_data : IDbBase
    {
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        DbCommand IDbBase.CreateCommand()
        {
            // All four factory methods use the same test, so the command, connection, adapter and
            // parameter come from one provider as long as the setting does not change between
            // calls.
            if (WELVOZAConfig.isaccess_or_mssql == "1")
            {
                return new SqlCommand();
            }
            else
            {
                return new OleDbCommand();
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        DbConnection IDbBase.CreateConnection()
        {
            if (WELVOZAConfig.isaccess_or_mssql == "1")
            {
                return new SqlConnection();
            }
            else
            {
                return new OleDbConnection();
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        DbDataAdapter IDbBase.CreateDataAdapter()
        {
            if (WELVOZAConfig.isaccess_or_mssql == "1")
            {
                return new SqlDataAdapter();
            }
            else
            {
                return new OleDbDataAdapter();
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        DbParameter IDbBase.CreateParameter()
        {
            if (WELVOZAConfig.isaccess_or_mssql == "1")
            {
                return new SqlParameter();
            }
            else
            {
                return new OleDbParameter();
            }
        }


        /// <summary>
        /// Set to "cb_" by the constructor.
        /// </summary>
        protected string Pre;
        public string Prea = "cb_";
        /// <summary>
        /// Raw keyword text. Spliter.DoSplit turns it into the terms used by every clause builder
        /// below.
        /// </summary>
        public string keya = "";
        /// <summary>
        /// When 1, get_sql_where and get_sql_where_a emit full-text CONTAINS clauses; any other
        /// value gives LIKE clauses.
        /// </summary>
        public int is_quanwen_suoyin_open = 0;
        public string tb = "";
        /// <summary>
        /// Comma-separated column names that get_sql_where_i searches, in this order.
        /// </summary>
        public string zdlistg = "company,about_keys";
        /// <summary>
        /// 
        /// </summary>
        public cj_data()
        {
            // This runs outside the try. A missing or non-numeric setting makes int.Parse throw,
            // and the constructor fails.
            is_quanwen_suoyin_open = int.Parse( System.Configuration.ConfigurationManager.AppSettings["is_quanwen_suoyin_open"]);
            // Any exception in this block is swallowed, including one from reading
            // HttpContext.Current when there is no request, and construction continues.
            try
            {
                chkhost ch = new chkhost();
                if (!ch.is_my_webhost())
                {
                   
                    System.Web.HttpContext.Current.Response.Write("未授权的域名访问:" + System.Web.HttpContext.Current.Request.Url.Host + "<br>访问被禁止");
                    // If the host check fails, the message is written and the response is ended.
                    System.Web.HttpContext.Current.Response.End();
                    return;
                }
            }
            catch
            { }
            // Provider is a static member of DbHelper, so the most recently constructed cj_data
            // serves every later DbHelper call.
            DbHelper.Provider = this;
            WELVOZAConfig.WELVOZAConfig_init();
            Pre = "cb_";
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        protected static string sql_str(string s)
        {
            // Doubles each single quote so the text stays inside a SQL string literal: O'Neil
            // becomes O''Neil, and null becomes "".
            return s == null ? "" : s.Replace("'", "''");
        }

        /// <summary>
        /// 根据关键字自动生成的对应的搜索语句
        /// </summary>
        /// <returns></returns>
        protected string get_sql_where(string ziduan)
        {
            // Full-text path: each term is wrapped in double quotes, the terms are joined with
            // "and", and all of it sits inside one CONTAINS string. For field "a2.*" and terms red
            // and tea, the result reads roughly (CONTAINS(a2.*,' "red" and "tea" ' )).
            if (is_quanwen_suoyin_open == 1)
            {
                string wherestr = " (CONTAINS(" + ziduan + ",'";
                string[] teststrs = Spliter.DoSplit(keya);
                for (int i = 0; i <= teststrs.Length - 1; i++)
                {
                    if (i == 0)
                    {
                        wherestr += " ";
                    }
                    else
                    {
                        wherestr += " and ";
                    }
                    wherestr += " \"" + sql_str(teststrs[i]) + "\" ";

                    // The closing quote and parentheses are appended only after the last term.
                    // With zero terms the result stays " (CONTAINS(field,'".
                    if (i == teststrs.Length - 1)
                    {
                        wherestr += "' )) ";
                    }
                    else
                    {
                        wherestr += " ";
                    }
                }
                return wherestr;
            }
            else
            {
                return get_sql_where_i(ziduan);
            }
        }

        /// <summary>
        /// 根据关键字自动生成的对应的搜索语句
        /// </summary>
        /// <returns></returns>
        protected string get_sql_wherekws(string ziduan)
        {
                string wherestr = " (";
                string[] teststrs = Spliter.DoSplit(keya);
                for (int i = 0; i <= teststrs.Length - 1; i++)
                {
                    // Every term must appear in the one field. Terms a and b give ( f like '%a%'
                    // and f like '%b%' ).
                    wherestr +=" " + ziduan + " like '%" + sql_str(teststrs[i]) + "%' ";
                    if (i == teststrs.Length - 1)
                    {
                        wherestr += " ) ";
                    }
                    else
                    {
                        wherestr += " and ";
                    }
                }
                
                return wherestr;
        }

        /// <summary>
        /// 根据关键字自动生成的对应的where语句
        /// </summary>
        /// <param name="biaoa"></param>
        /// <returns></returns>
        protected string get_sql_where_i(string biaoa)
        {
            // Builds an OR across the columns of zdlistg, each requiring every term to match
            // (AND). For biaoa a2 and terms x and y, the result is ((a2.company like '%x%' and
            // a2.company like '%y%') or (a2.about_keys like '%x%' and a2.about_keys like '%y%')).
            string[] teststrs = Spliter.DoSplit(keya);
            string[] zds = zdlistg.Split(',');
            string wherestr = " (";
            for (int i = 0; i <= zds.Length - 1; i++)
            {
                wherestr += " ( ";

                for (int j = 0; j <= teststrs.Length - 1; j++)
                {
                    wherestr += " " + biaoa + "." + zds[i] + " like '%" + sql_str(teststrs[j]) + "%' ";

                    if (j == teststrs.Length - 1)
                    {
                        wherestr += " ) ";
                    }
                    else
                    {
                        wherestr += " and ";
                    }
                }
                if (i == zds.Length - 1)
                {
                    wherestr += " ) ";
                }
                else
                {
                    wherestr += " or ";
                }
            }
            return wherestr;
        }

        /// <summary>
        /// 根据关键字自动生成的对应的where语句
        /// </summary>
        /// <param name="biaoa"></param>
        /// <returns></returns>
        public string get_sql_where_a(string biaoa)
        {
            string wherestr = "";
            if (is_quanwen_suoyin_open == 1)
            {
                // Adds one more pair of parentheses around whichever clause was built. The
                // full-text path passes the alias followed by ".*" as the CONTAINS column.
                wherestr = " (" + this.get_sql_where(biaoa + ".*");
                wherestr += " ) ";
            }
            else
            {
                wherestr = " (" + this.get_sql_where_i(biaoa);
                wherestr += " ) ";
            }
            return wherestr;
        }


        /// <summary>
        /// 根据关键字自动生成的对应的排序语句
        /// </summary>
        /// <param name="biaoa"></param>
        /// <returns></returns>
        protected string get_title_sortxx(string biaoa)
        {
            // Builds an ORDER BY expression that counts how many terms occur in alias.company,
            // using charindex, and sorts by it descending. For terms red and tea, "red tea co"
            // scores 2 and "red wine" scores 1, so the first sorts ahead. The result ends in
            // "desc", and callers append further sort keys after a comma.
            string wherestr = " ( ";
            string zds = biaoa + ".company";
            string[] teststrs = Spliter.DoSplit(keya);
            for (int j = 0; j <= teststrs.Length - 1; j++)
            {
                if (j == 0)
                {
                    wherestr += "(case when (charindex('" + sql_str(teststrs[j]) + "'," + zds + ")>0) then 1 else 0 end)";
                }
                else
                {
                    wherestr += "+(case when (charindex('" + sql_str(teststrs[j]) + "'," + zds + ")>0) then 1 else 0 end ) ";
                }
                if (j == teststrs.Length - 1)
                {
                    wherestr += " ) desc";
                }
                else
                {
                    wherestr += " ";
                }
            }
            return wherestr;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns> 
        protected string t2_set_red4(string str, string keyword)
        {
            int len = 0;
            // The text first goes through ruan_sys.jiqu_key_str2 with the keyword, 0 and 6; only
            // the returned string is highlighted.
            str = ruan_sys.jiqu_key_str2(str, keyword, 0, out len, 6);
            string[] teststrs = Spliter.DoSplit(keyword);
            for (int i = 0; i <= teststrs.Length - 1; i++)
            {
                // Regex.Escape makes each term match literally. $0 puts back the text as it was
                // found, so with term tea, "Tea" stays "Tea" inside the font tag.
                str = Regex.Replace(str, Regex.Escape(teststrs[i]), "<font color=#c60a00>$0</font>", RegexOptions.IgnoreCase);
            }
            return str;
        }
        
          /// <summary>
        /// t2 增加 小说的点击次数 
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string t2_addhits_xiaoshuo(string id)
        {
            // An id of "0", or one that does not parse as a long, returns "" and changes nothing.
            // The check also guarantees id is an integer before it is concatenated into SQL.
            if (id != "0")
            {
                long nid;
                if (!long.TryParse(id, out nid))
                {
                    return "";
                }
                #region
                // The total hit count rises before the row is read, whatever hittime holds.
                string str = "update t2_xiaoshuos set hits=hits+1 where id=" + id;
                DbHelper.ExecuteNonQuery(System.Data.CommandType.Text, str);

                str = "select top 1 * from t2_xiaoshuos where id=" + id;
                DataTable dt = DbHelper.ExecuteTable(System.Data.CommandType.Text, str);
                
                if (dt.Rows.Count > 0)
                {
                    try
                    {
                        // hittime is the previous hit. It decides whether each of the day, month
                        // and week counters restarts at 1 or increments. If it is empty or
                        // unparseable, Parse throws, and the catch skips all three counters.
                        DateTime c = DateTime.Parse(dt.Rows[0]["hittime"].ToString());
                        if (c.Date != DateTime.Now.Date)
                        {
                            str = "update t2_xiaoshuos set dayhits=1 where id=" + id;
                            DbHelper.ExecuteNonQuery(System.Data.CommandType.Text, str);
                        }
                        else
                        {
                            str = "update t2_xiaoshuos set dayhits=dayhits+1 where id=" + id;
                            DbHelper.ExecuteNonQuery(System.Data.CommandType.Text, str);
                        }
                        if (c.Month != DateTime.Now.Month || c.Year != DateTime.Now.Year)
                        {
                            str = "update t2_xiaoshuos set monthhits=1 where id=" + id;
                            DbHelper.ExecuteNonQuery(System.Data.CommandType.Text, str);
                        }
                        else
                        {
                            str = "update t2_xiaoshuos set monthhits=monthhits+1 where id=" + id;
                            DbHelper.ExecuteNonQuery(System.Data.CommandType.Text, str);
                        }
                        // (DayOfWeek + 6) % 7 counts days since Monday: Sunday 0 gives 6, Monday 1
                        // gives 0, Wednesday 3 gives 2. On a Wednesday the cutoff is Monday at
                        // midnight, so a last hit before it resets weekhits.
                        if (c < DateTime.Now.Date.AddDays(-(((int)DateTime.Now.DayOfWeek + 6) % 7)))
                        {
                            str = "update t2_xiaoshuos set weekhits=1 where id=" + id;
                            DbHelper.ExecuteNonQuery(System.Data.CommandType.Text, str);
                        }
                        else
                        {
                            str = "update t2_xiaoshuos set weekhits=weekhits+1 where id=" + id;
                            DbHelper.ExecuteNonQuery(System.Data.CommandType.Text, str);
                        }

                    }
                    catch
                    {
                    }
                    // Runs even when the counter updates were skipped. The time is written in the
                    // server's current culture, and DateTime.Parse reads it back in that same
                    // culture on the next hit.
                    str = "update t2_xiaoshuos set hittime='" + DateTime.Now.ToString() + "' where id=" + id;
                    DbHelper.ExecuteNonQuery(System.Data.CommandType.Text, str);
                }
                #endregion
                // Returns "1" for any numeric id, even when no row matched.
                return "1";
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public DataTable t2_get_contlist_by_dayhits(string orders) // 取出按指定点击数排序的前8个数据
        {
            // Only letters, digits and underscores pass, so the value is concatenated into ORDER
            // BY only as a bare identifier. Null or anything else falls back to id.
            if (!Regex.IsMatch(orders ?? "", "^[A-Za-z0-9_]+$"))
            {
                orders = "id";
            }
            // Top 8 by the chosen column descending, with ties broken by id descending.
            string sql = "select top 8 * from t2_xiaoshuos  order by "+orders+" desc,id desc";
            DataTable dt = DbHelper.ExecuteTable(System.Data.CommandType.Text, sql);

            DataTable w = new DataTable();
            DataColumn w0 = new DataColumn("company", typeof(System.String));
            DataColumn w1 = new DataColumn("id", typeof(System.String));
            DataColumn w2 = new DataColumn("company2", typeof(System.String));

            w.Columns.Add(w0);
            w.Columns.Add(w1);
            w.Columns.Add(w2);

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow wd = w.NewRow();
                wd["id"] = dt.Rows[i]["id"].ToString();
                wd["company"] = dt.Rows[i]["xiaoshuo_name"].ToString();
                // company keeps the full name; company2 holds the result of
                // Input.GetSubString(name, 15).
                wd["company2"] = Input.GetSubString(dt.Rows[i]["xiaoshuo_name"].ToString(), 15);
                w.Rows.Add(wd);
            }
            return w;

        }

        /// <summary>
        /// 
        /// </summary>
        public DataTable t2_get_contlist_by_keyword(string keyword)
        {

            // get_sql_where_a and get_title_sortxx both read keya, so it must be set before the
            // query string is built.
            keya = keyword;
            // Top 5 matching rows, ranked by how many terms appear in company, then by
            // ishave_price, prod_date and id, all descending.
            string sql = "select top 5 * from t2_greentb a2   where   "+get_sql_where_a("a2")+" order by " + get_title_sortxx("a2") + ",a2.ishave_price desc,a2.prod_date desc,a2.id desc";
            DataTable dt = DbHelper.ExecuteTable(System.Data.CommandType.Text, sql);

            DataTable w = new DataTable();
            DataColumn w0 = new DataColumn("company", typeof(System.String));
            DataColumn w1 = new DataColumn("id", typeof(System.String));
            DataColumn w2 = new DataColumn("keyword", typeof(System.String));

            w.Columns.Add(w0);
            w.Columns.Add(w1);
            w.Columns.Add(w2);

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow wd = w.NewRow();
                wd["id"] = dt.Rows[i]["id"].ToString();
                wd["company"] = this.t2_set_red4(dt.Rows[i]["company"].ToString(), keyword);
                // The same URL-encoded keyword goes into every row, ready for use in a link.
                wd["keyword"] =System.Web.HttpUtility.UrlEncode(keyword);
                w.Rows.Add(wd);
            }
            return w;

        }
        public int rpc_login_uid(string uid,string pwd)
        {
            // Single and double quotes become spaces before concatenation. A null uid or pwd
            // throws here. The method returns 1 if any row matches both username and pwd, and 0
            // otherwise.
            uid = uid.Replace("'", " ").Replace("\"", " ");
            pwd = pwd.Replace("'", " ").Replace("\"", " ");
            string sql = "select * from nt_client_users where username='" + uid + "' and pwd='" + pwd + "'";
            DataTable dt = DbHelper.ExecuteTable(System.Data.CommandType.Text, sql);
            if (dt.Rows.Count > 0)
            {
                return 1;
            }
            else
                return 0;
        }
        public DataTable rpc_get_updated_shebei()
        {
            // Returns every row flagged updated=1. rpc_set_shebei_zhuantai_chulied clears the flag
            // for one ztid, so callers read first and then mark each row.
            string sql = "select * from nt_shebei_states where updated=1";
            DataTable dt = DbHelper.ExecuteTable(System.Data.CommandType.Text, sql);
            return dt;
        }
        
        public void rpc_set_shebei_zhuantai_chulied(string idd)
        {
            long nid;
            // A non-integer idd returns silently and runs no update.
            if (!long.TryParse(idd, out nid))
            {
                return;
            }
            string sql = "update nt_shebei_states set updated=0 where ztid="+idd;
            DbHelper.ExecuteNonQuery(System.Data.CommandType.Text, sql);
        }
        public DataTable get_jizhongqis_all_j(string jizhongqi_wai_addr)
        {
            // Rows for the given external address, newest id first, with quotes doubled by
            // sql_str.
            string sql = "select * from nt_jizhongqis"
            +"    where    jizhongqi_wai_addr='" + sql_str(jizhongqi_wai_addr) + "'"
            +" order by id desc";
            DataTable dt = DbHelper.ExecuteTable(System.Data.CommandType.Text, sql);
            return dt;

        }

        
    }
}
