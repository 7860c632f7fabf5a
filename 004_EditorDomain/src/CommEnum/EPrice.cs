using Pro.Common;

namespace Editor.Domain.CommEnum
{
    /// <summary>
    /// 出价高低的验证结果（单元的最高价验证，BGroup.HighCheck）
    /// </summary>
    public enum EPrice
    {
        /// <summary>
        /// 正常
        /// </summary>
        [AttachBinderData("正常")]
        Normal = 0,
        /// <summary>
        /// 出价过高
        /// </summary>
        [AttachBinderData("出价过高")]
        High = 1
    }
}
