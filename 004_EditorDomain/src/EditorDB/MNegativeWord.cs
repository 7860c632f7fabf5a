namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 否定词库（表 JW_NegativeWord 的一行）：UUID 为词库中的ID
    /// </summary>
    public class MNegativeWord
    {
        public long UUID { get; set; }
        public string Word { get; set; }
    }
}
