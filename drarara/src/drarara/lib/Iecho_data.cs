/*
 * Abstract contract for a data source. Subclasses supply counting and table queries that run SQL
 * on a caller-supplied DbConnection, add a new line from qihao, timea and jieguo strings, and
 * delete data older than a month.
 */
using System.Web;
using System.Web.SessionState;
using System.Data;
using System.Data.Common;
using WELVOZA.lib.model;
using WELVOZA.lib.comm;

namespace drarara.lib
{
    public abstract class Iecho_data
    {

        public string gametype;

        public abstract int get_num(string sql,DbConnection cn);
       
        public abstract int get_repeat_count(string sql, int z, DbConnection cn);
        public abstract DataTable get_d(string sql, DbConnection cn);
        public abstract string get_data_souce_where(string date, string tops, DbConnection cn);
        public abstract int add_eggs_newline(string qihao, string timea, string jieguo);

        public abstract void del_month_ago_data();
    }
}
