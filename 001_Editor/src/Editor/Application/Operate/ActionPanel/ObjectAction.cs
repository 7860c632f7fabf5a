using Editor.Application.Logging;
using Editor.Application.Manager;
using Editor.Application.Online.Upload;
using Editor.Application.Operate.Advanced;
using Editor.BLL.ImportExport.Export;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Pro.Common;
using Pro.ExControls.Windows;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Editor.Application.Operate.ActionPanel
{
    /// <summary>
    /// 各对象页的操作栏：复制、剪切、粘贴、删除、删除后重新添加、还原、上传、导出（文字同表格右键菜单）
    /// </summary>
    public class ObjectAction : UserControl
    {
        public Button Button_Copy { get; } = NewButton("复制");

        public Button Button_Cut { get; } = NewButton("剪切");

        public Button Button_Paste { get; } = NewButton("粘贴");

        public Button Button_Delete { get; } = NewButton("删除");

        public Button Button_DeleteReAdd { get; } = NewButton("删除后重新添加");

        public Button Button_Restore { get; } = NewButton("还原");

        public Button Button_Upload { get; } = NewButton("上传");

        public Button Button_Export { get; } = NewButton("导出");

        public Button Button_TrackUrl { get; } = NewButton("追踪URL");

        public ObjectAction()
        {
            StackPanel _Panel = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 4, 0, 4) };
            foreach (Button _Button in new Button[] { this.Button_Copy, this.Button_Cut, this.Button_Paste, this.Button_Delete, this.Button_DeleteReAdd, this.Button_Restore, this.Button_Upload, this.Button_Export, this.Button_TrackUrl })
            {
                _Panel.Children.Add(_Button);
            }
            this.Content = _Panel;
        }

        private static Button NewButton(string aText)
        {
            return new Button() { Content = aText, Padding = new Thickness(8, 2, 8, 2), Margin = new Thickness(0, 0, 4, 0) };
        }
    }

    /// <summary>
    /// 操作栏的处理：取当前账户与选中行，在后台交给 <see cref="ObjectActionWork"/>，完成后各页重新显示
    /// </summary>
    public class ObjectActionHelper
    {
        private readonly ObjectAction mControl;

        private readonly ObjectActionWork mWork;

        /// <summary>
        /// 选中行的 UUID
        /// </summary>
        public Func<List<long>> GetSelectedUuid { get; set; }

        /// <summary>
        /// 表格中全部行的 UUID
        /// </summary>
        public Func<List<long>> GetAllUuid { get; set; }

        /// <summary>
        /// 当前显示的账户
        /// </summary>
        public Func<DBKey> GetKey { get; set; }

        public ObjectActionHelper(ObjectAction aControl, ObjectActionWork aWork)
        {
            this.mControl = aControl;
            this.mWork = aWork;
            this.mControl.Button_Copy.Click += (a, e) => this.DirectCopy();
            this.mControl.Button_Cut.Click += (a, e) => this.DirectCut();
            this.mControl.Button_Paste.Click += (a, e) => this.DirectPaste();
            this.mControl.Button_Delete.Click += (a, e) => this.DirectDelete();
            this.mControl.Button_DeleteReAdd.Click += (a, e) => this.DirectDeleteReAdd();
            this.mControl.Button_Restore.Click += (a, e) => this.Restore();
            this.mControl.Button_Upload.Click += (a, e) => this.DirectUpload(false);
            this.mControl.Button_Export.Click += (a, e) => this.DirectExport();
            this.mControl.Button_TrackUrl.Visibility = aWork.TrackURL == null ? Visibility.Collapsed : Visibility.Visible;
            this.mControl.Button_TrackUrl.Click += (a, e) => this.DirectTrackUrl();
        }

        public void DirectCopy()
        {
            this.mWork.Copy(this.Selected(), CopyCutPasteType.Copy);
        }

        public void DirectCut()
        {
            this.mWork.Copy(this.Selected(), CopyCutPasteType.Cut);
        }

        public void DirectPaste()
        {
            this.Run(this.mWork.Paste);
        }

        public void DirectAdd()
        {
            this.Run(this.mWork.Add);
        }

        public void DirectDelete()
        {
            this.Run(this.mWork.Delete);
        }

        public void DirectDeleteReAdd()
        {
            this.Run(this.mWork.DeleteReAdd);
        }

        public void Restore()
        {
            this.Run(this.mWork.Restore);
        }

        /// <summary>
        /// 上传：选中行（aAll 为表格中全部行）连同账户交上传窗口，先做上传检查（UploadCheck）
        /// </summary>
        public void DirectUpload(bool aAll)
        {
            DBKey _Key = this.GetKey == null ? null : this.GetKey();
            if (_Key == null)
            {
                return;
            }
            List<long> _Uuids = aAll ? (this.GetAllUuid == null ? null : this.GetAllUuid()) : this.Selected();
            UploadCheckWindow.ShowCheck(_Key, UploadCheckWork.ToSelectResult(this.mWork.DataType, _Uuids), Window.GetWindow(this.mControl));
        }

        /// <summary>
        /// 导出：选中的行（基本结构的列）在后台经该对象的 ExportClipboard（PlanExportClipboard、GroupExportClipboard、……）放入剪贴板
        /// </summary>
        public void DirectExport()
        {
            DBKey _Key = this.GetKey == null ? null : this.GetKey();
            if (_Key == null)
            {
                return;
            }
            List<long> _Selected = this.Selected();
            EDataType _DataType = this.mWork.DataType;
            Editor.Domain.Common.Export.ExportSelectModel _Data = new Editor.Domain.Common.Export.ExportSelectModel() { ExportType = EExportSelectType.Basic };
            Task.Run(() =>
            {
                bool _Result = false;
                try
                {
                    TaskCommand _Task = new TaskCommand() { Key = _Key };
                    switch (_DataType)
                    {
                        case EDataType.Plan: _Result = new PlanExportClipboard(_Task, _Key, _Selected, _Data).ExportToClipboard(); break;
                        case EDataType.Group: _Result = new GroupExportClipboard(_Task, _Key, _Selected, _Data).ExportToClipboard(); break;
                        case EDataType.Keyword: _Result = new KeywordExportClipboard(_Task, _Key, _Selected, _Data).ExportToClipboard(); break;
                        case EDataType.Idea: _Result = new IdeaExportClipboard(_Task, _Key, _Selected, _Data).ExportToClipboard(); break;
                        case EDataType.Sublink: _Result = new SublinkExportClipboard(_Task, _Key, _Selected, _Data).ExportToClipboard(); break;
                        case EDataType.Phone: _Result = new PhoneExportClipboard(_Task, _Key, _Selected, _Data).ExportToClipboard(); break;
                        case EDataType.Windows: _Result = new WindowsExportClipboard(_Task, _Key, _Selected, _Data).ExportToClipboard(); break;
                        case EDataType.Links: _Result = new LinksExportClipboard(_Task, _Key, _Selected, _Data).ExportToClipboard(); break;
                        case EDataType.Guides: _Result = new GuidesExportClipboard(_Task, _Key, _Selected, _Data).ExportToClipboard(); break;
                        case EDataType.Lists: _Result = new ListsExportClipboard(_Task, _Key, _Selected, _Data).ExportToClipboard(); break;
                        case EDataType.ShortGuides: _Result = new ShortGuidesExportClipboard(_Task, _Key, _Selected, _Data).ExportToClipboard(); break;
                        case EDataType.MobileShortSublinks: _Result = new MobileShortSublinksExportClipboard(_Task, _Key, _Selected, _Data).ExportToClipboard(); break;
                        case EDataType.PCShortSublinks: _Result = new PCShortSublinksExportClipboard(_Task, _Key, _Selected, _Data).ExportToClipboard(); break;
                    }
                }
                catch (Exception ex)
                {
                    EditorLogger.Logger.Print.Error(ex);
                }
                if (!_Result)
                {
                    MessageDialog.Show(Properties.Resources.ExportFailed, Properties.Resources.Message, MessageBoxButton.OK);
                }
            });
        }

        /// <summary>
        /// 追踪URL：为该对象打开追踪URL窗口（SetTrackUrl），确定后在后台用窗口的模板对选中行做对象 B 类的 TrackURL
        /// </summary>
        public void DirectTrackUrl()
        {
            if (this.mWork.TrackURL == null || this.Selected().Count == 0)
            {
                return;
            }
            SetTrackUrl _Window = SetTrackUrl.GetInstance();
            if (_Window == null)
            {
                return;
            }
            _Window.ToShowDialog(this.mWork.DataType);
            if (_Window.ReturnResult)
            {
                MConditionTemplate _Template = _Window.mCondition;
                this.Run((aComm, aSelected) => this.mWork.RunTrackURL(aComm, aSelected, _Template));
            }
        }

        private List<long> Selected()
        {
            return this.GetSelectedUuid == null ? new List<long>() : this.GetSelectedUuid() ?? new List<long>();
        }

        private void Run(Func<TaskCommand, List<long>, bool> aWork)
        {
            DBKey _Key = this.GetKey == null ? null : this.GetKey();
            if (_Key != null)
            {
                RunAndRedisplay(this.mControl, _Key, this.Selected(), aWork);
            }
        }

        /// <summary>
        /// 在后台对选中行做 aWork（操作栏与编辑栏共用），期间停用控件，完成后各页重新显示该账户；失败或被拒时提示保存失败
        /// </summary>
        internal static void RunAndRedisplay(UIElement aControl, DBKey aKey, List<long> aSelected, Func<TaskCommand, List<long>, bool> aWork)
        {
            aControl.IsEnabled = false;
            Task.Run(() =>
            {
                bool _Result = false;
                try
                {
                    _Result = aWork(new TaskCommand() { Key = aKey }, aSelected);
                    MainManager.ToDisplayCenter(aKey);
                }
                catch (Exception ex)
                {
                    EditorLogger.Logger.Print.Error(ex);
                }
                InvokeHelper.Invoke(aControl, () => aControl.IsEnabled = true);
                if (!_Result)
                {
                    MessageDialog.Show(Properties.Resources.SaveFailed, Properties.Resources.Message, MessageBoxButton.OK);
                }
            });
        }
    }

    /// <summary>
    /// 操作栏的非界面部分：复制/剪切记下的行（每种对象一份），以及粘贴、新建、删除、删除后重新添加、还原，
    /// 各交给对象的 B 类（<see cref="GroupActionWork"/>、<see cref="PlanActionWork"/>）
    /// </summary>
    public abstract class ObjectActionWork
    {
        private static readonly Dictionary<EDataType, CopyCutPasteModel> sClipboard = new Dictionary<EDataType, CopyCutPasteModel>();

        public abstract EDataType DataType { get; }

        /// <summary>
        /// 记下复制或剪切的行（没有选中行时不变）
        /// </summary>
        public void Copy(List<long> aSelected, CopyCutPasteType aType)
        {
            if (aSelected == null || aSelected.Count == 0)
            {
                return;
            }
            lock (sClipboard)
            {
                sClipboard[this.DataType] = new CopyCutPasteModel() { Indexs = new List<long>(aSelected), EditType = aType };
            }
        }

        /// <summary>
        /// 记下的复制或剪切；剪切粘贴一次后清除（源行已删）
        /// </summary>
        protected CopyCutPasteModel TakeClipboard()
        {
            lock (sClipboard)
            {
                CopyCutPasteModel _Data;
                if (!sClipboard.TryGetValue(this.DataType, out _Data))
                {
                    return null;
                }
                if (_Data.EditType == CopyCutPasteType.Cut)
                {
                    sClipboard.Remove(this.DataType);
                }
                return _Data;
            }
        }

        public abstract bool Paste(TaskCommand aComm, List<long> aSelected);

        public abstract bool Add(TaskCommand aComm, List<long> aSelected);

        public abstract bool Delete(TaskCommand aComm, List<long> aSelected);

        public abstract bool DeleteReAdd(TaskCommand aComm, List<long> aSelected);

        public abstract bool Restore(TaskCommand aComm, List<long> aSelected);

        /// <summary>
        /// 对象 B 类的 TrackURLByRow（没有的对象为 null，操作栏不显示追踪URL）
        /// </summary>
        public Func<TaskCommand, DBKey, List<long>, MConditionTemplate, AdvEditResult> TrackURL { get; protected set; }

        /// <summary>
        /// 选中行用模板加追踪参数，交给 TrackURL：各行的链接为模板的目标地址接上按本行名称填值的条件
        /// </summary>
        public bool RunTrackURL(TaskCommand aComm, List<long> aSelected, MConditionTemplate aTemplate)
        {
            AdvEditResult _Result = this.TrackURL == null ? null : this.TrackURL(aComm, aComm.Key, aSelected, aTemplate);
            return _Result != null && _Result.Result;
        }
    }
}
