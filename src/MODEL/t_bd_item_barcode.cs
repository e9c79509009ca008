/*
 * Pairs an item number with one barcode; no logic.
 */
namespace POSTransfer.MODEL
{
    /// <summary>
    /// 商品条码
    /// </summary>
    public class t_bd_item_barcode
    {
        public string item_no { get; set; }
        public string item_barcode { get; set; }
    }
}
