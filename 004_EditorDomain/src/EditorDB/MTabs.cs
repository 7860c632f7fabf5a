namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 关键词分组（表 JW_Tabs 的一行）
    /// </summary>
    public class MTabs
    {
        public long UUID { get; set; }

        public long ID { get; set; }

        /// <summary>
        /// 分组名称
        /// </summary>
        public string TabsName { get; set; }

        /// <summary>
        /// 分组下关键词ID的 json 数组
        /// </summary>
        public string KeywordIDs { get; set; }
    }
}
