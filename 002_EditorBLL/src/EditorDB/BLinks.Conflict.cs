using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 链接验冲突与默认标记（BLinks.LookupValidConvert）所用的读取；关键词默认链接的冲突规则本库没有，调用时抛出并由调用方记日志
    /// </summary>
    public partial class BLinks
    {
        /// <summary>
        /// 某表的列
        /// </summary>
        public static SqlColumn[] ColumnsOf(string aTableName, params string[] aNames)
        {
            return aNames.Select(aName => new SqlColumn { ColumnName = aName, TableName = aTableName }).ToArray();
        }

        /// <summary>
        /// 一个单元下的链接（所给列）
        /// </summary>
        public static List<MLinks> GetPagerByUUID(DbConnection aConn, long aGroupUUID, params string[] aColumns)
        {
            return GetList(aConn, new List<SqlWhere> { linksDal.GetWhereEqual(ESqlConnectionSign.And, JW_Links.GroupUUID, aGroupUUID) }, null, null, ColumnsOf(JW_Links.TableName, aColumns));
        }

        /// <summary>
        /// 按UUID列表读链接（所给列）
        /// </summary>
        public static List<MLinks> GetIndexs(DbConnection aConn, List<long> aUUIDs, params string[] aColumns)
        {
            return GetList(aConn, new List<SqlWhere> { linksDal.GetWhereContain(ESqlConnectionSign.And, JW_Links.UUID, aUUIDs) }, null, null, ColumnsOf(JW_Links.TableName, aColumns));
        }

        /// <summary>
        /// 单元的关键词与默认链接冲突（本库没有这套规则）
        /// </summary>
        public static void ConflictPlanFV(DbConnection aConn, long aGroupUUID, List<long> aKeywordUUIDs)
        {
            throw new NotSupportedException(nameof(ConflictPlanFV));
        }

        /// <summary>
        /// 语义相近计划的关键词与默认链接冲突（本库没有这套规则）
        /// </summary>
        public static void ConflictSemanticPlanFV(DbConnection aConn, long aGroupUUID, List<long> aKeywordUUIDs)
        {
            throw new NotSupportedException(nameof(ConflictSemanticPlanFV));
        }
    }

    public partial class BKeyword
    {
        /// <summary>
        /// 各单元下的关键词（所给列）
        /// </summary>
        public static List<MKeyword> GetByGroups(DbConnection aConn, List<long> aGroupUUIDs, params string[] aColumns)
        {
            return GetList(aConn, new List<SqlWhere> { keywordDal.GetWhereContain(ESqlConnectionSign.And, JW_Keyword.GroupUUID, aGroupUUIDs) }, null, null, KeywordColumns(aColumns));
        }

        /// <summary>
        /// 以一组链接为默认链接的关键词，按单元分组（本库没有关键词与链接的这层对应）
        /// </summary>
        public static Dictionary<long, List<long>> GetKeyWordsByLinks(DbConnection aConn, long aParentUUID)
        {
            throw new NotSupportedException(nameof(GetKeyWordsByLinks));
        }
    }

    /// <summary>
    /// 计划与单元的修改状态（本库没有这套状态）
    /// </summary>
    public static class BOperate
    {
        public static void UpdateModifyProperty(DbConnection aConn, long aPlanUUID, long aGroupUUID)
        {
            throw new NotSupportedException(nameof(UpdateModifyProperty));
        }
    }
}
