namespace Editor.Domain.Common
{
    /// <summary>
    /// 出价编辑
    /// </summary>
    public class PriceEditModel
    {
        /// <summary>
        /// 新出价
        /// </summary>
        public double Price { get; set; }
    }
}
