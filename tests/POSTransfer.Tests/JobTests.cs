/*
 * Runs the built POSTransfer.exe in a fresh Till for each test and checks, for each job it is
 * started with (no argument, item2, itemzip), its exit code, its printed lines and the rows left
 * in the local item.db or on the head office. Tests that run more than once reuse the same Till
 * directory, so a later run sees what an earlier one left behind. Results are read back through
 * Till.Local, Till.Server or Tables.
 */
using Xunit;

namespace POSTransfer.Tests;

/// <summary>One test a job, each a run of POSTransfer.exe on the sample head office (headoffice.sql).</summary>
public class JobTests
{
    /// <summary>
    /// The 23 tables a new item.db must hold, in the name order Tables returns them; FullDownload
    /// checks no count for t_rm_item_dept, t_rm_vip_discount, t_sys_error_info or t_sys_plukey.
    /// </summary>
    static readonly string[] ItemDbTables =
    {
        "t_bd_base_code", "t_bd_branch_info", "t_bd_item_barcode", "t_bd_item_cls", "t_bd_item_combsplit", "t_bd_item_info",
        "t_bd_payment_info", "t_pc_branch_price", "t_rm_cashier", "t_rm_counter", "t_rm_function", "t_rm_item_dept",
        "t_rm_saleman", "t_rm_spec_price", "t_rm_vip_discount", "t_rm_vip_info", "t_rm_vip_type", "t_rm_vip_type_dis",
        "t_sys_error_info", "t_sys_plukey", "t_sys_pos_display", "t_sys_pos_printer", "t_sys_system",
    };

    /// <summary>
    /// Ordered by name so the list can be compared with ItemDbTables as a sequence; RuleTests also
    /// uses it, and it works on the head office file too.
    /// </summary>
    internal static List<string> Tables(string file) =>
        Till.Query(file, "select name from sqlite_master where type = 'table' order by name");

    [Fact]
    public void Offline_CreatesItemDb_ShowsLocalParameters_AndStops()
    {
        using var till = new Till(serverUp: false);
        var (code, lines) = till.Run();
        // With nothing listening on the configured port, the run ends with code 1 after exactly
        // these two lines, yet item.db is already created with all 23 tables.
        Assert.Equal(1, code);
        Assert.Equal(new[] { "总部数据库脱机，本地系统参数：0", "无法连接总部数据库！" }, lines);
        Assert.Equal(ItemDbTables, Tables(till.ItemDb));

        // Two local system rows change the count in the offline line from 0 to 2, so that number
        // is the local t_sys_system row count.
        till.Local("insert into t_sys_system values ('branch_name', '一号门店'), ('pos_version', '2.0')");
        Assert.Contains("总部数据库脱机，本地系统参数：2", till.Run().Lines);
    }

    [Fact]
    public void FullDownload_CopiesEveryTable_AndPrintsItsCount()
    {
        // Printed label, local table and sample row count of each download step; the list order is
        // the order the step lines must appear in.
        var expected = new (string Step, string Table, int Rows)[]
        {
            ("下载收银员", "t_rm_cashier", 2), ("下载柜台信息", "t_rm_counter", 2), ("功能键信息下载", "t_rm_function", 2),
            ("下载系统配置", "t_sys_system", 3), ("商品资料", "t_bd_item_info", 2), ("特价信息下载", "t_rm_spec_price", 2),
            ("下载柜台价格", "t_pc_branch_price", 1), ("下载会员折扣类型信息", "t_rm_vip_type", 2),
            ("下载商品类别折扣类型信息", "t_rm_vip_type_dis", 2), ("会员资料下载", "t_rm_vip_info", 2),
            ("结算方式下载", "t_bd_payment_info", 2), ("下载基础代码", "t_bd_base_code", 2), ("下载柜台代码", "t_bd_branch_info", 3),
            ("下载商品类型", "t_bd_item_cls", 3), ("商品条码", "t_bd_item_barcode", 3), ("商品组合分割明细", "t_bd_item_combsplit", 1),
            ("加载营业员", "t_rm_saleman", 1), ("下载打印机信息", "t_sys_pos_printer", 1), ("下载显示器信息", "t_sys_pos_display", 1),
        };
        using var till = new Till();
        var (code, lines) = till.Run();
        Assert.Equal(0, code);
        // Only lines that start with a label and its full-width colon are kept, so other lines may
        // come between them, but those kept must match the list in order and count.
        Assert.Equal(expected.Select(e => $"{e.Step}：{e.Rows}"), lines.Where(l => expected.Any(e => l.StartsWith(e.Step + "："))));
        foreach (var e in expected)
            Assert.Equal(e.Rows.ToString(), till.Local($"select count(*) from {e.Table}").Single());
        Assert.Equal("下载完成", lines.Last());
    }

