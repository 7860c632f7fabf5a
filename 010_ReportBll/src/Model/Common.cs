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

        /// <summary>
        /// 任务名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 任务的工作（任务，参数）
        /// </summary>
        public Action<TaskCommand, object[]> Work { get; set; }

        /// <summary>
        /// 已取消（Cancel）
        /// </summary>
        public event Action<TaskCommand> CancelEvent;

        /// <summary>
        /// 已结束（任务，结果，信息，附带数据）
        /// </summary>
        public event Action<TaskCommand, bool?, string, object> CompleteEvent;

        /// <summary>
        /// 界面隐藏
        /// </summary>
        public event Action<TaskCommand> HiddenEvent;

        /// <summary>
        /// 消息（任务，消息）
        /// </summary>
        public event Action<TaskCommand, object> ReportMessageEvent;

        /// <summary>
        /// 在后台线程执行 Work
        /// </summary>
        public void AsynExcute(object[] aArgs)
        {
            System.Threading.Tasks.Task.Run(() => this.Work(this, aArgs));
        }

        /// <summary>
        /// 结束任务（只通知一次）
        /// </summary>
        public void Complate(bool? aResult, object aData)
        {
            if (this.IsComplate)
            {
                return;
            }
            this.IsComplate = true;
            if (this.CompleteEvent != null)
            {
                this.CompleteEvent(this, aResult, null, aData);
            }
        }

        /// <summary>
        /// 取消任务：工作在下一个检查点停下
        /// </summary>
        public void Cancel()
        {
            this.IsCancel = true;
            if (this.CancelEvent != null)
            {
                this.CancelEvent(this);
            }
        }

        public void Hidden()
        {
            if (this.HiddenEvent != null)
            {
                this.HiddenEvent(this);
            }
        }

        public void ReportMessage(object aMessage)
        {
            if (this.ReportMessageEvent != null)
            {
                this.ReportMessageEvent(this, aMessage);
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
