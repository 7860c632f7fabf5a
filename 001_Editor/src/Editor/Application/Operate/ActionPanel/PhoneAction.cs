using Editor.BLL.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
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
    public class PhoneActionWork : GroupChildActionWork<MPhone>
    {
        public PhoneActionWork()
            : base(EDataType.Phone, JW_Phone.TableName, JW_Phone.GroupUUID, (aKey, aSelected, aColumn) => (BPhone.GetList(aKey, aSelected, aColumn) ?? new List<MPhone>()).Select(aRow => aRow.GroupUUID),
                  BPhone.Paste, BPhone.SetAddDefault, BPhone.Add, BPhone.Delete, BPhone.DeleteReAdd, BPhone.Restore)
        {
        }
    }
}
