using System.Windows;

namespace Pro.ExControls.Windows
{
    /// <summary>
    /// 主窗口基类
    /// </summary>
    public class ProWindow : Window
    {
    }
}
