using Editor.Domain.CommEnum;
using Editor.Domain.Common;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 修改数据前的登录校验
    /// </summary>
    public static class DataLimit
    {
        /// <summary>
        /// 用户已登录（登录时记下的用户目录 DBKey.UserIndex 不为空）才可修改；否则提示并拒绝
        /// </summary>
        public static bool CheckUpadetLogin(TaskCommand aComm, DBKey aKey, EDataType aDataType)
        {
            if (string.IsNullOrEmpty(DBKey.UserIndex))
            {
                aComm.ReportMessage("您未登录，请先登录！");
                return false;
            }
            return true;
        }
    }
}
