using Pro.ExControls.Windows;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Editor.Application.AppSystem
{
    /// <summary>
    /// 表格的一列（列设置窗口中的一项）
    /// </summary>
    public class ColumnItem
    {
        public DataGridColumn Column { get; set; }

        public string ColumnName { get; set; }

        public string DisplayName { get; set; }

        public bool IsShow { get; set; }

        /// <summary>
        /// 可在窗口中移动、隐藏
        /// </summary>
        public bool CanEdit { get; set; }

        public double ColumnWidth { get; set; }

        /// <summary>
        /// 位置（窗口中的顺序，从 0 起）
        /// </summary>
        public int Index { get; set; }
    }

    /// <summary>
    /// 列设置：勾选显示的列、上下移动列的位置；确定后各项的 IsShow 与 Index 即新的设置，IsSaveLine 为是否保存
    /// </summary>
    public class SystemColumnOption : PopupWindow
    {
        private readonly ObservableCollection<ColumnItem> mItems;

        private readonly ListBox mList = new ListBox() { Height = 360 };

        private readonly CheckBox mSave = new CheckBox() { Content = "保存列设置", IsChecked = true, Margin = new Thickness(0, 6, 0, 6) };

        public SystemColumnOption(ref ObservableCollection<ColumnItem> aItems)
        {
            this.mItems = aItems;
            this.Width = 300;
            this.SizeToContent = SizeToContent.Height;
            this.ResizeMode = ResizeMode.NoResize;
            foreach (ColumnItem _Item in this.mItems.OrderBy(aItem => aItem.Index))
            {
                CheckBox _Check = new CheckBox() { Content = _Item.DisplayName, Tag = _Item };
                _Check.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(ColumnItem.IsShow)) { Source = _Item, Mode = BindingMode.TwoWay });
                this.mList.Items.Add(_Check);
            }
            StackPanel _Moves = new StackPanel() { Orientation = Orientation.Horizontal };
            _Moves.Children.Add(this.NewButton("上移", () => this.Move(-1)));
            _Moves.Children.Add(this.NewButton("下移", () => this.Move(1)));
            StackPanel _Buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            _Buttons.Children.Add(this.NewButton("确定", this.Sure));
            _Buttons.Children.Add(this.NewButton("取消", () => this.DialogResult = false));
            StackPanel _Root = new StackPanel() { Margin = new Thickness(10) };
            _Root.Children.Add(this.mList);
            _Root.Children.Add(_Moves);
            _Root.Children.Add(this.mSave);
            _Root.Children.Add(_Buttons);
            this.Content = _Root;
        }

        /// <summary>
        /// 是否保存列设置
        /// </summary>
        public bool IsSaveLine { get; private set; }

        private Button NewButton(string aText, System.Action aClick)
        {
            Button _Button = new Button() { Content = aText, MinWidth = 60, Margin = new Thickness(4, 0, 0, 0) };
            _Button.Click += (aSender, aArgs) => aClick();
            return _Button;
        }

        private void Move(int aStep)
        {
            int _Index = this.mList.SelectedIndex;
            int _Target = _Index + aStep;
            if (_Index < 0 || _Target < 0 || _Target >= this.mList.Items.Count)
            {
                return;
            }
            object _Check = this.mList.Items[_Index];
            this.mList.Items.RemoveAt(_Index);
            this.mList.Items.Insert(_Target, _Check);
            this.mList.SelectedIndex = _Target;
        }

        private void Sure()
        {
            for (int i = 0; i < this.mList.Items.Count; i++)
            {
                ((ColumnItem)((CheckBox)this.mList.Items[i]).Tag).Index = i;
            }
            this.IsSaveLine = this.mSave.IsChecked == true;
            this.DialogResult = true;
        }
    }
}
