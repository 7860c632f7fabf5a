using System;

namespace Editor.Domain.Common
{
    /// <summary>
    /// 后台任务的控制：账户key、取消标记与进度提示
    /// </summary>
    public class TaskCommand
    {
        /// <summary>
        /// 进度变化（任务，当前值，最大值，附带数据）
        /// </summary>
        public event Action<TaskCommand, double, double, object> ReportValueEvent;

        /// <summary>
        /// 消息（任务，消息）
        /// </summary>
        public event Action<TaskCommand, object> ReportMessageEvent;

        /// <summary>
        /// 已取消（Cancel）
        /// </summary>
        public event Action<TaskCommand> CancelEvent;

        /// <summary>
        /// 已结束（任务，结果，消息，附带数据）
        /// </summary>
        public event Action<TaskCommand, bool?, string, object> CompleteEvent;

        public TaskCommand()
        {
        }

        /// <summary>
        /// 后台任务（账户key，名称，工作，类型，是否不显示在任务列表：本程序没有任务列表，不用）；AsynExcute 时在后台执行工作
        /// </summary>
        public TaskCommand(DBKey aKey, string aName, Action<TaskCommand, object[]> aWork, Editor.Domain.CommEnum.ETaskType aTaskType, bool aHidden)
        {
            this.Key = aKey;
            this.Name = aName;
            this.Work = aWork;
            this.TaskType = aTaskType;
        }

        /// <summary>
        /// 任务名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 任务类型
        /// </summary>
        public Editor.Domain.CommEnum.ETaskType TaskType { get; set; }

        /// <summary>
        /// 任务的工作（任务，参数）
        /// </summary>
        public Action<TaskCommand, object[]> Work { get; set; }

        /// <summary>
        /// 任务所属的数据库（账户）
        /// </summary>
        public DBKey Key { get; set; }

        /// <summary>
        /// 是否已取消
        /// </summary>
        public bool IsCancel { get; set; }

        /// <summary>
        /// 是否已暂停（批量编辑在暂停时等待）
        /// </summary>
        public bool IsPause { get; set; }

        /// <summary>
        /// 任务已结束
        /// </summary>
        public bool IsComplate { get; set; }

        /// <summary>
        /// 进度提示文字
        /// </summary>
        public string TaskTips { get; set; }

        /// <summary>
        /// 逐条处理的行（UUID），批量编辑按它们一条条改
        /// </summary>
        public System.Collections.Generic.List<long> Tasks { get; set; }

        /// <summary>
        /// 任务是否还可取消（开始写入后置为 false，界面据此停用取消）
        /// </summary>
        public bool Cancelable { get; set; } = true;

        /// <summary>
        /// 任务的工作池（未给出时为 null）
        /// </summary>
        public TaskPool Pool { get; set; }

        public void ReportValue(double aCurrent, double aMax, object aData = null)
        {
            if (this.ReportValueEvent != null)
            {
                this.ReportValueEvent(this, aCurrent, aMax, aData);
            }
        }

        public void ReportMessage(object aMessage)
        {
            if (this.ReportMessageEvent != null)
            {
                this.ReportMessageEvent(this, aMessage);
            }
        }

        /// <summary>
        /// 结束任务（结果或发送者、附带数据、消息、进度），随后 IsComplate 为真
        /// </summary>
        public void Complate(object sender, object aData = null, string msg = null, int progres = 0)
        {
            this.IsComplate = true;
            if (msg != null)
            {
                this.ReportMessage(msg);
            }
            if (this.CompleteEvent != null)
            {
                this.CompleteEvent(this, sender as bool?, msg, aData);
            }
        }

        /// <summary>
        /// 在后台线程执行 Work
        /// </summary>
        public void AsynExcute(params object[] aArgs)
        {
            System.Threading.Tasks.Task.Run(() => this.Work(this, aArgs));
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
    }
}
