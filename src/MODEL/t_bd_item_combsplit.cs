/*
 * Property bag for one line of a combination or split; item_qty is a decimal that starts at 0.
 */
namespace POSTransfer.MODEL
{
    /// <summary>
    /// 组合&拆零关系
    /// </summary>
    public class t_bd_item_combsplit
    {
        public string comb_item_no { get; set; }
        public string item_no { get; set; }
        public decimal item_qty { get; set; }
        public string memo { get; set; }
        public string other1 { get; set; }
        public string other2 { get; set; }
        public string other3 { get; set; }
    }
}
