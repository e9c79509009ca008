/*
 * Property bag for one item's prices at one branch: branch_no and item_no, four decimal prices
 * that start at 0, and three string flags.
 */
namespace POSTransfer.MODEL
{
    /// <summary>
    /// 指定门店售价
    /// </summary>
    public class t_pc_branch_price
    {
        public string branch_no { get; set; }
        public string item_no { get; set; }
        public decimal price { get; set; }
        public decimal base_price { get; set; }
        public decimal sale_price { get; set; }
        public decimal vip_price { get; set; }
        public string com_flag { get; set; }
        public string branch_sale { get; set; }
        public string status { get; set; }
    }
}
