namespace Editor.Domain.Setting
{
    /// <summary>
    /// 云配置-上传
    /// </summary>
    public class UploadSetting
    {
    }
}
