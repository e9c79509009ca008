/*
 * Property bag for one payment method; pay_flag is a char that reads '\0' when unset, and rate is
 * a decimal that reads 0.
 */
namespace POSTransfer.MODEL
{
    /// <summary>
    /// 收款方式
    /// </summary>
    public class t_bd_payment_info
    {
        public string pay_name { get; set; }
        public char pay_flag { get; set; }
        public decimal rate { get; set; }
        public string pay_way { get; set; }
        public string other_flag { get; set; }
        public string is_opdrawer { get; set; }
        public string sort { get; set; }
    }
}
