using Editor.BLL.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using System.Collections.Generic;
using System.Linq;

namespace Editor.Application.Operate.EditPanel
{
    /// <summary>
    /// 创意页的编辑栏：标题、暂停
    /// </summary>
    public class IdeaEdit : ObjectEdit
    {
        public IdeaEdit()
            : base("标题", null, "创意暂停")
        {
        }
    }

    /// <summary>
    /// 创意编辑栏的处理
    /// </summary>
    public class IdeaEditHelper : ObjectEditHelper
    {
        public IdeaEditHelper(IdeaEdit aControl)
            : base(aControl, new IdeaEditWork())
        {
        }
    }

    /// <summary>
    /// 创意的编辑（非界面）：BIdea.EditTitle、EditPause
    /// </summary>
    public class IdeaEditWork : TextPauseEditWork
    {
        public IdeaEditWork()
            : base(ReadRow, BIdea.EditTitle, BIdea.EditPause)
        {
        }

        private static ObjectEditValues ReadRow(DBKey aKey, long aUUID)
        {
            MIdea _Row = (BIdea.GetList(aKey, new List<long>() { aUUID }) ?? new List<MIdea>()).FirstOrDefault();
            return _Row == null ? null : new ObjectEditValues() { Name = _Row.Title, Pause = _Row.Pause };
        }
    }
}
