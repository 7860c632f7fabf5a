/*
 * Displays an Item's name as plain text in MyTextBlock; the constructor stores the item and fills
 * the text once, logging rather than throwing if that fails, for example on a null item.
 */
using Pro.UtilHelper.Logs;
using System;
using System.Windows.Controls;
using static Privonex.MainSDK.Models.Soft.AboutData;

namespace Pro.EditorQH360Enterprise.ProSystem.About
{
    /// <summary>
    /// AboutUsItemText.xaml 的交互逻辑
    /// </summary>
    public partial class AboutUsItemText : UserControl
    {
        private Item mItem;
        public AboutUsItemText(Item aItem)
        {
            InitializeComponent();

            mItem = aItem;
            Init();
        }

        private void Init()
        {
            try
            {
                MyTextBlock.Text = mItem.name;
            }
            catch (Exception ex)
            {
                Log.Print.Error(AppKey.Start_1, ex);
            }
        }
    }
}
