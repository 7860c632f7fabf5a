using System;
using System.Collections.Generic;
using System.Linq;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// CSV 导入所用的读写（CsvImportQH360）
    /// </summary>
    public partial class BGuides
    {
        /// <summary>
        /// 按重复值取单元中的一行（所给列）；没有时为 null
        /// </summary>
        public static MGuides GetByRepeat(DBKey aKey, long aPlanUuid, long aGroupUuid, string aRepeat, params string[] aColumns)
        {
            try
            {
                List<SqlWhere> _Wheres = new List<SqlWhere>
                {
                    guidesDal.GetWhereEqual(ESqlConnectionSign.And, JW_Guides.Repeat, aRepeat),
                    guidesDal.GetWhereEqual(ESqlConnectionSign.And, JW_Guides.PlanUUID, aPlanUuid),
                    guidesDal.GetWhereEqual(ESqlConnectionSign.And, JW_Guides.GroupUUID, aGroupUuid)
                };
                SqlColumn[] _Columns = aColumns.Select(c => new SqlColumn() { ColumnName = c, TableName = JW_Guides.TableName }).ToArray();
                return ExtendAdRows.GetList<MGuides>(guidesDal, new DBHelper(aKey).Conn, _Wheres, _Columns).FirstOrDefault();
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
    }
}
