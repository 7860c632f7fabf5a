using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using System;
using System.Collections.Generic;

namespace Editor.Application.Operate.EditPanel
{
    /// <summary>
    /// 组下对象（创意、子链、电话、橱窗、长子链）编辑栏的非界面部分：读一行（文字放在 Name），把文字、暂停改到选中的各行
    /// （各交给对象的 B 类）；没有数值（编辑栏 <see cref="ObjectEdit"/> 不显示数值一行）
    /// </summary>
    public class TextPauseEditWork : ObjectEditWork
    {
        private readonly Func<DBKey, long, ObjectEditValues> mLoad;

        private readonly Func<TaskCommand, DBKey, List<long>, string, bool> mEditText;

        private readonly Func<TaskCommand, DBKey, List<long>, EPause, bool> mEditPause;

        public TextPauseEditWork(Func<DBKey, long, ObjectEditValues> aLoad, Func<TaskCommand, DBKey, List<long>, string, bool> aEditText, Func<TaskCommand, DBKey, List<long>, EPause, bool> aEditPause)
        {
            this.mLoad = aLoad;
            this.mEditText = aEditText;
            this.mEditPause = aEditPause;
        }

        public override ObjectEditValues Load(DBKey aKey, long aUUID)
        {
            return this.mLoad(aKey, aUUID);
        }

        public override bool EditName(TaskCommand aComm, List<long> aSelected, string aText)
        {
            return this.mEditText(aComm, aComm.Key, aSelected, aText);
        }

        protected override bool EditNumber(TaskCommand aComm, List<long> aSelected, double aValue)
        {
            return false;
        }

        public override bool EditPause(TaskCommand aComm, List<long> aSelected, EPause aPause)
        {
            return this.mEditPause(aComm, aComm.Key, aSelected, aPause);
        }
    }
}
