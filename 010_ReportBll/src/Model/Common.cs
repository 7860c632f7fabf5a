using System;
using System.Collections.Generic;
using Report.Model.CommEnum;

namespace Report.Model.Common
{
    /// <summary>
    /// 报告数据库的key：数据库类型与账户
    /// </summary>
    public class DBKey
    {
        public EDBType DBType { get; set; }

        public string Key { get; set; }

        public override string ToString()
        {
            return this.DBType + "_" + this.Key;
        }
    }

    /// <summary>
    /// 后台任务：账户key、取消标记与进度
    /// </summary>
    public class TaskCommand
    {
        /// <summary>
        /// 进度变化（任务，当前值，最大值，附带数据）
        /// </summary>
        public event Action<TaskCommand, double, double, object> ReportValueEvent;

        public DBKey Key { get; set; }

        public bool IsCancel { get; set; }

        /// <summary>
        /// 任务已结束
        /// </summary>
        public bool IsComplate { get; set; }

        public void ReportValue(double aCurrent, double aMax, object aData = null)
        {
            if (this.ReportValueEvent != null)
            {
                this.ReportValueEvent(this, aCurrent, aMax, aData);
            }
        }
    }

    /// <summary>
    /// 数据库升级命令
    /// </summary>
    public interface IUpdateCommand
    {
        List<string> GetCommand(DBKey aKey);
    }
}
