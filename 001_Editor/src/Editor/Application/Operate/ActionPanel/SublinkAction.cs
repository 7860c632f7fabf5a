using Editor.Application.Command;
using Editor.BLL.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
namespace Editor.Application.Operate.ActionPanel
{
    /// <summary>
    /// 子链页的操作栏
    /// </summary>
    public class SublinkAction : ObjectAction
    {
    }

    /// <summary>
    /// 子链操作栏的处理
    /// </summary>
    public class SublinkActionHelper : ObjectActionHelper
    {
        private readonly SublinkAction mSublinkControl;

        public SublinkActionHelper(SublinkAction aControl)
            : base(aControl, new SublinkActionWork())
        {
            this.mSublinkControl = aControl;
        }

        /// <summary>
        /// 子链页的下载热键：当前账户的下载窗口（DownloadCommand.ShowDownloadSelect，同编辑器的下载按钮）
        /// </summary>
        public void Download()
        {
            DBKey _Key = this.GetKey == null ? null : this.GetKey();
            if (_Key != null)
            {
                DownloadCommand.ShowDownloadSelect(_Key, Window.GetWindow(this.mSublinkControl));
            }
        }
    }

    /// <summary>
    /// 子链的操作（非界面）：BSublink Paste、Add、Delete、DeleteReAdd、Restore（Add 收一组行）
    /// </summary>
    public class SublinkActionWork : GroupChildActionWork<MSublink>
    {
        public SublinkActionWork()
            : base(EDataType.Sublink, JW_Sublink.TableName, JW_Sublink.GroupUUID, (aKey, aSelected, aColumn) => (BSublink.GetList(aKey, aSelected, aColumn) ?? new List<MSublink>()).Select(aRow => aRow.GroupUUID),
                  BSublink.Paste, BSublink.SetAddDefault, (aComm, aKey, aGroups, aRow) => BSublink.Add(aComm, aKey, aGroups, new List<MSublink>() { aRow }), BSublink.Delete, BSublink.DeleteReAdd, BSublink.Restore)
        {
            this.TrackURL = BSublink.TrackURLByRow;
        }
    }
}
