using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Editor.BLL.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.Validate
{
    /// <summary>
    /// 子链-描述名称 重复验证
    /// </summary>
    public class SublinkDescNameValidate
    {
        /// <summary>
        /// 重新计算这些单元下子链的重复状态：同一单元内重复值（描述）相同的未删除子链为 1，其余为 0
        /// </summary>
        public static void RepeatVaild(DbConnection aConn, List<long> aGroupUuids)
        {
            try
            {
                List<SqlWhere> _Wheres = new List<SqlWhere>
                {
                    new SqlWhere { ConnectionSign = ESqlConnectionSign.And, SearchSign = ESqlSearchSign.Contain, ColumnName = JW_Sublink.GroupUUID, Values = aGroupUuids },
                    new SqlWhere { ConnectionSign = ESqlConnectionSign.And, SearchSign = ESqlSearchSign.UnEqual, ColumnName = JW_Sublink.Tag, Value = (int)ETagType.Delete }
                };
                SqlColumn[] _Columns = new[] { JW_Sublink.UUID, JW_Sublink.GroupUUID, JW_Sublink.Repeat }
                    .Select(aName => new SqlColumn { ColumnName = aName, TableName = JW_Sublink.TableName }).ToArray();
                List<MSublink> _List = BSublink.GetList(aConn, _Wheres, null, null, _Columns) ?? new List<MSublink>();
                ILookup<bool, long> _ByRepeat = _List.GroupBy(aItem => Tuple.Create(aItem.GroupUUID, aItem.Repeat))
                    .SelectMany(aGroup => aGroup.Select(aItem => new { Repeated = aGroup.Count() > 1, aItem.UUID }))
                    .ToLookup(aItem => aItem.Repeated, aItem => aItem.UUID);
                foreach (bool _Repeated in new[] { true, false })
                {
                    List<long> _Uuids = _ByRepeat[_Repeated].ToList();
                    if (_Uuids.Count > 0)
                    {
                        BSublink.Update(aConn, _Uuids, _Repeated ? 1 : 0, JW_Sublink.RepeatStatus);
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
