/*
 * Property bag for one item row, with prices as decimals and codes and flags as strings. It has no
 * logic, so each decimal starts at 0 and each string at null until it is filled.
 */
namespace POSTransfer.MODEL
{
    /// <summary>
    /// 商品档
    /// </summary>
    public class t_bd_item_info
    {
        public string item_no { get; set; }
        public string item_subno { get; set; }
        public string item_subname { get; set; }
        /// <summary>
        /// A price that is missing and one that can't be parsed both end up as 0 when filled
        /// through SIString.TryDec, so 0 can't be told apart from an absent value.
        /// </summary>
        public decimal sale_price { get; set; }
        public string en_dis { get; set; }
        public decimal change_price { get; set; }
        public string combine_sta { get; set; }
        public decimal vip_price { get; set; }
        public decimal num3 { get; set; }
        public string item_clsno { get; set; }
        public decimal sale_min_price { get; set; }
        public string main_supcust { get; set; }
        public decimal price { get; set; }
        public decimal base_price { get; set; }
        public string item_counter { get; set; }
        public string item_brand { get; set; }
        public string status { get; set; }
        public string item_name { get; set; }
        public string item_rem { get; set; }
        public string unit_no { get; set; }
        public string item_size { get; set; }
        public string card_discount { get; set; }
        public string other1 { get; set; }
        public string other2 { get; set; }
    }
}
