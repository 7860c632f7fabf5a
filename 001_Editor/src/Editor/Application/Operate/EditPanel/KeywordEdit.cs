using Editor.BLL.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using System.Collections.Generic;
using System.Linq;

namespace Editor.Application.Operate.EditPanel
{
    /// <summary>
    /// 关键词页的编辑栏：关键词、出价、暂停
    /// </summary>
    public class KeywordEdit : ObjectEdit
    {
        public KeywordEdit()
            : base("关键词", "出价", "关键词暂停")
        {
        }
    }

    /// <summary>
    /// 关键词编辑栏的处理
    /// </summary>
    public class KeywordEditHelper : ObjectEditHelper
    {
        public KeywordEditHelper(KeywordEdit aControl)
            : base(aControl, new KeywordEditWork())
        {
        }
    }

    /// <summary>
    /// 关键词的编辑（非界面）：BKeyword.EditWord、EditPrice、EditPause
    /// </summary>
    public class KeywordEditWork : ObjectEditWork
    {
        public override ObjectEditValues Load(DBKey aKey, long aUUID)
        {
            MKeyword _Keyword = BKeyword.GetList(aKey, new List<long>() { aUUID }).FirstOrDefault();
            return _Keyword == null ? null : new ObjectEditValues() { Name = _Keyword.Word, Number = _Keyword.Price, Pause = _Keyword.Pause };
        }

        public override bool EditName(TaskCommand aComm, List<long> aSelected, string aName)
        {
            return BKeyword.EditWord(aComm, aComm.Key, aSelected, aName);
        }

        protected override bool EditNumber(TaskCommand aComm, List<long> aSelected, double aValue)
        {
            return BKeyword.EditPrice(aComm, aComm.Key, aSelected, aValue);
        }

        public override bool EditPause(TaskCommand aComm, List<long> aSelected, EPause aPause)
        {
            return BKeyword.EditPause(aComm, aComm.Key, aSelected, aPause);
        }
    }
}
