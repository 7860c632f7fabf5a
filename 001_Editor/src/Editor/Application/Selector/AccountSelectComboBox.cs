using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Editor.Application.Selector
{
    /// <summary>
    /// 可选的账户
    /// </summary>
    public class MAccountSelect
    {
        public long AccountID { get; set; }

        public string AccountName { get; set; }

        public override string ToString()
        {
            return this.AccountName;
        }
    }

    /// <summary>
    /// 账户选择框：标题显示当前账户，选择后以账户ID通知
    /// </summary>
    public class AccountSelectComboBox : UserControl
    {
        private readonly ComboBox mComboBox = new ComboBox() { MinWidth = 160, IsEditable = false };

        /// <summary>
        /// 选择了账户（账户ID）
        /// </summary>
        public event Action<long> SelectionChanged;

        public AccountSelectComboBox()
        {
            this.Content = this.mComboBox;
            this.mComboBox.SelectionChanged += (aSender, aArgs) =>
            {
                MAccountSelect _Item = this.SelectedItem;
                if (_Item != null && this.SelectionChanged != null)
                {
                    this.SelectionChanged(_Item.AccountID);
                }
            };
        }

        public MAccountSelect SelectedItem
        {
            get { return this.mComboBox.SelectedItem as MAccountSelect; }
        }

        /// <summary>
        /// 载入可选的账户
        /// </summary>
        public void LoadData(List<MAccountSelect> aAccounts)
        {
            this.mComboBox.ItemsSource = aAccounts;
        }

        /// <summary>
        /// 设置标题（当前账户名）
        /// </summary>
        public void ToSetTile(string aTitle)
        {
            this.mComboBox.Text = aTitle;
            this.ToolTip = aTitle;
        }
    }
}
