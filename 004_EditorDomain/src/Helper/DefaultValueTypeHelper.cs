using System.Collections.Generic;
using Editor.Domain.CommEnum;

namespace Editor.Domain.Helper
{
    /// <summary>
    /// 当前产品的字段默认值
    /// </summary>
    public static class DefaultValueTypeHelper
    {
        /// <summary>
        /// 当前产品是否给其中任一字段设默认值。本编辑器新增时不给字段填默认值（见各 B 类的 SetAddDefaultBase），故为否
        /// </summary>
        public static bool CurrentProductTypeValueKeyHasThisDefValue(List<EDefaultValueType> aTypes)
        {
            return false;
        }
    }
}
