/*
 * Keeps one SQL Server connection together with the settings it was opened with, so the
 * parameterless dbConnect can reopen it without the caller passing them again. The six-argument
 * dbConnect only stores the settings and then calls the parameterless one, which reports a refused
 * connect as false. ExecuteSql, ExecuteReader and GetSingle all run on this one connection, so it
 * must be open before they are called.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace POSTransfer.DBUtility
{
    /// <summary>
    /// 总部 SQL Server 数据库操作类。
    /// </summary>
    public class DbHelper
    {
        private SqlConnection _sqlConn = new SqlConnection();

        /// <summary>
        /// Saved by the six-argument dbConnect and reused on every reconnect; they stay null until
        /// that first call.
        /// </summary>
        private string _serverName;
        private string _serverPort;
        private string _dbName;
        private string _dbUser;
        private string _dbPass;
        private string _appId;

        public SqlConnection SqlConn
        {
            get { return _sqlConn; }
        }

        #region 连接
        /// <summary>
        /// 连接数据库，并保存连接参数供重连使用。
        /// </summary>
        /// <returns>连接成功返回true；服务器不可达或登录被拒绝返回false</returns>
        public bool dbConnect(string ServerName, string ServerPort,
            string DbName, string DbUser, string DbPass, string AppId)
        {
            _serverName = ServerName;
            _serverPort = ServerPort;
            _dbName = DbName;
            _dbUser = DbUser;
            _dbPass = DbPass;
            _appId = AppId;

            return dbConnect();
        }

        /// <summary>
        /// 用保存的连接参数重新连接数据库。
        /// </summary>
        public bool dbConnect()
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            // A port goes after a comma, which is how SQL Server data sources name one. Server hq
            // with port 1433 gives hq,1433, and a null or empty port leaves just hq.
            builder.DataSource = string.IsNullOrEmpty(_serverPort) ? _serverName : _serverName + "," + _serverPort;
            builder.InitialCatalog = _dbName;
            builder.UserID = _dbUser;
            builder.Password = _dbPass;
            builder.ApplicationName = _appId;

            // A connection string can't be changed while the connection is open, so the old
            // connection is closed first.
            Close();
            _sqlConn.ConnectionString = builder.ConnectionString;
            // Only SqlException counts as a failed connect; any other exception from Open reaches
            // the caller.
            try
            {
                _sqlConn.Open();
            }
            catch (SqlException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 关闭连接。
        /// </summary>
        public void Close()
        {
            if (_sqlConn.State != ConnectionState.Closed)
            {
                _sqlConn.Close();
            }
        }
        #endregion

        #region 执行SQL
        /// <summary>
        /// 执行SQL语句，返回影响的记录数。
        /// </summary>
        public int ExecuteSql(string sql)
        {
            using (SqlCommand cmd = new SqlCommand(sql, _sqlConn))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 执行查询语句，返回SqlDataReader（使用后须关闭）。
        /// </summary>
        public SqlDataReader ExecuteReader(string sql)
        {
            // The returned reader keeps the shared connection busy, and no other command can run
            // on it until the caller closes the reader.
            SqlCommand cmd = new SqlCommand(sql, _sqlConn);
            return cmd.ExecuteReader();
        }

        /// <summary>
        /// 执行查询语句，返回第一行第一列；没有结果时返回null。
        /// </summary>
        public object GetSingle(string sql)
        {
            using (SqlCommand cmd = new SqlCommand(sql, _sqlConn))
            {
                object obj = cmd.ExecuteScalar();
                // ExecuteScalar gives null when there are no rows and DBNull.Value when the first
                // cell is NULL; both cases come back as null.
                if (object.Equals(obj, DBNull.Value))
                {
                    return null;
                }
                return obj;
            }
        }
        #endregion
    }
}
