/*
 * Prepares two local SQLite databases and then connects a remote database. The local files are
 * item.db under tempDB and sale.db in the startup folder; the remote link goes through DbHelper,
 * and its state is tracked in one flag. dbOpen deletes and rebuilds item.db's schema when the file
 * is missing or fails a state check. It then adds later columns and indexes to both files,
 * ignoring per-statement errors so a rerun passes over what already exists. Only after all local
 * work succeeds does it attempt the remote connection, which the other methods can drop, restore,
 * probe or close together with the local files.
 */
#region Using directives

using System;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Data.SQLite;
using POSTransfer.DBUtility;

#endregion

namespace POSTransfer.DAL
{
    /// <summary>
    /// 此类作为数据库操作基类建立的。
    /// </summary>
    public class DalBase : IDisposable
    {
        /// <summary>
        /// Tracks only the remote DbHelper link. It is set by dbOpen, Change2OnLine and TestOnLine
        /// and cleared by Chang2OffLine; the state of the two local SQLite files does not affect
        /// it.
        /// </summary>
        private bool _isConnected;

        /// <summary>
        /// Read-only view of the flag; callers cannot force it, so they must go through dbOpen,
        /// Change2OnLine or TestOnLine to change it.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return _isConnected;
            }
        }

        /// <summary>
        /// The helper whose connection the remote-link methods below open, test and close.
        /// </summary>
        public DbHelper dbHelper
        {
            get { return _dbHelper; }
        }

        /// <summary>
        /// A second DbHelper instance, separate from dbHelper; nothing in this class opens or
        /// closes it.
        /// </summary>
        public DbHelper dbRemote
        {
            get { return _dbRemote; }
        }

        public SqlLiteHelper dbPosItem
        {
            get { return _dbPosItem; }
        }

        /// <summary>
        /// Exposes the raw sale.db connection, not a helper, so callers issue SQLiteCommand objects
        /// against it directly, as dbOpen does for the sale-flow upgrades.
        /// </summary>
        public SQLiteConnection dbPosSale
        {
            get { return _dbPosSale; }
        }

        /// <summary>
        /// All four connection objects are created with the instance but stay unconfigured; their
        /// connection strings are only assigned inside dbOpen, so calls made before dbOpen have no
        /// file to work against.
        /// </summary>
        private DbHelper _dbHelper = new DbHelper();
        private DbHelper _dbRemote = new DbHelper();
        private SqlLiteHelper _dbPosItem = new SqlLiteHelper();
        private SQLiteConnection _dbPosSale = new SQLiteConnection();

        /// <summary>
        /// item.db lives in a tempDB subfolder of the startup path, while sale.db below sits
        /// directly in the startup path; only item.db is ever deleted and rebuilt by dbOpen.
        /// </summary>
        private string _dbPosItemFileName = Application.StartupPath + @"\tempDB\item.db";
        private string _dbPosSaleFileName = Application.StartupPath + @"\sale.db";

        #region IDisposable 成员


        /// <summary>
        /// Releasing the object closes the remote link and both local files through the same path
        /// as an explicit dbClose.
        /// </summary>
        public void Dispose()
        {
            dbClose();
        }

        #endregion



        /// <summary>
        /// The six arguments are used only for the remote connection at the end. Local setup runs
        /// first, and any failure there throws before the remote server is contacted.
        /// </summary>
        public bool dbOpen(string ServerName, string ServerPort,
            string DbName, string DbUser, string DbPass, string AppId)
        {

            try
            {
                // Nothing in the method sets this to true, so the sale.db connection string
                // carries NewDatabase=False on every call.
                bool creatNew = false;

                bool createTable = false;

                // The first reason to build the schema is a missing file; a failed state check
                // below is the second.
                if (!File.Exists(_dbPosItemFileName))
                {
                    createTable = true;
                }

                // Both connections are closed before their strings are assigned, since a string
                // cannot be set on an open connection (as after an earlier call); sale.db is
                // reopened later before the column upgrades.
                _dbPosItem.CloseLite();
                if (_dbPosSale.State != ConnectionState.Closed)
                {
                    _dbPosSale.Close();
                }

                // The string is assigned only after the close above, because an open connection's
                // string cannot be replaced when dbOpen is called a second time.
                _dbPosItem.ConnectionString = "Data Source=" + _dbPosItemFileName + ";Emulator=True;Encoding=UTF8;";

                _dbPosSale.ConnectionString =
                   "Data Source=" + _dbPosSaleFileName + ";NewDatabase=" + creatNew.ToString() + ";Emulator=True;Encoding=UTF8;";

                // When the check on item.db fails, the file is deleted before it is opened. That
                // forces the full create-table block below to run against a fresh file instead of
                // the damaged one.
                if (!RetailGlobal.Bll.CheckSqliteState(Application.StartupPath + "\\tempDB\\item.db"))
                {
                    File.Delete(_dbPosItemFileName);
                    createTable = true;
                }

                // item.db is opened before any schema work; sale.db stays closed until the column
                // upgrades further down reopen it.
                _dbPosItem.OpenLite();

                // Runs only on a new or rebuilt item.db, so existing data is never recreated.
                // Later schema changes go in the upgrade lists below, not here.
                if (createTable)
                {
                    try
                    {
                        // The statements run in sequence, so a failure stops at that table and
                        // leaves the tables already made in place. The catch then tells the user
                        // to delete the file so the next start rebuilds it.
                        string sql;


                        //系统错误代码表
                        sql = @"create table t_sys_error_info(
                               flow_id int, 
                               error_no varchar(20),
                               error_info varchar(255),
                               constraint pk_t_sys_error_info primary key(flow_id))";
                        _dbPosItem.ExecuteSql(sql);

                        //收款方式表
                        sql = @"create table t_bd_payment_info (
                                pay_way varchar(3),
                                pay_flag char(1) default('0'),
                                pay_name varchar(20),
                                rate numeric(10,4) default(1.00),
                                pay_memo varchar(255),
                                constraint pk_t_bd_payment_info primary key(pay_way,pay_flag) )";
                        _dbPosItem.ExecuteSql(sql);

                        //收银员表
                        sql = @"create table t_rm_cashier (
                                cashier_id varchar(4),
                                cashier_name varchar(10),
                                cashier_pw varchar(10),
                                cashier_grant varchar(40),
                                cashier_status varchar(4),
                                discount_rate numeric(4,2) default(1.00),
                                num1 numeric(16,4) default(0.00),
                                branch_no varchar(6),
                                constraint pk_t_rm_cashier primary key(cashier_id) )";
                        _dbPosItem.ExecuteSql(sql);

                        //收银柜表
                        sql = @"create table t_rm_counter (
                                counter_id varchar(4),
                                counter_name varchar(10),
                                sale_status varchar(4),
                                memo varchar(255),
                                constraint pk_t_rm_counter primary key(counter_id) )";
                        _dbPosItem.ExecuteSql(sql);

                        //营业员表
                        sql = @"create table t_rm_saleman (
                                sale_id varchar(4),
                                sale_name varchar(10),
                                sale_status char(4),
                                constraint pk_t_rm_saleman primary key(sale_id) )";
                        _dbPosItem.ExecuteSql(sql);

                        //功能定义表
                        sql = @"create table t_rm_function (
                                func_id	varchar(4),
                                func_name varchar(20),
                                func_udname varchar(20),
                                pos_key	varchar(10),
                                flag	char(1),
                                type	char(1),
                                memo	varchar(255),
                                constraint pk_t_rm_function primary key(func_id) )";
                        _dbPosItem.ExecuteSql(sql);

                        //系统变量
                        sql = @"create table t_sys_system (
                                sys_var_id varchar(20),
                                sys_var_value varchar(40),
                                constraint pk_t_sys_system primary key(sys_var_id) )";
                        _dbPosItem.ExecuteSql(sql);

                        //代码管理表
                        sql = @"create table t_bd_base_code (
                                type_no	varchar(2),
                                code_id	varchar(4),
                                code_name varchar(30),
                                english_name varchar(30),
                                code_type varchar(20),
                                memo varchar(255),
                                constraint pk_t_bd_base_code primary key(type_no,code_id) )";
                        _dbPosItem.ExecuteSql(sql);

                        //厂商&门店
                        //0为自己 1为其他
                        sql = @"create table t_bd_branch_info (
                                branch_no varchar(6),
                                branch_name varchar(30),
                                property char(1),
                                trade_type char(1),
                                constraint pk_t_bd_branch_info primary key(branch_no) )";
                        _dbPosItem.ExecuteSql(sql);

                        //柜组表
                        sql = @"create table t_rm_item_dept (
                                dept_no varchar(8),
                                dept_name varchar(10),
                                constraint pk_t_rm_item_dept primary key(dept_no) )";
                        _dbPosItem.ExecuteSql(sql);

                        //分类表
                        sql = @"create table t_bd_item_cls (
                                item_clsno varchar(12),
                                item_clsname varchar(20),
                                item_flag char(1),
                                cls_parent varchar(6),
                                display_flag char(1),
                                constraint pk_t_bd_item_cls primary key(item_clsno) )";
                        _dbPosItem.ExecuteSql(sql);

                        //商品档
                        sql = @"create table t_bd_item_info (
                                item_no varchar(20),
                                item_subno varchar(15),
                                item_name varchar(40),
                                item_subname varchar(20),
                                unit_no varchar(4),
                                item_size varchar(20),
                                price      numeric(16,4) default(0),
                                sale_price numeric(16,4) default(0),
                                vip_price  numeric(16,4) default(0),
                                vip_price1 numeric(16,4) default(0),
                                vip_price2 numeric(16,4) default(0),
                                base_price numeric(16,4) default(0),
                                sale_min_price numeric(16,4) default(0),
                                en_dis char(1),
                                change_price char(1),
                                combine_sta char(1),
                                num3 int default(0),
                                item_clsno varchar(12),
                                main_supcust varchar(8),
                                item_counter varchar(20),
                                item_brand varchar(6),
                                status char(1),
                                item_stock char(1),
                                item_rem varchar(10),
                                branch_sale char(1) default('1')
                                )";
                        _dbPosItem.ExecuteSql(sql);

                        //商品条码
                        sql = @"create table t_bd_item_barcode (
                                item_no varchar(20),
                                item_barcode varchar(30),
                                constraint pk_t_bd_item_barcode primary key(item_no,item_barcode) )";
                        _dbPosItem.ExecuteSql(sql);

                        //指定门店售价
                        sql = @"create table t_pc_branch_price (
                                branch_no varchar(6),
                                item_no varchar(20),
                                price numeric(16,4) default(0),
                                base_price numeric(16,4) default(0),
                                sale_price numeric(16,4) default(0),
                                vip_price  numeric(16,4) default(0),
                                branch_sale char(1) default(null),
                                com_flag char(1),
                                constraint pk_t_pc_branch_price primary key(branch_no,item_no) )";
                        _dbPosItem.ExecuteSql(sql);

                        //组合&拆零关系
                        sql = @"create table t_bd_item_combsplit (
                                comb_item_no varchar(20),
                                item_no varchar(20),
                                item_qty numeric(16,4),
                                memo varchar(255),
                                other1 varchar(40),
                                other2 varchar(40),
                                other3 varchar(40),
                                constraint pk_t_bd_item_combsplit primary key(comb_item_no,item_no) )";
                        _dbPosItem.ExecuteSql(sql);

                        //商品特价表
                        sql = @"create table t_rm_spec_price (
                                flow_no numeric(16,0),
                                item_no varchar(20),
                                special_type varchar(2), 
                                sort_no varchar(5), 
                                old_price numeric(16,4),
                                spe_price numeric(16,4),
                                discount numeric(5,4),
                                sale_qty numeric(16,4),
                                limited_qty numeric(16,4),
                                sold_qty numeric(16,4),
                                start_date datetime,
                                end_date datetime,
                                begin_time char(8),
                                end_time char(8),   
                                week char(7),
                                gift_item varchar(1000),
                                gift_qty varchar(300),
                                gift_amt varchar(400),
                                gift_startdate datetime,
                                gift_enddate datetime,
                                other1 varchar(20),
                                other3 varchar(20),
                                branch_no char(6),
                                item_clsno char(12),
                                constraint pk_t_rm_spec_price primary key(flow_no) )";
                        _dbPosItem.ExecuteSql(sql);

                        // Three single-purpose indexes support lookups by item and type and by
                        // date range. A combined index on all four columns is added later through
                        // the upgrade list, so older files get it too.
                        sql = @"create index idx_spec_price_1 on t_rm_spec_price(item_no  ASC, special_type  ASC)";
                        _dbPosItem.ExecuteSql(sql);

                        sql = @"create index idx_spec_price_2 on t_rm_spec_price(start_date ASC)";
                        _dbPosItem.ExecuteSql(sql);

                        sql = @"create index idx_spec_price_3 on t_rm_spec_price(end_date ASC)";
                        _dbPosItem.ExecuteSql(sql);

                        //会员类型表
                        sql = @"create table t_rm_vip_type (
                                type_id varchar(2),
                                sale_way char(1),
                                discount numeric(5,4),
                                type_name varchar(30),
                                saving_flag char(1),
                                price_type char(1),
                                constraint pk_t_rm_vip_type primary key(type_id) )";
                        _dbPosItem.ExecuteSql(sql);

                        //会员类型折扣表
                        sql = @"create table t_rm_vip_type_dis (
                                type_id varchar(2),
                                item_clsno varchar(18),
                                discount numeric(5,4),
                                constraint pk_t_rm_vip_type_dis primary key(type_id,item_clsno) )";
                        _dbPosItem.ExecuteSql(sql);

                        //会员类型累计金额折扣表
                        sql = @"create table t_rm_vip_discount (
                                vip_type varchar(2),
                                acc_num  numeric(15,2),
                                acc_disc numeric(5,4),
                                constraint pk_t_rm_vip_discount primary key(vip_type,acc_num) )";
                        _dbPosItem.ExecuteSql(sql);

                        //会员信息表
                        sql = @"create table t_rm_vip_info (
                                card_id varchar(20),
                                card_type varchar(2),
                                vip_name varchar(40),
                                vip_tel varchar(16),
                                card_status char(1),
                                vip_start_date datetime,
                                vip_end_date datetime,
                                use_num int,
                                birthday datetime,
                                social_id varchar(18),
                                residual_amt varchar(20),
                                consum_amt numeric(16,4),
                                mobile varchar(20),
                                acc_num numeric(10,2),
                                dec_num numeric(10,2),
                                bth_flag varchar(10),
                                constraint pk_t_rm_vip_info primary key(card_id) )";
                        _dbPosItem.ExecuteSql(sql);

                        //POS设备基础设置
                        //POS小票打印机
                        sql = @"create table t_sys_pos_printer (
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
                        _dbPosItem.ExecuteSql(sql);

                        //客显
                        sql = @"create table t_sys_pos_display (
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
                        _dbPosItem.ExecuteSql(sql);

                        //特殊键设置表
                        sql = @"create table t_sys_plukey (
                                item_no varchar(20),
                                item_name varchar(50) null,
                                plu_key varchar(1) null,
                                memo varchar(50) null,
                                constraint pk_t_sys_plukey primary key(item_no)
                                )";
                        _dbPosItem.ExecuteSql(sql);
                    }
                    catch (SQLiteException ex)
                    {
                        // This Exception is not a SQLiteException, so the outer general catch
                        // receives it. That catch closes both local connections and wraps the
                        // message once more with its own prefix.
                        throw new Exception("本地资料库创建表失败！\r\n" + ex.Message +
                            "\r\n请退出程序删除文件：" + _dbPosItemFileName + "后再试！");
                    }
                }

                // Applied on every open, to new and old files alike. The index statements use "if
                // not exists" and rerun quietly; the alter statements depend on the per-statement
                // catch below when the column already exists.
                List<string> updateTables = new List<string>
                {
                    "alter table t_rm_spec_price add oper_date datetime null",
                    "alter table t_bd_item_info add card_discount varchar(1) null",
                    "alter table t_rm_spec_price add old_price1 numeric(16,4) null",
                    "alter table t_rm_spec_price add new_price1 numeric(16,4) null",
                    "alter table t_bd_payment_info add other_flag varchar(3) null",
                    "alter table t_bd_payment_info add is_opdrawer char(1) null",
                    "alter table t_bd_item_info add other1 varchar(100) null",
                    "alter table t_pc_branch_price add status char(1) null",
                    "alter table t_bd_item_info add other2 varchar(256) null",
                    "alter table t_bd_payment_info add sort integer null",
                    "alter table t_rm_function add func_type char(1) null",
                    "alter table t_rm_cashier add cashier_pw varchar(10)",
                    "create unique index if not exists PK_t_bd_item_info_index_01 on t_bd_item_info(item_no)",
                    "create index if not exists t_bd_item_info_index_2 on t_bd_item_info(item_subno)",
                    "create index if not exists t_bd_item_info_index_3 on t_bd_item_info(item_no,item_clsno)",
                    "create index if not exists t_bd_item_info_index_4 on t_bd_item_info(item_name,item_clsno)",
                    "create index if not exists t_bd_item_barcode_index_1 on t_bd_item_barcode(item_barcode)",
                    "create index if not exists t_rm_vip_info_index_1 on t_rm_vip_info(vip_tel)",
                    "create index if not exists t_rm_vip_info_index_2 on t_rm_vip_info(mobile)",
                    "create index if not exists idx_spec_price_4 on t_rm_spec_price(item_no,special_type,start_date,end_date)",
                };
                // Each statement gets its own empty catch, so an error such as SQLite refusing to
                // add a column that is already present does not stop the remaining statements.
                foreach(string sql in updateTables)
                {
                    try
                    {
                        _dbPosItem.ExecuteSql(sql);
                    }
                    catch
                    {
                    }
                }

                // The key is the column name searched for in the stored table definition. The
                // value is an alter template whose {0} becomes the table name, applied to both
                // t_rm_saleflow and t_cur_saleflow in sale.db.
                Dictionary<string, string> updateSQL;
                updateSQL=new Dictionary<string, string>();
                updateSQL.Add("pr_spec_sheet_no","alter table {0} add pr_spec_sheet_no varchar(14)");
                updateSQL.Add("pr_spec_pref_amt","alter table {0} add pr_spec_pref_amt numeric(16,4)");
                updateSQL.Add("ot_spec_sheet_no","alter table {0} add ot_spec_sheet_no varchar(14)");
                updateSQL.Add("ot_spec_pref_amt","alter table {0} add ot_spec_pref_amt numeric(16,4)");
                updateSQL.Add("item_no_Fresh","alter table {0} add item_no_Fresh char(20)");
                // sale.db was closed at the top of the method, so it must be reopened here before
                // any command can run on it.
                if (_dbPosSale.State != ConnectionState.Open)
                {
                    _dbPosSale.Open();
                }
                // sqlite_master keeps each table's create text, which SQLite rewrites on ADD
                // COLUMN. A count of 0 means the column name does not appear in it. For
                // item_no_Fresh and t_rm_saleflow the query becomes name ='t_rm_saleflow' and sql
                // like '%item_no_Fresh%'.
                string sqlcount="select count(1) from sqlite_master where name ='{0}' and sql like '{1}'";
                foreach (KeyValuePair<string, string> item in updateSQL)
                {
                    // Both counts are read before either alter runs. A table that does not exist
                    // also counts 0, and its alter then throws into the empty catch.
                    SQLiteCommand cmd=new SQLiteCommand(string.Format(sqlcount,"t_rm_saleflow","%"+item.Key+"%"), _dbPosSale);
                    object o1= cmd.ExecuteScalar();
                    cmd = new SQLiteCommand(string.Format(sqlcount, "t_cur_saleflow", "%" + item.Key + "%"), _dbPosSale);
                    object o2 = cmd.ExecuteScalar();
                    // Both alters for one key share this try, so if the t_rm_saleflow alter
                    // throws, the t_cur_saleflow alter for the same key is skipped. The loop still
                    // moves on to the next key.
                    try
                    {
                        // A null or "0" scalar is treated as "column absent"; any other count,
                        // such as "1", leaves the table untouched.
                        if (o1 == null || o1.ToString() == "0")
                        {
                            cmd = new SQLiteCommand(string.Format(item.Value,"t_rm_saleflow"), _dbPosSale);
                            cmd.ExecuteNonQuery();
                        }
                        if (o2 == null || o2.ToString() == "0")
                        {
                            cmd = new SQLiteCommand(string.Format(item.Value, "t_cur_saleflow"), _dbPosSale);
                            cmd.ExecuteNonQuery();
                        }
                    }
                    catch
                    {
                    }

                    
                }
                
                
                // The same check-then-alter pattern is applied to item.db, through the helper's
                // underlying connection rather than ExecuteSql. The count query is written out in
                // full instead of using a {0} template.
                updateSQL = new Dictionary<string, string>();
                updateSQL.Add("cls_brand_list", "alter table t_rm_spec_price  add cls_brand_list varchar(255)");
                sqlcount = "select count(1) from sqlite_master where name ='t_rm_spec_price' and sql like '%cls_brand_list%'";
                // The helper's connection is normally open from OpenLite above; this guards the
                // direct command use in case it is not.
                if (_dbPosItem.Conn.State != ConnectionState.Open)
                {
                    _dbPosItem.Conn.Open();
                }
                foreach (KeyValuePair<string, string> item in updateSQL)
                {
                    // With a single entry in the dictionary, the hard-coded query matches its key.
                    // A new entry would need its own query, because this one always searches for
                    // cls_brand_list.
                    SQLiteCommand cmd = new SQLiteCommand(sqlcount, _dbPosItem.Conn);
                    object o1 = cmd.ExecuteScalar();
                    try
                    {
                        if (o1 == null || o1.ToString() == "0")
                        {
                            cmd = new SQLiteCommand(item.Value, _dbPosItem.Conn);
                            cmd.ExecuteNonQuery();
                        }
                    }
                    catch
                    {
                    }


                }

                //增加会员价格修改新增字段sql

                List<string> vipsql = new List<string>();
                // Membership columns use the plain try-and-ignore approach from the first upgrade
                // list, with no sqlite_master lookup, so reruns rely on the swallowed error.
                vipsql.Add("alter table t_rm_vip_type add discount2 numeric(5,4) ");
                vipsql.Add("alter table t_rm_vip_type_dis add discount2 numeric(5,4)");
                vipsql.Add("alter table t_rm_vip_type add acc_pay varchar(1) ");
                vipsql.Add("alter table t_rm_vip_type add acc_pay_amt numeric(16,4)");
                vipsql.Add("alter table t_rm_vip_type add acc_pay_dec numeric(16,4) ");
                vipsql.Add("alter table t_rm_vip_info add card_flowno varchar(20)");
                vipsql.Add("alter table t_rm_vip_info add vip_add varchar(40)");
                vipsql.Add("alter table t_rm_vip_info add vip_email varchar(30)");

                // Each statement runs independently; one failing alter does not stop the rest.
                foreach (string item in vipsql)
                {
                    try
                    {
                        _dbPosItem.ExecuteSql(item);
                    }
                    catch
                    {

                    }
                }

            }
            catch (SQLiteException ex)
            {
                // A SQLite failure anywhere in local setup closes both local files before wrapping
                // the message. As a result, a failed dbOpen never leaves item.db or sale.db open.
                if (_dbPosItem != null)
                {
                    _dbPosItem.CloseLite();
                }
                if (_dbPosSale != null)
                {
                    if (_dbPosSale.State != ConnectionState.Closed)
                    {
                        _dbPosSale.Close();
                    }
                }
                throw new Exception("打开本地资料库失败！请联系系统管理员！\r\n" + ex.Message);
            }
            catch (Exception ex)
            {
                // Non-SQLite failures, including the rethrown schema error, get the same cleanup
                // and the same message prefix as the SQLite branch above.
                _dbPosItem.CloseLite();
                if (_dbPosSale.State != ConnectionState.Closed)
                {
                    _dbPosSale.Close();
                }
                throw new Exception("打开本地资料库失败！请联系系统管理员！\r\n" + ex.Message);
            }

            // Reached only when local setup finished without an exception.
            try
            {

                // Clearing the flag before the call means that if dbConnect throws, IsConnected
                // reads false, even after an earlier successful connection.
                _isConnected = false;
                _isConnected = _dbHelper.dbConnect(
                    ServerName, ServerPort, DbName, DbUser, DbPass, AppId);
            }
            catch (Exception ex)
            {
                throw new Exception("连接数据库失败：" + ex.Message);
            }

            // True means the remote link is up. A false result can still leave both local files
            // open and usable, since they were opened above and not closed on this path.
            return _isConnected;
        }

        /// <summary>
        /// 测试数据库连接。
        /// </summary>
        public bool TestConnection(string ServerName, string ServerPort,
            string DbName, string DbUser, string DbPass, string AppId, bool isCloseImmediately)
        {
            // The test uses the class's own dbHelper instance rather than a temporary one. Unless
            // isCloseImmediately is set, a successful test leaves that helper connected. The
            // IsConnected flag is not updated either way.
            bool conState=false;
            try
            {
                conState= _dbHelper.dbConnect(
                   ServerName, ServerPort, DbName, DbUser, DbPass, AppId);
            }
            catch (Exception ex)
            {
                throw new Exception("连接数据库失败：" + ex.Message);
            }
            if (isCloseImmediately&&conState)
                _dbHelper.Close();
            return conState;
        }


        /// <summary>
        /// 关闭数据库连接。
        /// </summary>
        public void dbClose()
        {
            // The remote helper is closed first, then item.db through its helper, then sale.db,
            // but only if it is not already closed.
            _dbHelper.Close();

            _dbPosItem.CloseLite();
            if (_dbPosSale.State != ConnectionState.Closed)
            {
                _dbPosSale.Close();
            }
        }

        /// <summary>
        /// 脱机。
        /// </summary>
        public void Chang2OffLine()
        {
            // Only the remote link is dropped, and it is closed through the helper's SqlConn
            // directly rather than dbHelper.Close. Both local SQLite files stay open, so local
            // work can continue offline.
            _isConnected = false;

            if (_dbHelper.SqlConn.State != ConnectionState.Closed)
            {
                _dbHelper.SqlConn.Close();
            }
        }

        /// <summary>
        /// 重连。
        /// </summary>
        public bool Change2OnLine()
        {
            try
            {
                // Going offline first closes any existing remote connection, so the reconnect
                // starts from a closed state.
                Chang2OffLine();

                _isConnected = false;

                // Uses the parameterless dbConnect overload rather than the server arguments
                // dbOpen receives. A throw is rethrown with a connection-failure prefix and leaves
                // the flag false.
                _isConnected = _dbHelper.dbConnect();
            }
            catch (Exception ex)
            {
                throw new Exception("连接数据库失败！\r\n" + ex.Message);
            }

            return _isConnected;
        }

        /// <summary>
        /// 测试连接状态。
        /// </summary>
        /// <returns></returns>
        public bool TestOnLine()
        {
            try
            {
                // When the flag is already true, the method returns true at the end without
                // probing the server. When it is false, one reconnect is attempted and its result
                // becomes both the flag and the return value.
                if (!_isConnected)
                {
                    _isConnected = _dbHelper.dbConnect();
                    return _isConnected;
                }
            }
            catch (Exception)
            {
                return false;
            }

            // Reached only when the flag was already set, so a link that dropped without
            // Chang2OffLine being called still reports true here.
            return true;
        }

        /// <summary>
        /// Opens the given file through a private helper with an 8000-page cache setting and runs
        /// SQLite's integrity check on it. It returns true only when the single result reads "ok",
        /// and the file is closed again in every case.
        /// </summary>
        public bool CheckSqliteState(string datasource)
        {
            SqlLiteHelper dbPosItem = new SqlLiteHelper();
            dbPosItem.ConnectionString = string.Format("Data Source={0};Emulator=True;Encoding=UTF8;Cache Size=8000;", datasource);

            bool isopen = false;
            try
            {
                isopen = dbPosItem.OpenLite();
                object o = dbPosItem.GetObjectSingle("PRAGMA integrity_check");
                // A result other than "ok" returns false from inside the try; the finally block
                // still closes the helper.
                if (SIString.TryStr(o) != "ok")
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                try
                {
                    // An exception is appended to a daily log file under tempDB, named translog
                    // plus the date as yyyyMMdd. Failure to write the log is ignored, so the
                    // method still returns false.
                    using (StreamWriter fs = new StreamWriter(AppDomain.CurrentDomain.BaseDirectory + @"tempDB\\translog" + DateTime.Now.ToString("yyyyMMdd") + ".txt", true, Encoding.UTF8))
                    {
                        fs.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\titem.db生成失败，异常：" + ex.Message);
                        fs.Close();
                    }
                }
                catch { }
                return false;
            }
            finally
            {
                // The helper is closed only if OpenLite reported success. Errors from closing are
                // ignored so they cannot replace the result already chosen.
                if (isopen)
                {
                    try
                    {
                        dbPosItem.CloseLite();
                    }
                    catch
                    {

                    }
                }

            }

            // Reached when the check said "ok" (true); an open or check that throws returns false
            // above.
            return isopen;
        }
    }


}
