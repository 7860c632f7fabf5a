// Stand-in for the separate bidding product's keyword-bidding screen that the main program hosts:
// a plain control listing the accounts handed to the bidding product and its permission.

using System.Windows;
using System.Windows.Controls;
using Pro.BidQH360.Common;

namespace Pro.BidQH360.Client.BidKeyword
{
    /// <summary>
    /// 关键词竞价界面
    /// </summary>
    public class BidKeywordSet : UserControl
    {
        private readonly TextBlock mText = new TextBlock() { Margin = new Thickness(12), TextWrapping = TextWrapping.Wrap };

        public BidKeywordSet()
        {
            this.Content = this.mText;
            this.Loaded += (s, e) => Refresh();
        }

        /// <summary>
        /// 显示账户与权限
        /// </summary>
        public void Refresh()
        {
            this.mText.Text = "竞价（本地替身）：账户 " + AppGlobal.AccountCount + " 个，权限 " + (AppGlobal.PermissionBid == null ? "无" : AppGlobal.PermissionBid.ToString());
        }
    }
}
