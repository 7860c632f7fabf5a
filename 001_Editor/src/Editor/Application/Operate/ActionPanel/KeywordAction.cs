using Editor.BLL.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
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
    /// 关键词的操作（非界面）：BKeyword Paste、Add、Delete、Restore（Add 收词表；BKeyword.5 的 DeleteReAdd 在 #if KEYWORD_REDO_LOG 之后，不在构建中：删除后重新添加不做）
    /// </summary>
    public class KeywordActionWork : GroupChildActionWork<MKeyword>
    {
        public KeywordActionWork()
            : base(EDataType.Keyword, JW_Keyword.TableName, JW_Keyword.GroupUUID, (aKey, aSelected, aColumn) => (BKeyword.GetList(aKey, aSelected, aColumn) ?? new List<MKeyword>()).Select(aRow => aRow.GroupUUID),
                  BKeyword.Paste, BKeyword.SetAddDefault, (aComm, aKey, aGroups, aRow) => BKeyword.Add(aComm, aKey, aGroups, new List<string>() { aRow.Word }, aRow), BKeyword.Delete, (aComm, aKey, aSelected) => false, BKeyword.Restore)
        {
        }
    }
}
