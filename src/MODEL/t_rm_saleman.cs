/*
 * Property bag for one salesperson row: three strings, no logic.
 */
namespace POSTransfer.MODEL
{
    /// <summary>
    /// 营业员
    /// </summary>
    public class t_rm_saleman
    {
        public string sale_id { get; set; }
        public string sale_name { get; set; }
        public string sale_status { get; set; }
    }
}
