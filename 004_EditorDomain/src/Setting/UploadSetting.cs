namespace Editor.Domain.Setting
{
    /// <summary>
    /// 云配置-上传
    /// </summary>
    public class UploadSetting
    {
        // 上传时每批发送的条数（云配置，缺省为 100）
        public int GroupAddCount { get; set; } = 100;
        public int KeywordAddCount { get; set; } = 100;
        public int KeywordUpdateCount { get; set; } = 100;
        public int KeywordDeleteCount { get; set; } = 100;
        public int IdeaAddCount { get; set; } = 100;
        public int IdeaUpdateCount { get; set; } = 100;
        public int IdeaDeleteCount { get; set; } = 100;
        public int SublinkAddCount { get; set; } = 100;
        public int SublinkUpdateCount { get; set; } = 100;
        public int SublinkDeleteCount { get; set; } = 100;
        public int PhoneAddCount { get; set; } = 100;
        public int PhoneUpdateCount { get; set; } = 100;
        public int PhoneDeleteCount { get; set; } = 100;
        public int FengWuUpdateCount { get; set; } = 100;
        public int FengWuDeleteCount { get; set; } = 100;
    }
}
