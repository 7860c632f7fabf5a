using Editor.BLL.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using System.Collections.Generic;
using System.Linq;

namespace Editor.Application.Operate.ActionPanel
{
    /// <summary>
    /// 创意页的操作栏
    /// </summary>
    public class IdeaAction : ObjectAction
    {
    }

    /// <summary>
    /// 创意操作栏的处理
    /// </summary>
    public class IdeaActionHelper : ObjectActionHelper
    {
        public IdeaActionHelper(IdeaAction aControl)
            : base(aControl, new IdeaActionWork())
        {
        }
    }

    /// <summary>
    /// 创意的操作（非界面）：BIdea Paste、Add、Delete、DeleteReAdd、Restore
    /// </summary>
    public class IdeaActionWork : GroupChildActionWork<MIdea>
    {
        public IdeaActionWork()
            : base(EDataType.Idea, JW_Idea.TableName, JW_Idea.GroupUUID, (aKey, aSelected, aColumn) => (BIdea.GetList(aKey, aSelected, aColumn) ?? new List<MIdea>()).Select(aRow => aRow.GroupUUID),
                  BIdea.Paste, BIdea.SetAddDefault, BIdea.Add, BIdea.Delete, BIdea.DeleteReAdd, BIdea.Restore)
        {
            this.TrackURL = BIdea.TrackURLByRow;
        }
    }
}
