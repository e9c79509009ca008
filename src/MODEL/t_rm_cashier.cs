/*
 * Property bag for one cashier; unlike the other models its property names are capitalised.
 * Discount_rate and Num1 are decimals that start at 0.
 */
namespace POSTransfer.MODEL
{
    /// <summary>
    /// 收银员
    /// </summary>
    public class t_rm_cashier
    {
        public string Cashier_id { get; set; }
        public string Cashier_grant { get; set; }
        public string Cashier_pw { get; set; }
        public string Cashier_name { get; set; }
        public decimal Discount_rate { get; set; }
        public decimal Num1 { get; set; }
        public string Cashier_status { get; set; }
        public string Branch_no { get; set; }
    }
}
