/*
 * Property bag for an item class row; the two flag chars read '\0' when unset.
 */
namespace POSTransfer.MODEL
{
    /// <summary>
    /// 商品分类
    /// </summary>
    public class t_bd_item_cls
    {
        public string item_clsno { get; set; }
        public string item_clsname { get; set; }
        public char item_flag { get; set; }
        public string cls_parent { get; set; }
        public char display_flag { get; set; }
    }
}
