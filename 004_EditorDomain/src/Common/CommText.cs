namespace Editor.Domain.Common
{
    /// <summary>
    /// 界面文本：按键取文本，程序中没有文本表，取给出的默认文本
    /// </summary>
    public static class CommText
    {
        public static string Get(string aKey, string aDefault)
        {
            return aDefault;
        }
    }
}
