/*
 * Property bag for one member type; the two discounts and the acc_pay amounts are decimals that
 * start at 0.
 */
namespace POSTransfer.MODEL
{
    /// <summary>
    /// 会员类型
    /// </summary>
    public class t_rm_vip_type
    {
        public string type_id { get; set; }
        public string sale_way { get; set; }
        public decimal discount { get; set; }
        public string type_name { get; set; }
        public decimal discount2 { get; set; }
        public string acc_pay { get; set; }
        public decimal acc_pay_amt { get; set; }
        public decimal acc_pay_dec { get; set; }
    }
}
