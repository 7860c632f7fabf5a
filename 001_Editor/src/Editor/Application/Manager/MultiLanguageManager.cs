namespace Editor.Application.Manager
{
    /// <summary>
    /// 界面语言包的文字编号（产品的语言包不在代码中：每个编号是其名称）
    /// </summary>
    public static class InterfaceDataLanguagePak
    {
        public const string UploadCheck_CancelUpload = nameof(UploadCheck_CancelUpload);

        public const string UploadCheck_Upload = nameof(UploadCheck_Upload);
    }

    /// <summary>
    /// 按编号取语言包的文字；语言包不在代码中，文字即编号
    /// </summary>
    public static class MultiLanguageManager
    {
        public static string GetDataById(string aId)
        {
            return aId;
        }
    }
}
