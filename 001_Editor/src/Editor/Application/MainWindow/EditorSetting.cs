using Pro.Launcher;
using System.Windows.Controls;

namespace Editor.Application.MainWindow
{
    /// <summary>
    /// 设置窗口中的编辑器设置：是否记录操作日志（AppSystemConfig 的 IsRecordOperationLog，上传与账户修改读取它）
    /// </summary>
    public class EditorSetting : UserControl
    {
        private readonly CheckBox mRecordOperationLog = new CheckBox() { Content = "记录操作日志" };

        public EditorSetting()
        {
            this.Content = this.mRecordOperationLog;
        }

        /// <summary>
        /// 读取设置到界面
        /// </summary>
        public void LoadConfig()
        {
            this.mRecordOperationLog.IsChecked = AppSystemConfig.GetAppSetting().IsRecordOperationLog;
        }

        /// <summary>
        /// 保存界面上的设置（其余设置保持文件中的值）
        /// </summary>
        public void SaveConfig()
        {
            AppBidSettingItem _Setting = AppSystemConfig.GetAppSetting();
            _Setting.IsRecordOperationLog = this.mRecordOperationLog.IsChecked == true;
            AppSystemConfig.SetAppSetting(_Setting);
        }
    }
}
