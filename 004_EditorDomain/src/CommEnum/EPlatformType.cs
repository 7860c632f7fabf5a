/*
 * Four ad platforms, numbered 0 to 3 in declared order; each label pairs a Latin name with a
 * Chinese one.
 */
using Pro.Common;

namespace Editor.Domain.CommEnum
{
    /// <summary>
    /// 平台类型
    /// </summary>
    public enum EPlatformType
    {
        [AttachBinderData("360点睛")]
        QH360,
        [AttachBinderData("Baidu百度")]
        Baidu,
        [AttachBinderData("Shenma神马")]
        Shenma,
        [AttachBinderData("Sogou搜狗")]
        Sogou,
    }
}
