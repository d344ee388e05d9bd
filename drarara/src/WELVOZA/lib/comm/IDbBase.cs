/*
 * A factory for provider-specific ADO.NET objects. DbHelper builds its connections, commands and
 * adapters from it, but not its parameters.
 */
using System.Data.Common;

namespace WELVOZA.lib.comm
{
    /// <summary>
    /// 数据库提供者接口: 由调用者(如cj_data)按配置给出SQL Server或Access的对象
    /// </summary>
    public interface IDbBase
    {
        DbCommand CreateCommand();
        DbConnection CreateConnection();
        DbDataAdapter CreateDataAdapter();
        DbParameter CreateParameter();
    }
}
