/*
 * Property bag for a branch row; an unset property char reads '\0'.
 */
namespace POSTransfer.MODEL
{
    /// <summary>
    /// 厂商&门店
    /// </summary>
    public class t_bd_branch_info
    {
        public string branch_no { get; set; }
        public string branch_name { get; set; }
        public char property { get; set; }
    }
}
