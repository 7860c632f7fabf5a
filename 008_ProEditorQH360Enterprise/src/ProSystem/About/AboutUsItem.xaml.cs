/*
 * Builds one entry row of the about view from a single Item. The constructor stores the item and
 * calls Init. Init picks a plain-text child when the item's link is null or empty and a clickable
 * link child otherwise. It then gives the child a 0,0,10,10 margin and adds it to MyContainer.
 */
using Pro.UtilHelper.Logs;
using System;
using System.Windows;
using System.Windows.Controls;
using static Privonex.MainSDK.Models.Soft.AboutData;

namespace Pro.EditorQH360Enterprise.ProSystem.About
{
    /// <summary>
    /// AboutUsItem.xaml 的交互逻辑
    /// </summary>
    public partial class AboutUsItem : UserControl
    {
        private Item mItem;
        public AboutUsItem(Item aSubItem)
        {
            InitializeComponent();

            mItem = aSubItem;
            Init();
        }

        private void Init()
        {
            try
            {
                // A null item throws here; the catch logs it and the container stays empty.
                if (string.IsNullOrEmpty(mItem.link))
                {
                    AboutUsItemText aUs = new AboutUsItemText(mItem);
                    aUs.Margin = new Thickness(0, 0, 10, 10);
                    this.MyContainer.Children.Add(aUs);
                }
                else
                {
                    AboutUsItemLink aUs = new AboutUsItemLink(mItem);
                    aUs.Margin = new Thickness(0, 0, 10, 10);
                    this.MyContainer.Children.Add(aUs);
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error(AppKey.Start_1, ex);
            }
        }
    }
}
