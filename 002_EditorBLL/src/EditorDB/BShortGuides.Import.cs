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
    public partial class BShortGuides
    {
        /// <summary>
        /// 按重复值取单元中的一行（所给列）；没有时为 null
        /// </summary>
        public static MShortGuides GetByRepeat(DBKey aKey, long aPlanUuid, long aGroupUuid, string aRepeat, params string[] aColumns)
        {
            try
            {
                List<SqlWhere> _Wheres = new List<SqlWhere>
                {
                    guideDal.GetWhereEqual(ESqlConnectionSign.And, JW_ShortGuides.Repeat, aRepeat),
                    guideDal.GetWhereEqual(ESqlConnectionSign.And, JW_ShortGuides.PlanUUID, aPlanUuid),
                    guideDal.GetWhereEqual(ESqlConnectionSign.And, JW_ShortGuides.GroupUUID, aGroupUuid)
                };
                SqlColumn[] _Columns = aColumns.Select(c => new SqlColumn() { ColumnName = c, TableName = JW_ShortGuides.TableName }).ToArray();
                return ExtendAdRows.GetList<MShortGuides>(guideDal, new DBHelper(aKey).Conn, _Wheres, _Columns).FirstOrDefault();
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 新增的默认值：新UUID、无ID、各状态清空、标为新增
        /// </summary>
        public static void SetAddDefault(DBKey aKey, MShortGuides aSource)
        {
            aSource.UUID = GuidFactory.GetGuid(aKey);
            aSource.ID = 0;
            aSource.ConflictsStatus = 0;
            aSource.RepeatStatus = 0;
            aSource.OnlineStatus = EOnlineStatus.None;
            aSource.LocalStatus = string.Empty;
            aSource.Tag = ETagType.Add;
            aSource.LastUpdateTime = DateTime.Now;
        }

        /// <summary>
        /// 重复值：与橱窗相同，凤舞对象不算重复值
        /// </summary>
        public static void UpdateRepeat(MShortGuides aSource)
        {
        }

        /// <summary>
        /// 各列写入其备份列
        /// </summary>
        public static void UpdateBak(MShortGuides aSource)
        {
            ExtendAdRows.UpdateBak(aSource);
        }
    }
}