    [Fact]
    public void Item2_LeavesOutSuspendedItems()
    {
        using var till = new Till();
        // item2 prints a count of 1 and keeps only 6901, while the full download of the same
        // sample keeps 6901 and 6902.
        var (code, lines) = till.Run("item2");
        Assert.Equal(0, code);
        Assert.Contains("商品资料：1", lines);
        Assert.Equal(new[] { "6901" }, till.Local("select item_no from t_bd_item_info"));
    }

    [Fact]
    public void MissingPrinterAndDisplayTables_AreCreatedOnTheServer()
    {
        using var till = new Till();
        // With both tables dropped, the run creates them on the head office, prints one line for
        // each, and downloads 0 printer rows from the new empty table.
        till.Server("drop table t_sys_pos_printer; drop table t_sys_pos_display");
        var (code, lines) = till.Run();
        Assert.Equal(0, code);
        Assert.Contains("创建打印机配置表", lines);
        Assert.Contains("创建显示器配置表", lines);
        Assert.Contains("下载打印机信息：0", lines);
        Assert.Equal(2, Tables(till.HeadOffice).Count(t => t is "t_sys_pos_printer" or "t_sys_pos_display"));

        // Both tables now exist, so a second run prints no line that starts with the create
        // prefix.
        Assert.DoesNotContain(till.Run().Lines, l => l.StartsWith("创建"));
    }

    [Fact]
    public void VersionStamp_IsInsertedThenUpdated()
    {
        using var till = new Till();
        // The first run inserts the tempitem_version row; once that row exists, the next run
        // updates it instead.
        Assert.Contains("新增商品库版本：True", till.Run().Lines);
        till.Server("update t_sys_system set sys_var_value = 'old' where sys_var_id = 'tempitem_version'");
        Assert.Contains("更新商品库版本：True", till.Run().Lines);
        var stamp = till.Server("select sys_var_name, sys_var_value from t_sys_system where sys_var_id = 'tempitem_version'").Single();
        // Query joins sys_var_name and sys_var_value with '|', so the prefix checks the name and
        // the next line checks that the update replaced 'old'.
        Assert.StartsWith("后台获取item.db日期|", stamp);
        Assert.NotEqual("后台获取item.db日期|old", stamp);
    }

    [Fact]
    public void ItemZip_WritesTheServersZip_OrSaysThereIsNone()
    {
        using var till = new Till();
        // A random 100000-byte body lets the written item.zip be compared with the server blob
        // byte for byte, through their hex strings.
        till.Server("update sys_verfile set filebody = randomblob(100000)");
        var (code, lines) = till.Run("itemzip");
        Assert.Equal(0, code);
        Assert.Equal(new[] { "下载商品库压缩文件：100000 字节" }, lines);
        Assert.Equal(till.Server("select hex(filebody) from sys_verfile").Single(),
            Convert.ToHexString(File.ReadAllBytes(Path.Combine(till.Dir, "tempDB", "item.zip"))));

        // With no sys_verfile row left, itemzip exits with 1 and prints only the no-zip message.
        till.Server("delete from sys_verfile");
        (code, lines) = till.Run("itemzip");
        Assert.Equal(1, code);
        Assert.Equal(new[] { "总部没有商品库压缩文件！" }, lines);
    }
}
