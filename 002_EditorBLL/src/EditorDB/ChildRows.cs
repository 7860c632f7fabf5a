using System;
using System.Collections.Generic;
using System.Data.Common;
using Editor.BLL.Factory;
using Editor.DalInterface.Basic;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 子链与电话逐行粘贴（BSublink.WordCommonPasteTrack、BPhone.WordDeleteCommonPaste 的复制与剪切）：两表的键、标签列同名
    /// </summary>
    internal static class ChildRows
    {
        /// <summary>
        /// 一行粘贴到单元下：复制为新增的新行（新UUID，无ID）；剪切则复制后原行新增的物理删除、其它标为删除。返回新行的UUID
        /// </summary>
        internal static long PasteRow(IBasic aDal, EDataType aType, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, CopyCutPasteType aEditType, long aUUID, long aOldGroupUUID, ETagType aTag, MGroup aNewGroup)
        {
            long _NewUUID = GuidFactory.GetGuid(aKey);
            aDal.ExecuteNonQuery(aDal.GetCopyCommand(aConn, aUUID, new Dictionary<string, object>
            {
                { "UUID", _NewUUID }, { "ID", 0L }, { "PlanUUID", aNewGroup.PlanUUID }, { "PlanID", aNewGroup.PlanID }, { "GroupUUID", aNewGroup.UUID }, { "GroupID", aNewGroup.ID },
                { "Tag", ETagType.Add }, { "TagBak", ETagType.Add }, { "LastUpdateTime", DateTime.Now }
            }));
            aGridAgent.Add(aType, aNewGroup.UUID, _NewUUID);
            aTreeStatus.Add(aType, aNewGroup.UUID);
            if (aEditType == CopyCutPasteType.Cut)
            {
                aGridAgent.Delete(aType, aUUID);
                List<SqlWhere> _Wheres = new List<SqlWhere> { aDal.GetWhereEqual(ESqlConnectionSign.And, "UUID", aUUID) };
                if (aTag == ETagType.Add)
                {
                    aDal.ExecuteNonQuery(aDal.GetDeleteCommand(aConn, _Wheres));
                }
                else
                {
                    DbCommand _Comm = aDal.GetUpdateCommand(aConn, _Wheres, "Tag", "LastUpdateTime");
                    aDal.SetParameter(_Comm, "Tag", ETagType.Delete);
                    aDal.SetParameter(_Comm, "LastUpdateTime", DateTime.Now);
                    aDal.ExecuteNonQuery(_Comm);
                }
                aTreeStatus.Add(aType, aOldGroupUUID);
            }
            return _NewUUID;
        }
    }
}
