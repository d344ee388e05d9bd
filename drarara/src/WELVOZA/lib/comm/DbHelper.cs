/*
 * Runs SQL through whichever ADO.NET provider Provider holds. make_command builds a command on a
 * new connection that uses the configured connection string. Each public method then opens, uses
 * and disposes that connection within one call. Provider must be assigned before the first call.
 */
using System.Configuration;
using System.Data;
using System.Data.Common;

namespace WELVOZA.lib.comm
{
    /// <summary>
    /// 数据库操作: 连接、命令和适配器都由Provider给出
    /// </summary>
    public static class DbHelper
    {
        /// <summary>
        /// Null until it is set; any call made before then fails with a NullReferenceException in
        /// make_command.
        /// </summary>
        public static IDbBase Provider;

        /// <summary>
        /// 建立一个连接在配置的数据库上的命令
        /// </summary>
        private static DbCommand make_command(CommandType cmdType, string cmdText)
        {
            DbConnection conn = Provider.CreateConnection();
            // Read from appSettings on every call; a missing key gives a null connection string.
            conn.ConnectionString = ConfigurationManager.AppSettings["OLEDBCONNECTIONSTRING"];
            DbCommand cmd = Provider.CreateCommand();
            cmd.Connection = conn;
            cmd.CommandType = cmdType;
            cmd.CommandText = cmdText;
            return cmd;
        }

        /// <summary>
        /// 执行语句, 返回受影响的行数
        /// </summary>
        public static int ExecuteNonQuery(CommandType cmdType, string cmdText)
        {
            DbCommand cmd = make_command(cmdType, cmdText);
            // The connection is disposed when the block ends, including when the command throws.
            using (cmd.Connection)
            {
                cmd.Connection.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 执行查询, 返回结果表
        /// </summary>
        public static DataTable ExecuteTable(CommandType cmdType, string cmdText)
        {
            DbCommand cmd = make_command(cmdType, cmdText);
            using (cmd.Connection)
            {
                // Fill opens the still-closed connection itself and closes it afterwards, so no
                // Open call is needed here, unlike in ExecuteNonQuery.
                DbDataAdapter da = Provider.CreateDataAdapter();
                da.SelectCommand = cmd;
                DataTable dt = new DataTable();
                da.Fill(dt);
                return dt;
            }
        }
    }
}
