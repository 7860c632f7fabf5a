using Editor.Domain.CommEnum;

namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 修改标记（一条待上传数据的标记行：所属任务、数据类型、修改标记与上级UUID）
    /// </summary>
    public class MTag
    {
        public long UUID { get; set; }
        public long TaskUUID { get; set; }
        public long PlanUUID { get; set; }
        public long GroupUUID { get; set; }
        public EDataType Type { get; set; }
        public ETagType Tag { get; set; }
        public int RepeatStatus { get; set; }
        public string LocalStatus { get; set; }
    }
}
