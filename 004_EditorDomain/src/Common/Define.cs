namespace Editor.Domain.Common
{
    /// <summary>
    /// 界面文字表（按键名取文字）。文字表不在代码库中：取值答键名本身
    /// </summary>
    public static class Define
    {
        public static readonly TextTable DIC = new TextTable();

        public class TextTable
        {
            public string this[string aKey] { get { return aKey; } }
        }
    }
}
