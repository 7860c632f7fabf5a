namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 子链的 ID 与描述（报表补名称用）
    /// </summary>
    public class CommonSublinkModel
    {
        public long SublinkID { get; set; }

        public string Description { get; set; }
    }
}
