using POSTransfer.DAL;

namespace POSTransfer
{
    /// <summary>
    /// 全局对象。
    /// </summary>
    public static class RetailGlobal
    {
        /// <summary>
        /// 程序使用的数据访问对象。
        /// </summary>
        public static DalBase Bll { get; set; }
    }
}
