using System.Windows;
using Pro.EditorQH360Enterprise.Config;

namespace Pro.EditorQH360Enterprise
{
    /// <summary>
    /// 主程序：设置本产品的类型与登录方式，然后启动 MainWindow（登录窗口、用户数据、各模块）
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            ProductConfig.InitEnterprise();
        }
    }
}
