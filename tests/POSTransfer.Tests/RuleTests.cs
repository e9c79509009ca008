/*
 * Checks the rules the downloads rest on: paging through large head office tables without losing
 * rows, the sample data's row filters and defaults, empty or missing server tables, damaged or
 * older local databases, and a wrong password. Each test sets up its own Till and changes the head
 * office or local files through Till.Server, Till.Local or Till.Query. It then runs the program
 * and checks the exit code, the printed lines and the local rows.
 */
using Microsoft.Data.Sqlite;
using Xunit;

namespace POSTransfer.Tests;

/// <summary>The rules and error paths that the downloads and the opening of the local databases rest on.</summary>
public class RuleTests
{
    [Fact]
    public void Paging_PastAThousandRows_BringsEveryRowOnce()
    {
        using var till = new Till();
        // Puts 2500 rows in items, special prices, branch prices and members, more than two pages
        // of a thousand. Branch 0003 gets a price for every item but I00001, so there are 2500 +
        // 2499 = 4999 branch prices. The end date far in the future keeps all the special prices
        // current.
        till.Server(@"delete from t_bd_item_info; delete from t_rm_spec_price; delete from t_pc_branch_price; delete from t_rm_vip_info;
            with recursive n(i) as (select 1 union all select i + 1 from n where i < 2500)
            insert into t_bd_item_info (item_no, item_name, price, sale_price, vip_price, base_price, sale_min_price, num3, status, branch_sale)
            select printf('I%05d', i), 'item', 1, 2, 2, 1, 1, 0, '0', '1' from n;
            insert into t_rm_spec_price (flow_no, item_no, special_type, old_price, spe_price, old_price1, new_price1, sale_qty, sold_qty, limited_qty, end_date)
            select rowid, item_no, '1', 2, 1, 0, 0, 0, 0, 0, '2099-12-31' from t_bd_item_info;
            insert into t_bd_branch_info values ('0003', '三号门店', '1', '4');
            insert into t_pc_branch_price select '0001', item_no, 1, 1, 2, 2, '0', '1', '0' from t_bd_item_info;
            insert into t_pc_branch_price select '0003', item_no, 1, 1, 2, 2, '0', '1', '0' from t_bd_item_info where item_no > 'I00001';
            insert into t_rm_vip_info (card_id, card_type, use_num) select replace(item_no, 'I', 'V'), '01', 0 from t_bd_item_info;");
        var (code, lines) = till.Run();
        Assert.Equal(0, code);
        foreach (var step in new[] { "商品资料", "特价信息下载", "会员资料下载" })
            Assert.Contains($"{step}：2500", lines);
        Assert.Contains("下载柜台价格：4999", lines); // a page ends between the two branch prices of I00501
        // Each table's distinct keys must reach the full total, so no row was lost at a page
        // boundary. Branch prices are keyed by branch_no and item_no together, since most items
        // have two.
        Assert.Equal("2500|2500|4999|2500", till.Local(@"select (select count(distinct item_no) from t_bd_item_info),
            (select count(distinct flow_no) from t_rm_spec_price), (select count(distinct branch_no || item_no) from t_pc_branch_price),
            (select count(distinct card_id) from t_rm_vip_info)").Single());

        // item2 reads the same 2500 items through its own query and keeps them all.
        Assert.Contains("商品资料：2500", till.Run("item2").Lines);
        Assert.Equal("2500", till.Local("select count(distinct item_no) from t_bd_item_info").Single());
    }

    [Fact]
    public void FiltersAndDefaults_OfTheSampleHeadOffice()
    {
        using var till = new Till();
        // Nulls in the server's printer and display settings make the download fill in its own
        // values for them.
        till.Server("update t_sys_pos_printer set baudrate = null, parity = null, printer_type = null; update t_sys_pos_display set baudrate = null, parity = null, disp_lines = null");
        Assert.Equal(0, till.Run().Code);
        Assert.Equal(new[] { "1001", "1002" }, till.Local("select cashier_id from t_rm_cashier order by 1")); // 正常, 登录
        Assert.Equal(new[] { "01|1", "02|0" }, till.Local("select func_id, func_type from t_rm_function order by 1")); // type 1, not 不支持
        Assert.Equal(new[] { "6901", "6902" }, till.Local("select item_no from t_bd_item_info order by 1")); // branch_sale <> '0'
        Assert.Equal(new[] { "01", "0101", "0102" }, till.Local("select item_clsno from t_bd_item_cls order by 1")); // item_flag 0
        Assert.Equal(new[] { "6903|6901" }, till.Local("select comb_item_no, item_no from t_bd_item_combsplit")); // other1 = '1'
        Assert.Equal(new[] { "01" }, till.Local("select sale_id from t_rm_saleman")); // 正常
        Assert.Equal(new[] { "CRD|1|99999", "RMB|0|1" }, till.Local("select pay_way, pay_flag, sort from t_bd_payment_info order by 1"));
        // Special price 2 is left out, which shows the filter named in the comment at work on the
        // sample data.
        Assert.Equal(new[] { "1|1", "3|1" }, till.Local("select flow_no, discount from t_rm_spec_price order by 1")); // not expired, E only with other1 '1'
        Assert.Equal(new[] { "0001|6901" }, till.Local("select branch_no, item_no from t_pc_branch_price")); // trade_type '4', branch_sale '1'
        Assert.Equal(new[] { "01|0.95|0", "02|0.85|1" }, till.Local("select type_id, discount2, acc_pay from t_rm_vip_type order by 1"));
        // typeof shows type_id arrives as text, so a code such as 01 keeps its leading zero.
        Assert.Equal(new[] { "01|text|0101|0.98", "02|text|0102|0.88" },
            till.Local("select type_id, typeof(type_id), item_clsno, discount2 from t_rm_vip_type_dis order by 1"));
        Assert.Equal(new[] { "MIIEvQIBADANBgkqhkiG9w0BAQEFAASC" }, till.Local("select sys_var_value from t_sys_system where sys_var_id = 'alipay_key'"));
        Assert.Equal(new[] { "0||0|8" }, till.Local("select baudrate, parity, printer_type, databit from t_sys_pos_printer")); // NULL as 0 and ''
        Assert.Equal(new[] { "0||0|8" }, till.Local("select baudrate, parity, disp_lines, disp_length from t_sys_pos_display"));
        // The expected row is built from DateTime.Today at test time: validity runs from today's
        // midnight to 360 days later, with status and consumption 0.
        Assert.Equal(new[] { $"0|{DateTime.Today:yyyy-MM-dd} 00:00:00|{DateTime.Today.AddDays(360):yyyy-MM-dd} 00:00:00|0" },
            till.Local("select card_status, vip_start_date, vip_end_date, consum_amt from t_rm_vip_info where card_id = 'V0002'"));
    }

    [Fact]
    public void EmptyServerTable_KeepsLocalRows_MissingOneIsSkippedOrFailsTheRun()
    {
        using var till = new Till();
        // A first full run fills the local tables, so the next run shows what an empty or missing
        // server table does to them.
        Assert.Equal(0, till.Run().Code);
        till.Server("delete from t_rm_counter; drop table t_rm_saleman");
        var (code, lines) = till.Run();
        Assert.Equal(0, code);
        // An emptied t_rm_counter and a dropped t_rm_saleman both print 0, and the rows from the
        // first run stay: 2 counters and 1 salesman.
        Assert.Contains("下载柜台信息：0", lines);
        Assert.Contains("加载营业员：0", lines);
        Assert.Equal("2|1", till.Local("select (select count(*) from t_rm_counter), (select count(*) from t_rm_saleman)").Single());

        // A missing t_rm_vip_type, unlike t_rm_saleman, stops the run with code 1, and the
        // server's error text is the last line.
        till.Server("drop table t_rm_vip_type");
        (code, lines) = till.Run();
        Assert.Equal(1, code);
        Assert.Equal("Invalid object name 't_rm_vip_type'.", lines.Last());
    }

    [Fact]
    public void LocalDatabases_GarbageOrUncheckableIsRecreated_OlderOnesAreUpgraded()
    {
        using var till = new Till();
        Directory.CreateDirectory(Path.GetDirectoryName(till.ItemDb));
        // A text file in place of item.db is replaced by a new database with all 23 tables, and
        // the run still succeeds.
        File.WriteAllText(till.ItemDb, "this is not a SQLite database, but a damaged file of the same name");
        Assert.Equal(0, till.Run().Code);
        Assert.Equal(23, JobTests.Tables(till.ItemDb).Count);

        using (var db = new SqliteConnection($"Data Source={till.ItemDb};Pooling=False")) // opens, but its check throws here
        {
            db.Open();
            // This connection defines pinyin only so that it can build the index. The next run
            // succeeds and leaves item.db without that index.
            db.CreateCollation("pinyin", string.CompareOrdinal);
            using var cmd = db.CreateCommand();
            cmd.CommandText = "create index ix_cashier_name on t_rm_cashier (cashier_name collate pinyin)";
            cmd.ExecuteNonQuery();
        }
        Assert.Equal(0, till.Run().Code);
        Assert.Empty(till.Local("select name from sqlite_master where name = 'ix_cashier_name'"));

        // Each of three tables loses one column, and the next run must add each one back.
        till.Local(@"alter table t_bd_payment_info drop column sort; alter table t_rm_vip_type drop column discount2;
            alter table t_rm_spec_price drop column cls_brand_list");
        var saleDb = Path.Combine(till.Dir, "sale.db");
        File.Delete(saleDb);
        // A sale.db whose two tables have one and two columns must come out of the next run with
        // six columns in each.
        Till.Query(saleDb, "create table t_rm_saleflow (flow_id int); create table t_cur_saleflow (flow_id int, item_no_Fresh char(20))");
        Assert.Equal(0, till.Run().Code);
        Assert.Equal("1|1|1", till.Local(@"select (select count(*) from pragma_table_info('t_bd_payment_info') where name = 'sort'),
            (select count(*) from pragma_table_info('t_rm_vip_type') where name = 'discount2'),
            (select count(*) from pragma_table_info('t_rm_spec_price') where name = 'cls_brand_list')").Single());
        foreach (var table in new[] { "t_rm_saleflow", "t_cur_saleflow" })
            Assert.Equal("6", Till.Query(saleDb, $"select count(*) from pragma_table_info('{table}')").Single());
    }

    [Fact]
    public void WrongPassword_ReportsThatItCannotConnect()
    {
        // A password the head office rejects ends the run with code 1 on the same cannot-connect
        // line as when no server listens.
        using var till = new Till(password: "wrong");
        var (code, lines) = till.Run();
        Assert.Equal(1, code);
        Assert.Equal("无法连接总部数据库！", lines.Last());
    }
}
