using Editor.Domain.Common;

namespace Editor.BLL.Factory
{
    /// <summary>
    /// 一个账户数据库的编辑所用的助手与表格、树、树状态工厂
    /// </summary>
    public static class ClientFactory
    {
        /// <summary>
        /// 取得账户库的操作助手（共用连接，不开事务）与三个工厂；库连接不上时结果为 false
        /// </summary>
        public static AdvEditResult Check(DBKey aKey, out DBHelper aDBHelper, out GridIndexFactory aGridAgent, out TreeNodeFactory aTreeAgent, out TreeEditStatusFactory aTreeStatus)
        {
            aDBHelper = new DBHelper(aKey);
            aGridAgent = new GridIndexFactory(aKey);
            aTreeAgent = new TreeNodeFactory(aKey);
            aTreeStatus = new TreeEditStatusFactory(aKey);
            return new AdvEditResult() { Result = aDBHelper.Conn != null };
        }
    }
}
