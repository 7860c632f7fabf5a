namespace Editor.Domain.Common
{
    /// <summary>
    /// 复制到分组时随带的信息（调用处只传递，不读取成员）
    /// </summary>
    public class GroupCopyInfo
    {
    }
}
