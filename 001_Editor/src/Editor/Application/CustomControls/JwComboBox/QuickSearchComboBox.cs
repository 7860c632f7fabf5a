using Editor.Domain.Common;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Editor.Application.CustomControls.JwComboBox
{
    /// <summary>
    /// 快速搜索下拉框：列出模板（CommonDataSource.类型SearchSource），选择后通知所选项
    /// </summary>
    public class QuickSearchComboBox : ComboBox
    {
        /// <summary>
        /// 选择了一项
        /// </summary>
        public new Action<CommonControlItem> SelectionChanged;

        public QuickSearchComboBox()
        {
            this.DisplayMemberPath = nameof(CommonControlItem.Text);
            base.SelectionChanged += (aSender, aArgs) =>
            {
                CommonControlItem _Item = this.SelectedItem as CommonControlItem;
                if (_Item != null && this.SelectionChanged != null)
                {
                    this.SelectionChanged(_Item);
                }
            };
        }

        /// <summary>
        /// 载入可选的模板，选中第一项（不通知）
        /// </summary>
        public void InitControl(IEnumerable<CommonControlItem> aSource)
        {
            Action<CommonControlItem> _Changed = this.SelectionChanged;
            this.SelectionChanged = null;
            this.ItemsSource = aSource;
            this.SelectedIndex = 0;
            this.SelectionChanged = _Changed;
        }
    }
}
