using Editor.BLL.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using System.Collections.Generic;
using System.Linq;

namespace Editor.Application.Operate.EditPanel
{
    /// <summary>
    /// 创意页的编辑栏：标题、暂停
    /// </summary>
    public class IdeaEdit : TextPauseEdit
    {
        public IdeaEdit()
            : base("标题", "创意暂停")
        {
        }
    }

    /// <summary>
    /// 创意编辑栏的处理
    /// </summary>
    public class IdeaEditHelper : TextPauseEditHelper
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
        public override ObjectEditValues Load(DBKey aKey, long aUUID)
        {
            MIdea _Row = BIdea.GetList(aKey, new List<long>() { aUUID }).FirstOrDefault();
            return _Row == null ? null : new ObjectEditValues() { Name = _Row.Title, Pause = _Row.Pause };
        }

        public override bool EditText(TaskCommand aComm, List<long> aSelected, string aText)
        {
            return BIdea.EditTitle(aComm, aComm.Key, aSelected, aText);
        }

        public override bool EditPause(TaskCommand aComm, List<long> aSelected, EPause aPause)
        {
            return BIdea.EditPause(aComm, aComm.Key, aSelected, aPause);
        }
    }
}
