/*
 * Console entry point that reads connection settings from appSettings and copies head-office data
 * into local tables under the tempDB folder, printing one line per step. The first argument picks
 * the mode: itemzip only saves the head office's item zip file and stops, and item2 swaps
 * DownLoadItemInfo2 in for the item download. Any other value runs the full download. The exit
 * code is 0 on success and 1 when no connection can be made, the zip is missing or any exception
 * is thrown; the exception's message is printed.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using POSTransfer.DAL;

namespace POSTransfer
{
    /// <summary>
    /// 程序入口：从总部数据库下载资料到本地 tempDB\item.db。
    /// 无参数：下载全部资料；item2：商品资料不含暂停销售商品；itemzip：下载总部商品库压缩文件。
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            // Only the first argument is read. A mode other than itemzip or item2 runs the full
            // download.
            string mode = args.Length > 0 ? args[0] : string.Empty;
            // A key missing from appSettings comes back as null and is passed on unchanged.
            string serverName = ConfigurationManager.AppSettings["ServerName"];
            string serverPort = ConfigurationManager.AppSettings["ServerPort"];
            string dbName = ConfigurationManager.AppSettings["DbName"];
            string dbUser = ConfigurationManager.AppSettings["DbUser"];
            string dbPass = ConfigurationManager.AppSettings["DbPass"];
            string appId = ConfigurationManager.AppSettings["AppId"];
            string branchNo = ConfigurationManager.AppSettings["BranchNo"];

            try
            {
                string tempDB = Path.Combine(Application.StartupPath, "tempDB");
                // CreateDirectory does nothing when tempDB already exists, so a rerun is fine.
                Directory.CreateDirectory(tempDB);

                // The DAL is disposed at the end of this block, on the early returns below as
                // well.
                using (DownLoadDAL dal = new DownLoadDAL())
                {
                    // Published globally before any download runs, so code that reaches the DAL
                    // through RetailGlobal.Bll gets this same instance.
                    RetailGlobal.Bll = dal;

                    #region 下载商品库压缩文件
                    if (mode == "itemzip")
                    {
                        // The zip mode returns before dbOpen, so neither the table downloads nor
                        // the version update run in this mode.
                        if (!dal.TestConnection(serverName, serverPort, dbName, dbUser, dbPass, appId, true))
                        {
                            Console.WriteLine("无法连接总部数据库！");
                            return 1;
                        }
                        byte[] zipbody = dal.GetItemZipFileBody();
                        if (zipbody == null)
                        {
                            Console.WriteLine("总部没有商品库压缩文件！");
                            return 1;
                        }
                        // An existing item.zip is overwritten.
                        File.WriteAllBytes(Path.Combine(tempDB, "item.zip"), zipbody);
                        Console.WriteLine("下载商品库压缩文件：" + zipbody.Length + " 字节");
                        return 0;
                    }
                    #endregion

                    #region 打开数据库
                    // When dbOpen fails, the local parameter count is printed and TestOnLine is
                    // tried. Because of the short-circuit, Change2OnLine runs only after
                    // TestOnLine succeeds, and a failure of either one returns 1.
                    if (!dal.dbOpen(serverName, serverPort, dbName, dbUser, dbPass, appId))
                    {
                        Console.WriteLine("总部数据库脱机，本地系统参数：" + dal.GetSysParameters().Count);
                        if (!dal.TestOnLine() || !dal.Change2OnLine())
                        {
                            Console.WriteLine("无法连接总部数据库！");
                            return 1;
                        }
                    }
                    Console.WriteLine("已连接总部数据库");
                    #endregion

                    #region 下载资料
                    // The downloads run in this fixed order, and each line prints what its call
                    // returns. An exception stops the remaining steps and goes to the catch below;
                    // steps that already finished are not undone here.
                    Console.WriteLine("下载收银员：" + dal.DownLoadCashierInfo());
                    Console.WriteLine("下载柜台信息：" + dal.DownLoadCounterInfo());
                    Console.WriteLine("功能键信息下载：" + dal.DownLoadFucKeyInfo());
                    Console.WriteLine("下载系统配置：" + dal.DownLoadSysParam());
                    Console.WriteLine("商品资料：" + (mode == "item2" ? dal.DownLoadItemInfo2() : dal.DownLoadItemInfo()));
                    // Only these two calls get the configured BranchNo.
                    Console.WriteLine("特价信息下载：" + dal.DownLoadSpecInfo(branchNo));
                    Console.WriteLine("下载柜台价格：" + dal.DownLoadBranchPrice(branchNo));
                    Console.WriteLine("下载会员折扣类型信息：" + dal.DownLoadVipTypeInfo());
                    Console.WriteLine("下载商品类别折扣类型信息：" + dal.DownLoadVipTypeDisInfo());
                    Console.WriteLine("会员资料下载：" + dal.DownLoadVipInfo());
                    Console.WriteLine("结算方式下载：" + dal.DownLoadPayMentInfo());
                    Console.WriteLine("下载基础代码：" + dal.DownLoadBaseCode());
                    Console.WriteLine("下载柜台代码：" + dal.DownLoadStoreInfo(true));
                    Console.WriteLine("下载商品类型：" + dal.DownLoadItemCls());
                    Console.WriteLine("商品条码：" + dal.DownLoadItemBarCode());
                    Console.WriteLine("商品组合分割明细：" + dal.DownLoadItemComb());
                    Console.WriteLine("加载营业员：" + dal.DownLoadSaleManInfo());
                    // Each of the printer and display tables is created before its download when
                    // isExistTable reports it missing.
                    if (!dal.isExistTable("t_sys_pos_printer"))
                    {
                        dal.CreatePosPrinterTable();
                        Console.WriteLine("创建打印机配置表");
                    }
                    Console.WriteLine("下载打印机信息：" + dal.DownLoadPrinterInfo());
                    if (!dal.isExistTable("t_sys_pos_display"))
                    {
                        dal.CreatePosDisplayTable();
                        Console.WriteLine("创建显示器配置表");
                    }
                    Console.WriteLine("下载显示器信息：" + dal.DownLoadDisplayInfo());
                    #endregion

                    #region 设置商品库版本
                    // The parameters are read after the downloads, so the check sees them as they
                    // are now: with no TEMPITEM_VERSION key the version is inserted, otherwise it
                    // is updated.
                    Dictionary<string, string> sysParameters = dal.GetSysParameters();
                    bool isInsert = !sysParameters.ContainsKey("TEMPITEM_VERSION");
                    Console.WriteLine((isInsert ? "新增" : "更新") + "商品库版本：" + dal.SetItemDBVersion(isInsert));
                    // Vacuum runs only after every write is done.
                    dal.Vacuum();
                    Console.WriteLine("下载完成");
                    #endregion
                }
                return 0;
            }
            catch (Exception ex)
            {
                // Only the message is printed, not the stack trace; the exit code 1 tells a
                // calling script that the run failed.
                Console.WriteLine(ex.Message);
                return 1;
            }
        }
    }
}
