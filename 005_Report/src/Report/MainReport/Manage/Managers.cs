using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using Editor.Domain.Config;
using Privonex.MainSDK;
using Privonex.MainSDK.Api;
using Pro.Common.FileHelper;
using Report.Model.Common;
using Report.Model.CommonEnum;

namespace Report.MainReport.Manage
{
    /// <summary>
    /// 后台任务的创建
    /// </summary>
    public static class CommandManager
    {
        /// <summary>
        /// 创建后台任务（库的 key，名称，工作，类型，是否隐藏界面）；AsynExcute 时在后台执行工作
        /// </summary>
        public static TaskCommand CreateCommand(DBKey aKey, string aName, Action<TaskCommand, object[]> aWork, ETaskType aType, bool aHidden)
        {
            return new TaskCommand() { Key = aKey, Name = aName, Work = aWork };
        }
    }

    /// <summary>
    /// 正在执行的后台任务
    /// </summary>
    public static class MainManager
    {
        public static readonly List<TaskCommand> BackTasks = new List<TaskCommand>();

        public static void AddBackTask(TaskCommand aTask)
        {
            lock (BackTasks)
            {
                BackTasks.Add(aTask);
            }
        }

        public static void RemoveBackTask(TaskCommand aTask)
        {
            lock (BackTasks)
            {
                BackTasks.Remove(aTask);
            }
        }
    }

    /// <summary>
    /// 提示前的基本检查
    /// </summary>
    public static class CheckManager
    {
        /// <summary>
        /// 有登录的用户
        /// </summary>
        public static bool GeneralCheck()
        {
            return new UserService().GetInfo().Status == EResutStatus.Success;
        }
    }

    /// <summary>
    /// 报告界面的设置（编辑器设置文件夹下的 ReportSetting.ini）
    /// </summary>
    public static class ReportSettingManager
    {
        public static string SettingFile { get { return Path.Combine(EditorConfig.SysBaseFilePath, "ReportSetting.ini"); } }

        /// <summary>
        /// 上次选中的账户ID（没有时为 0）
        /// </summary>
        public static long LoadIsSelectSetting()
        {
            long _ID;
            return long.TryParse(new IniFileHelper(SettingFile).ReadString("Report", "SelectAccount", "0"), out _ID) ? _ID : 0;
        }
    }

    /// <summary>
    /// 快捷键
    /// </summary>
    public class HotkeyModel
    {
        public Key Key { get; set; }

        public ModifierKeys Modifier { get; set; }
    }

    /// <summary>
    /// 快捷键配置
    /// </summary>
    public static class HotkeyManager
    {
        /// <summary>
        /// 读取快捷键配置：报告界面没有可改的快捷键（只用固定的 Ctrl+A），没有要读的
        /// </summary>
        public static void LoadConfig(string aFile)
        {
        }
    }
}
