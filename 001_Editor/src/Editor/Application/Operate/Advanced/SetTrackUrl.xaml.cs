/*
 * Runs a reusable modal popup where the user builds a tracking redirect URL for one data type, and
 * keeps up to six named parameter templates per type in a per-user INI file. A caller takes the
 * single instance from GetInstance and calls ToShowDialog, which loads the type's option lists and
 * templates before showing the window; afterwards it reads ReturnResult and mCondition. Choosing a
 * template rebuilds the system check boxes and the dynamic SetURlCondition rows. Every edit to the
 * URL box, a check box, a row or the append/replace choice regenerates the preview through
 * BasicsRefBuildURL. GetMConditionTemplate writes the current controls back into the selected
 * template object, which Save persists and OK hands back, and closing only hides the window so the
 * same instance and its state are reused.
 */
using Editor.Application.Logging;
using Editor.Application.Manager;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Pro.ExControls.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Pro.Common.FileHelper;
using System.IO;
using Pro.Common;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media;
using System.Collections.Specialized;

namespace Editor.Application.Operate.Advanced
{
    /// <summary>
    ///  追踪跳转URL设置
    /// </summary>
    public partial class SetTrackUrl : Pro.ExControls.Windows.PopupWindow
    {
        /// <summary>
        /// Single shared window returned by GetInstance; Closing and Cancel hide this instance
        /// instead of ending it, so the same controls and fields survive between calls.
        /// </summary>
        static SetTrackUrl _current;
        /// <summary>
        /// Data type the lists were last loaded for; ToShowDialog compares against it to skip
        /// reloading option sources, and GetTemplate and LoadSourceTemplate use it as the prefix of
        /// every INI section name.
        /// </summary>
        private EDataType _DataType;
        /// <summary>
        /// Option list handed to each new condition row; S_Source reassigns it between the keyword
        /// and idea lists, which only affects rows created after the reassignment.
        /// </summary>
        private ObservableCollection<CommonControlItem> _Source;

        /// <summary>
        /// Result of the last OK: the selected template object itself as filled by
        /// GetMConditionTemplate, the same instance that sits in the template combo box list.
        /// </summary>
        public MConditionTemplate mCondition = new MConditionTemplate();
        /// <summary>
        /// Reset to false at the start of each ToShowDialog and set to true only by OK, so Cancel
        /// or closing the window leaves it false.
        /// </summary>
        public bool ReturnResult = false;
        private StringBuilder _UrlBuilder = new StringBuilder();
        public SetTrackUrl()
        {
            // Created before InitializeComponent so that condition rows built before ToShowDialog
            // picks a real source still receive a non-null list.
            _Source = new ObservableCollection<CommonControlItem>();
            InitializeComponent();
            // Handlers are attached after InitializeComponent because the named controls exist
            // only once the XAML has been loaded.
            this.Closing += SetTrackUrl_Closing;
            this.Loaded += SetTrackUrl_Loaded;
            Button_Cancel.Click += Button_Cancel_Click;
            Button_OK.Click += Button_OK_Click;
            Button_SaveTemplate.Click += Button_SaveTemplate_Click;
            Button_Add.Click += Button_Add_Click;
            TextBox_UlrInputBox.TextChanged += TextBox_UlrInputBox_TextChanged;
            //初始化
            Init();
            // The system parameter boxes share one handler that only rebuilds the preview; ClickID
            // has its own handler with the same effect.
            CheckBox_KeywordID.Click += CheckBox_System_Click_1;
            CheckBox_Deviceid.Click += CheckBox_System_Click_1;
            CheckBox_IP.Click += CheckBox_System_Click_1;
            CheckBox_Timestamp.Click += CheckBox_System_Click_1;
            CheckBox_ClickID.Click += CheckBox_ClickID_Click;
            Label_ToolTip.MouseEnter += Label_ToolTip_MouseEnter;
        }

