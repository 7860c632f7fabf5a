using Editor.Domain.Common;

namespace TORROVIK
{
    /// <summary>
    /// 全局信息（BLists 的编辑记下最后修改人）
    /// </summary>
    public static class GlobalInfo
    {
        /// <summary>
        /// 当前登录用户（其数据目录名），未登录时为空
        /// </summary>
        public static string UserName
        {
            get { return DBKey.UserIndex; }
        }
    }
}
