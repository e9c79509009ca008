/*
 * Property bag for one function definition; type and func_type are chars that read '\0' when
 * unset, and the rest are strings.
 */
namespace POSTransfer.MODEL
{
    /// <summary>
    /// 功能定义
    /// </summary>
    public class t_rm_function
    {
        public string func_id { get; set; }
        public string func_name { get; set; }
        public string func_udname { get; set; }
        public string pos_key { get; set; }
        public string flag { get; set; }
        public char type { get; set; }
        public string memo { get; set; }
        public char func_type { get; set; }
    }
}
