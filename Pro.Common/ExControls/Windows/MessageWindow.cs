using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Pro.ExControls.Windows
{
    /// <summary>
    /// 消息窗口：显示 Desc，按 ButtonType 给出按钮
    /// </summary>
    public class MessageWindow : PopupWindow
    {
        #region 变量
        /// <summary>
        /// 按钮区
        /// </summary>
        private StackPanel _ButtonPanel;
        #endregion

        #region 属性
        /// <summary>
        /// 点击的按钮；未点击按钮而关闭时为取消（YesNo 为否，OK 为确定）
        /// </summary>
        internal MessageBoxResult Result { get; private set; }
        #endregion

        #region 方法
        /// <summary>
        /// 构造函数
        /// </summary>
        public MessageWindow()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            MinWidth = 300;
            MaxWidth = 520;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            TextBlock _Text = new TextBlock { Margin = new Thickness(20), TextWrapping = TextWrapping.Wrap };
            _Text.SetBinding(TextBlock.TextProperty, new Binding("Desc") { Source = this });
            _ButtonPanel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(10) };
            DockPanel.SetDock(_ButtonPanel, Dock.Bottom);

            DockPanel _Panel = new DockPanel();
            _Panel.Children.Add(_ButtonPanel);
            _Panel.Children.Add(_Text);
            Content = _Panel;

            // ButtonType is set after the constructor (object initialiser), so the buttons are
            // made when the window loads.
            Loaded += (aSender, aArgs) => InitButtons();
        }

        /// <summary>
        /// 按 ButtonType 生成按钮
        /// </summary>
        private void InitButtons()
        {
            _ButtonPanel.Children.Clear();
            switch (ButtonType)
            {
                case MessageBoxButton.OKCancel:
                    Result = MessageBoxResult.Cancel;
                    AddButton("确定", MessageBoxResult.OK, true, false);
                    AddButton("取消", MessageBoxResult.Cancel, false, true);
                    break;
                case MessageBoxButton.YesNo:
                    Result = MessageBoxResult.No;
                    AddButton("是", MessageBoxResult.Yes, true, false);
                    AddButton("否", MessageBoxResult.No, false, true);
                    break;
                case MessageBoxButton.YesNoCancel:
                    Result = MessageBoxResult.Cancel;
                    AddButton("是", MessageBoxResult.Yes, true, false);
                    AddButton("否", MessageBoxResult.No, false, false);
                    AddButton("取消", MessageBoxResult.Cancel, false, true);
                    break;
                default:
                    Result = MessageBoxResult.OK;
                    AddButton("确定", MessageBoxResult.OK, true, true);
                    break;
            }
        }

        /// <summary>
        /// 添加一个按钮
        /// </summary>
        private void AddButton(string aText, MessageBoxResult aResult, bool aIsDefault, bool aIsCancel)
        {
            Button _Button = new Button { Content = aText, MinWidth = 72, Margin = new Thickness(6, 0, 0, 0), IsDefault = aIsDefault, IsCancel = aIsCancel };
            _Button.Click += (aSender, aArgs) =>
            {
                Result = aResult;
                Close();
            };
            _ButtonPanel.Children.Add(_Button);
        }
        #endregion
    }
}
