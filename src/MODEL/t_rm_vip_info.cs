/*
 * Property bag for one member card. vip_start_date and vip_end_date are not nullable, so an unset
 * date reads DateTime.MinValue. residual_amt is a string while consum_amt is a decimal, so they
 * need different conversions when read.
 */
using System;
namespace POSTransfer.MODEL
{
    /// <summary>
    /// 会员信息
    /// </summary>
    public class t_rm_vip_info
    {
        public string card_id { get; set; }
        public string card_type { get; set; }
        public char card_status { get; set; }
        public DateTime vip_start_date { get; set; }
        public DateTime vip_end_date { get; set; }
        public string vip_name { get; set; }
        public int use_num { get; set; }
        public string social_id { get; set; }
        public string residual_amt { get; set; }
        public decimal consum_amt { get; set; }
        public decimal acc_num { get; set; }
        public decimal dec_num { get; set; }
        public string card_flowno { get; set; }
        public string vip_addr { get; set; }
        public string vip_email { get; set; }
        public string vip_tel { get; set; }
        public string mobile { get; set; }
    }
}
