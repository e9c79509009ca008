/*
 * One system variable, held as an id and value string pair.
 */
namespace POSTransfer.MODEL
{
    /// <summary>
    /// 系统变量
    /// </summary>
    public class t_sys_system
    {
        public string sys_var_id { get; set; }
        public string sys_var_value { get; set; }
    }
}
