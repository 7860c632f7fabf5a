namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 关键词出价查询结果（PC 左侧首位、左侧前三、最低价）
    /// </summary>
    public class MQueryPrice
    {
        public double? PCLeftPrice { get; set; }

        public double? PCLeftThreePrice { get; set; }

        public double? PCLowestPrice { get; set; }
    }
}
