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
    /// 电话页的操作栏
    /// </summary>
    public class PhoneAction : ObjectAction
    {
    }

    /// <summary>
    /// 电话操作栏的处理
    /// </summary>
    public class PhoneActionHelper : ObjectActionHelper
    {
        public PhoneActionHelper(PhoneAction aControl)
            : base(aControl, new PhoneActionWork())
        {
        }
    }

    /// <summary>
    /// 电话的操作（非界面）：BPhone Paste、Add、Delete、DeleteReAdd、Restore
    /// </summary>
    public class PhoneActionWork : GroupChildActionWork
    {
        public override EDataType DataType
        {
            get { return EDataType.Phone; }
        }

        protected override IEnumerable<long> GroupUUIDs(DBKey aKey, List<long> aSelected)
        {
            SqlColumn _GroupUUID = new SqlColumn() { TableName = JW_Phone.TableName, ColumnName = JW_Phone.GroupUUID };
            return BPhone.GetList(aKey, aSelected, _GroupUUID).Select(aRow => aRow.GroupUUID);
        }

        protected override bool PasteInto(TaskCommand aComm, List<long> aGroups, CopyCutPasteModel aData)
        {
            return BPhone.Paste(aComm, aComm.Key, aGroups, aData);
        }

        protected override bool AddInto(TaskCommand aComm, List<long> aGroups)
        {
            MPhone _Row = new MPhone();
            BPhone.SetAddDefault(aComm.Key, _Row);
            return BPhone.Add(aComm, aComm.Key, aGroups, _Row);
        }

        public override bool Delete(TaskCommand aComm, List<long> aSelected)
        {
            return BPhone.Delete(aComm, aComm.Key, aSelected);
        }

        public override bool DeleteReAdd(TaskCommand aComm, List<long> aSelected)
        {
            return BPhone.DeleteReAdd(aComm, aComm.Key, aSelected);
        }

        public override bool Restore(TaskCommand aComm, List<long> aSelected)
        {
            return BPhone.Restore(aComm, aComm.Key, aSelected);
        }
    }
}
