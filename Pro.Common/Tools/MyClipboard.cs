using System.Windows;

namespace Pro.Common.Tools
{
    /// <summary>
    /// 剪贴板：放入文本（程序退出后仍保留），须在界面线程上调用
    /// </summary>
    public static class MyClipboard
    {
        public static void SetDataObject(string aText)
        {
            Clipboard.SetDataObject(aText ?? string.Empty, true);
        }
    }
}
