namespace Editor.Domain.Setting
{
    /// <summary>
    /// 编辑器配置：忽略校验、报告界面可选账户数
    /// </summary>
    public class EditorConfigSetting
    {
        public int IgnoreValidate { get; set; }

        public int ChosedAccount { get; set; } = 3;

        /// <summary>
        /// 账户按整个账户下载（上传检查据此选检查方式）
        /// </summary>
        public bool IsDownloadAllAccount { get; set; }
    }

    /// <summary>
    /// 编辑器的上传与配置设置（EditorSettingFilePath 下的 JSON 文件，与 SettingManager 同处）；没有文件时为 null
    /// </summary>
    public static class EditorSettingManager
    {
        public static UploadSetting LoadUploadSetting()
        {
            return SettingManager.Load<UploadSetting>("UploadSetting");
        }

        /// <summary>
        /// 配置中的"整个账户下载"（没有配置文件时为否）
        /// </summary>
        public static bool IsDownloadAllAccount()
        {
            EditorConfigSetting _Setting = LoadEditorConfigSetting();
            return _Setting != null && _Setting.IsDownloadAllAccount;
        }

        public static EditorConfigSetting LoadEditorConfigSetting()
        {
            return SettingManager.Load<EditorConfigSetting>("EditorConfigSetting");
        }

        public static DelRepeatKeywordSetting LoadDelRepeatKeywordSetting()
        {
            return SettingManager.Load<DelRepeatKeywordSetting>("DelRepeatKeywordSetting");
        }
    }
}
