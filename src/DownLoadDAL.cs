/*
 * Downloads master data from the server connection dbHelper into the local SQLite store dbPosItem,
 * one table per public download method. Each download reads the server rows into model objects,
 * then deletes the local table and rebuilds it. The rebuild is a list of SqlLiteTranParam pairs,
 * each holding the INSERT text and its parameters, handed to ExecuteSqlTran. The large tables
 * (items, specials, branch prices, cards) are read 1000 rows at a time with a keyset cursor and
 * written batch by batch, and only the first batch deletes. The helpers at the end check or create
 * server tables, vacuum the local file, read system parameters from either side depending on
 * IsConnected, stamp a version value on the server and fetch a stored zip blob.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.SQLite;
using POSTransfer.DBUtility;
using POSTransfer.MODEL;

namespace POSTransfer.DAL
{
    /// <summary>
    /// Copies each master-data table from the head-office SQL Server connection (dbHelper) into the
    /// till's SQLite database (dbPosItem). Every table is fully replaced: local rows are deleted,
    /// then the downloaded rows are inserted through ExecuteSqlTran. The int results are the number
    /// of rows written into item.db, 0 when the local rows are kept.
    /// </summary>
    class DownLoadDAL : DalBase
    {
        /*******************基础信息****************************/
        #region 下载收银员
        /// <summary>
        /// 下载收银员
        /// </summary>
        /// <returns></returns>
        public int DownLoadCashierInfo()
        {
            // intResult stays 0 on every early exit: a failed probe, an empty result or an empty
            // list. Only the value from ExecuteSqlTran replaces it, and that value is what the
            // caller receives.
            int intResult = 0;
            // The COUNT(*) probe is run only to see whether the statement succeeds, and its scalar
            // is thrown away. If it throws for any reason, not only for a missing table, the
            // method returns 0 and the local t_rm_cashier is left as it was.
            string sqlrowcount = "SELECT COUNT(*) FROM t_rm_cashier ";
            List<t_rm_cashier> listInfo = new List<t_rm_cashier>();
            // Only cashiers whose status is one of the two listed values are downloaded. Because
            // the local table is rebuilt from this set, a cashier in any other status disappears
            // from the till after the download. The column names here must match the reader
            // indexes used below.
            string sql = @"SELECT cashier_id, cashier_grant, cashier_pw, cashier_name, discount_rate,
                              num1, cashier_status, branch_no FROM t_rm_cashier
                              WHERE cashier_status in ( '正常','登录') ";

            try
            {
                // One SqlCommand serves both queries: first the probe, then the real SELECT after
                // CommandText is swapped. dbHelper.SqlConn is used as it is, so it has to be open
                // before this method runs, because nothing here opens or closes it.
                SqlCommand SqlCmd = new SqlCommand(sqlrowcount, dbHelper.SqlConn);
                SqlDataReader rd;
                try
                {
                    SqlCmd.ExecuteScalar();
                }
                catch //表示没有这张表
                {
                    // Returning here skips both reading and the DELETE, so a server without this
                    // table never empties the local one.
                    return 0;
                }

                SqlCmd.CommandText = sql;
                rd = SqlCmd.ExecuteReader();
                // An empty result returns before any DELETE. A server table with no qualifying
                // cashiers therefore leaves the till's previous list in place rather than wiping
                // it.
                if (!rd.HasRows)
                {
                    rd.Close();
                    return (intResult);
                }
                while (rd.Read())
                {
                    // Text columns are trimmed, which drops padding from fixed-width char columns,
                    // and a NULL text column becomes "" through DBNull's ToString. discount_rate
                    // and num1 go through Convert.ToDecimal, which throws InvalidCastException on
                    // DBNull. One cashier with a NULL number therefore aborts the whole download
                    // before the local table is touched.
                    listInfo.Add(new t_rm_cashier
                    {
                        Cashier_id = rd["cashier_id"].ToString().Trim(),
                        Cashier_grant = rd["cashier_grant"].ToString().Trim(),
                        Cashier_pw = rd["cashier_pw"].ToString().Trim(),
                        Cashier_name = rd["cashier_name"].ToString().Trim(),
                        Discount_rate = Convert.ToDecimal(rd["discount_rate"]),
                        Num1 = Convert.ToDecimal(rd["num1"]),
                        Cashier_status = rd["cashier_status"].ToString().Trim(),
                        Branch_no = rd["branch_no"].ToString().Trim()

                    });
                }
                // The reader is closed before any SQLite work starts. Without MARS, a
                // SqlConnection allows only one open reader, and the next download on the same
                // connection needs it closed.
                rd.Close();
            }
            catch (Exception ex)
            {
                // Any read or conversion error goes to the caller from here. The insert phase has
                // not started yet, so the local table is unchanged when this path is taken.
                throw ex;
            }
            // This guard is what keeps the local cashiers when nothing was collected: the DELETE
            // below runs only when there is a replacement set to insert.
            if (listInfo.Count > 0)
            {
                // The @names in this INSERT must pair one-to-one with the SQLiteParameter names
                // built for each row. Values are matched by name, so the order of the array does
                // not matter, but a misspelt name would leave its column unbound.
                string sqlinsert = @"INSERT INTO t_rm_cashier (cashier_id, cashier_grant, cashier_pw,
                                    cashier_name, discount_rate, num1, cashier_status, branch_no)
                                    Values(@cashier_id, @cashier_grant, @cashier_pw,
                                    @cashier_name, @discount_rate, @num1, @cashier_status, @branch_no)";
                try
                {
                    // The DELETE runs through ExecuteSql as its own call, before the batch list
                    // and apart from it. If building or running the batch throws afterwards, the
                    // exception reaches the caller after the old rows have already been removed.
                    dbPosItem.ExecuteSql("DELETE FROM t_rm_cashier");
                    // Each SqlLiteTranParam holds one statement text and its own parameter array.
                    // All entries share the same INSERT text and differ only in their values, and
                    // the whole list goes to ExecuteSqlTran in one call.
                    List<SqlLiteTranParam> ListParam = new List<SqlLiteTranParam>();
                    foreach (t_rm_cashier tc in listInfo)
                    {
                        SqlLiteTranParam sqlparam = new SqlLiteTranParam();
                        SQLiteParameter[] param = { new SQLiteParameter("@cashier_id", tc.Cashier_id),
                                                new SQLiteParameter("@cashier_grant",tc.Cashier_grant),
                                                new SQLiteParameter("@cashier_pw",tc.Cashier_pw),
                                                new SQLiteParameter("@cashier_name",tc.Cashier_name),
                                                new SQLiteParameter("@discount_rate",tc.Discount_rate),
                                                new SQLiteParameter("@num1",tc.Num1),
                                                new SQLiteParameter("@cashier_status",tc.Cashier_status),
                                                new SQLiteParameter("@branch_no",tc.Branch_no)
                        };
                        sqlparam.sql = sqlinsert;
                        sqlparam.param = param;
                        ListParam.Add(sqlparam);

                    }
                    // Example: 12 qualifying cashiers give 12 entries in ListParam and a single
                    // ExecuteSqlTran call, and whatever that call returns is passed straight back
                    // as the result.
                    intResult = dbPosItem.ExecuteSqlTran(ListParam);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return (intResult);
        }
        #endregion

        #region 下载柜台信息
        /// <summary>
        /// 下载柜台信息
        /// </summary>
        /// <returns></returns>
        public int DownLoadCounterInfo()
        {
            int intResult = 0;
            List<t_rm_counter> listInfo = new List<t_rm_counter>();
            // This is the same probe as the cashier download: any failure of the COUNT(*) query
            // returns 0 and leaves t_rm_counter untouched.
            string sqlrowcount = "SELECT COUNT(*) FROM t_rm_counter ";
            // There is no WHERE clause, so every server counter is copied, whatever its
            // sale_status.
            string sql = @"SELECT counter_id, counter_name, sale_status FROM t_rm_counter ";

            try
            {
                SqlCommand SqlCmd = new SqlCommand(sqlrowcount, dbHelper.SqlConn);
                SqlDataReader rd;
                try
                {
                    SqlCmd.ExecuteScalar();
                }
                catch //表示没有这张表
                {
                    return 0;
                }

                SqlCmd.CommandText = sql;
                rd = SqlCmd.ExecuteReader();
                // With no server rows the method returns 0 before any DELETE, so the local
                // counters are kept.
                if (!rd.HasRows)
                {
                    rd.Close();
                    return (intResult);
                }
                while (rd.Read())
                {
                    // All three columns are read with ToString().Trim(). A NULL becomes an empty
                    // string because DBNull converts to "", so no counter row can fail conversion
                    // here.
                    listInfo.Add(new t_rm_counter
                    {
                        counter_id = rd["counter_id"].ToString().Trim(),
                        counter_name = rd["counter_name"].ToString().Trim(),
                        sale_status = rd["sale_status"].ToString().Trim()
                    });
                }
                rd.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            if (listInfo.Count > 0)
            {
                string sqlinsert = @"INSERT INTO t_rm_counter (counter_id, counter_name, sale_status)
                                    Values(@counter_id, @counter_name, @sale_status)";
                try
                {
                    // The local rows are deleted only once listInfo holds at least one counter, so
                    // the table is replaced as a whole and never merged with the server set.
                    dbPosItem.ExecuteSql("DELETE FROM t_rm_counter");
                    List<SqlLiteTranParam> ListParam = new List<SqlLiteTranParam>();
                    foreach (t_rm_counter tc in listInfo)
                    {
                        SqlLiteTranParam sqlparam = new SqlLiteTranParam();
                        SQLiteParameter[] param = { new SQLiteParameter("@counter_id", tc.counter_id),
                                                new SQLiteParameter("@counter_name",tc.counter_name),
                                                new SQLiteParameter("@sale_status",tc.sale_status)
                        };
                        sqlparam.sql = sqlinsert;
                        sqlparam.param = param;
                        ListParam.Add(sqlparam);

                    }
                    intResult = dbPosItem.ExecuteSqlTran(ListParam);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return (intResult);
        }
        #endregion

        #region 功能键信息下载
        /// <summary>
        /// 功能键信息下载
        /// </summary>
        /// <returns></returns>
        public int DownLoadFucKeyInfo()
        {
            int intResult = 0;
            string sqlrowcount = "SELECT COUNT(*) FROM t_rm_function ";
            List<t_rm_function> listInfo = new List<t_rm_function>();
            // Only rows with type '1' are taken, and rows whose other1 contains the quoted marker
            // text are dropped. ISNULL turns a NULL other1 into '', so such rows pass the NOT LIKE
            // test instead of being lost to a NULL comparison.
            string sql = @"SELECT func_id, func_name, func_udname, pos_key, flag,type, memo, func_type
                              FROM t_rm_function WHERE type = '1' AND ISNULL(other1, '') NOT LIKE '%不支持%'";
            try
            {
                SqlCommand SqlCmd = new SqlCommand(sqlrowcount, dbHelper.SqlConn);
                SqlDataReader rd;
                try
                {
                    SqlCmd.ExecuteScalar();
                }
                catch //表示没有这张表
                {
                    return 0;
                }
                SqlCmd.CommandText = sql;
                rd = SqlCmd.ExecuteReader();
                if (!rd.HasRows)
                {
                    rd.Close();
                    return (intResult);
                }
                while (rd.Read())
                {
                    t_rm_function tm = new t_rm_function();
                    tm.func_id = rd["func_id"].ToString().Trim();
                    tm.func_name = rd["func_name"].ToString().Trim();
                    // o.Equals(null) is true only for a null reference. A database NULL arrives as
                    // DBNull, and its ToString() gives "", so func_udname ends up as "" in either
                    // case.
                    object o = rd["func_udname"];
                    if (o.Equals(null)) { o = ""; }
                    tm.func_udname = o.ToString().Trim();
                    tm.pos_key = rd["pos_key"].ToString().Trim();
                    tm.flag = rd["flag"].ToString().Trim();
                    o = rd["type"];
                    if (o.Equals(null)) { o = ""; }
                    // Convert.ToChar on a string needs exactly one character, and Convert.ToChar
                    // on DBNull throws. The WHERE clause admits only rows where type equals '1',
                    // and any failure here aborts the whole download through the rethrow.
                    tm.type = Convert.ToChar(o);
                    o = rd["memo"];
                    if (o.Equals(null)) { o = ""; }
                    tm.memo = o.ToString();
                    // func_type goes through SIString.TryStr with "0" as its second argument and
                    // then through SIString.TryChar. The resulting char is bound back as a
                    // one-character string when the row is inserted.
                    tm.func_type = SIString.TryChar(SIString.TryStr(rd["func_type"], "0"));
                    listInfo.Add(tm);

                }
                rd.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            if (listInfo.Count > 0)
            {
                string sqlinsert = @"INSERT INTO t_rm_function(func_id, func_name, func_udname, pos_key, flag, type, memo, func_type)
                                     Values(@func_id, @func_name, @func_udname, @pos_key, @flag, @type, @memo, @func_type)";
                try
                {
                    // The local function-key table is cleared only after at least one row has been
                    // read from the server.
                    dbPosItem.ExecuteSql("DELETE FROM t_rm_function");

                    List<SqlLiteTranParam> ListParam = new List<SqlLiteTranParam>();
                    foreach (t_rm_function tm in listInfo)
                    {
                        SqlLiteTranParam sqlparam = new SqlLiteTranParam();
                        // type and func_type are chars in the model and are turned back into
                        // strings with ToString() before binding. The local columns therefore
                        // receive one-character text rather than a character code.
                        SQLiteParameter[] param = { 
                                                    new SQLiteParameter("@func_id", tm.func_id),
                                                    new SQLiteParameter("@func_name", tm.func_name),
                                                    new SQLiteParameter("@func_udname", tm.func_udname),
                                                    new SQLiteParameter("@pos_key", tm.pos_key),
                                                    new SQLiteParameter("@flag", tm.flag),
                                                    new SQLiteParameter("@type", tm.type.ToString()),
                                                    new SQLiteParameter("@memo", tm.memo),
                                                    new SQLiteParameter("@func_type", tm.func_type.ToString())
                                            };
                        sqlparam.sql = sqlinsert;

                        sqlparam.param = param;
                        ListParam.Add(sqlparam);
                    }
                    intResult = dbPosItem.ExecuteSqlTran(ListParam);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return (intResult);
        }
        #endregion

        #region 下载系统配置
        /// <summary>
        /// 下载系统配置
        /// </summary>
        /// <returns></returns>
        public int DownLoadSysParam()
        {
            int intResult = 0;
            string sqlrowcount = "SELECT COUNT(*) FROM t_sys_system ";
            List<t_sys_system> listInfo = new List<t_sys_system>();
            // vch_file is read only to supply the value of two specific ids. It is not copied into
            // the local table as a column of its own.
            string sql = @"SELECT sys_var_id, sys_var_value, vch_file FROM t_sys_system ";
            try
            {
                SqlCommand SqlCmd = new SqlCommand(sqlrowcount, dbHelper.SqlConn);
                SqlDataReader rd;
                try
                {
                    SqlCmd.ExecuteScalar();
                }
                catch //表示没有这张表
                {
                    return 0;
                }

                SqlCmd.CommandText = sql;
                rd = SqlCmd.ExecuteReader();
                if (!rd.HasRows)
                {
                    rd.Close();
                    return (intResult);
                }
                while (rd.Read())
                {
                    t_sys_system ts = new t_sys_system();
                    ts.sys_var_id = rd["sys_var_id"].ToString().Trim();
                    ts.sys_var_value = rd["sys_var_value"].ToString().Trim();
                    // The id is lower-cased before the comparison, so ids such as 'ALIPAY_KEY' or
                    // 'Alipay_Key' match too. For these two ids the value written locally comes
                    // from vch_file instead of sys_var_value. For example, a server row
                    // (alipay_key, '', text in vch_file) is stored locally as (alipay_key, that
                    // text).
                    if (ts.sys_var_id.ToLower() == "alipay_public_key" || ts.sys_var_id.ToLower() == "alipay_key")
                    {
                        ts.sys_var_value = rd["vch_file"].ToString().Trim();
                    }

                    listInfo.Add(ts);

                }
                rd.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            if (listInfo.Count > 0)
            {
                // Only the id and the value are inserted. Any other column the local t_sys_system
                // may have is not supplied by this insert.
                string sqlinsert = @"INSERT INTO t_sys_system (sys_var_id, sys_var_value)
                                     Values(@sys_var_id, @sys_var_value)";
                try
                {
                    // The whole local t_sys_system is deleted first, so rows that exist only
                    // locally are removed as well. After this download, the offline branch of
                    // GetSysParameters sees exactly the downloaded set.
                    dbPosItem.ExecuteSql("DELETE FROM t_sys_system");
                    List<SqlLiteTranParam> ListParam = new List<SqlLiteTranParam>();
                    foreach (t_sys_system ts in listInfo)
                    {
                        SqlLiteTranParam sqlparam = new SqlLiteTranParam();
                        SQLiteParameter[] param = { new SQLiteParameter("@sys_var_id", ts.sys_var_id),
                                                  new SQLiteParameter("@sys_var_value", ts.sys_var_value)
                                            };
                        sqlparam.sql = sqlinsert;

                        sqlparam.param = param;
                        ListParam.Add(sqlparam);
                    }
                    intResult = dbPosItem.ExecuteSqlTran(ListParam);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return (intResult);

        }
        #endregion

        /*******************4大资料********************/
        #region 商品资料(所有商品，1000条提交一次)
        /// <summary>
        /// 商品资料
        /// </summary>
        /// <returns></returns>
        public int DownLoadItemInfo()
        {
            // Result adds up the counts from every batch written. CurPage counts the queries
            // issued and is passed to each batch, so only the first batch deletes. itemno_temp is
            // the keyset cursor: the item_no of the last row of a full batch, and the loop runs
            // again only while it is non-empty.
            int Result = 0;
            int CurPage = 0;
            string itemno_temp = string.Empty;

            // TOP 1000, ORDER BY item_no and, on later pages, item_no > @item_no together give
            // keyset paging. Each query resumes just after the last item of the previous full
            // page, so provided item_no is unique, no row is read twice or skipped.
            string sqlstr = @"SELECT top 1000  item_no, item_subno, item_subname, sale_price, en_dis, change_price, combine_sta, ";
            sqlstr += @" vip_price, num3, item_clsno, sale_min_price, main_supcust, price, base_price, item_counter, ";
            sqlstr += @" item_brand, status, item_name, item_rem, unit_no, item_size,other1,other2,card_discount FROM t_bd_item_info ";
            // A NULL branch_sale is treated as '1', so only items explicitly marked '0' are left
            // out.
            sqlstr += @" WHERE ( isnull(t_bd_item_info.branch_sale,'1') <> '0' ) "; //不经营商品不下发

            List<t_bd_item_info> ListInfo = new List<t_bd_item_info>();

            do
            {
                try
                {
                    CurPage++;
                    string strQuery;
                    // The first page has no lower bound. Later pages append "and item_no >
                    // @item_no", which works because the base text already ends inside a WHERE
                    // clause.
                    if (CurPage > 1)
                    {
                        strQuery = sqlstr + " and item_no > @item_no order by item_no asc";
                    }
                    else 
                    {
                        strQuery = sqlstr + " order by item_no asc";
                    }

                    SqlCommand SqlCmd = new SqlCommand(strQuery, dbHelper.SqlConn);
                    // The parameter is bound on every page. On the first page the query text has
                    // no @item_no, so the value is not used there.
                    SqlCmd.Parameters.Add(new SqlParameter("@item_no", itemno_temp));
                    // Clearing the cursor right after binding it is what ends the loop: it becomes
                    // non-empty again only if this page fills a 1000-row batch. Example with 2,500
                    // items: pages 1 and 2 each fill a batch and set the cursor. Page 3 returns
                    // 500 rows and leaves the cursor empty, so the loop stops and those 500 are
                    // written after it.
                    itemno_temp = string.Empty;
                    // SqlDataAdapter.Fill reads the whole page into a DataTable and is finished
                    // with its reader before the SQLite batch is written. If Fill finds the
                    // connection closed, it opens it and closes it again itself. If the connection
                    // is already open, Fill leaves it open.
                    SqlDataAdapter sda = new SqlDataAdapter(SqlCmd);
                    DataTable dt = new DataTable();
                    sda.Fill(dt);
                    foreach (DataRow rd in dt.Rows)
                    {
                        t_bd_item_info ti = new t_bd_item_info();
                        ti.item_no = rd["item_no"].ToString().Trim();
                        ti.item_subno = rd["item_subno"].ToString().Trim();
                        ti.item_subname = rd["item_subname"].ToString().Trim();
                        ti.sale_price = SIString.TryDec(rd["sale_price"]);
                        ti.en_dis = rd["en_dis"].ToString().Trim();

                        decimal ce;
                        // change_price is parsed from its trimmed text with decimal.TryParse under
                        // the current culture. Empty text, NULL (which gives "") or non-numeric
                        // text stores 0 instead of aborting the run. For example, "" becomes 0,
                        // and "12.5" becomes 12.5 on a culture that uses '.' as the decimal
                        // separator.
                        if (decimal.TryParse(rd["change_price"].ToString().Trim(), out ce))
                        {
                            ti.change_price = ce;
                        }
                        else 
                        {
                            ti.change_price = decimal.Zero;
                        }
                       
                        ti.combine_sta = rd["combine_sta"].ToString().Trim();
                        ti.vip_price = SIString.TryDec(rd["vip_price"]);
                        ti.num3 = SIString.TryDec(rd["num3"]);
                        ti.item_clsno = rd["item_clsno"].ToString().Trim();
                        ti.sale_min_price = SIString.TryDec(rd["sale_min_price"]);
                        ti.main_supcust = rd["main_supcust"].ToString().Trim();
                        ti.price = SIString.TryDec(rd["price"]);
                        ti.base_price = SIString.TryDec(rd["base_price"]);
                        ti.item_counter = rd["item_counter"].ToString().Trim();
                        ti.item_brand = rd["item_brand"].ToString().Trim();
                        ti.status = rd["status"].ToString().Trim();
                        ti.item_name = rd["item_name"].ToString().Trim();
                        ti.item_rem = rd["item_rem"].ToString().Trim();
                        ti.unit_no = rd["unit_no"].ToString().Trim();
                        ti.item_size = rd["item_size"].ToString().Trim();
                        ti.card_discount = rd["card_discount"].ToString().Trim();
                        ti.other1 = rd["other1"].ToString().Trim();
                        ti.other2 = rd["other2"].ToString().Trim();
                        ListInfo.Add(ti);
                        // Each page starts with an empty list and holds at most 1000 rows, so this
                        // fires only on the 1000th row of a full page. The batch is written at
                        // once, the list is cleared, and the cursor takes this row's item_no, the
                        // highest on the page because of the ORDER BY.
                        if (ListInfo.Count >= 1000)
                        {
                            Result += this.DownLoadItemInfoByThousand(ListInfo, CurPage);
                            ListInfo.Clear();
                            itemno_temp = ti.item_no;
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            } while (itemno_temp != string.Empty);

            // Rows from the final short page are written here. With fewer than 1000 items in total
            // CurPage is still 1, so this call is the one that deletes the old local items. With
            // no items at all, nothing is called and the local table stays as it was. When the
            // total is an exact multiple of 1000, the last query returns nothing and this is
            // skipped.
            if (ListInfo.Count > 0)
            {
                Result += this.DownLoadItemInfoByThousand(ListInfo,CurPage);
            }
            return Result;
        }

        #endregion      

        #region 商品资料(2,不含电子秤和暂停销售商品, 1000条提交一次)
        /// <summary>
        /// 商品资料
        /// </summary>
        /// <returns></returns>
        public int DownLoadItemInfo2()
        {
            int Result = 0;
            int CurPage = 0;
            string itemno_temp = string.Empty;

            // The paging is the same as in DownLoadItemInfo, but this query qualifies its columns
            // with the table name and also excludes items whose status is '5' or '6'.
            // card_discount comes back as '1' when it is NULL. item_sup_flag and branch_sale are
            // selected but not copied into the model.
            string sqlstr = @"  SELECT top 1000 t_bd_item_info.item_no,   
         t_bd_item_info.item_subno,   
         t_bd_item_info.item_subname,   
         t_bd_item_info.sale_price,   
         t_bd_item_info.en_dis,   
         t_bd_item_info.change_price,   
         t_bd_item_info.combine_sta,   
         t_bd_item_info.vip_price,   
         t_bd_item_info.num3,   
         t_bd_item_info.item_clsno,   
         t_bd_item_info.sale_min_price,   
         t_bd_item_info.main_supcust,   
         t_bd_item_info.price,   
         t_bd_item_info.base_price,   
         t_bd_item_info.item_counter,   
         t_bd_item_info.item_brand,   
         t_bd_item_info.status,   
         t_bd_item_info.item_name,   
         t_bd_item_info.item_rem,   
         t_bd_item_info.unit_no,   
         t_bd_item_info.item_sup_flag,   
         t_bd_item_info.item_size,   
         t_bd_item_info.branch_sale, 
         t_bd_item_info.other1,  
         t_bd_item_info.other2,  
         isnull(t_bd_item_info.card_discount,'1') card_discount  
    FROM t_bd_item_info  
   WHERE ( isnull(t_bd_item_info.branch_sale,'1') <> '0' ) AND  
         ( t_bd_item_info.status not in ('5','6') ) ";

            List<t_bd_item_info> ListInfo = new List<t_bd_item_info>();

            do
            {
                try
                {
                    CurPage++;
                    string strQuery;
                    if (CurPage > 1)
                    {
                        // The cursor condition is appended to the existing WHERE with "and", as in
                        // DownLoadItemInfo, and it uses the qualified column name.
                        strQuery = sqlstr + " and t_bd_item_info.item_no > @item_no order by t_bd_item_info.item_no asc";
                    }
                    else
                    {
                        // Page 1 orders by the unqualified item_no, while later pages use the
                        // qualified name. With a single table in FROM, both name the same column,
                        // so the order is the same on every page.
                        strQuery = sqlstr + " order by item_no asc";
                    }

                    SqlCommand SqlCmd = new SqlCommand(strQuery, dbHelper.SqlConn);
                    SqlCmd.Parameters.Add(new SqlParameter("@item_no", itemno_temp));
                    itemno_temp = string.Empty;
                    SqlDataAdapter sda = new SqlDataAdapter(SqlCmd);
                    DataTable dt = new DataTable();
                    sda.Fill(dt);
                    foreach (DataRow rd in dt.Rows)
                    {
                        t_bd_item_info ti = new t_bd_item_info();
                        ti.item_no = rd["item_no"].ToString().Trim();
                        ti.item_subno = rd["item_subno"].ToString().Trim();
                        ti.item_subname = rd["item_subname"].ToString().Trim();
                        ti.sale_price = SIString.TryDec(rd["sale_price"]);
                        ti.en_dis = rd["en_dis"].ToString().Trim();

                        decimal ce;
                        if (decimal.TryParse(rd["change_price"].ToString().Trim(), out ce))
                        {
                            ti.change_price = ce;
                        }
                        else
                        {
                            ti.change_price = decimal.Zero;
                        }

                        ti.combine_sta = rd["combine_sta"].ToString().Trim();
                        ti.vip_price = SIString.TryDec(rd["vip_price"]);
                        ti.num3 = SIString.TryDec(rd["num3"]);
                        // item_clsno is not trimmed here, unlike in DownLoadItemInfo, so any
                        // padding from the server column is kept in the local row.
                        ti.item_clsno = rd["item_clsno"].ToString();
                        ti.sale_min_price = SIString.TryDec(rd["sale_min_price"]);
                        ti.main_supcust = rd["main_supcust"].ToString().Trim();
                        ti.price = SIString.TryDec(rd["price"]);
                        ti.base_price = SIString.TryDec(rd["base_price"]);

                        ti.item_counter = rd["item_counter"].ToString().Trim();
                        ti.item_brand = rd["item_brand"].ToString().Trim();
                        ti.status = rd["status"].ToString().Trim();
                        ti.item_name = rd["item_name"].ToString().Trim();
                        ti.item_rem = rd["item_rem"].ToString().Trim();
                        ti.unit_no = rd["unit_no"].ToString().Trim();
                        ti.item_size = rd["item_size"].ToString().Trim();
                        ti.card_discount = rd["card_discount"].ToString().Trim();
                        ti.other1 = rd["other1"].ToString().Trim();
                        ti.other2 = rd["other2"].ToString().Trim();

                        ListInfo.Add(ti);
                        // As in DownLoadItemInfo, a full page is written at its 1000th row, and
                        // that row's item_no becomes the lower bound for the next query.
                        if (ListInfo.Count >= 1000)
                        {
                            
                            Result += this.DownLoadItemInfoByThousand(ListInfo, CurPage);
                            ListInfo.Clear();
                            itemno_temp = ti.item_no;
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            } while (itemno_temp != string.Empty);

            // A final short page is written here, and when fewer than 1000 items qualify, this is
            // also the call that deletes the local table. When nothing qualifies, the local items
            // stay.
            if (ListInfo.Count > 0)
            {
                Result += this.DownLoadItemInfoByThousand(ListInfo, CurPage);
            }
            return Result;
        }

        #endregion

        /// <summary>
        /// 提交商品信息，每1000条提交一次
        /// </summary>
        /// <param name="listItem"></param>
        /// <returns></returns>
        private int DownLoadItemInfoByThousand(List<t_bd_item_info> listItem, int CurPage)
        {
            // One INSERT text is shared by every row of the batch. It names 24 columns, and each
            // value is bound by name from the matching t_bd_item_info field.
            string sqlinsert = @"INSERT INTO t_bd_item_info (item_no, item_subno, item_subname, sale_price, en_dis, change_price, combine_sta, 
                                 vip_price, num3, item_clsno, sale_min_price, main_supcust, price, base_price, item_counter, 
                                 item_brand, status, item_name, item_rem, unit_no, item_size, card_discount ,other1, other2)
                                 Values(@item_no, @item_subno, @item_subname, @sale_price, @en_dis, @change_price, @combine_sta, 
                                 @vip_price, @num3, @item_clsno, @sale_min_price, @main_supcust, @price, @base_price, @item_counter, 
                                 @item_brand, @status, @item_name, @item_rem, @unit_no, @item_size, @card_discount,@other1,@other2)";
            int intResult = 0;
            try
            {
                // Only the first page's batch clears t_bd_item_info, and later batches append to
                // it. Both item downloads pass a CurPage of 1 for their first batch, so the table
                // is replaced once per download rather than once per 1000 rows. Passing a higher
                // page number for a first batch would leave the old items alongside the new ones.
                if (CurPage <= 1)
                {
                    dbPosItem.ExecuteSql("DELETE FROM t_bd_item_info");
                }
                List<SqlLiteTranParam> ListParam = new List<SqlLiteTranParam>();
                foreach (t_bd_item_info item in listItem)
                {
                    SqlLiteTranParam param = new SqlLiteTranParam();
                    SQLiteParameter[] paramVal = { 
                                                    new SQLiteParameter("@item_no", item.item_no),
                                                    new SQLiteParameter("@item_subno",item.item_subno),
                                                    new SQLiteParameter("@item_subname",item.item_subname),
                                                    new SQLiteParameter("@sale_price",item.sale_price),
                                                    new SQLiteParameter("@en_dis",item.en_dis),
                                                    new SQLiteParameter("@change_price",item.change_price),
                                                    new SQLiteParameter("@combine_sta",item.combine_sta),
                                                    new SQLiteParameter("@vip_price",item.vip_price),
                                                    new SQLiteParameter("@num3",item.num3),
                                                    new SQLiteParameter("@item_clsno",item.item_clsno),
                                                    new SQLiteParameter("@sale_min_price",item.sale_min_price),
                                                    new SQLiteParameter("@main_supcust",item.main_supcust),
                                                    new SQLiteParameter("@price",item.price),
                                                    new SQLiteParameter("@base_price",item.base_price),
                                                    new SQLiteParameter("@item_counter",item.item_counter),
                                                    new SQLiteParameter("@item_brand",item.item_brand),
                                                    new SQLiteParameter("@status",item.status),
                                                    new SQLiteParameter("@item_name",item.item_name),
                                                    new SQLiteParameter("@item_rem",item.item_rem),
                                                    new SQLiteParameter("@unit_no",item.unit_no),
                                                    new SQLiteParameter("@item_size",item.item_size),
                                                    new SQLiteParameter("@card_discount",item.card_discount),
                                                    new SQLiteParameter("@other1",item.other1),
                                                    new SQLiteParameter("@other2",item.other2),
                        
                                            };
                    param.sql = sqlinsert;
                    param.param = paramVal;
                    ListParam.Add(param);
                }
                // Each call returns the count for its own batch only, and the callers add these
                // together. For example, a run of 2,500 items adds 1000 + 1000 + 500.
                intResult = dbPosItem.ExecuteSqlTran(ListParam);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return intResult;
        }

        #region 特价信息下载
        /// <summary>
        /// 特价信息下载(1000条提交一次)
        /// </summary>
        /// <returns></returns>
        public int DownLoadSpecInfo(string strBranchNo)
        {
            // lngFlowNo is this table's keyset cursor: the flow_no of the last row of a full
            // batch. It is reset to 0 once it has been placed in the next query, and the loop
            // repeats only while it is above 0.
            decimal lngFlowNo;
            lngFlowNo = 0;
            int intResult = 0;
            int CurPage = 0;

            // A row is kept while either end_date or gift_enddate is today or later. Today comes
            // from GETDATE() converted with style 120 into 10 characters, 'yyyy-mm-dd'. A row
            // whose two dates are both in the past is not downloaded. Rows of special_type 'E' are
            // taken only when other1 is '1'.
            string sqlstr = @"SELECT top 1000 flow_no,item_no, special_type, old_price, spe_price, old_price1, new_price1, discount, sale_qty, sold_qty,
                            start_date, end_date, begin_time, end_time, gift_item, gift_qty, gift_amt,
                            gift_startdate, gift_enddate, other1, other3, limited_qty, week, sort_no, branch_no,item_clsno,cls_brand_list 
                            FROM t_rm_spec_price WHERE     (convert(char(10),GETDATE(),120) <= end_date  OR convert(char(10),GETDATE(),120) <= gift_enddate)  AND (special_type <>'E' or (special_type='E' and other1='1')) ";
            List<t_rm_spec_price> listSpecPrice = new List<t_rm_spec_price>();
            do
            {
                try
                {
                    CurPage++;
                    string strQuery;
                    if (CurPage > 1)
                    {
                        // The cursor value is joined into the SQL text rather than bound as a
                        // parameter. For example, flow_no 52310 appends "and (flow_no > 52310)",
                        // with the number written as decimal.ToString prints it.
                        strQuery = sqlstr + @" and (flow_no > " + lngFlowNo + ")  order by flow_no asc";
                        lngFlowNo = 0;
                    }
                    else
                    {
                        strQuery = sqlstr + @" order by flow_no asc";
                    }
                    SqlCommand SqlCmd = new SqlCommand(strQuery, dbHelper.SqlConn);
                    SqlCmd.Parameters.Add(new SqlParameter("@branch_no", strBranchNo));
                    SqlDataReader rd = SqlCmd.ExecuteReader();
                    // An empty page returns at once with the count so far. On page 1 this happens
                    // before any batch is written, so the local specials are kept. On a later
                    // page, the previous page was a full batch that has already been written, so
                    // nothing is lost, and the trailing call below is skipped.
                    if (!rd.HasRows)
                    {
                        rd.Close();
                        return intResult;
                    }
                    while (rd.Read())
                    {
                        t_rm_spec_price tspec = new t_rm_spec_price();
                        tspec.flow_no = Convert.ToDecimal(rd["flow_no"]);
                        tspec.item_no = rd["item_no"].ToString().Trim();
                        tspec.special_type = rd["special_type"].ToString().Trim();
                        tspec.old_price = Convert.ToDecimal(rd["old_price"]);
                        tspec.spe_price = Convert.ToDecimal(rd["spe_price"]);
                        tspec.old_price1 = Convert.ToDecimal(rd["old_price1"]);
                        tspec.new_price1 = Convert.ToDecimal(rd["new_price1"]);
                        tspec.cls_brand_list = rd["cls_brand_list"].ToString().Trim();
                        // A NULL discount becomes 1, and NULL dates become null in the nullable
                        // model fields instead of throwing. NULL begin_time and end_time become
                        // empty strings. The other numeric columns go straight through
                        // Convert.ToDecimal, which throws on DBNull and aborts the whole download.
                        object o = rd["discount"];
                        if (object.Equals(o, null) || object.Equals(o, DBNull.Value))
                        {
                            o = 1;
                        }
                        tspec.discount = Convert.ToDecimal(o);
                        tspec.sale_qty = Convert.ToDecimal(rd["sale_qty"]);
                        tspec.sold_qty = Convert.ToDecimal(rd["sold_qty"]);

                        o = rd["start_date"];
                        if (object.Equals(o, null) || object.Equals(o, DBNull.Value))
                        {
                            tspec.start_date = null;
                        }
                        else
                        {
                            tspec.start_date = Convert.ToDateTime(o);
                        }

                        o = rd["end_date"];
                        if (object.Equals(o, null) || object.Equals(o, DBNull.Value))
                        {
                            tspec.end_date = null;
                        }
                        else
                        {
                            tspec.end_date = Convert.ToDateTime(o);
                        }

                        o = rd["begin_time"];
                        if (object.Equals(o, null) || object.Equals(o, DBNull.Value))
                        {
                            tspec.begin_time = "";
                        }
                        else
                        {
                            tspec.begin_time = o.ToString().Trim();
                        }

                        o = rd["end_time"];
                        if (object.Equals(o, null) || object.Equals(o, DBNull.Value))
                        {
                            tspec.end_time = "";
                        }
                        else
                        {
                            tspec.end_time = o.ToString().Trim();
                        }
                        tspec.gift_item = rd["gift_item"].ToString().Trim();
                        tspec.gift_qty = rd["gift_qty"].ToString().Trim();
                        tspec.gift_amt = rd["gift_amt"].ToString().Trim();

                        o = rd["gift_startdate"];
                        if (object.Equals(o, null) || object.Equals(o, DBNull.Value))
                        {
                            tspec.gift_startdate = null;
                        }
                        else
                        {
                            tspec.gift_startdate = Convert.ToDateTime(o);
                        }

                        o = rd["gift_enddate"];
                        if (object.Equals(o, null) || object.Equals(o, DBNull.Value))
                        {
                            tspec.gift_enddate = null;
                        }
                        else
                        {
                            tspec.gift_enddate = Convert.ToDateTime(o);
                        }
                        tspec.other1 = rd["other1"].ToString().Trim();
                        tspec.other3 = rd["other3"].ToString().Trim();
                        tspec.limited_qty = Convert.ToDecimal(rd["limited_qty"]);
                        tspec.week = rd["week"].ToString().Trim();
                        tspec.sort_no = rd["sort_no"].ToString().Trim();
                        tspec.branch_no = rd["branch_no"].ToString().Trim();
                        tspec.item_clsno = rd["item_clsno"].ToString().Trim();
                        listSpecPrice.Add(tspec);

                        // Flushing at 1000 keeps each SQLite batch bounded. The flushed row's
                        // flow_no, the highest so far because of ORDER BY flow_no, becomes the
                        // next lower bound.
                        if (listSpecPrice.Count >= 1000)
                        {
                            intResult += DownLoadSpecInfoByThousand(listSpecPrice, CurPage);
                            listSpecPrice.Clear();
                            lngFlowNo = tspec.flow_no;
                        }
                    }
                    // The reader is closed after every page, including pages that set the cursor,
                    // before the next SqlCommand runs on the same connection.
                    rd.Close();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            } while (lngFlowNo>0);

            // The trailing call runs whenever the loop ends normally, whatever the list holds.
            // That happens after a page of 1 to 999 rows, because an empty page has already
            // returned. It also happens after a full page whose last flow_no is not above 0, and
            // in that case the list is empty.
            if (listSpecPrice.Count >= 0)
            {
                intResult += DownLoadSpecInfoByThousand(listSpecPrice, CurPage);
            }

            return intResult;
        }
        /// <summary>
        /// 提交特价信息，1000条提交一次
        /// </summary>
        /// <param name="listSpecPrice"></param>
        /// <returns></returns>
        private int DownLoadSpecInfoByThousand(List<t_rm_spec_price> listSpecPrice, int curPage)
        {
            // The INSERT names 27 columns, and each is bound by name. @other1 comes last in the
            // parameter array, which works because SQLite matches named parameters by name, not by
            // position.
            string sqlinsert = @"INSERT INTO t_rm_spec_price (item_no, special_type, old_price, spe_price,discount, sale_qty, sold_qty,
                                 start_date, end_date, begin_time, end_time, gift_item, gift_qty, gift_amt,
                                 gift_startdate, gift_enddate, other1, other3, limited_qty, week, sort_no, flow_no, branch_no,item_clsno, old_price1, new_price1,cls_brand_list)
                                 Values(@item_no, @special_type, @old_price, @spe_price, @discount, @sale_qty, @sold_qty,
                                 @start_date, @end_date, @begin_time, @end_time, @gift_item, @gift_qty, @gift_amt,
                                 @gift_startdate, @gift_enddate, @other1, @other3, @limited_qty, @week, @sort_no, @flow_no, @branch_no,@item_clsno, @old_price1, @new_price1,@cls_brand_list)";
            int intResult = 0;
            try
            {
                // Only the first page deletes. An empty first page returns from the caller before
                // reaching this method, so the local specials are replaced only when the server
                // sends at least one row.
                if (curPage == 1)
                {
                    dbPosItem.ExecuteSql("DELETE FROM t_rm_spec_price");
                }
                List<SqlLiteTranParam> ListParam = new List<SqlLiteTranParam>();
                foreach (t_rm_spec_price t in listSpecPrice)
                {
                    SqlLiteTranParam param = new SqlLiteTranParam();
                    // The nullable date fields are bound as they are, so a special with no
                    // start_date or gift dates passes null as that parameter's value.
                    SQLiteParameter[] paramVal = { 
                                                   
                                                    new SQLiteParameter("@item_no", t.item_no),
                                                    new SQLiteParameter("@special_type",t.special_type),
                                                    new SQLiteParameter("@old_price",t.old_price),
                                                    new SQLiteParameter("@spe_price",t.spe_price),
                                                    new SQLiteParameter("@discount",t.discount),
                                                    new SQLiteParameter("@sale_qty",t.sale_qty),
                                                    new SQLiteParameter("@sold_qty",t.sold_qty),
                                                    new SQLiteParameter("@start_date",t.start_date),
                                                    new SQLiteParameter("@end_date",t.end_date),
                                                    new SQLiteParameter("@begin_time",t.begin_time),
                                                    new SQLiteParameter("@end_time",t.end_time),
                                                    new SQLiteParameter("@gift_item",t.gift_item),
                                                    new SQLiteParameter("@gift_qty",t.gift_qty),
                                                    new SQLiteParameter("@gift_amt",t.gift_amt),
                                                    new SQLiteParameter("@gift_startdate",t.gift_startdate),
                                                    new SQLiteParameter("@gift_enddate",t.gift_enddate),
                                                    new SQLiteParameter("@other3",t.other3),
                                                    new SQLiteParameter("@limited_qty",t.limited_qty),
                                                    new SQLiteParameter("@week",t.week),
                                                    new SQLiteParameter("@sort_no",t.sort_no),
                                                    new SQLiteParameter("@flow_no",t.flow_no),
                                                    new SQLiteParameter("@branch_no",t.branch_no),
                                                    new SQLiteParameter("@item_clsno",t.item_clsno),
                                                    new SQLiteParameter("@old_price1",t.old_price1),
                                                    new SQLiteParameter("@new_price1",t.new_price1),
                                                    new SQLiteParameter("@cls_brand_list",t.cls_brand_list),
                                                    new SQLiteParameter("@other1",t.other1)
                                            };
                    param.sql = sqlinsert;
                    param.param = paramVal;
                    ListParam.Add(param);
                }

                intResult = dbPosItem.ExecuteSqlTran(ListParam);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return intResult;
        }
        #endregion

        #region 下载柜台价格信息(1000条提交一次)

        /// <summary>
        /// 下载柜台价格
        /// </summary>
        /// <returns></returns>
        public int DownLoadBranchPrice(string strBranchNo)
        {
            // strItemNo and strPageBranchNo together form the cursor: the item and branch of the
            // last row of a full batch. Only strItemNo is cleared each round and tested by the
            // loop. strPageBranchNo keeps its last value, but it is read only together with a
            // non-empty item.
            string strItemNo = string.Empty;
            string strPageBranchNo = string.Empty;
            int intResult = 0;
            int CurPage = 0;

            // Only prices for branches whose t_bd_branch_info.trade_type is '4' are sent, and only
            // rows with branch_sale '1' and a status from '0' to '6'. 'AND 1=1' is always true and
            // filters nothing; the paging condition is appended after it.
            string sqlstr = @"SELECT top 1000  branch_no, item_no, price, base_price, sale_price, vip_price,
                                    com_flag,branch_sale,status  FROM t_pc_branch_price where 
                                     EXISTS (SELECT 1 FROM dbo.t_bd_branch_info b WHERE  b.branch_no= t_pc_branch_price.branch_no
                                    AND b.trade_type ='4') AND  branch_sale='1' AND status IN ('0','1','2','3','4','5','6')
                                    AND 1=1 ";
            List<t_pc_branch_price> listBranchPrice = new List<t_pc_branch_price>();
            do
            {
                try
                {
                    CurPage++;
                    string strQuery;
                    if (CurPage > 1)
                    {
                        // The key is item_no with branch_no, since a row is identified by both, so
                        // a page that ends partway through an item's branch rows goes on with the
                        // rest of them.
                        strQuery = sqlstr + " and (item_no > @item_no or (item_no = @item_no and branch_no > @branch_no))  order by item_no asc, branch_no asc";
                    }
                    else
                    {
                        // The ordering must match the compound cursor test: item_no first,
                        // branch_no second. For example, if row 1000 is (A100, 003), page 2 starts
                        // at (A100, 004) and then moves on to (A101, …).
                        strQuery = sqlstr + " order by item_no asc, branch_no asc";
                    }

                    SqlCommand SqlCmd = new SqlCommand(strQuery, dbHelper.SqlConn);
                    SqlCmd.Parameters.Add(new SqlParameter("@item_no", strItemNo));
                    SqlCmd.Parameters.Add(new SqlParameter("@branch_no", strPageBranchNo));
                    strItemNo = string.Empty;
                    SqlDataAdapter sda = new SqlDataAdapter(SqlCmd);
                    DataTable dt = new DataTable();
                    sda.Fill(dt);
                    foreach (DataRow rd in dt.Rows)
                    {
                        t_pc_branch_price tp = new t_pc_branch_price();
                        tp.branch_no = rd["branch_no"].ToString().Trim();
                        tp.item_no = rd["item_no"].ToString().Trim();
                        // The four prices use Convert.ToDecimal, so a NULL price throws and aborts
                        // the run. Only status has an explicit DBNull check, and a NULL status
                        // becomes "".
                        tp.price = Convert.ToDecimal(rd["price"]);
                        tp.base_price = Convert.ToDecimal(rd["base_price"]);
                        tp.sale_price = Convert.ToDecimal(rd["sale_price"]);
                        tp.vip_price = Convert.ToDecimal(rd["vip_price"]);
                        tp.com_flag = rd["com_flag"].ToString().Trim();
                        tp.branch_sale = rd["branch_sale"].ToString().Trim();
                        tp.status = rd["status"] != DBNull.Value? rd["status"].ToString().Trim():"";
                        listBranchPrice.Add(tp);
                        // A full page is written at its 1000th row. Its item and branch become the
                        // pair that the next query must get past.
                        if (listBranchPrice.Count >= 1000)
                        {
                            intResult += DownLoadBranchPriceByThousand(listBranchPrice, CurPage);
                            listBranchPrice.Clear();
                            strItemNo = tp.item_no;
                            strPageBranchNo = tp.branch_no;
                        }
                    }

                }
                catch (Exception ex)
                {
                    throw ex;
                }

            } while (strItemNo != string.Empty);

            // The trailing call runs whatever the list holds. When the server returns no rows at
            // all, CurPage is 1, so the batch method deletes the local t_pc_branch_price and then
            // hands ExecuteSqlTran an empty list. The till then ends with no branch prices instead
            // of keeping the old ones.
            if (listBranchPrice.Count >= 0)
            {
                intResult += DownLoadBranchPriceByThousand(listBranchPrice, CurPage);
            }
            return intResult;
        }
        /// <summary>
        /// 柜台价格信息，1000条提交一次
        /// </summary>
        /// <param name="listBranchPrice"></param>
        /// <returns></returns>
        private int DownLoadBranchPriceByThousand(List<t_pc_branch_price> listBranchPrice, int curPage)
        {

            string sqlinsert = @"INSERT INTO t_pc_branch_price (branch_no, item_no, price, base_price, sale_price, vip_price, com_flag,branch_sale,status)
                                Values(@branch_no, @item_no, @price, @base_price, @sale_price, @vip_price, @com_flag,@branch_sale,@status)";
            int intResult = 0;
            try
            {
                // Deletion keys on curPage == 1, and every later batch appends.
                if (curPage == 1)
                {
                    dbPosItem.ExecuteSql("DELETE FROM t_pc_branch_price");
                }
                List<SqlLiteTranParam> ListParam = new List<SqlLiteTranParam>();
                foreach (t_pc_branch_price t in listBranchPrice)
                {
                    SqlLiteTranParam param = new SqlLiteTranParam();
                    SQLiteParameter[] paramVal = { new SQLiteParameter("@branch_no", t.branch_no),
                                                   new SQLiteParameter("@item_no",t.item_no),
                                                   new SQLiteParameter("@price",t.price),
                                                   new SQLiteParameter("@base_price",t.base_price),
                                                   new SQLiteParameter("@sale_price",t.sale_price),
                                                   new SQLiteParameter("@vip_price",t.vip_price),
                                                   new SQLiteParameter("@com_flag",t.com_flag),
                                                   new SQLiteParameter("@branch_sale",t.branch_sale),
                                                   new SQLiteParameter("@status",t.status)
                                            };
                    param.sql = sqlinsert;
                    param.param = paramVal;
                    ListParam.Add(param);
                }

                intResult = dbPosItem.ExecuteSqlTran(ListParam);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return intResult;
        }
        #endregion

        #region 下载会员折扣类型信息
        /// <summary>
        /// 下载会员折扣类型信息
        /// </summary>
        /// <returns></returns>
        public int DownLoadVipTypeInfo()
        {
            int intResult = 0;
            List<t_rm_vip_type> listInfo = new List<t_rm_vip_type>();
            // This download has no filter and no probe. If the query fails, the exception reaches
            // the caller through the rethrow, whereas the probe-guarded downloads return 0 in that
            // case.
            string sql = @"SELECT type_id, sale_way, discount, type_name,discount2,acc_pay,acc_pay_amt,acc_pay_dec FROM t_rm_vip_type";
            try
            {
                SqlCommand SqlCmd = new SqlCommand(sql, dbHelper.SqlConn);
                SqlDataReader rd = SqlCmd.ExecuteReader();
                if (!rd.HasRows)
                {
                    rd.Close();
                    return intResult;
                }
                while (rd.Read())
                {
                    t_rm_vip_type tr = new t_rm_vip_type();
                    // Each column has its own fallback for NULL: empty text for type_id, sale_way
                    // and type_name, 0 for discount, acc_pay_amt and acc_pay_dec, and "0" for
                    // acc_pay.
                    tr.type_id = (rd["type_id"] != DBNull.Value) ? rd["type_id"].ToString().Trim() : "";
                    tr.sale_way = (rd["sale_way"] != DBNull.Value) ? rd["sale_way"].ToString().Trim() : "";
                    tr.discount = (rd["discount"] != DBNull.Value) ? Convert.ToDecimal(rd["discount"]) : 0;
                    tr.type_name = (rd["type_name"] != DBNull.Value) ? rd["type_name"].ToString().Trim() : "";
                    // discount2 falls back to this row's discount. For example, discount 0.95 with
                    // a NULL discount2 stores 0.95 in both columns. This depends on discount being
                    // assigned on the line before.
                    tr.discount2 = (rd["discount2"] != DBNull.Value && rd["discount2"] != null) ? Convert.ToDecimal(rd["discount2"]) : tr.discount;
                    tr.acc_pay = (rd["acc_pay"] != DBNull.Value && rd["acc_pay"] != null) ? rd["acc_pay"].ToString().Trim() : "0";
                    tr.acc_pay_amt = (rd["acc_pay_amt"] != DBNull.Value && rd["acc_pay_amt"] != null) ? Convert.ToDecimal(rd["acc_pay_amt"]) : 0;
                    tr.acc_pay_dec = (rd["acc_pay_dec"] != DBNull.Value && rd["acc_pay_dec"] != null) ? Convert.ToDecimal(rd["acc_pay_dec"]) : 0;
                    listInfo.Add(tr);

                }
                rd.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            if (listInfo.Count > 0)
            {
                string sqlinsert = @"INSERT INTO t_rm_vip_type (type_id, sale_way, discount, type_name,discount2,acc_pay,acc_pay_amt,acc_pay_dec)
                                    Values(@type_id, @sale_way, @discount, @type_name,@discount2,@acc_pay,@acc_pay_amt,@acc_pay_dec)";
                try
                {
                    // The local types are cleared only after at least one type has been read, then
                    // rebuilt from the server set.
                    dbPosItem.ExecuteSql("DELETE FROM t_rm_vip_type");
                    List<SqlLiteTranParam> ListParam = new List<SqlLiteTranParam>();
                    foreach (t_rm_vip_type tr in listInfo)
                    {
                        SqlLiteTranParam sqlparam = new SqlLiteTranParam();
                        SQLiteParameter[] param = { new SQLiteParameter("@type_id", tr.type_id),
                                                new SQLiteParameter("@sale_way", tr.sale_way),
                                                new SQLiteParameter("@discount", tr.discount),
                                                new SQLiteParameter("@type_name", tr.type_name),
                                                new SQLiteParameter("@discount2", tr.discount2),
                                                new SQLiteParameter("@acc_pay", tr.acc_pay),
                                                new SQLiteParameter("@acc_pay_amt", tr.acc_pay_amt),
                                                new SQLiteParameter("@acc_pay_dec", tr.acc_pay_dec),
                        };
                        sqlparam.sql = sqlinsert;
                        sqlparam.param = param;
                        ListParam.Add(sqlparam);
                    }
                    intResult = dbPosItem.ExecuteSqlTran(ListParam);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            return intResult;

        }
        #endregion

        #region 下载商品类别折扣类型信息(第二折扣)
        /// <summary>
        /// 下载商品类别折扣类型信息(第二折扣)
        /// </summary>
        /// <returns></returns>
        public int DownLoadVipTypeDisInfo()
        {
            int intResult = 0;
            List<t_rm_vip_type_dis> listInfo = new List<t_rm_vip_type_dis>();
            // The whole server mapping is copied with no filter. An empty server table returns 0
            // and keeps the local rows.
            string sql = @"SELECT type_id, item_clsno, discount,discount2 FROM t_rm_vip_type_dis";
            try
            {
                SqlCommand SqlCmd = new SqlCommand(sql, dbHelper.SqlConn);
                SqlDataReader rd = SqlCmd.ExecuteReader();
                if (!rd.HasRows)
                {
                    rd.Close();
                    return intResult;
                }
                while (rd.Read())
                {
                    t_rm_vip_type_dis tr = new t_rm_vip_type_dis();
                    tr.type_id = rd["type_id"].ToString().Trim();
                    tr.item_clsno = rd["item_clsno"].ToString().Trim();
                    // discount has no NULL guard, so a NULL there throws InvalidCastException and
                    // aborts the download. discount2 falls back to discount, as in
                    // DownLoadVipTypeInfo.
                    tr.discount = Convert.ToDecimal(rd["discount"]);
                    tr.discount2 = (rd["discount2"] != DBNull.Value && rd["discount2"] != null) ? Convert.ToDecimal(rd["discount2"]) : tr.discount;
                    listInfo.Add(tr);

                }
                rd.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            if (listInfo.Count > 0)
            {
                string sqlinsert = @"INSERT INTO t_rm_vip_type_dis (type_id, item_clsno, discount,discount2)
                                     Values(@type_id, @item_clsno, @discount,@discount2)";
                try
                {
                    dbPosItem.ExecuteSql("DELETE FROM t_rm_vip_type_dis");
                    List<SqlLiteTranParam> ListParam = new List<SqlLiteTranParam>();
                    foreach (t_rm_vip_type_dis tr in listInfo)
                    {
                        SqlLiteTranParam sqlparam = new SqlLiteTranParam();
                        // The id columns are given DbType.String explicitly, with the id as the value,
                        // so codes made of digits keep leading zeros and are stored as text.
                        SQLiteParameter[] param = { new SQLiteParameter("@type_id", System.Data.DbType.String) { Value = tr.type_id },
                                                new SQLiteParameter("@item_clsno",System.Data.DbType.String) { Value = tr.item_clsno },
                                                new SQLiteParameter("@discount", tr.discount),
                                                new SQLiteParameter("@discount2", tr.discount2)
                                            };
                        sqlparam.sql = sqlinsert;
                        sqlparam.param = param;
                        ListParam.Add(sqlparam);
                    }
                    intResult = dbPosItem.ExecuteSqlTran(ListParam);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            return intResult;

        }
        #endregion

        #region 会员资料下载
        /// <summary>
        /// 选择会员信息(1000条提交一次)
        /// </summary>
        /// <returns></returns>
        public int DownLoadVipInfo()
        {
            string strCardNo = string.Empty;
            int intResult = 0;
            int CurPage = 0;
            // consum_amt, acc_num and dec_num are coalesced to 0 in SQL, so their
            // Convert.ToDecimal calls never see DBNull. use_num is not coalesced and goes through
            // Convert.ToInt32. The base text has no WHERE clause, so each page adds its own.
            string sqlstr = @"SELECT top 1000  card_id, card_type, card_status, vip_start_date, vip_end_date, vip_name,
                                 use_num, social_id, residual_amt, isnull(consum_amt,0) as consum_amt, isnull(acc_num,0) as acc_num, isnull(dec_num,0) as dec_num, card_flowno, vip_add, vip_email, vip_tel, mobile" +
                              "  FROM t_rm_vip_info";
            List<t_rm_vip_info> listVipInfo = new List<t_rm_vip_info>();
            do
            {
                CurPage++;
                string strQuery;
                if (CurPage > 1)
                {
                    // Here the cursor condition starts the WHERE clause itself. Pages are ordered
                    // by card_id, so card_id > @card_id resumes right after the last card of the
                    // previous full batch.
                    strQuery = sqlstr + " where (card_id > @card_id) order by card_id asc";
                }
                else
                {
                    strQuery = sqlstr + " order by card_id asc ";
                }
                // The cursor is copied into strLastCardNo for binding and then cleared, so the
                // loop goes on only if this page again fills 1000 rows.
                string strLastCardNo = strCardNo;
                strCardNo = string.Empty;
                try
                {
                    SqlCommand SqlCmd = new SqlCommand(strQuery, dbHelper.SqlConn);
                    SqlCmd.Parameters.Add(new SqlParameter("@card_id", strLastCardNo));
                    SqlDataAdapter sda = new SqlDataAdapter(SqlCmd);
                    DataTable dt = new DataTable();
                    sda.Fill(dt);
                    foreach (DataRow rd in dt.Rows)
                    {
                        t_rm_vip_info tv = new t_rm_vip_info();
                        // card_id is not trimmed. The value exactly as read becomes the next
                        // page's @card_id and is also what gets stored locally.
                        tv.card_id = rd["card_id"].ToString();
                        tv.card_type = rd["card_type"].ToString().Trim();
                        object o = rd["card_status"];
                        // NULL defaults: card_status becomes '0', the start date becomes today,
                        // the end date becomes today plus 360 days, and the name and social_id
                        // become empty. For example, a card with no dates is stored as valid from
                        // the download day for 360 days. o.Equals(null) is false for a DBNull, so
                        // the "is DBNull" test is the one that applies.
                        if (o.Equals(null) || (o is DBNull)) { o = "0"; }
                        tv.card_status = Convert.ToChar(o);
                        o = rd["vip_start_date"];
                        if (o.Equals(null) || (o is DBNull)) { o = DateTime.Today; }
                        tv.vip_start_date = Convert.ToDateTime(o);
                        o = rd["vip_end_date"];
                        if (o.Equals(null) || (o is DBNull)) { o = DateTime.Today.AddDays(360); }
                        tv.vip_end_date = Convert.ToDateTime(o);
                        o = rd["vip_name"];
                        if (o.Equals(null) || (o is DBNull)) { o = ""; }
                        tv.vip_name = o.ToString();
                        tv.use_num = Convert.ToInt32(rd["use_num"]);
                        o = rd["social_id"];
                        if (o.Equals(null) || (o is DBNull)) { o = ""; }
                        tv.social_id = o.ToString();
                        tv.residual_amt = rd["residual_amt"].ToString().Trim();
                        tv.consum_amt = Convert.ToDecimal(rd["consum_amt"]);
                        tv.acc_num = Convert.ToDecimal(rd["acc_num"]);
                        tv.dec_num = Convert.ToDecimal(rd["dec_num"]);
                        tv.card_flowno = rd["card_flowno"].ToString().Trim();
                        tv.vip_addr = rd["vip_add"].ToString().Trim();
                        tv.vip_email = rd["vip_email"].ToString().Trim();
                        tv.vip_tel = rd["vip_tel"].ToString().Trim();
                        tv.mobile = SIString.TryStr(rd["mobile"]);
                        listVipInfo.Add(tv);
                        // A full page of cards is written at its 1000th row, and that card's id
                        // becomes the next lower bound.
                        if (listVipInfo.Count >= 1000)
                        {
                            intResult += DownLoadVipInfoByThousand(listVipInfo, CurPage);
                            listVipInfo.Clear();
                            strCardNo = tv.card_id;
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            } while (strCardNo != string.Empty);

            // Unlike the special-price and branch-price downloads, this trailing call requires a
            // non-empty list. With no cards on the server, nothing is deleted and the local cards
            // stay.
            if (listVipInfo.Count > 0)
            {
                intResult += DownLoadVipInfoByThousand(listVipInfo, CurPage);
            }

            return intResult;
        }

        /// <summary>
        /// 下载会员信息，1000提交一次
        /// </summary>
        /// <param name="listVipInfo"></param>
        /// <returns></returns>
        private int DownLoadVipInfoByThousand(List<t_rm_vip_info> listVipInfo, int curPage)
        {
            int intResult = 0;
            string sqlinsert = @"INSERT INTO t_rm_vip_info (card_id, card_type, card_status, vip_start_date, vip_end_date, vip_name,
                               use_num, social_id, residual_amt, consum_amt, acc_num, dec_num, card_flowno, vip_add, vip_email, vip_tel,mobile) 
                               Values(@card_id, @card_type, @card_status, @vip_start_date, @vip_end_date, @vip_name,
                               @use_num, @social_id, @residual_amt, @consum_amt, @acc_num, @dec_num, @card_flowno, @vip_add, @vip_email, @vip_tel, @mobile)";
            try
            {
                // Only the first batch deletes the cards, and later batches append.
                if (curPage == 1)
                {
                    dbPosItem.ExecuteSql("DELETE FROM t_rm_vip_info");
                }
                List<SqlLiteTranParam> ListParam = new List<SqlLiteTranParam>();
                foreach (t_rm_vip_info tv in listVipInfo)
                {
                    SqlLiteTranParam param = new SqlLiteTranParam();
                    // card_status is a char bound as a one-character string. The model field
                    // vip_addr is written to the local column vip_add.
                    SQLiteParameter[] paramVal = {
                                                    new SQLiteParameter("@card_id", tv.card_id),
                                                    new SQLiteParameter("@card_type",tv.card_type),
                                                    new SQLiteParameter("@card_status",tv.card_status.ToString()),
                                                    new SQLiteParameter("@vip_start_date",tv.vip_start_date),
                                                    new SQLiteParameter("@vip_end_date",tv.vip_end_date),
                                                    new SQLiteParameter("@vip_name",tv.vip_name),
                                                    new SQLiteParameter("@use_num",tv.use_num),
                                                    new SQLiteParameter("@social_id",tv.social_id),
                                                    new SQLiteParameter("@residual_amt",tv.residual_amt),
                                                    new SQLiteParameter("@consum_amt",tv.consum_amt),
                                                    new SQLiteParameter("@acc_num",tv.acc_num),
                                                    new SQLiteParameter("@dec_num",tv.dec_num),
                                                    new SQLiteParameter("@card_flowno",tv.card_flowno),
                                                    new SQLiteParameter("@vip_add",tv.vip_addr),
                                                    new SQLiteParameter("@vip_email",tv.vip_email),
                                                    new SQLiteParameter("@vip_tel",tv.vip_tel),
                                                    new SQLiteParameter("@mobile",tv.mobile)
                                            };
                    param.sql = sqlinsert;
                    param.param = paramVal;
                    ListParam.Add(param);
                }
                intResult = dbPosItem.ExecuteSqlTran(ListParam);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return intResult;
        }
        #endregion
        /*****************************************/
        /*******************名称********************/
        #region 结算方式下载
        /// <summary>
        /// 结算方式下载
        /// </summary>
        /// <returns></returns>
        public int DownLoadPayMentInfo()
        {
            int intResult = 0;
            List<t_bd_payment_info> listInfo = new List<t_bd_payment_info>();
            // Only payment methods whose pay_flag is '0' or '1' are copied, so any method with
            // another flag is absent locally after the rebuild.
            string sql = @"SELECT pay_name, pay_flag, rate, pay_way,other_flag, is_opdrawer, sort
                              FROM t_bd_payment_info WHERE ( pay_flag = '0') OR ( pay_flag = '1') ";
            try
            {
                SqlCommand SqlCmd = new SqlCommand(sql, dbHelper.SqlConn);
                SqlDataReader rd = SqlCmd.ExecuteReader();
                if (!rd.HasRows)
                {
                    rd.Close();
                    return intResult;
                }
                while (rd.Read())
                {
                    // pay_flag must hold exactly one character for Convert.ToChar, and rate must
                    // not be NULL, or the download aborts. A NULL other_flag becomes "", and a
                    // NULL sort becomes "99999". For example, a method with no sort value is
                    // stored with sort '99999'.
                    listInfo.Add(new t_bd_payment_info
                    {
                        pay_name = rd["pay_name"].ToString().Trim(),
                        pay_flag = Convert.ToChar(rd["pay_flag"]),
                        rate = Convert.ToDecimal(rd["rate"]),
                        pay_way = rd["pay_way"].ToString().Trim(),
                        other_flag = rd["other_flag"]==DBNull.Value?"":rd["other_flag"].ToString().Trim(),
                        is_opdrawer = rd["is_opdrawer"].ToString().Trim(),
                        sort = rd["sort"] == DBNull.Value?"99999":rd["sort"].ToString().Trim()
                    });
                }
                rd.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            if (listInfo.Count > 0)
            {
                string sqlinsert = @"INSERT INTO t_bd_payment_info (pay_name, pay_flag, rate, pay_way,other_flag, is_opdrawer, sort)
                                    Values(@pay_name, @pay_flag, @rate, @pay_way ,@other_flag, @is_opdrawer, @sort)";
                try
                {
                    // Local payment methods are replaced only when the filtered server query
                    // returned at least one row.
                    dbPosItem.ExecuteSql("DELETE FROM t_bd_payment_info");
                    List<SqlLiteTranParam> ListParam = new List<SqlLiteTranParam>();
                    foreach (t_bd_payment_info tp in listInfo)
                    {
                        SqlLiteTranParam sqlparam = new SqlLiteTranParam();
                        SQLiteParameter[] param = { new SQLiteParameter("@pay_name", tp.pay_name),
                                                new SQLiteParameter("@pay_flag",tp.pay_flag.ToString()),
                                                new SQLiteParameter("@rate",tp.rate),
                                                new SQLiteParameter("@pay_way",tp.pay_way),
                                                new SQLiteParameter("@other_flag",tp.other_flag),
                                                new SQLiteParameter("@is_opdrawer",tp.is_opdrawer),
                                                new SQLiteParameter("@sort",tp.sort)
                                            };
                        sqlparam.sql = sqlinsert;
                        sqlparam.param = param;
                        ListParam.Add(sqlparam);
                    }
                    intResult = dbPosItem.ExecuteSqlTran(ListParam);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return intResult;

        }
        #endregion

        #region 基础代码
        /// <summary>
        /// 下载基础代码
        /// </summary>
        /// <returns></returns>
        public int DownLoadBaseCode()
        {
            int intResult = 0;
            List<t_bd_base_code> listInfo = new List<t_bd_base_code>();
            // Every code row is copied. All six columns are text, and NULLs become "" through
            // DBNull's ToString, so no row can fail conversion.
            string sql = @"SELECT type_no, code_id, code_name, english_name, code_type, memo FROM t_bd_base_code";
            try
            {
                SqlCommand SqlCmd = new SqlCommand(sql, dbHelper.SqlConn);
                SqlDataReader rd = SqlCmd.ExecuteReader();
                if (!rd.HasRows)
                {
                    rd.Close();
                    return intResult;
                }
                while (rd.Read())
                {
                    listInfo.Add(new t_bd_base_code
                    {
                        type_no = rd["type_no"].ToString().Trim(),
                        code_id = rd["code_id"].ToString().Trim(),
                        code_name = rd["code_name"].ToString().Trim(),
                        english_name = rd["english_name"].ToString().Trim(),
                        code_type = rd["code_type"].ToString().Trim(),
                        memo = rd["memo"].ToString().Trim()
                    });
                }
                rd.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            if (listInfo.Count > 0)
            {
                string sqlinsert = @"INSERT INTO t_bd_base_code (type_no, code_id, code_name, english_name, code_type, memo)
                                     Values(@type_no, @code_id, @code_name, @english_name, @code_type, @memo)";
                try
                {
                    // The local codes are cleared just before the batch is built, once at least
                    // one code has been read.
                    dbPosItem.ExecuteSql("DELETE FROM t_bd_base_code");
                    List<SqlLiteTranParam> ListParam = new List<SqlLiteTranParam>();
                    foreach (t_bd_base_code bc in listInfo)
                    {
                        SqlLiteTranParam sqlparam = new SqlLiteTranParam();
                        SQLiteParameter[] param = { new SQLiteParameter("@type_no", bc.type_no),
                                                  new SQLiteParameter("@code_id",  bc.code_id),
                                                  new SQLiteParameter("@code_name",bc.code_name),
                                                  new SQLiteParameter("@english_name",bc.english_name),
                                                  new SQLiteParameter("@code_type",bc.code_type),
                                                  new SQLiteParameter("@memo",bc.memo)
                        };
                        sqlparam.sql = sqlinsert;
                        sqlparam.param = param;
                        ListParam.Add(sqlparam);
                    }
                    intResult = dbPosItem.ExecuteSqlTran(ListParam);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return intResult;

        }
        #endregion

        #region 柜台代码
        /// <summary>
        /// 下载柜台代码
        /// </summary>
        /// <returns></returns>
        public int DownLoadStoreInfo(bool isPosBranch)
        {
            int intResult = 0;
            List<t_bd_branch_info> listInfo = new List<t_bd_branch_info>();
            // Every branch is copied, in branch_no order. property must hold exactly one character
            // for Convert.ToChar, and a NULL property throws InvalidCastException and aborts the
            // download.
            string sql = @" SELECT branchinfo_1.branch_no, branchinfo_1.branch_name, branchinfo_1.property FROM t_bd_branch_info branchinfo_1";
            sql += "  ORDER BY branchinfo_1.branch_no ASC";
            try
            {
                SqlCommand SqlCmd = new SqlCommand(sql, dbHelper.SqlConn);
                SqlDataReader rd = SqlCmd.ExecuteReader();
                if (!rd.HasRows)
                {
                    rd.Close();
                    return intResult;
                }
                while (rd.Read())
                {
                    listInfo.Add(new t_bd_branch_info
                    {
                        branch_no = rd["branch_no"].ToString().Trim(),
                        branch_name = rd["branch_name"].ToString().Trim(),
                        property = Convert.ToChar(rd["property"])
                    });
                }
                rd.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            if (listInfo.Count > 0)
            {
                string sqlinsert = @"INSERT INTO t_bd_branch_info (branch_no, branch_name, property)
                                     Values(@branch_no, @branch_name, @property)";
                try
                {
                    dbPosItem.ExecuteSql("DELETE FROM t_bd_branch_info");
                    List<SqlLiteTranParam> ListParam = new List<SqlLiteTranParam>();
                    foreach (t_bd_branch_info bi in listInfo)
                    {
                        SqlLiteTranParam sqlparam = new SqlLiteTranParam();
                        SQLiteParameter[] param = { new SQLiteParameter("@branch_no", bi.branch_no),
                                                  new SQLiteParameter("@branch_name",  bi.branch_name),
                                                  new SQLiteParameter("@property",bi.property.ToString())
                        };
                        sqlparam.sql = sqlinsert;
                        sqlparam.param = param;
                        ListParam.Add(sqlparam);
                    }
                    intResult = dbPosItem.ExecuteSqlTran(ListParam);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return intResult;

        }
        #endregion

        #region 商品类型
        /// <summary>
        /// 下载商品类型
        /// </summary>
        /// <returns></returns>
        public int DownLoadItemCls()
        {
            int intResult = 0;
            List<t_bd_item_cls> listInfo = new List<t_bd_item_cls>();
            // Only classes with item_flag = 0 are copied. item_flag and display_flag go through
            // Convert.ToChar, so each must hold a value Convert.ToChar accepts, and both are bound
            // back as strings.
            string sql = @"SELECT item_clsno, item_clsname, item_flag, cls_parent, display_flag FROM t_bd_item_cls where item_flag=0 ";
            try
            {
                SqlCommand SqlCmd = new SqlCommand(sql, dbHelper.SqlConn);
                SqlDataReader rd = SqlCmd.ExecuteReader();
                if (!rd.HasRows)
                {
                    rd.Close();
                    return intResult;
                }
                while (rd.Read())
                {
                    listInfo.Add(new t_bd_item_cls
                    {
                        item_clsno = rd["item_clsno"].ToString().Trim(),
                        item_clsname = rd["item_clsname"].ToString().Trim(),
                        item_flag = Convert.ToChar(rd["item_flag"]),
                        cls_parent = rd["cls_parent"].ToString().Trim(),
                        display_flag = Convert.ToChar(rd["display_flag"])
                    });
                }
                rd.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            if (listInfo.Count > 0)
            {
                string sqlinsert = @"INSERT INTO t_bd_item_cls (item_clsno, item_clsname, item_flag, cls_parent, display_flag)
                                    Values(@item_clsno, @item_clsname, @item_flag, @cls_parent, @display_flag)";
                try
                {
                    dbPosItem.ExecuteSql("DELETE FROM t_bd_item_cls");
                    List<SqlLiteTranParam> ListParam = new List<SqlLiteTranParam>();
                    foreach (t_bd_item_cls bc in listInfo)
                    {
                        SqlLiteTranParam sqlparam = new SqlLiteTranParam();
                        SQLiteParameter[] param = { new SQLiteParameter("@item_clsno", bc.item_clsno),
                                                  new SQLiteParameter("@item_clsname",  bc.item_clsname),
                                                  new SQLiteParameter("@item_flag",bc.item_flag.ToString()),
                                                  new SQLiteParameter("@cls_parent",bc.cls_parent),
                                                  new SQLiteParameter("@display_flag",bc.display_flag.ToString())
                        };
                        sqlparam.sql = sqlinsert;
                        sqlparam.param = param;
                        ListParam.Add(sqlparam);
                    }
                    intResult = dbPosItem.ExecuteSqlTran(ListParam);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return intResult;

        }
        #endregion

        #region 商品条码
        /// <summary>
        /// 商品条码
        /// </summary>
        public int DownLoadItemBarCode()
        {
            int intResult = 0;
            List<t_bd_item_barcode> listInfo = new List<t_bd_item_barcode>();
            // All barcodes are read in one unfiltered query and written as one batch, without the
            // 1000-row paging used for items. The whole barcode table is therefore held in memory
            // at once.
            string sql = @"SELECT item_no, item_barcode FROM t_bd_item_barcode ";
            try
            {
                SqlCommand SqlCmd = new SqlCommand(sql, dbHelper.SqlConn);
                SqlDataReader rd = SqlCmd.ExecuteReader();
                if (!rd.HasRows)
                {
                    rd.Close();
                    return intResult;
                }
                while (rd.Read())
                {
                    listInfo.Add(new t_bd_item_barcode
                    {
                        item_no = rd["item_no"].ToString().Trim(),
                        item_barcode = rd["item_barcode"].ToString().Trim()
                    });
                }
                rd.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            if (listInfo.Count > 0)
            {
                string sqlinsert = @"INSERT INTO t_bd_item_barcode (item_no, item_barcode)
                                     Values(@item_no, @item_barcode)";
                try
                {
                    dbPosItem.ExecuteSql("DELETE FROM t_bd_item_barcode");
                    List<SqlLiteTranParam> ListParam = new List<SqlLiteTranParam>();
                    foreach (t_bd_item_barcode ib in listInfo)
                    {
                        SqlLiteTranParam sqlparam = new SqlLiteTranParam();
                        SQLiteParameter[] param = { new SQLiteParameter("@item_no", ib.item_no),
                                                  new SQLiteParameter("@item_barcode",  ib.item_barcode)
                        };
                        sqlparam.sql = sqlinsert;
                        sqlparam.param = param;
                        ListParam.Add(sqlparam);
                    }
                    intResult = dbPosItem.ExecuteSqlTran(ListParam);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return intResult;

        }
        #endregion

        #region 商品组合分割明细
        /// <summary>
        /// 商品组合分割明细
        /// </summary>
        public int DownLoadItemComb()
        {
            int intResult = 0;
            string sqlrowcount = "SELECT COUNT(*) FROM t_bd_item_combsplit ";
            List<t_bd_item_combsplit> listInfo = new List<t_bd_item_combsplit>();
            // Only rows with other1 = '1' are copied. The COUNT(*) probe returns 0 and keeps the
            // local table when the server query fails, as in the cashier download.
            string sql = @"SELECT comb_item_no, item_no, item_qty, memo, other1, other2, other3 
                              FROM t_bd_item_combsplit WHERE other1 = '1'";

            try
            {
                SqlCommand SqlCmd = new SqlCommand(sqlrowcount, dbHelper.SqlConn);
                SqlDataReader rd;
                try
                {
                    SqlCmd.ExecuteScalar();
                }
                catch //表示没有这张表
                {
                    return 0;
                }
                SqlCmd.CommandText = sql;
                rd = SqlCmd.ExecuteReader();
                if (!rd.HasRows)
                {
                    rd.Close();
                    return (intResult);
                }
                while (rd.Read())
                {
                    // item_qty is the only converted column and throws on NULL. The text columns
                    // become "" when NULL.
                    listInfo.Add(new t_bd_item_combsplit
                    {
                        item_no = rd["item_no"].ToString().Trim(),
                        comb_item_no = rd["comb_item_no"].ToString().Trim(),
                        item_qty = Convert.ToDecimal(rd["item_qty"]),
                        memo = rd["memo"].ToString().Trim(),
                        other1 = rd["other1"].ToString().Trim(),
                        other2 = rd["other2"].ToString().Trim(),
                        other3 = rd["other3"].ToString().Trim()
                    });
                }
                rd.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            if (listInfo.Count > 0)
            {
                string sqlinsert = @"INSERT INTO t_bd_item_combsplit (comb_item_no, item_no, item_qty, memo, other1, other2, other3)
                                     Values(@comb_item_no, @item_no, @item_qty, @memo, @other1, @other2, @other3)";
                try
                {
                    dbPosItem.ExecuteSql("DELETE FROM t_bd_item_combsplit");
                    List<SqlLiteTranParam> ListParam = new List<SqlLiteTranParam>();
                    foreach (t_bd_item_combsplit cs in listInfo)
                    {
                        SqlLiteTranParam sqlparam = new SqlLiteTranParam();
                        SQLiteParameter[] param = { 
                                                    new SQLiteParameter("@comb_item_no", cs.comb_item_no),
                                                    new SQLiteParameter("@item_no", cs.item_no),
                                                    new SQLiteParameter("@item_qty", cs.item_qty),
                                                    new SQLiteParameter("@memo", cs.memo),
                                                    new SQLiteParameter("@other1", cs.other1),
                                                    new SQLiteParameter("@other2", cs.other2),
                                                    new SQLiteParameter("@other3", cs.other3)
                                            };
                        sqlparam.sql = sqlinsert;

                        sqlparam.param = param;
                        ListParam.Add(sqlparam);
                    }
                    intResult = dbPosItem.ExecuteSqlTran(ListParam);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return intResult;

        }
        #endregion
        /*****************************************/
        /*******************配置********************/
        #region 加载营业员
        /// <summary>
        /// 加载营业员
        /// </summary>
        /// <returns></returns>
        public int DownLoadSaleManInfo()
        {
            int intResult = 0;
            string sqlrowcount = "SELECT COUNT(*) FROM t_rm_saleman ";
            List<t_rm_saleman> listInfo = new List<t_rm_saleman>();
            // Only salespeople whose status equals the single listed value are copied, so any
            // others disappear locally after the rebuild.
            string sql = @"SELECT sale_id, sale_name, sale_status FROM t_rm_saleman WHERE sale_status = '正常'";
            try
            {
                SqlCommand SqlCmd = new SqlCommand(sqlrowcount, dbHelper.SqlConn);
                SqlDataReader rd;
                try
                {
                    SqlCmd.ExecuteScalar();
                }
                catch
                {
                    // Any failure of the probe returns 0, so the local t_rm_saleman stays as it
                    // was.
                    return 0;
                }
                SqlCmd.CommandText = sql;
                rd = SqlCmd.ExecuteReader();
                if (!rd.HasRows)
                {
                    rd.Close();
                    return (intResult);
                }
                while (rd.Read())
                {
                    listInfo.Add(new t_rm_saleman
                    {
                        sale_id = rd["sale_id"].ToString().Trim(),
                        sale_name = rd["sale_name"].ToString().Trim(),
                        sale_status = rd["sale_status"].ToString().Trim()
                    });
                }
                rd.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            if (listInfo.Count > 0)
            {
                string sqlinsert = @"INSERT INTO t_rm_saleman (sale_id, sale_name, sale_status)
                                     Values(@sale_id, @sale_name, @sale_status)";
                try
                {
                    dbPosItem.ExecuteSql("DELETE FROM t_rm_saleman");
                    List<SqlLiteTranParam> ListParam = new List<SqlLiteTranParam>();
                    foreach (t_rm_saleman tc in listInfo)
                    {
                        SqlLiteTranParam sqlparam = new SqlLiteTranParam();
                        SQLiteParameter[] param = { new SQLiteParameter("@sale_id", tc.sale_id),
                                                new SQLiteParameter("@sale_name",tc.sale_name),
                                                new SQLiteParameter("@sale_status",tc.sale_status)
                        };
                        sqlparam.sql = sqlinsert;
                        sqlparam.param = param;
                        ListParam.Add(sqlparam);
                    }
                    intResult = dbPosItem.ExecuteSqlTran(ListParam);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return (intResult);
        }
        #endregion

        #region 下载打印机信息
        /// <summary>
        /// 下载打印机信息
        /// </summary>
        /// <returns></returns>
        public int DownLoadPrinterInfo()
        {
            int intResult = 0;
            string sqlrowcount = "SELECT COUNT(*) FROM t_sys_pos_printer ";
            List<t_sys_pos_printer> listInfo = new List<t_sys_pos_printer>();
            // These are the columns that CreatePosPrinterTable defines, apart from flowid, which
            // is not read.
            string sql = @"SELECT dev_name, dev_std, port_type, baudrate, parity, databit, stopbit, flag_dtr,
                             flag_rts,printer_hz, printer_type, printer_delay, printer_init, printer_big, printer_cut
                             FROM t_sys_pos_printer";
            try
            {
                SqlCommand SqlCmd = new SqlCommand(sqlrowcount, dbHelper.SqlConn);
                SqlDataReader rd;
                try
                {
                    SqlCmd.ExecuteScalar();
                }
                catch //表示没有这张表
                {
                    return 0;
                }

                SqlCmd.CommandText = sql;
                rd = SqlCmd.ExecuteReader();
                if (!rd.HasRows)
                {
                    rd.Close();
                    return (intResult);
                }
                while (rd.Read())
                {
                    // dev_std uses Convert.ToInt16 and throws on NULL, which matches its not-null
                    // column in CreatePosPrinterTable. parity and printer_hz become null chars
                    // when NULL. The numeric columns pass through SIString.TryDec and are cast to
                    // int or short.
                    listInfo.Add(new t_sys_pos_printer
                    {
                        dev_name = rd["dev_name"].ToString().Trim(),
                        dev_std = Convert.ToInt16(rd["dev_std"]),
                        port_type = rd["port_type"].ToString().Trim(),
                        baudrate = (int)SIString.TryDec(rd["baudrate"]),
                        parity = rd["parity"] != DBNull.Value ? Convert.ToChar(rd["parity"]) : (char?)null,
                        databit = (short)SIString.TryDec(rd["databit"]),
                        stopbit = (short)SIString.TryDec(rd["stopbit"]),
                        flag_dtr = (short)SIString.TryDec(rd["flag_dtr"]),
                        flag_rts = (short)SIString.TryDec(rd["flag_rts"]),
                        printer_hz = rd["printer_hz"] != DBNull.Value ? Convert.ToChar(rd["printer_hz"]) : (char?)null,
                        printer_type = (int)SIString.TryDec(rd["printer_type"]),
                        printer_delay = (int)SIString.TryDec(rd["printer_delay"]),
                        printer_init = rd["printer_init"].ToString().Trim(),
                        printer_big = rd["printer_big"].ToString().Trim(),
                        printer_cut = rd["printer_cut"].ToString().Trim(),
                    });
                }
                rd.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            if (listInfo.Count > 0)
            {
                string sqlinsert = @"INSERT INTO t_sys_pos_printer (dev_name, dev_std, port_type, baudrate, parity, databit, stopbit, flag_dtr,
                                    flag_rts,printer_hz, printer_type, printer_delay, printer_init, printer_big, printer_cut)
                                    Values(@dev_name, @dev_std, @port_type, @baudrate, @parity, @databit, @stopbit, @flag_dtr,
                                    @flag_rts, @printer_hz, @printer_type, @printer_delay, @printer_init, @printer_big, @printer_cut)";
                try
                {
                    dbPosItem.ExecuteSql("DELETE FROM t_sys_pos_printer");
                    List<SqlLiteTranParam> ListParam = new List<SqlLiteTranParam>();
                    foreach (t_sys_pos_printer tpp in listInfo)
                    {
                        SqlLiteTranParam sqlparam = new SqlLiteTranParam();
                        // parity and printer_hz are nullable chars, and ToString() on an empty
                        // Nullable gives "", so a NULL parity is stored as an empty string rather
                        // than as NULL. printer_type and printer_delay use .Value, which is set
                        // for every row because both were assigned from casts when the row was
                        // read.
                        SQLiteParameter[] param = { new SQLiteParameter("@dev_name", tpp.dev_name),
                                                  new SQLiteParameter("@dev_std",  tpp.dev_std),
                                                  new SQLiteParameter("@port_type",tpp.port_type),
                                                  new SQLiteParameter("@baudrate",tpp.baudrate),
                                                  new SQLiteParameter("@parity",tpp.parity.ToString()),
                                                  new SQLiteParameter("@databit",tpp.databit),
                                                  new SQLiteParameter("@stopbit",tpp.stopbit),
                                                  new SQLiteParameter("@flag_dtr",tpp.flag_dtr),
                                                  new SQLiteParameter("@flag_rts",tpp.flag_rts),
                                                  new SQLiteParameter("@printer_hz",tpp.printer_hz.ToString()),
                                                  new SQLiteParameter("@printer_type",tpp.printer_type.Value),
                                                  new SQLiteParameter("@printer_delay",tpp.printer_delay.Value),
                                                  new SQLiteParameter("@printer_init",tpp.printer_init),
                                                  new SQLiteParameter("@printer_big",tpp.printer_big),
                                                  new SQLiteParameter("@printer_cut",tpp.printer_cut)
                        };
                        sqlparam.sql = sqlinsert;
                        sqlparam.param = param;
                        ListParam.Add(sqlparam);
                    }
                    intResult = dbPosItem.ExecuteSqlTran(ListParam);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return (intResult);
        }
        #endregion

        #region 下载显示器信息
        /// <summary>
        /// 下载显示器信息
        /// </summary>
        /// <returns></returns>
        public int DownLoadDisplayInfo()
        {
            int intResult = 0;
            string sqlrowcount = "SELECT COUNT(*) FROM t_sys_pos_display ";
            List<t_sys_pos_display> listInfo = new List<t_sys_pos_display>();
            // These are the columns that CreatePosDisplayTable defines, apart from flowid. The
            // display commands and sound commands are copied as trimmed text.
            string sql = @"SELECT dev_name, dev_std, port_type, baudrate, parity, databit, stopbit, flag_dtr, flag_rts,
                              disp_lines, disp_lang, disp_length, init_cmd, disp_cmd_10, disp_cmd_11, disp_cmd_12,
                              disp_cmd_20, disp_cmd_21, disp_cmd_22, disp_light, disp_black, disp_price, disp_total,
                              disp_paid, disp_chge, func_sound, sound_cmd1, sound_cmd2, sound_cmd3
                              FROM t_sys_pos_display";
            try
            {
                SqlCommand SqlCmd = new SqlCommand(sqlrowcount, dbHelper.SqlConn);
                SqlDataReader rd;
                try
                {
                    SqlCmd.ExecuteScalar();
                }
                catch
                {
                    return 0;
                }

                SqlCmd.CommandText = sql;
                rd = SqlCmd.ExecuteReader();
                if (!rd.HasRows)
                {
                    rd.Close();
                    return (intResult);
                }
                while (rd.Read())
                {
                    // dev_std throws on NULL through Convert.ToInt16. Every other numeric column
                    // goes through SIString.TryDec and a cast to short or int, and parity becomes
                    // a null char when NULL.
                    listInfo.Add(new t_sys_pos_display
                    {
                        dev_name = rd["dev_name"].ToString().Trim(),
                        dev_std = Convert.ToInt16(rd["dev_std"]),
                        port_type = rd["port_type"].ToString().Trim(),
                        baudrate = (int)SIString.TryDec(rd["baudrate"]),
                        parity = rd["parity"] != DBNull.Value ? Convert.ToChar(rd["parity"]) : (char?)null,
                        databit = (short)SIString.TryDec(rd["databit"]),
                        stopbit = (short)SIString.TryDec(rd["stopbit"]),
                        flag_dtr = (short)SIString.TryDec(rd["flag_dtr"]),
                        flag_rts = (short)SIString.TryDec(rd["flag_rts"]),
                        disp_lines = (short)SIString.TryDec(rd["disp_lines"]),
                        disp_lang = rd["disp_lang"].ToString().Trim(),
                        disp_length = (short)SIString.TryDec(rd["disp_length"]),
                        init_cmd = rd["init_cmd"].ToString().Trim(),
                        disp_cmd_10 = rd["disp_cmd_10"].ToString().Trim(),
                        disp_cmd_11 = rd["disp_cmd_11"].ToString().Trim(),
                        disp_cmd_12 = rd["disp_cmd_12"].ToString().Trim(),
                        disp_cmd_20 = rd["disp_cmd_20"].ToString().Trim(),
                        disp_cmd_21 = rd["disp_cmd_21"].ToString().Trim(),
                        disp_cmd_22 = rd["disp_cmd_22"].ToString().Trim(),
                        disp_light = (short)SIString.TryDec(rd["disp_light"]),
                        disp_black = rd["disp_black"].ToString().Trim(),
                        disp_price = rd["disp_price"].ToString().Trim(),
                        disp_total = rd["disp_total"].ToString().Trim(),
                        disp_paid = rd["disp_paid"].ToString().Trim(),
                        disp_chge = rd["disp_chge"].ToString().Trim(),
                        func_sound = (short)SIString.TryDec(rd["func_sound"]),
                        sound_cmd1 = rd["sound_cmd1"].ToString().Trim(),
                        sound_cmd2 = rd["sound_cmd2"].ToString().Trim(),
                        sound_cmd3 = rd["sound_cmd3"].ToString().Trim(),
                    });
                }
                rd.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            if (listInfo.Count > 0)
            {
                string sqlinsert = @"INSERT INTO t_sys_pos_display (dev_name, dev_std, port_type, baudrate, parity, databit, stopbit, flag_dtr,
                                    flag_rts, disp_lines, disp_lang, disp_length, init_cmd, disp_cmd_10, disp_cmd_11, disp_cmd_12,
                                    disp_cmd_20, disp_cmd_21, disp_cmd_22, disp_light, disp_black, disp_price, disp_total,
                                    disp_paid, disp_chge, func_sound, sound_cmd1, sound_cmd2, sound_cmd3)
                                    Values(@dev_name, @dev_std, @port_type, @baudrate, @parity, @databit, @stopbit, @flag_dtr,
                                    @flag_rts, @disp_lines, @disp_lang, @disp_length, @init_cmd, @disp_cmd_10, @disp_cmd_11, @disp_cmd_12,
                                    @disp_cmd_20, @disp_cmd_21, @disp_cmd_22, @disp_light, @disp_black, @disp_price, @disp_total,
                                    @disp_paid, @disp_chge, @func_sound, @sound_cmd1, @sound_cmd2, @sound_cmd3)";
                try
                {
                    dbPosItem.ExecuteSql("DELETE FROM t_sys_pos_display");
                    List<SqlLiteTranParam> ListParam = new List<SqlLiteTranParam>();
                    foreach (t_sys_pos_display td in listInfo)
                    {
                        SqlLiteTranParam sqlparam = new SqlLiteTranParam();
                        // .Value is read on the nullable numeric fields. Each one was assigned
                        // from a cast when the row was read, so none is empty here. parity is
                        // stored as "" when NULL, as in the printer download.
                        SQLiteParameter[] param = { new SQLiteParameter("@dev_name", td.dev_name),
                                                  new SQLiteParameter("@dev_std",  td.dev_std),
                                                  new SQLiteParameter("@port_type",td.port_type),
                                                  new SQLiteParameter("@baudrate",td.baudrate.Value),
                                                  new SQLiteParameter("@parity",td.parity.ToString()),
                                                  new SQLiteParameter("@databit",td.databit.Value),
                                                  new SQLiteParameter("@stopbit",td.stopbit.Value),
                                                  new SQLiteParameter("@flag_dtr",td.flag_dtr.Value),
                                                  new SQLiteParameter("@flag_rts",td.flag_rts.Value),
                                                  new SQLiteParameter("@disp_lines",td.disp_lines.Value),
                                                  new SQLiteParameter("@disp_lang",td.disp_lang),
                                                  new SQLiteParameter("@disp_length",td.disp_length.Value),
                                                  new SQLiteParameter("@init_cmd",td.init_cmd),
                                                  new SQLiteParameter("@disp_cmd_10",td.disp_cmd_10),
                                                  new SQLiteParameter("@disp_cmd_11",td.disp_cmd_11),
                                                  new SQLiteParameter("@disp_cmd_12",td.disp_cmd_12),
                                                  new SQLiteParameter("@disp_cmd_20",td.disp_cmd_20),
                                                  new SQLiteParameter("@disp_cmd_21",td.disp_cmd_21),
                                                  new SQLiteParameter("@disp_cmd_22",td.disp_cmd_22),
                                                  new SQLiteParameter("@disp_light",td.disp_light.Value),
                                                  new SQLiteParameter("@disp_black",td.disp_black),
                                                  new SQLiteParameter("@disp_price",td.disp_price),
                                                  new SQLiteParameter("@disp_total",td.disp_total),
                                                  new SQLiteParameter("@disp_paid",td.disp_paid),
                                                  new SQLiteParameter("@disp_chge",td.disp_chge),
                                                  new SQLiteParameter("@func_sound",td.func_sound.Value),
                                                  new SQLiteParameter("@sound_cmd1",td.sound_cmd1),
                                                  new SQLiteParameter("@sound_cmd2",td.sound_cmd2),
                                                  new SQLiteParameter("@sound_cmd3",td.sound_cmd3)
                        };
                        sqlparam.sql = sqlinsert;
                        sqlparam.param = param;
                        ListParam.Add(sqlparam);
                    }
                    intResult = dbPosItem.ExecuteSqlTran(ListParam);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return (intResult);
        }
        #endregion

        /*******************数据库操作处理函数********************/
        #region
        /// <summary>
        /// 检索表
        /// </summary>
        /// <returns></returns>
        public bool isExistTable(string tableName)
        {
            // Single quotes are doubled for the N'...' literal, and ']' is doubled for the
            // bracketed name. For example, a name a]b'c becomes a]]b''c inside the query. A null
            // tableName is treated as an empty name.
            string strTableName = (tableName ?? string.Empty).Replace("'", "''").Replace("]", "]]");
            // OBJECT_ID resolves the name in the dbo schema, and type 'U' restricts the match to
            // user tables, so a view or procedure with that name does not count.
            string strSql = "SELECT * FROM sysobjects WHERE (id = OBJECT_ID(N'[dbo].[" + strTableName + "]')) AND (type in (N'U'))";
            // Offline, the method returns true without querying the server.
            if (IsConnected)
            {
                object value = dbHelper.GetSingle(strSql);
                // Any non-null result from GetSingle counts as the table being found.
                return (!object.Equals(value, null));
            }
            else return true;
        }
        /// <summary>
        /// 创建打印机配置表
        /// </summary>
        public void CreatePosPrinterTable()
        {
            // The table is created on the server through dbHelper, not in the local SQLite file.
            // flowid is an identity column and dev_name is the primary key, so the server rejects
            // two printers with the same device name. Running this when the table already exists
            // makes SQL Server raise an error.
            string strSql = @"create table t_sys_pos_printer (
                                flowid        integer identity,
                                dev_name      varchar(60) not null,
                                dev_std       smallint    not null,
                                port_type     varchar(3)  not null,
                                baudrate      numeric(8)  null,
                                parity        char(1)  null,
                                databit       smallint null,
                                stopbit       smallint null,
                                flag_dtr      smallint null,
                                flag_rts      smallint null,
                                printer_hz    char(1)  null,
                                printer_type  integer  null,
                                printer_delay integer  null,
                                printer_init  varchar(40) null,
                                printer_big   varchar(40) null,
                                printer_cut   varchar(40) null,
                                constraint PK_T_SYS_POS_PRINTER primary key (dev_name))";
            try
            {
                dbHelper.ExecuteSql(strSql);
            }
            catch (Exception ex)
            {

                // Only the message is passed on. The original exception type and the details a
                // SqlException carries are not part of the new Exception.
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// 创建显示器配置表
        /// </summary>
        public void CreatePosDisplayTable()
        {
            // This follows the printer table: created on the server, with dev_name as primary key.
            // disp_light gets 0 when an insert omits it. Its columns match those that
            // DownLoadDisplayInfo selects.
            string strSql = @"create table t_sys_pos_display (
                                flowid integer identity,
                                dev_name varchar(60) not null,
                                dev_std smallint  not null,
                                port_type varchar(3) not null,
                                baudrate numeric(8) null,
                                parity char(1) null,
                                databit smallint null,
                                stopbit smallint null,
                                flag_dtr smallint null,
                                flag_rts smallint null,
                                disp_lines smallint null,
                                disp_lang varchar(4) null,
                                disp_length smallint null,
                                init_cmd varchar(30) null,
                                disp_cmd_10 varchar(30) null,
                                disp_cmd_11 varchar(30) null,
                                disp_cmd_12 varchar(30) null,
                                disp_cmd_20 varchar(30) null,
                                disp_cmd_21 varchar(30) null,
                                disp_cmd_22 varchar(30) null,
                                disp_light smallint default(0),
                                disp_black varchar(40) null,
                                disp_price varchar(40) null,
                                disp_total varchar(40) null,
                                disp_paid varchar(40) null,
                                disp_chge varchar(40) null,
                                func_sound smallint null,
                                sound_cmd1 varchar(40) null,
                                sound_cmd2 varchar(40) null,
                                sound_cmd3 varchar(40) null,
                                constraint PK_T_SYS_POS_DISPLAY primary key (dev_name)
                                )";
            try
            {
                dbHelper.ExecuteSql(strSql);
            }
            catch (Exception ex)
            {

                // As for the printer table, only the message of the server error reaches the
                // caller.
                throw new Exception(ex.Message);
            }
        }


        /// <summary>
        /// 清洗POSITEM数据库
        /// </summary>
        public void Vacuum()
        {
            // VACUUM rebuilds the local SQLite file and reclaims the space left by the
            // delete-and-reinsert downloads. Any failure is swallowed, so the caller gets no
            // signal whether it ran.
            try
            {
                //重新组织数据库文件
                dbPosItem.ExecuteSql("vacuum;");
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// 获取系统参数
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetSysParameters()
        {
            // Keys are trimmed and upper-cased. Dictionary.Add throws ArgumentException on a
            // duplicate key, so two ids that differ only in case or surrounding spaces make the
            // whole call fail.
            Dictionary<string, string> sysParameters = new Dictionary<string, string>();
            string sql = "select sys_var_id,sys_var_value from t_sys_system";
            // Online, the server is read, and the two key ids take the file column as in the
            // download; offline, the local copy is read, where the download stored that value in
            // sys_var_value.
            if (IsConnected)
            {
                // Unlike the local query, the server query also selects vch_file, so the two
                // special ids can be given the same value the download stores.
                SqlDataReader sqlDataReader = dbHelper.ExecuteReader("select sys_var_id,sys_var_value,vch_file from t_sys_system");

                while (sqlDataReader.Read())
                {
                    string sysVarId = sqlDataReader["sys_var_id"].ToString().ToUpper().Trim();
                    string sysVarValue = sqlDataReader["sys_var_value"].ToString().Trim();
                    // The comparison uses the upper-cased id, so it matches the same ids that
                    // DownLoadSysParam matches with ToLower.
                    if (sysVarId == "ALIPAY_PUBLIC_KEY" || sysVarId == "ALIPAY_KEY")
                    {
                        sysVarValue = sqlDataReader["vch_file"].ToString().Trim();
                    }

                    sysParameters.Add(sysVarId, sysVarValue);
                }
                sqlDataReader.Close();
            }
            else
            {//未连接时从本地查询
                try
                {
                    // Offline, the values come from the local t_sys_system that DownLoadSysParam
                    // rebuilt. An empty or missing local copy gives an empty dictionary or an
                    // error, depending on the local schema.
                    SQLiteDataReader sqlDataReader = dbPosItem.QueryReader(sql);

                    while (sqlDataReader.Read())
                    {
                        string sysVarId = sqlDataReader["sys_var_id"].ToString().ToUpper().Trim();
                        string sysVarValue = sqlDataReader["sys_var_value"].ToString().Trim();

                        sysParameters.Add(sysVarId, sysVarValue);
                    }
                    sqlDataReader.Close();
                }
                catch (SQLiteException ex)
                {
                    // Only SQLiteException is rewrapped, keeping just its message. Other exception
                    // types propagate unchanged.
                    throw new Exception(ex.Message);
                }
            }
            return sysParameters;
        }

        /// <summary>
        /// 设置商品库文件版本
        /// 将当前时间写入t_sys_system
        /// </summary>
        /// <param name="isInsert"></param>
        /// <returns></returns>
        public bool SetItemDBVersion(bool isInsert)
        {
            //离线上传增加item.db日期查询上传,通过t_sys_system表的记录处理
            string tempitem_version = System.DateTime.Now.ToString();
            // The id and the name are fixed text embedded in the SQL, and only the timestamp is
            // bound as a parameter.
            string sys_var_id = "tempitem_version";
            string sys_var_name = "后台获取item.db日期";
            string sql;
            // isInsert chooses INSERT for a first write and UPDATE afterwards, so the caller has
            // to know which case applies. An UPDATE when the row is absent affects 0 rows and
            // makes the method return false.
            if (isInsert)
            {
                sql = "INSERT INTO t_sys_system (sys_var_id,sys_var_name, sys_var_value) Values('" + sys_var_id + "','" + sys_var_name + "', @sys_var_value)";
            }
            else
            {
                sql = "UPDATE t_sys_system SET sys_var_value=@sys_var_value  WHERE sys_var_id='" + sys_var_id + "'";
            }
            // The write goes to the server's t_sys_system, not to the local file. Offline, nothing
            // is written and false is returned.
            if (IsConnected)
            {
                // The timestamp is DateTime.Now.ToString(), so its text format follows the current
                // culture of the machine running this code.
                SqlParameter sqlParam = new SqlParameter("@sys_var_value", tempitem_version);
                SqlCommand sqlCmd = new SqlCommand();
                sqlCmd.CommandText = sql;
                sqlCmd.Connection = dbHelper.SqlConn;
                sqlCmd.Parameters.Add(sqlParam);
                // The affected-row count decides the result: 1 for a successful insert, or for an
                // update that hits the row, gives true.
                int i = sqlCmd.ExecuteNonQuery();
                return i > 0;
            }
            else return false;
        }

        #endregion

        #region 获取商品库脚本数据
        /// <summary>
        /// 获取商品库脚本数据
        /// </summary>
        /// <returns>商品库脚本压缩数据流</returns>
        public byte[] GetItemZipFileBody()
        {
            // zipbody stays null when no row matches and also when anything in the try fails,
            // because the catch is empty. The caller cannot tell those two cases apart.
            byte[] zipbody = null;
            using (SqlCommand sc = new SqlCommand())
            {
                try
                {
                    // The blob is found by a fixed system name and file name, and only the first
                    // matching row is read.
                    sc.CommandText = "select filebody from sys_verfile where systemname = 'POS.net item.db' and filename = 'item.zip'";
                    // 300 seconds gives the blob transfer much more time than the default
                    // 30-second command timeout.
                    sc.CommandTimeout = 300;
                    sc.Connection = dbHelper.SqlConn;
                    // The connection is opened here and closed in finally, so this method expects
                    // it closed on entry. SqlConnection.Open on an already-open connection throws
                    // InvalidOperationException, and the empty catch would turn that into a null
                    // result.
                    dbHelper.SqlConn.Open();
                    using (System.Data.SqlClient.SqlDataReader sr = sc.ExecuteReader())
                    {
                        if (sr != null)
                        {
                            if (sr.Read())
                            {
                                // GetSqlBytes(0).Value returns the column as a byte array. A NULL
                                // filebody makes Value throw SqlNullValueException, which the
                                // empty catch also turns into null.
                                zipbody = sr.GetSqlBytes(0).Value;
                            }
                            sr.Close();
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    try
                    {
                        // The connection is closed whenever its state is Open. The download
                        // methods run commands on SqlConn without opening it, so they need it
                        // reopened after this call. Any error while closing is ignored.
                        if (dbHelper.SqlConn.State == ConnectionState.Open)
                        {
                            dbHelper.SqlConn.Close();
                        }
                    }
                    catch
                    {
                    }
                }
            }
            return zipbody;
        }
        #endregion
    }
}
