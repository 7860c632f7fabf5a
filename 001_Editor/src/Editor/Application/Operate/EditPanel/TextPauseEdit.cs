using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Editor.Application.Operate.EditPanel
{
    /// <summary>
    /// 组下对象（创意、子链、电话、橱窗、长子链）的编辑栏：一段文字与暂停，改到选中的各行
    /// </summary>
    public class TextPauseEdit : UserControl
    {
        public TextBox TextBox_Text { get; } = new TextBox() { Width = 320 };

        public Button Button_Text { get; } = new Button() { Margin = new Thickness(4, 0, 0, 0) };

        public CheckBox CheckBox_Pause { get; } = new CheckBox() { VerticalAlignment = VerticalAlignment.Center };

        public TextPauseEdit(string aText, string aPauseText)
        {
            this.Button_Text.Content = "修改" + aText;
            this.CheckBox_Pause.Content = aPauseText;
            StackPanel _Row = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 4) };
            _Row.Children.Add(new TextBlock() { Text = aText, Width = 80, VerticalAlignment = VerticalAlignment.Center });
            _Row.Children.Add(this.TextBox_Text);
            _Row.Children.Add(this.Button_Text);
            StackPanel _Panel = new StackPanel() { Margin = new Thickness(0, 4, 0, 4) };
            _Panel.Children.Add(_Row);
            _Panel.Children.Add(this.CheckBox_Pause);
            this.Content = _Panel;
        }
    }

    /// <summary>
    /// 文字与暂停编辑栏的处理：显示第一个选中行，修改在后台交给 <see cref="TextPauseEditWork"/>，完成后各页重新显示
    /// </summary>
    public class TextPauseEditHelper
    {
        private readonly TextPauseEdit mControl;

        private readonly TextPauseEditWork mWork;

        private DBKey mKey;

        /// <summary>
        /// 显示行时不把暂停框的变化当作修改
        /// </summary>
        private bool mLoading;

        /// <summary>
        /// 选中行（编辑的对象）
        /// </summary>
        public Func<List<long>> GetSelectedUuid { get; set; }

        public TextPauseEditHelper(TextPauseEdit aControl, TextPauseEditWork aWork)
        {
            this.mControl = aControl;
            this.mWork = aWork;
            this.mControl.Button_Text.Click += (a, e) =>
            {
                string _Text = this.mControl.TextBox_Text.Text;
                this.Submit((aComm, aSelected) => this.mWork.EditText(aComm, aSelected, _Text));
            };
            RoutedEventHandler _Pause = (a, e) =>
            {
                if (!this.mLoading)
                {
                    EPause _Value = this.mControl.CheckBox_Pause.IsChecked == true ? EPause.pause : EPause.enable;
                    this.Submit((aComm, aSelected) => this.mWork.EditPause(aComm, aSelected, _Value));
                }
            };
            this.mControl.CheckBox_Pause.Checked += _Pause;
            this.mControl.CheckBox_Pause.Unchecked += _Pause;
        }

        /// <summary>
        /// 显示账户中第一个选中行；没有账户或选中行时清空
        /// </summary>
        public void ToLoadData(DBKey aKey)
        {
            this.mKey = aKey;
            List<long> _Selected = aKey == null || this.GetSelectedUuid == null ? null : this.GetSelectedUuid();
            ObjectEditValues _Values = _Selected == null || _Selected.Count == 0 ? null : this.mWork.Load(aKey, _Selected[0]);
            InvokeHelper.Invoke(this.mControl, () =>
            {
                this.mLoading = true;
                this.mControl.IsEnabled = _Values != null;
                this.mControl.TextBox_Text.Text = _Values == null ? string.Empty : _Values.Name;
                this.mControl.CheckBox_Pause.IsChecked = _Values != null && _Values.Pause == EPause.pause;
                this.mLoading = false;
            });
        }

        private void Submit(Func<TaskCommand, List<long>, bool> aEdit)
        {
            DBKey _Key = this.mKey;
            List<long> _Selected = this.GetSelectedUuid == null ? null : this.GetSelectedUuid();
            if (_Key == null || _Selected == null || _Selected.Count == 0)
            {
                return;
            }
            ActionPanel.ObjectActionHelper.RunAndRedisplay(this.mControl, _Key, _Selected, aEdit);
        }
    }

    /// <summary>
    /// 文字与暂停编辑栏的非界面部分：读一行（文字放在 Name），把文字、暂停改到选中的各行（各交给对象的 B 类）
    /// </summary>
    public class TextPauseEditWork
    {
        private readonly Func<DBKey, long, ObjectEditValues> mLoad;

        private readonly Func<TaskCommand, DBKey, List<long>, string, bool> mEditText;

        private readonly Func<TaskCommand, DBKey, List<long>, EPause, bool> mEditPause;

        public TextPauseEditWork(Func<DBKey, long, ObjectEditValues> aLoad, Func<TaskCommand, DBKey, List<long>, string, bool> aEditText, Func<TaskCommand, DBKey, List<long>, EPause, bool> aEditPause)
        {
            this.mLoad = aLoad;
            this.mEditText = aEditText;
            this.mEditPause = aEditPause;
        }

        public ObjectEditValues Load(DBKey aKey, long aUUID)
        {
            return this.mLoad(aKey, aUUID);
        }

        public bool EditText(TaskCommand aComm, List<long> aSelected, string aText)
        {
            return this.mEditText(aComm, aComm.Key, aSelected, aText);
        }

        public bool EditPause(TaskCommand aComm, List<long> aSelected, EPause aPause)
        {
            return this.mEditPause(aComm, aComm.Key, aSelected, aPause);
        }
    }
}
