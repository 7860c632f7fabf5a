using System;
using Report.Model.CommonEnum;
using Report.Model.MReportClient;
using Report.Bll.BReportFactory.OptimizeReport;

namespace Report.Model.CommonEnum
{
    /// <summary>
    /// 报告文件类型（存为其数值）
    /// </summary>
    public enum FileExtension
    {
        xls = 0,
        xlsx = 1
    }

    /// <summary>
    /// 报告的时间类型
    /// </summary>
    public enum EDateType
    {
        Month,
        Week,
        /// <summary>
        /// 自定义范围
        /// </summary>
        Step
    }

    /// <summary>
    /// 报告任务的状态（TaskMate.TaskState）
    /// </summary>
    public enum ReportTaskState
    {
        Start,
        /// <summary>
        /// 任务结束（成功或失败），任务行随之删除
        /// </summary>
        Stop
    }

    /// <summary>
    /// 后台任务的类型
    /// </summary>
    public enum ETaskType
    {
        /// <summary>
        /// 报告进度的任务
        /// </summary>
        Progress
    }

    /// <summary>
    /// 报告任务表的状态
    /// </summary>
    public enum ETaskStatus
    {
        Undone,
        Waiting,
        Runing,
        Complete
    }
}

namespace Report.Model.MReportClient
{
    /// <summary>
    /// 创建报告的任务
    /// </summary>
    public class MReportTask
    {
        public const string TableName = "ReportTask";

        public string TaskUuid { get; set; }

        public long AccountID { get; set; }

        public int FileExtension { get; set; }

        public string FileName { get; set; }

        public string Remark { get; set; }

        /// <summary>
        /// 报告参数（OptimizeReportConfig 的 JSON）
        /// </summary>
        public string ReportDetails { get; set; }

        public DateTime ReportStartDate { get; set; }

        public DateTime ReportEndDate { get; set; }

        public DateTime TaskCreateTime { get; set; }

        public int TaskStatus { get; set; }
    }

    /// <summary>
    /// 报告文件（FileUuid 与任务的 TaskUuid 相同）
    /// </summary>
    public class MReportFile
    {
        public const string TableName = "ReportFile";

        public string FileUuid { get; set; }

        public long AccountID { get; set; }

        public string AccountName { get; set; }

        public DateTime FileCreateTime { get; set; }

        public byte FileExtension { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// 生成的文件的完整路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 1 生成中，2 已生成，3 生成失败
        /// </summary>
        public byte FileStatus { get; set; }

        public DateTime ReportStartDate { get; set; }

        public DateTime ReportEndDate { get; set; }

        public string ReportDetails { get; set; }

        public int ReportType { get; set; }
    }
}

namespace Report.Model.Common
{
    /// <summary>
    /// 报告任务的参数与状态（交给 ReportFileCreate）
    /// </summary>
    public class TaskMate
    {
        public string TaskUuid { get; set; }

        public long TaskAccountID { get; set; }

        public OptimizeReportConfig TaskReportConfig { get; set; }

        public ReportTaskState TaskState { get; set; }

        /// <summary>
        /// 状态变化时回调
        /// </summary>
        public Action<TaskMate> TaskStatusCallback { get; set; }

        /// <summary>
        /// 生成的报告文件
        /// </summary>
        public MReportFile ReportFileInfo { get; set; }
    }
}

namespace Report.Bll.BReportFactory.OptimizeReport
{
    /// <summary>
    /// 账户优化报告的参数：账户、本期与对比期、文件与所含部分
    /// </summary>
    public class OptimizeReportConfig
    {
        public long AccountID { get; set; }

        public string AccountName { get; set; }

        public DateTime CurrentStartDate { get; set; }

        public DateTime CurrentEndDate { get; set; }

        public DateTime RelativeStartDate { get; set; }

        public DateTime RelativeEndDate { get; set; }

        public FileExtension Extension { get; set; }

        public string FileName { get; set; }

        public bool IsCloud { get; set; }

        public EDateType DateType { get; set; }

        /// <summary>
        /// 总览：本期与对比期的合计
        /// </summary>
        public bool IsTotalView { get; set; }

        public bool IsBudget { get; set; }

        public bool IsCost { get; set; }

        /// <summary>
        /// 每日消费
        /// </summary>
        public bool IsCostView { get; set; }

        /// <summary>
        /// 消费最高的计划
        /// </summary>
        public bool IsTopData { get; set; }

        /// <summary>
        /// 消费最高的搜索词
        /// </summary>
        public bool IsTopSearchword { get; set; }

        public bool IsCircleDate { get; set; }
    }
}
