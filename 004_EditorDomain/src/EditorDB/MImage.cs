using Editor.Domain.CommEnum;

namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 图片库中的图片（表 JW_Image 的一行）
    /// </summary>
    public class MImage
    {
        public EOnlineStatus OnlineStatus { get; set; }
    }
}
