/*
 * Code-behind for the update window: the constructors store an optional ConfigModel and build the
 * XAML content, then Init fills the header with StartupDesc and loads the logo named by
 * StartupLogo from the application base directory. Either constructor hooks dragging, so the
 * window moves while the left button is held anywhere on it.
 */
using Privonex.Startup.Log;
using Privonex.Startup.Model;
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Privonex.Startup.Controls
{
    /// <summary>
    /// UpdateWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateWindow : Window
    {
        private ConfigModel _configModel;

        /// <summary>
        /// The string argument is ignored; _configModel stays null, so Init only hooks dragging and
        /// the XAML defaults remain.
        /// </summary>
        public UpdateWindow(string value)
        {
            InitializeComponent();
            Init();
        }

        public UpdateWindow(ConfigModel aConfigModel)
        {
            _configModel = aConfigModel;

            // InitializeComponent must run before Init, which sets the named elements
            // TextBlock_Header and Image_Logo.
            InitializeComponent();
            Init();
        }

        private void Init()
        {
            try
            {
                // Hooked before the null check so dragging works with either constructor.
                this.MouseMove += OnMouseMove;

                if (_configModel == null)
                {
                    return;
                }

                TextBlock_Header.Text = string.Format("欢迎使用{0}，正在为您自动更新。", _configModel.StartupDesc);

                var fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _configModel.StartupLogo);
                // A missing logo file leaves the image from the XAML in place; other errors are
                // only logged and the window still opens.
                if (File.Exists(fileName))
                {
                    Image_Logo.Source = new BitmapImage(new Uri(fileName, UriKind.Absolute));
                }
            }
            catch (Exception ex)
            {
                MyLog.Log("UpdateWindow", ex);
            }
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.MouseDevice.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
    }
}
