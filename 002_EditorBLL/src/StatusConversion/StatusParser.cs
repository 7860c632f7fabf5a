using System;

namespace StatusConversion
{
    /// <summary>
    /// 平台的状态文本转为本地枚举
    /// </summary>
    public class StatusParser
    {
        /// <summary>
        /// 按枚举成员的名称或数值（不分大小写）转换；认不出时为成员 None（没有该成员时为默认值），返回 false
        /// </summary>
        public bool GetEnumItem<T>(string aValue, out T aItem) where T : struct, Enum
        {
            if (!string.IsNullOrEmpty(aValue) && Enum.TryParse(aValue, true, out aItem) && Enum.IsDefined(typeof(T), aItem))
            {
                return true;
            }
            Enum.TryParse("None", out aItem);
            return false;
        }
    }
}
