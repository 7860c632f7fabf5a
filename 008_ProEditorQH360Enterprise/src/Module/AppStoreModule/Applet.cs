using System.Windows;

namespace Pro.EditorQH360Enterprise.Module.AppStoreModule
{
    /// <summary>
    /// 小程序窗口：显示小程序页 ModulePrograms
    /// </summary>
    public class Applet : Window
    {
        public Applet()
        {
            Title = "小程序";
            Width = 720;
            Height = 520;
            Content = new ModulePrograms();
        }
    }
}
