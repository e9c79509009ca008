/*
 * Discount pair for one member type and item class; both decimals start at 0.
 */
namespace POSTransfer.MODEL
{
    /// <summary>
    /// 会员类型折扣
    /// </summary>
    public class t_rm_vip_type_dis
    {
        public string type_id { get; set; }
        public string item_clsno { get; set; }
        public decimal discount { get; set; }
        public decimal discount2 { get; set; }
    }
}
