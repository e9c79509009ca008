/*
 * Plain property bag for one base-code row: six string properties, each null until set.
 */
namespace POSTransfer.MODEL
{
    /// <summary>
    /// 代码管理
    /// </summary>
    public class t_bd_base_code
    {
        public string type_no { get; set; }
        public string code_id { get; set; }
        public string code_name { get; set; }
        public string english_name { get; set; }
        public string code_type { get; set; }
        public string memo { get; set; }
    }
}
