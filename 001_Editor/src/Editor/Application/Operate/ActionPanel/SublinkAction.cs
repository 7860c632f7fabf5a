using Editor.Application.Logging;
using Editor.BLL.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;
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
    /// 子链的操作（非界面）：BSublink Paste、Add、Delete、DeleteReAdd、Restore
    /// </summary>
    public class SublinkActionWork : GroupChildActionWork
    {
        public override EDataType DataType
        {
            get { return EDataType.Sublink; }
        }

        protected override IEnumerable<long> GroupUUIDs(DBKey aKey, List<long> aSelected)
        {
            SqlColumn _GroupUUID = new SqlColumn() { TableName = JW_Sublink.TableName, ColumnName = JW_Sublink.GroupUUID };
            return BSublink.GetList(aKey, aSelected, _GroupUUID).Select(aRow => aRow.GroupUUID);
        }

        protected override bool PasteInto(TaskCommand aComm, List<long> aGroups, CopyCutPasteModel aData)
        {
            return BSublink.Paste(aComm, aComm.Key, aGroups, aData);
        }

        protected override bool AddInto(TaskCommand aComm, List<long> aGroups)
        {
            MSublink _Row = new MSublink();
            BSublink.SetAddDefault(aComm.Key, _Row);
            return BSublink.Add(aComm, aComm.Key, aGroups, new List<MSublink>() { _Row });
        }

        public override bool Delete(TaskCommand aComm, List<long> aSelected)
        {
            return BSublink.Delete(aComm, aComm.Key, aSelected);
        }

        public override bool DeleteReAdd(TaskCommand aComm, List<long> aSelected)
        {
            return BSublink.DeleteReAdd(aComm, aComm.Key, aSelected);
        }

        public override bool Restore(TaskCommand aComm, List<long> aSelected)
        {
            return BSublink.Restore(aComm, aComm.Key, aSelected);
        }
    }
}
