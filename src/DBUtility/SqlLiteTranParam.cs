/*
 * One statement and its optional parameters, run in list order by SqlLiteHelper.ExecuteSqlTran.
 */
using System.Data.SQLite;

namespace POSTransfer.DBUtility
{
    /// <summary>
    /// 事务中的一条SQL语句及其参数。
    /// </summary>
    public class SqlLiteTranParam
    {
        public string sql;
        public SQLiteParameter[] param;
    }
}