        /// <summary>
        /// 初始化URL跳转
        /// </summary>
        private void Init()
        {
            try
            {
                // Each target item displays its Text and yields its Coloums value, which
                // GetMConditionTemplate reads back as a List<string> into URLModel.Coloums.
                ComboBox_TarGet.SelectedValuePath = "Coloums";
                ComboBox_TarGet.DisplayMemberPath = "Text";
                ComboBox_TarGet.SelectedIndex = 0;
                // Both radio buttons share one handler, which checks which button is checked
                // rather than looking at the sender.
                RdButton_AppendURL.Click += RdButton_AppendURL_Click;
                RdButton_ReplaceURL.Click += RdButton_AppendURL_Click;
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("初始化URL跳转失败", ex);
            }
        }
        #region 布局设置
        /// <summary>
        /// 下拉绑定模板，设置控件数据
        /// </summary>
        private void AddCondition(MConditionTemplate a)
        {
            try
            {
                // Items with neither a name nor a spelling type are empty placeholders and get no
                // row; System items are also refused inside _SetURlCondition_Create because they
                // are shown as check boxes instead.
                foreach (MConditionItem mc in a.Conditionitems)
                {
                    if (mc.ParameterName == string.Empty && mc.ParameterType.SpellType == ETrackSpellType.None)
                    {
                        continue;
                    }
                    _SetURlCondition_Create(mc);
                }
                // Guarantees at least one row, so a template holding only system items or only
                // blanks still shows an editable row.
                if (Panel_Condition.Children.Count < 1)
                {
                    _SetURlCondition_Create();
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("设置控件数据失败", ex);
            }
        }
        /// <summary>
        /// 设置控件界面数据
        /// </summary>
        /// <param name="a"></param>
        private void SetWrapPanelIchecked(MConditionTemplate a)
        {
            try
            {
                // Old rows are dropped first so AddCondition rebuilds the panel from this template
                // alone rather than adding to the rows of the previous one.
                Panel_Condition.Children.Clear();
                Tglbtn_TransCode.IsChecked = a.IsTransCode;
                AddCondition(a);
                // Every box is unchecked and then checked again only when the template holds a
                // System item whose ParameterName equals the box's Tag, so boxes absent from the
                // template end up cleared.
                foreach (var item in WrapPanel_System.Children)
                {
                    if (item.GetType() == typeof(CheckBox))
                    {
                        CheckBox ck = item as CheckBox;
                        if (ck == null) return;
                        ck.IsChecked = false;
                        foreach (MConditionItem mc in a.Conditionitems)
                        {
                            if (mc.ParameterType.SpellType == ETrackSpellType.System && ck.Tag.ToString() == mc.ParameterName)
                            {
                                ck.IsChecked = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("设置控件界面数据", ex);
            }
        }
        /// <summary>
        /// 添加跟踪条件动态面板 a为参数对象
        /// </summary>
        /// <param name="a"></param>
        private void _SetURlCondition_Create(MConditionItem a = null)
        {
            try
            {
                // System items belong to the check boxes, so they never become rows.
                if (a != null && a.ParameterType.SpellType == ETrackSpellType.System)
                {
                    return;
                }
                // Caps the panel at ten rows: with ten present nothing is added, and once the
                // tenth is added the Add button is hidden.
                if (Panel_Condition.Children.Count > 9)
                {
                    return;
                }
                SetURlCondition netc = new SetURlCondition();
                netc.ConditionSource(_Source);
                // Wires the row back to this window: ReCondition removes or blanks it,
                // Text_PN_Changed refreshes the preview, and ComboBox_Describe_Changed toggles its
                // custom value box.
                netc.ReCondition = s_equests;
                netc.Text_PN_Changed = BasicsBuildURL;
                if (a != null)
                {
                    // Fills the row from the stored item when rebuilding from a template; blank
                    // rows from the Add button skip this.
                    netc.SetConditionValue(a);
                }
                netc.ComboBox_Describe_Changed = ABC;
                Panel_Condition.Children.Add(netc);
                if (Panel_Condition.Children.Count > 9)
                {
                    Button_Add.Visibility = Visibility.Hidden;
                }
                else
                {
                    Button_Add.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("添加跟踪条件动态面板", ex);
            }
        }
        /// <summary>
        /// 删除控件s_equests
        /// </summary>
        /// <param name="a"></param>
        private void s_equests(object a)
        {
            SetURlCondition setURlCondition = a as SetURlCondition;
            if (setURlCondition == null) return;
            // The last remaining row is blanked rather than removed, so the panel always keeps one
            // row to type into.
            if (Panel_Condition.Children.Count == 1)
            {
                setURlCondition.Text_ParameterName.Clear();
                setURlCondition.ComboBox_Describe.SelectedIndex = -1;
                setURlCondition.Text_Custom.Visibility = Visibility.Hidden;
                setURlCondition.Text_Custom.Clear();
                return;
            }
            Panel_Condition.Children.Remove(setURlCondition);

        }
        private void DockPanel_MouseEnter(object a)
        {
            try
            {
                DockPanel dockPanel = a as DockPanel;
                if (dockPanel == null) return;
                dockPanel.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(245, 245, 245));

            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("", ex);
            }

        }
        /// <summary>
        /// 选择项改变
        /// </summary>
        /// <param name="a"></param>
        private void ABC(object a)
        {
            try
            {
                SetURlCondition ethcUctrlTarCon = a as SetURlCondition;
                if (ethcUctrlTarCon == null) return;
                // Only a Custom spelling type takes a literal value, so the custom text box is
                // shown for it and hidden for every other type.
                if (((MConditionType)ethcUctrlTarCon.ComboBox_Describe.SelectedValue).SpellType == ETrackSpellType.Custom)
                {
                    ethcUctrlTarCon.Text_Custom.Visibility = Visibility.Visible;
                }
                else
                {
                    ethcUctrlTarCon.Text_Custom.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("", ex);
            }
        }
        #endregion
        /// <summary>
        /// 添加后续  重定向URL字符串
        /// </summary>
        /// <returns></returns>
        private string AddStr()
        {
            try
            {
                if (new StringBuilder(TextBox_UlrInputBox.Text).ToString() == string.Empty)
                {
                    return null;
                }
                foreach (object c in Panel_Condition.Children)
                {
                    if (c.GetType() == typeof(SetURlCondition))
                    {
                    }
                }
                return null;


            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("添加跳转URL字符串", ex);
                return null;
            }
        }
        /// <summary>
        /// 重定向URL字符串
        /// </summary>
        private void BasicsBuildURL()
        {
            // Wrapper handed to every row as its Text_PN_Changed callback, so editing a row's name
            // regenerates the preview.
            try
            {
                BasicsRefBuildURL();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("初始化跳转URL字符串", ex);
            }
        }
        /// <summary>
        /// 重定向URL字符串
        /// </summary>
        private void BasicsRefBuildURL()
        {
            try
            {
                StringBuilder str = new StringBuilder(TextBox_UlrInputBox.Text);
                // Append mode puts an '&' after the existing text before the prefix and separator
                // checks below run.
                if (RdButton_AppendURL.IsChecked == true)
                {
                    str.Append("&");
                }
                Regex reg1 = new Regex(@"^http://");//判断是否以http开头
                if (!reg1.IsMatch(str.ToString()))
                {
                    str.Insert(0, "http://");
                }
                // The first separator is '?' when the text has no query yet, otherwise '&' to
                // extend the existing query string.
                if (!str.ToString().Contains("?"))
                {
                    str.Append("?");
                }
                else
                {
                    str.Append("&");
                }
                // v counts items handled so far and decides whether an '&' goes before the next
                // name=value pair.
                int v = 0;
                foreach (var item in WrapPanel_System.Children)
                {
                    if (item.GetType() == typeof(CheckBox))
                    {
                        CheckBox ck = item as CheckBox;
                        if (ck.IsChecked == true)
                        {
                            if (v != 0)
                            {
                                str.Append("&");
                            }
                            // System parameters are written as Tag={Tag}, a placeholder form
                            // rather than a literal value.
                            str.Append(ck.Tag);
                            str.Append("=");
                            str.Append("{" + ck.Tag + "}");
                            v++;
                        }
                    }
                }
                foreach (object c in Panel_Condition.Children)
                {
                    if (c.GetType() == typeof(SetURlCondition))
                    {
                        SetURlCondition un = c as SetURlCondition;

                        // Rows with an empty name add nothing to the text, yet v below is still
                        // raised for them.
                        if (un.Text_ParameterName.Text != string.Empty)
                        {
                            if (v != 0)
                            {
                                str.Append("&");
                            }
                            str.Append(un.Text_ParameterName.Text);
                            str.Append("=");
                            var type = un.ComboBox_Describe.SelectedValue as MConditionType;
                            // With no type selected the row leaves "name=" in the preview and
                            // skips the v increment.
                            if (type == null) continue;
                            if (type.SpellType == ETrackSpellType.Custom)
                            {
                                // Only Custom rows get a literal value after '='; rows of other
                                // types leave the value empty in the preview.
                                str.Append(un.Text_Custom.Text);
                            }
                        }

                    }
                    v++;
                }
                TextBlock_Preview.Text = str.ToString();

            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("重定向URL字符串", ex);
                // On any failure the preview is emptied instead of showing a partial URL.
                TextBlock_Preview.Text = string.Empty;
            }
        }
        /// <summary>
        /// 访问跳转URL返回
        /// </summary>
        /// <param name="sender"></param>
        private void SetTarURL(string sender)
        {
            base.Dispatcher.BeginInvoke(new Action(() =>
            {
                TextBlock_Preview.Text = sender;
            }), new object[0]);
        }
        /// <summary>
        /// 根据类型访问对应的URL转换模板
        /// </summary>
        /// <param name="type">数据类型</param>
        public void ToShowDialog(EDataType type)
        {
            try
            {
                // Cleared first so a caller reading it after the dialog sees true only if OK was
                // pressed during this showing.
                ReturnResult = false;
                // Option sources and the target list are reloaded only when the type changes;
                // showing again for the same type keeps them, while templates are always reread
                // below.
                if (_DataType != type)
                {
                    _DataType = type;
                    S_Source(_DataType);
                    CommSecv(_DataType);
                }
                LoadSourceTemplate();
                // The window is shown modally through its own dispatcher, which runs ShowDialog on
                // the thread that owns the window.
                base.Dispatcher.Invoke(new Action(() => { this.ShowDialog(); }), new object[0]);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("设置团队追踪", ex);
            }
        }
        /// <summary>
        /// 配置不同数据类型附加URL
        /// </summary>
        /// <param name="a"></param>
        private void CommSecv(EDataType a)
        {
            // Runs through InvokeHelper at Normal priority so the control updates happen on the
            // window's dispatcher.
            InvokeHelper.Invoke(this, () =>
            {
                // A type without a case keeps whatever target list was bound before.
                switch (a)
                {
                    case EDataType.Idea: { ComboBox_TarGet.ItemsSource = CommonDataSource.IdeaURLTrackSource; break; }
                    case EDataType.Keyword: { ComboBox_TarGet.ItemsSource = CommonDataSource.KeywordURLTrackSource; break; }
                    case EDataType.Sublink: { ComboBox_TarGet.ItemsSource = CommonDataSource.SublinkURLTrackSource; break; }
                    case EDataType.Windows: { ComboBox_TarGet.ItemsSource = CommonDataSource.WindowsURLTrackSource; break; }
                    case EDataType.Guides: { ComboBox_TarGet.ItemsSource = CommonDataSource.GuidesURLTrackSource; break; }
                    case EDataType.Lists: { ComboBox_TarGet.ItemsSource = CommonDataSource.ListsURLTrackSource; break; }
                    case EDataType.Links: { ComboBox_TarGet.ItemsSource = CommonDataSource.LinksURLTrackSource; break; }
                    case EDataType.PCShortSublinks: { ComboBox_TarGet.ItemsSource = CommonDataSource.PCShortSublinksURLTrackSource; break; }//PC短链 
                    case EDataType.MobileShortSublinks: { ComboBox_TarGet.ItemsSource = CommonDataSource.MobileShortSublinksURLTrackSource; break; }//移动短链
                    case EDataType.ShortGuides: { ComboBox_TarGet.ItemsSource = CommonDataSource.ShortGuidesURLTrackSource; break; }//短链定投
                }
                // Keyword shows the keyword ID box and hides the creative box; every other type
                // does the reverse, so exactly one of the two is visible.
                if (a == EDataType.Keyword)//关键词显示推广关键词
                {
                    CheckBox_KeywordID.Visibility = Visibility.Visible;
                    CheckBox_Creative.Visibility = Visibility.Collapsed;
                }
                if (a != EDataType.Keyword)//非关键词显示创意对应的项
                {
                    CheckBox_KeywordID.Visibility = Visibility.Collapsed;
                    CheckBox_Creative.Visibility = Visibility.Visible;
                }
                ComboBox_TarGet.SelectedIndex = 0;//按不同间距设置好不同的下拉并且选中
            }, DispatcherPriority.Normal);
        }
        /// <summary>
        /// 按不同类型显示对应下拉筛选
        /// </summary>
        /// <param name="a"></param>
        private void S_Source(EDataType a)
        {
            try
            {
                if (a == EDataType.Keyword)//关键词设置
                {
                    // Rows created from now on offer keyword options for Keyword and idea options
                    // for every other type.
                    _Source = CommonDataSource.TrackURLKeyWordSource;
                }
                else
                {
                    _Source = CommonDataSource.TrackURLIdeaSource;
                }
                // A blank row is added with the new source; a later template selection clears the
                // panel and rebuilds it from the template.
                _SetURlCondition_Create();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("按不同类型显示对应下拉筛选失败", ex);
            }
        }
        private MConditionTemplate GetMConditionTemplate()
        {
            try
            {
                // The selected template object is edited in place: its URL and items are cleared
                // and refilled from the controls, so the combo box list holds the edited values
                // too. With no selection the dereference throws, the catch returns null, and both
                // callers stop on null.
                MConditionTemplate template = Combobox_Template.SelectedItem as MConditionTemplate;
                template.TargetURL.Clear();
                template.Conditionitems.Clear();
                // Replace maps to EURLEditOpt.URL and append to EURLEditOpt.Append.
                template.URLModel.URLOpt = RdButton_ReplaceURL.IsChecked == true ? EURLEditOpt.URL : EURLEditOpt.Append;
                template.URLModel.Coloums = ComboBox_TarGet.SelectedValue as List<string>;
                template.TargetURL.Append(TextBox_UlrInputBox.Text);
                template.IsTransCode = Tglbtn_TransCode.IsChecked.Value;
                // Each checked system box becomes an item whose name and value are both its Tag,
                // with spelling type System, and sets SystemCheck; unchecked boxes add nothing.
                foreach (var item in WrapPanel_System.Children)
                {
                    if (item.GetType() == typeof(CheckBox))
                    {
                        CheckBox ck = item as CheckBox;
                        if (ck.IsChecked == true)
                        {
                            MConditionItem aa = new MConditionItem();
                            aa.ParameterName = ck.Tag.ToString();
                            aa.ParameterValue = ck.Tag.ToString();
                            aa.ParameterType.SpellType = ETrackSpellType.System;
                            template.Conditionitems.Add(aa);
                            template.SystemCheck = true;
                        }
                    }
                }
                // A row is kept only when complete: a selected type other than None, a non-empty
                // name and, for Custom, a non-empty value. Example: a row named src with type
                // Custom and an empty value is dropped.
                foreach (object c in Panel_Condition.Children)
                {
                    if (c.GetType() == typeof(SetURlCondition))
                    {
                        SetURlCondition con = (c as SetURlCondition);
                        var conditions = new MConditionItem();
                        conditions.ParameterName = con.Text_ParameterName.Text;
                        conditions.ParameterType = (MConditionType)con.ComboBox_Describe.SelectedValue;
                        if (conditions.ParameterType != null && conditions.ParameterType.SpellType == ETrackSpellType.Custom)
                        {
                            conditions.ParameterValue = con.Text_Custom.Text;
                        }
                        if (conditions.ParameterType == null || conditions.ParameterName == string.Empty || conditions.ParameterType.SpellType == ETrackSpellType.None)
                        {
                            continue;
                        }
                        if (conditions.ParameterType.SpellType == ETrackSpellType.Custom && (conditions.ParameterValue == string.Empty || string.IsNullOrEmpty(conditions.ParameterValue)))
                        {
                            continue;
                        }
                        template.Conditionitems.Add(conditions);
                    }
                }
                return template;
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("获取redirect模板", ex);
                return null;
            }
        }
        /// <summary>
        /// 加载跳转模板
        /// </summary>
        private void LoadSourceTemplate()
        {
            try
            {
                #region 绑定下拉、设置条件、刷新URL
                // An empty result, for example on first use before the INI file exists, leads to a
                // default set being created and written below.
                List<MConditionTemplate> templates = new List<MConditionTemplate>();
                templates = GetTemplate(_DataType);
                if (templates.Count < 1)
                {
                    // Defaults are one manual preview template plus five key templates, all with
                    // transcoding on. For Keyword the sections are "Keyword" followed by the
                    // ManualPreview text, and "Keyword" followed by the KeyTemplate text and 1 to
                    // 5, while the names carry no type prefix.
                    MConditionTemplate everyMc = new MConditionTemplate();
                    everyMc.TanplateName = Properties.Resources.ManualPreview;
                    everyMc.Section = _DataType.ToString() + Properties.Resources.ManualPreview;
                    everyMc.IsTransCode = true;
                    templates.Add(everyMc);
                    // i is raised inside the initializer, so names and sections both run 1 to 5,
                    // and each key template gets one new empty MConditionItem.
                    for (int i = 0; i < 5;)
                    {
                        MConditionTemplate item = new MConditionTemplate() { TanplateName = Properties.Resources.KeyTemplate + (++i), Section = _DataType.ToString() + Properties.Resources.KeyTemplate + i, IsTransCode = true };
                        templates.Add(item);
                        MConditionItem useItem = new MConditionItem();
                        item.Conditionitems.Add(useItem);
                    }
                    // Written straight to the INI file so the next GetTemplate finds them.
                    ChickTemplate(templates);
                    Combobox_Template.SelectedIndex = 0;
                }
                // Binding a new list and setting index 0 applies the first template; once Loaded
                // has subscribed, this selection change runs template_SelectChanged to rebuild the
                // controls.
                Combobox_Template.DisplayMemberPath = "TanplateName";
                Combobox_Template.ItemsSource = templates;
                Combobox_Template.SelectedIndex = 0;
                #endregion
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("加载跳转模板错误", ex);
            }
        }


        #region 事件

        private void Label_ToolTip_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                // Closing and reopening the popup makes it show again each time the pointer enters
                // the label, even if it was left open.
                if (ToolTipPopup.IsOpen)
                {
                    ToolTipPopup.IsOpen = false;
                }
                ToolTipPopup.IsOpen = true;
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("显示URL替换符号", ex);
            }
        }
        /// <summary>
        /// 下拉选择显示模板控件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void template_SelectChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {

                MConditionTemplate template = Combobox_Template.SelectedValue as MConditionTemplate;
                if (template == null) return;
                // The manual preview template cannot be saved, so its Save button is hidden; every
                // other template can be overwritten.
                if (template.TanplateName == Properties.Resources.ManualPreview)
                {
                    Button_SaveTemplate.Visibility = Visibility.Hidden;
                }
                else
                {
                    Button_SaveTemplate.Visibility = Visibility.Visible;
                }
                // Controls are rebuilt first so the preview below reads the new template's check
                // boxes and rows.
                SetWrapPanelIchecked(template);
                //组合URL符号
                BasicsRefBuildURL();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("显示模板控件", ex);
            }
        }
        /// <summary>
        /// 保存模板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_SaveTemplate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Saves only the selected template, into its own section, overwriting what the INI
                // held for it.
                MConditionTemplate condition = GetMConditionTemplate();
                if (condition == null)
                {
                    return;
                }
                if (ChickTemplate(new List<MConditionTemplate>() { condition }))
                {
                    MessageDialog.Show(Properties.Resources.SaveSuccess, Properties.Resources.Message, MessageBoxButton.OK);
                }
                else
                {
                    MessageDialog.Show(Properties.Resources.SaveFailed, Properties.Resources.Message, MessageBoxButton.OK);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("点击保存模板错误", ex);
            }
        }
        /// <summary>
        /// 添加追踪条件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Add_Click(object sender, RoutedEventArgs e)
        {
            // Adds a blank row, subject to the ten-row cap.
            _SetURlCondition_Create();
        }
        /// <summary>
        /// 控件加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetTrackUrl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Transcoding starts on; applying the template below overrides it with the
                // template's own value.
                Tglbtn_TransCode.IsChecked = true;
                // The selection handler is attached here, after ToShowDialog has already bound and
                // selected the templates, so setting index 0 raises no change and the first
                // template is applied directly below instead.
                Combobox_Template.SelectionChanged += template_SelectChanged;
                Combobox_Template.SelectedIndex = 0;
                // Save starts hidden; template_SelectChanged shows it when a non-preview template
                // is chosen later.
                Button_SaveTemplate.Visibility = Visibility.Hidden;
                MConditionTemplate template = Combobox_Template.SelectedValue as MConditionTemplate;
                if (template == null) return;
                SetWrapPanelIchecked(template);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("控件加载错误", ex);
            }
        }

        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetTrackUrl_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Clearing the URL box raises TextChanged and rebuilds a preview, so the preview
                // is cleared after it.
                TextBox_UlrInputBox.Text = string.Empty;
                TextBlock_Preview.Text = string.Empty;
                // Cancelling the close keeps the window alive for reuse through GetInstance; it is
                // hidden instead.
                e.Cancel = true;
                _current.Hide();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("关闭窗口错误", ex);
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same clearing order as Closing; ReturnResult stays false and mCondition keeps
                // whatever it held before.
                TextBox_UlrInputBox.Text = string.Empty;
                TextBlock_Preview.Text = string.Empty;
                _current.Hide();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("取消", ex);
            }
        }

        /// <summary>
        /// 确定按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //交互验证
                if (!CheckManager.Permission_SetUrlTrack(null, true))
                {
                    // A denied permission leaves the window open and ReturnResult false.
                    return;
                }
                MConditionTemplate condition = GetMConditionTemplate();
                if (condition == null)
                {
                    return;
                }
                // The caller receives the same object that sits in the template list, so later
                // edits through GetMConditionTemplate change it too.
                mCondition = condition;
                ReturnResult = true;
                // Hide rather than Close keeps the instance for reuse; the caller reads
                // ReturnResult and mCondition afterwards.
                this.Hide();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("点击确认", ex);
            }
        }

        private void TextBox_UlrInputBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Every keystroke regenerates the full preview.
                BasicsRefBuildURL();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("URL文本输入完成", ex);
            }
        }

        private void CheckBox_System_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!(sender is CheckBox)) { return; }
                BasicsRefBuildURL();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("刷新追踪URL", ex);
            }
        }
        private void CheckBox_ClickID_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!(sender is CheckBox)) { return; }
                BasicsRefBuildURL();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("刷新追踪URL", ex);
            }
        }
        /// <summary>
        /// 替换和后续URL
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RdButton_AppendURL_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Append mode locks the URL box and keeps its text; replace mode clears and
                // unlocks it for a new address, and the preview is rebuilt either way.
                if (RdButton_AppendURL.IsChecked == true)
                {
                    TextBox_UlrInputBox.IsEnabled = false;
                }
                else
                {
                    TextBox_UlrInputBox.Text = string.Empty;
                    TextBox_UlrInputBox.IsEnabled = true;
                }
                BasicsRefBuildURL();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("替换和后续URL", ex);
            }
        }

        #endregion

        #region 提供对ini文档的操作
        /// <summary>
        /// 保存indoc模板
        /// </summary>
        /// <param name="templates"></param>
        /// <returns></returns>
        private bool ChickTemplate(List<MConditionTemplate> templates)
        {
            try
            {
                // Returns false without writing when the path is empty; each template goes to the
                // section named by its Section value.
                string ss = string.Empty;
                ss = GetIniFile();
                if (ss == string.Empty) { return false; }
                IniFileHelper iniFileHelper = new IniFileHelper(ss);
                foreach (MConditionTemplate r in templates)
                {
                    // Only these four keys are written, with Conditionitems stored as JSON text
                    // from MyJson; the URL mode and target columns set by GetMConditionTemplate
                    // are not stored here.
                    iniFileHelper.WriteString(r.Section, "TanplateName", r.TanplateName);
                    iniFileHelper.WriteString(r.Section, "Conditionitems", MyJson.SerializeObject(r.Conditionitems));
                    iniFileHelper.WriteString(r.Section, "IsTransCode", r.IsTransCode.ToString());
                    iniFileHelper.WriteString(r.Section, "TargetURL", r.TargetURL.ToString());
                }
                return true;
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("保存indoc模板", ex);
                return false;
            }
        }

        /// <summary>
        /// 读取BBSM模板
        /// </summary>
        /// <returns></returns>
        List<MConditionTemplate> GetTemplate(EDataType a)
        {
            try
            {
                // Reads up to six sections in fixed order, the manual preview section first and
                // then key templates 1 to 5, all named from _DataType.
                List<MConditionTemplate> templates = new List<MConditionTemplate>();
                string ss = string.Empty;
                ss = GetIniFile();
                if (ss == string.Empty) { return null; }
                // A missing file yields an empty list, which LoadSourceTemplate answers by
                // creating defaults.
                if (File.Exists(ss))
                {
                    var iniFileHelper = new IniFileHelper(ss);
                    StringCollection sections = new StringCollection();
                    sections.Add(_DataType.ToString() + Properties.Resources.ManualPreview);
                    for (int j = 0; j < 5;)
                    {
                        sections.Add(_DataType.ToString() + Properties.Resources.KeyTemplate + (++j));
                    }
                    if (sections.Count > 0)
                    {
                        foreach (var section in sections)
                        {
                            MConditionTemplate sj = new MConditionTemplate();
                            sj.Section = section;
                            var values = iniFileHelper.ReadString(section, "Conditionitems", string.Empty);
                            sj.Conditionitems = MyJson.Deserialize<List<MConditionItem>>(values);
                            // A missing IsTransCode key reads as true.
                            sj.IsTransCode = iniFileHelper.ReadBool(section, "IsTransCode", true);
                            sj.TanplateName = iniFileHelper.ReadString(section, "TanplateName", string.Empty);
                            // Reading stops at the first section without a name and returns only
                            // the templates read before it. Example: if key template 3 has no
                            // name, only the manual preview and templates 1 and 2 come back.
                            if (sj.TanplateName == string.Empty) return templates;
                            sj.TargetURL.Append(iniFileHelper.ReadString(section, "TargetURL", string.Empty));
                            templates.Add(sj);
                        }
                    }
                }
                return templates;
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("读取bbsm模板", ex);
                return null;
            }
        }
        #endregion
        #region 窗体方法
        /// <summary>
        /// 窗体实例化
        /// </summary>
        /// <returns></returns>
        public static SetTrackUrl GetInstance()
        {
            try
            {
                // Lazily creates one window on the first call and returns that same window
                // afterwards, owned by and centred on the main window.
                if (_current != null) return _current;
                _current = new SetTrackUrl();
                _current.Owner = System.Windows.Application.Current.MainWindow;
                _current.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                return _current;
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("窗体实例化", ex);
                return null;
            }
        }
        /// <summary>
        /// 获取数据缓存文件路径 及数据位置
        /// </summary>
        /// <returns></returns>
        private string GetIniFile()
        {
            try
            {
                // The path is BaseDirectory\Msg, then the user index folder when DBKey.UserIndex
                // is set, then UrlTrack\UrlTrack.ini, so each user index gets a separate file. The
                // folder is created if missing so INI writes can succeed, and null is returned on
                // failure.
                string text = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Msg");
                text = System.IO.Path.Combine(text, "");
                if (!string.IsNullOrEmpty(DBKey.UserIndex))
                {
                    text = Path.Combine(text, DBKey.UserIndex);
                }
                text = Path.Combine(text, "UrlTrack");
                if (!System.IO.Directory.Exists(text)) { Directory.CreateDirectory(text); }
                text = Path.Combine(text, "UrlTrack.ini");
                return text;
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("文件路径出错", ex);
                return null;
            }
        }
        #endregion
    }
}
