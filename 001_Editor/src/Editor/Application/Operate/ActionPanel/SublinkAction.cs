using Editor.Application.Logging;
using Editor.BLL.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using System;
using System.Collections.Generic;
using System.Linq;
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
        public SublinkActionHelper(SublinkAction aControl)
            : base(aControl, new SublinkActionWork())
        {
        }

        /// <summary>
        /// 子链页的下载热键：下载窗口（Command/DownloadCommand.ShowDownloadSelect）尚未在构建中，只记日志
        /// </summary>
        public void Download()
        {
            EditorLogger.Logger.Print.Error(new NotSupportedException("download: " + EDataType.Sublink));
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
        }
    }
}
