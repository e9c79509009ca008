/*
 * Holds one SQLite connection whose string is set through ConnectionString and which OpenLite
 * opens. Every command and query method then runs on that same connection, so it must be open
 * first. ExecuteSqlTran is the only method that groups statements: it runs a list of
 * SqlLiteTranParam entries in one transaction and adds up their affected rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace POSTransfer.DBUtility
{
    /// <summary>
    /// 本地 SQLite 数据库操作类。
    /// </summary>
    public class SqlLiteHelper
    {
        private SQLiteConnection _conn = new SQLiteConnection();

        public string ConnectionString
        {
            get { return _conn.ConnectionString; }
            set { _conn.ConnectionString = value; }
        }

        public SQLiteConnection Conn
        {
            get { return _conn; }
        }

        #region 打开/关闭
        /// <summary>
        /// 打开数据库，已打开时返回true。
        /// </summary>
        public bool OpenLite()
        {
            // Open is called only when the connection isn't already open, so repeated calls are
            // harmless. A failed Open throws rather than returning false.
            if (_conn.State != ConnectionState.Open)
            {
                _conn.Open();
            }
            return _conn.State == ConnectionState.Open;
        }

        /// <summary>
        /// 关闭数据库。
        /// </summary>
        public void CloseLite()
        {
            if (_conn.State != ConnectionState.Closed)
            {
                _conn.Close();
            }
        }
        #endregion

        #region 执行SQL
        /// <summary>
        /// 执行SQL语句，返回影响的记录数。
        /// </summary>
        public int ExecuteSql(string sql)
        {
            using (SQLiteCommand cmd = new SQLiteCommand(sql, _conn))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 在一个事务中执行多条带参数的SQL语句，出错时回滚。
        /// </summary>
        /// <returns>影响的记录总数</returns>
        public int ExecuteSqlTran(List<SqlLiteTranParam> listParam)
        {
            int rows = 0;
            // Each command is bound to tran, so all statements commit together or none do.
            using (SQLiteTransaction tran = _conn.BeginTransaction())
            {
                try
                {
                    foreach (SqlLiteTranParam tranParam in listParam)
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand(tranParam.sql, _conn, tran))
                        {
                            // A null param array marks a statement without parameters.
                            if (tranParam.param != null)
                            {
                                cmd.Parameters.AddRange(tranParam.param);
                            }
                            // Rows are added up across statements: updates touching 2, 0 and 5
                            // rows return 7. An empty list commits an empty transaction and
                            // returns 0.
                            rows += cmd.ExecuteNonQuery();
                        }
                    }
                    tran.Commit();
                }
                catch (Exception)
                {
                    // The rollback undoes every statement already run in this batch; throw then
                    // passes the original exception on to the caller.
                    tran.Rollback();
                    throw;
                }
            }
            return rows;
        }

        /// <summary>
        /// 执行查询语句，返回SQLiteDataReader（使用后须关闭）。
        /// </summary>
        public SQLiteDataReader QueryReader(string sql)
        {
            SQLiteCommand cmd = new SQLiteCommand(sql, _conn);
            return cmd.ExecuteReader();
        }

        /// <summary>
        /// 执行查询语句，返回第一行第一列。
        /// </summary>
        public object GetObjectSingle(string sql)
        {
            using (SQLiteCommand cmd = new SQLiteCommand(sql, _conn))
            {
                // Unlike GetSingle in the SQL Server helper, a NULL first cell comes back as
                // DBNull and is not turned into null.
                return cmd.ExecuteScalar();
            }
        }
        #endregion
    }
}
