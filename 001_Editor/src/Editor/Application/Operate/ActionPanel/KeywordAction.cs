using Editor.BLL.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;
using System.Collections.Generic;
using System.Linq;

namespace Editor.Application.Operate.ActionPanel
{
    /// <summary>
    /// 关键词页的操作栏
    /// </summary>
    public class KeywordAction : ObjectAction
    {
    }

    /// <summary>
    /// 关键词操作栏的处理
    /// </summary>
    public class KeywordActionHelper : ObjectActionHelper
    {
        public KeywordActionHelper(KeywordAction aControl)
            : base(aControl, new KeywordActionWork())
        {
        }
    }

    /// <summary>
    /// 关键词的操作（非界面）：BKeyword Paste、Add、Delete、Restore
    /// </summary>
    public class KeywordActionWork : GroupChildActionWork
    {
        public override EDataType DataType
        {
            get { return EDataType.Keyword; }
        }

        protected override IEnumerable<long> GroupUUIDs(DBKey aKey, List<long> aSelected)
        {
            SqlColumn _GroupUUID = new SqlColumn() { TableName = JW_Keyword.TableName, ColumnName = JW_Keyword.GroupUUID };
            return BKeyword.GetList(aKey, aSelected, _GroupUUID).Select(aRow => aRow.GroupUUID);
        }

        protected override bool PasteInto(TaskCommand aComm, List<long> aGroups, CopyCutPasteModel aData)
        {
            return BKeyword.Paste(aComm, aComm.Key, aGroups, aData);
        }

        protected override bool AddInto(TaskCommand aComm, List<long> aGroups)
        {
            MKeyword _Row = new MKeyword();
            BKeyword.SetAddDefault(aComm.Key, _Row);
            return BKeyword.Add(aComm, aComm.Key, aGroups, new List<string>() { _Row.Word }, _Row);
        }

        public override bool Delete(TaskCommand aComm, List<long> aSelected)
        {
            return BKeyword.Delete(aComm, aComm.Key, aSelected);
        }

        /// <summary>
        /// 关键词的删除后重新添加（BKeyword.5 的 DeleteReAdd）在 #if KEYWORD_REDO_LOG 之后，不在构建中：不做
        /// </summary>
        public override bool DeleteReAdd(TaskCommand aComm, List<long> aSelected)
        {
            return false;
        }

        public override bool Restore(TaskCommand aComm, List<long> aSelected)
        {
            return BKeyword.Restore(aComm, aComm.Key, aSelected);
        }
    }
}
