/*
 * Shows an Item as a link button labelled with its name, plus a second button labelled with the
 * item's tag when it has one. Both buttons open the item's link through OpenLink. Init runs once
 * from the constructor, so each click handler is attached once per control.
 */
using Pro.UtilHelper.Logs;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using static Privonex.MainSDK.Models.Soft.AboutData;

namespace Pro.EditorQH360Enterprise.ProSystem.About
{
    /// <summary>
    /// AboutUsItemLink.xaml 的交互逻辑
    /// </summary>
    public partial class AboutUsItemLink : UserControl
    {
        private Item mItem;
        public AboutUsItemLink(Item aItem)
        {
            InitializeComponent();

            mItem = aItem;
            Init();
        }
        private void Init()
        {
            try
            {
                MyLinkButton.Content = mItem.name;
                MyLinkButton.Click += MyLinkButton_Click;

                // An empty or null tag collapses the second button entirely instead of showing it
                // blank, so it takes no layout space.
                if (!string.IsNullOrEmpty(mItem.tag))
                {
                    MyClickButton.Visibility = Visibility.Visible;
                    MyClickButton.Content = mItem.tag;
                }
                else
                {
                    MyClickButton.Visibility = Visibility.Collapsed;
                    MyClickButton.Content = "";
                }
                // 绑定点击事件
                MyClickButton.Click += MyClickButton_Click;
            }
            catch (Exception ex)
            {
                Log.Print.Error(AppKey.Start_1, ex);
            }
        }

        private static void OpenLink(string aLink)
        {
            Uri uri;
            // Only absolute http or https addresses are opened; relative paths, other schemes and
            // null or malformed strings fail this test, and the click then does nothing.
            if (Uri.TryCreate(aLink, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                // UseShellExecute makes the shell hand the address to the default browser; without
                // it, starting a URL as a process fails on runtimes where this setting defaults to
                // false.
                Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
            }
        }

        private void MyClickButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenLink(mItem.link);
            }
            catch (Exception ex)
            {
                Log.Print.Error(4444, ex);
            }
        }

        private void MyLinkButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenLink(mItem.link);
            }
            catch (Exception ex)
            {
                Log.Print.Error(4444, ex);
            }
        }
    }
}
