using Editor.Application.Center;
using Editor.Application.CenterVM;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;

namespace Editor.Application.ViewModels
{
    /// <summary>
    /// 操作日志弹窗的表格：账户的操作日志数据库（EditorLog）中的日志
    /// </summary>
    public class OperationLogViewModle
    {
        private readonly OperationLogHelper mHelper;

        public OperationLogViewModle(CenterOperationLog aControl, DBKey aKey)
        {
            this.mHelper = new OperationLogHelper(aControl, LogKey(aKey));
        }

        /// <summary>
        /// 账户的操作日志数据库
        /// </summary>
        public static DBKey LogKey(DBKey aKey)
        {
            return aKey == null ? null : new DBKey() { DBType = EDBType.EditorLog, Key = aKey.Key };
        }

        /// <summary>
        /// 清空表格
        /// </summary>
        public void DataClear()
        {
            this.mHelper.ClearLog();
        }

        /// <summary>
        /// 换成另一账户的日志
        /// </summary>
        public void TotalChange(DBKey aKey)
        {
            this.mHelper.SetFilterSqlIndex(LogKey(aKey));
        }

        /// <summary>
        /// 清空筛选
        /// </summary>
        public void FilterClear()
        {
            this.mHelper.FilterClear();
        }
    }
}
