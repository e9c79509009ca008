/*
 * Property bag for one counter row: three strings, no logic.
 */
namespace POSTransfer.MODEL
{
    /// <summary>
    /// 收银柜
    /// </summary>
    public class t_rm_counter
    {
        public string counter_id { get; set; }
        public string counter_name { get; set; }
        public string sale_status { get; set; }
    }
}
