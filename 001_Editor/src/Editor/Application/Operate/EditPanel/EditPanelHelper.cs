using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Editor.Application.Operate.EditPanel
{
    /// <summary>
    /// 编辑栏处理的共用部分（<see cref="ObjectEditHelper"/>、<see cref="ChildEditHelper"/>）：显示第一个选中行，
    /// 暂停框与各修改在后台对选中行进行，完成后各页重新显示
    /// </summary>
    public abstract class EditPanelHelper<TValues> where TValues : class
    {
        private readonly Control mControl;

        private DBKey mKey;

        /// <summary>
        /// 显示行时不把暂停框的变化当作修改
        /// </summary>
        private bool mLoading;

        /// <summary>
        /// 选中行（编辑的对象）
        /// </summary>
        public Func<List<long>> GetSelectedUuid { get; set; }

        protected EditPanelHelper(Control aControl, CheckBox aPause, Func<TaskCommand, List<long>, EPause, bool> aEditPause)
        {
            this.mControl = aControl;
            RoutedEventHandler _Pause = (a, e) =>
            {
                if (!this.mLoading)
                {
                    EPause _Value = aPause.IsChecked == true ? EPause.pause : EPause.enable;
                    this.Submit((aComm, aSelected) => aEditPause(aComm, aSelected, _Value));
                }
            };
            aPause.Checked += _Pause;
            aPause.Unchecked += _Pause;
        }

        /// <summary>
        /// 读一行（读不到时为 null）
        /// </summary>
        protected abstract TValues Load(DBKey aKey, long aUUID);

        /// <summary>
        /// 在界面线程显示一行；为 null 时清空
        /// </summary>
        protected abstract void Show(TValues aValues);

        /// <summary>
        /// 显示账户中第一个选中行；没有账户或选中行时清空
        /// </summary>
        public void ToLoadData(DBKey aKey)
        {
            this.mKey = aKey;
            List<long> _Selected = aKey == null || this.GetSelectedUuid == null ? null : this.GetSelectedUuid();
            TValues _Values = _Selected == null || _Selected.Count == 0 ? null : this.Load(aKey, _Selected[0]);
            InvokeHelper.Invoke(this.mControl, () =>
            {
                this.mLoading = true;
                this.mControl.IsEnabled = _Values != null;
                this.Show(_Values);
                this.mLoading = false;
            });
        }

        protected void Submit(Func<TaskCommand, List<long>, bool> aEdit)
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
}
