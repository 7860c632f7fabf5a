using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 出口的分页任务（BGuides.TaskEdits 的 TaskAdd/TaskDelete/TaskEdit/TaskChangeStatus）：任务行为 TaskCommand.Tasks，按UUID分页
    /// </summary>
    public partial class BGuides
    {
        /// <summary>
        /// 每页行数
        /// </summary>
        private const int _SQLPagingSize_ = 500;

        /// <summary>
        /// 任务行中UUID大于 aAfter 的一页（按UUID升序，至多 _SQLPagingSize_ 行）
        /// </summary>
        private static List<MGuides> TaskPage(DbConnection aConn, List<long> aTasks, long aAfter)
        {
            List<long> _Page = aTasks.Where(aUUID => aUUID > aAfter).Distinct().OrderBy(aUUID => aUUID).Take(_SQLPagingSize_).ToList();
            return _Page.Count == 0 ? new List<MGuides>()
                : ExtendAdRows.GetList<MGuides>(guidesDal, aConn, new List<SqlWhere> { guidesDal.GetWhereContain(ESqlConnectionSign.And, JW_Guides.UUID, _Page) }).OrderBy(aRow => aRow.UUID).ToList();
        }

        /// <summary>
        /// 出口表的各列（读取用；所给的列都在其中）
        /// </summary>
        private static SqlColumn[] GuideColumns(params string[] aColumns)
        {
            return typeof(JW_Guides).GetFields().Select(aField => (string)aField.GetValue(null)).Where(aColumn => aColumn != JW_Guides.TableName)
                .Select(aColumn => new SqlColumn { ColumnName = aColumn, TableName = JW_Guides.TableName }).ToArray();
        }

        /// <summary>
        /// 出口表除所给键列外的各列（修改用）
        /// </summary>
        private static string[] GuideColumnsExcept(params string[] aKeys)
        {
            return GuideColumns().Select(aColumn => aColumn.ColumnName).Where(aColumn => !aKeys.Contains(aColumn)).ToArray();
        }
    }
}
