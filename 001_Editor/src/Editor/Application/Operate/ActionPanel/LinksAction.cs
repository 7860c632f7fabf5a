using Editor.BLL.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using System.Collections.Generic;
using System.Linq;

namespace Editor.Application.Operate.ActionPanel
{
    /// <summary>
    /// 长子链页的操作栏
    /// </summary>
    public class LinksAction : ObjectAction
    {
    }

    /// <summary>
    /// 长子链操作栏的处理
    /// </summary>
    public class LinksActionHelper : ObjectActionHelper
    {
        public LinksActionHelper(LinksAction aControl)
            : base(aControl, new LinksActionWork())
        {
        }
    }

    /// <summary>
    /// 长子链的操作（非界面）：BLinks Paste、Add、Delete、DeleteReAdd、Restore
    /// </summary>
    public class LinksActionWork : GroupChildActionWork<MLinks>
    {
        public LinksActionWork()
            : base(EDataType.Links, JW_Links.TableName, JW_Links.GroupUUID, (aKey, aSelected, aColumn) => (BLinks.GetList(aKey, aSelected, aColumn) ?? new List<MLinks>()).Select(aRow => aRow.GroupUUID),
                  BLinks.Paste, BLinks.SetAddDefault, BLinks.Add, BLinks.Delete, BLinks.DeleteReAdd, BLinks.Restore)
        {
        }
    }
}
