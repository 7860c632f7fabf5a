using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Editor.Application.Operate.EditPanel
{
    /// <summary>
    /// 组下对象（蹊径、列表、短蹊径、移动/PC短子链）页的编辑栏：选一列（文字或链接）改成输入的值，暂停，改到选中的各行
    /// </summary>
    public class ChildEdit : UserControl
    {
        public ComboBox ComboBox_Column { get; } = new ComboBox() { Width = 120 };

        public TextBox TextBox_Text { get; } = new TextBox() { Width = 320, Margin = new Thickness(4, 0, 0, 0) };

        public Button Button_Text { get; } = new Button() { Content = "修改", Margin = new Thickness(4, 0, 0, 0) };

        public CheckBox CheckBox_Pause { get; } = new CheckBox() { Content = "暂停", VerticalAlignment = VerticalAlignment.Center };

        public ChildEdit()
        {
            StackPanel _Row = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 4) };
            _Row.Children.Add(this.ComboBox_Column);
            _Row.Children.Add(this.TextBox_Text);
            _Row.Children.Add(this.Button_Text);
            StackPanel _Panel = new StackPanel() { Margin = new Thickness(0, 4, 0, 4) };
            _Panel.Children.Add(_Row);
            _Panel.Children.Add(this.CheckBox_Pause);
            this.Content = _Panel;
        }
    }

    /// <summary>
    /// 组下对象编辑栏的处理：显示第一个选中行所选列的值，修改在后台交给 <see cref="ChildEditWork"/>，完成后各页重新显示
    /// </summary>
    public class ChildEditHelper : EditPanelHelper<ChildEditValues>
    {
        private readonly ChildEdit mControl;

        private readonly ChildEditWork mWork;

        private ChildEditValues mValues;

        public ChildEditHelper(ChildEdit aControl, ChildEditWork aWork)
            : base(aControl, aControl.CheckBox_Pause, aWork.EditPause)
        {
            this.mControl = aControl;
            this.mWork = aWork;
            this.mControl.ComboBox_Column.ItemsSource = aWork.Columns;
            this.mControl.ComboBox_Column.SelectedIndex = 0;
            this.mControl.CheckBox_Pause.Visibility = aWork.HasPause ? Visibility.Visible : Visibility.Collapsed;
            this.mControl.ComboBox_Column.SelectionChanged += (a, e) => this.ShowText();
            this.mControl.Button_Text.Click += (a, e) =>
            {
                string _Column = this.mControl.ComboBox_Column.SelectedItem as string;
                string _Text = this.mControl.TextBox_Text.Text;
                if (_Column != null)
                {
                    this.Submit((aComm, aSelected) => this.mWork.EditText(aComm, aSelected, _Column, _Text));
                }
            };
        }

        protected override ChildEditValues Load(DBKey aKey, long aUUID)
        {
            return this.mWork.Load(aKey, aUUID);
        }

        protected override void Show(ChildEditValues aValues)
        {
            this.mValues = aValues;
            this.mControl.CheckBox_Pause.IsChecked = aValues != null && aValues.Pause == EPause.pause;
            this.ShowText();
        }

        private void ShowText()
        {
            string _Column = this.mControl.ComboBox_Column.SelectedItem as string;
            string _Text;
            this.mControl.TextBox_Text.Text = this.mValues != null && _Column != null && this.mValues.Texts.TryGetValue(_Column, out _Text) ? _Text : string.Empty;
        }
    }

    /// <summary>
    /// 组下对象编辑栏显示的一行：各可编辑列的值与暂停
    /// </summary>
    public class ChildEditValues
    {
        public Dictionary<string, string> Texts { get; } = new Dictionary<string, string>();

        public EPause Pause { get; set; }
    }

    /// <summary>
    /// 组下对象编辑栏的非界面部分：读一行，把一列的值（对象 B 类的 EditDefault）或暂停（EditPause）改到选中的各行
    /// </summary>
    public class ChildEditWork
    {
        private readonly Func<DBKey, long, object> mLoad;

        private readonly Func<TaskCommand, DBKey, List<long>, string, string, bool> mEditDefault;

        private readonly Func<TaskCommand, DBKey, List<long>, EPause, bool> mEditPause;

        /// <summary>
        /// 可编辑的列（表的列名）
        /// </summary>
        public List<string> Columns { get; }

        public bool HasPause
        {
            get { return this.mEditPause != null; }
        }

        /// <param name="aEditPause">没有暂停编辑的对象为 null</param>
        public ChildEditWork(List<string> aColumns, Func<DBKey, long, object> aLoad, Func<TaskCommand, DBKey, List<long>, string, string, bool> aEditDefault, Func<TaskCommand, DBKey, List<long>, EPause, bool> aEditPause)
        {
            this.Columns = aColumns;
            this.mLoad = aLoad;
            this.mEditDefault = aEditDefault;
            this.mEditPause = aEditPause;
        }

        /// <summary>
        /// 读一行：各列的值取模型中同名的属性
        /// </summary>
        public ChildEditValues Load(DBKey aKey, long aUUID)
        {
            object _Row = this.mLoad(aKey, aUUID);
            if (_Row == null)
            {
                return null;
            }
            ChildEditValues _Values = new ChildEditValues();
            foreach (string _Column in this.Columns)
            {
                System.Reflection.PropertyInfo _Property = _Row.GetType().GetProperty(_Column);
                _Values.Texts[_Column] = _Property == null ? string.Empty : Convert.ToString(_Property.GetValue(_Row));
            }
            System.Reflection.PropertyInfo _Pause = _Row.GetType().GetProperty(nameof(MGuides.Pause));
            _Values.Pause = _Pause == null ? EPause.enable : (EPause)_Pause.GetValue(_Row);
            return _Values;
        }

        public bool EditText(TaskCommand aComm, List<long> aSelected, string aColumn, string aText)
        {
            return this.mEditDefault(aComm, aComm.Key, aSelected, aText, aColumn);
        }

        public bool EditPause(TaskCommand aComm, List<long> aSelected, EPause aPause)
        {
            return this.mEditPause != null && this.mEditPause(aComm, aComm.Key, aSelected, aPause);
        }

        internal static object ByIndex<T>(DBKey aKey, long aUUID, Func<System.Data.Common.DbConnection, long, T> aRead)
        {
            return aRead(DalFactory.DBManager.DBConn.GetConn(aKey), aUUID);
        }

        internal static List<string> Numbered(string aFormat, int aCount)
        {
            return Enumerable.Range(1, aCount).Select(aIndex => string.Format(aFormat, aIndex)).ToList();
        }
    }

    public class GuidesEdit : ChildEdit
    {
    }

    public class GuidesEditHelper : ChildEditHelper
    {
        public GuidesEditHelper(GuidesEdit aControl)
            : base(aControl, new GuidesEditWork())
        {
        }
    }

    /// <summary>
    /// 蹊径的编辑：BGuides.EditDefault、EditPause（标题与第一组文字、链接）
    /// </summary>
    public class GuidesEditWork : ChildEditWork
    {
        public GuidesEditWork()
            : base(new List<string>() { JW_Guides.Title1, JW_Guides.Title2, JW_Guides.Title3 }.Concat(Numbered("Text1{0}", 10)).Concat(Numbered("Url1{0}", 10)).ToList(),
                  (aKey, aUUID) => ByIndex(aKey, aUUID, (aConn, aIndex) => BGuides.GetByIndex(aConn, aIndex)), BGuides.EditDefault, BGuides.EditPause)
        {
        }
    }

    public class ListsEdit : ChildEdit
    {
    }

    public class ListsEditHelper : ChildEditHelper
    {
        public ListsEditHelper(ListsEdit aControl)
            : base(aControl, new ListsEditWork())
        {
        }
    }

    /// <summary>
    /// 列表的编辑：BLists.EditDefault（列表没有暂停编辑；标题、描述、文字、链接 1-6）
    /// </summary>
    public class ListsEditWork : ChildEditWork
    {
        public ListsEditWork()
            : base(Numbered("Title{0}", 6).Concat(Numbered("Description{0}", 6)).Concat(Numbered("Text{0}", 6)).Concat(Numbered("Url{0}", 6)).ToList(), (aKey, aUUID) => ByIndex(aKey, aUUID, (aConn, aIndex) => BLists.GetByIndex(aConn, aIndex)), BLists.EditDefault, null)
        {
        }
    }

    public class ShortGuidesEdit : ChildEdit
    {
    }

    public class ShortGuidesEditHelper : ChildEditHelper
    {
        public ShortGuidesEditHelper(ShortGuidesEdit aControl)
            : base(aControl, new ShortGuidesEditWork())
        {
        }
    }

    /// <summary>
    /// 短蹊径的编辑：BShortGuides.EditColumn（标题 1-4 与各组的文字、链接：有备份列、上传所发的列）、EditPause
    /// </summary>
    public class ShortGuidesEditWork : ChildEditWork
    {
        public ShortGuidesEditWork()
            : base(Numbered("Title{0}", 4).Concat(Enumerable.Range(1, 4).SelectMany(aGroup => Numbered("Text" + aGroup + "{0}", 4).Concat(Numbered("Url" + aGroup + "{0}", 4)))).ToList(),
                  (aKey, aUUID) => ByIndex(aKey, aUUID, (aConn, aIndex) => BShortGuides.GetByIndex(aConn, aIndex)), BShortGuides.EditColumn, BShortGuides.EditPause)
        {
        }
    }

    public class MobileShortSublinksEdit : ChildEdit
    {
    }

    public class MobileShortSublinksEditHelper : ChildEditHelper
    {
        public MobileShortSublinksEditHelper(MobileShortSublinksEdit aControl)
            : base(aControl, new MobileShortSublinksEditWork())
        {
        }
    }

    /// <summary>
    /// 移动短子链的编辑：BMobileShortSublinks.EditDefault、EditPause（文字与链接 1-10）
    /// </summary>
    public class MobileShortSublinksEditWork : ChildEditWork
    {
        public MobileShortSublinksEditWork()
            : base(Numbered("Text{0}", 10).Concat(Numbered("Url{0}", 10)).ToList(), (aKey, aUUID) => BMobileShortSublinks.GetList(aKey, new List<long>() { aUUID }).FirstOrDefault(), BMobileShortSublinks.EditDefault, BMobileShortSublinks.EditPause)
        {
        }
    }

    public class PCShortSublinksEdit : ChildEdit
    {
    }

    public class PCShortSublinksEditHelper : ChildEditHelper
    {
        public PCShortSublinksEditHelper(PCShortSublinksEdit aControl)
            : base(aControl, new PCShortSublinksEditWork())
        {
        }
    }

    /// <summary>
    /// PC短子链的编辑：BPCShortSublinks.EditDefault、EditPause（文字与链接 1-10）
    /// </summary>
    public class PCShortSublinksEditWork : ChildEditWork
    {
        public PCShortSublinksEditWork()
            : base(Numbered("Text{0}", 10).Concat(Numbered("Url{0}", 10)).ToList(), (aKey, aUUID) => ActionPanel.PCShortSublinksActionWork.Rows(aKey, new List<long>() { aUUID }).FirstOrDefault(), BPCShortSublinks.EditDefault, BPCShortSublinks.EditPause)
        {
        }
    }
}
