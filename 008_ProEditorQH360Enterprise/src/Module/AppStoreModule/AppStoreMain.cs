using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Editor.Domain.Common;
using Pro.EditorQH360Enterprise.Manager;

namespace Pro.EditorQH360Enterprise.Module.AppStoreModule
{
    /// <summary>
    /// 应用商店页：按平台分组列出软件中心的应用（MianManager.MApps），每个应用一个 AppItem；
    /// 应用在页面之后才载入完时，由 MianManager.InitStor 通知重画
    /// </summary>
    public class AppStoreMain : UserControl
    {
        private readonly StackPanel mPanel = new StackPanel();

        public AppStoreMain()
        {
            Content = new ScrollViewer() { Content = mPanel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            MianManager.InitStor = () => InvokeHelper.Invoke(this, LoadApps);
            Loaded += (s, e) => LoadApps();
        }

        private void LoadApps()
        {
            try
            {
                mPanel.Children.Clear();
                if (!MianManager.MApps.IsComplete)
                    return;
                foreach (var _Group in MianManager.MApps.AppDic)
                {
                    mPanel.Children.Add(new TextBlock() { Text = _Group.Key.ToString(), FontWeight = FontWeights.Bold, Margin = new Thickness(8, 8, 8, 4) });
                    WrapPanel _Items = new WrapPanel();
                    foreach (MProduct _Product in _Group.Value)
                    {
                        BitmapImage _Icon = _Product.AppIcon ?? ToImage(_Product.AppIconByte);
                        _Items.Children.Add(new AppItem()
                        {
                            ModelProduct = _Product,
                            ProductType = _Product.AppType,
                            AppName = _Product.AppName,
                            AppContent = _Product.Detailed == null ? "" : _Product.Detailed.Desc,
                            AppIconBit = _Icon,
                            AppIcon = _Icon
                        });
                    }
                    mPanel.Children.Add(_Items);
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("AppStoreMain.LoadApps", ex);
            }
        }

        private static BitmapImage ToImage(byte[] aBytes)
        {
            if (aBytes == null || aBytes.Length == 0)
                return null;
            BitmapImage _Image = new BitmapImage();
            _Image.BeginInit();
            _Image.CacheOption = BitmapCacheOption.OnLoad;
            _Image.StreamSource = new MemoryStream(aBytes);
            _Image.EndInit();
            _Image.Freeze();
            return _Image;
        }
    }
}
