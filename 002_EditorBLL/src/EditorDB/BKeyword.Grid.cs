using System;
using System.Collections.Generic;
using System.Linq;
using Editor.Domain.Common;
using Editor.Domain.Common.Report;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 业务类：关键词表格的载入（编辑器的关键词表格 CenterKeywordHelper 调用）
    /// </summary>
    public partial class BKeyword
    {
        /// <summary>
        /// 表格视图(指定列表)载入数据：按 aUUIDs 的顺序（不在其中的行排在前面）；有报表时带报表数据
        /// </summary>
        public static List<object> GridLoadData(DBKey aKey, List<long> aUUIDs, GridReportFilter aRecordReportFilter, SqlColumn[] aColumns)
        {
            try
            {
                if (aUUIDs == null || aUUIDs.Count == 0)
                {
                    return new List<object>();
                }
                List<MKeyword> _Keywords = aRecordReportFilter.IsShowReport
                    ? GetListFull(aKey, aUUIDs, aRecordReportFilter, aColumns)
                    : GetListUnion(aKey, aUUIDs, aColumns);
                Dictionary<long, int> _Positions = new Dictionary<long, int>();
                for (int i = 0; i < aUUIDs.Count; i++)
                {
                    _Positions[aUUIDs[i]] = i;
                }
                return (_Keywords ?? new List<MKeyword>()).OrderBy(aKeyword => _Positions.TryGetValue(aKeyword.UUID, out int _Position) ? _Position : -1).Cast<object>().ToList();
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return new List<object>();
            }
        }
    }
}
