using System.Collections.Generic;
using System.Data.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    public partial class BWindows
    {
        /// <summary>
        /// 单元下两列内容相同的窗体数（ConflictValid 的逐对比较）
        /// </summary>
        private static int CountSameColumns(DbConnection aConn, long aGroupUUID, string aColumn1, string aColumn2)
        {
            DbCommand _Comm = windowsDal.GetSelectCommand(aConn, new List<SqlWhere>
            {
                windowsDal.GetWhereEqual(ESqlConnectionSign.And, JW_Windows.GroupUUID, aGroupUUID),
                windowsDal.GetWhereCustom(ESqlConnectionSign.And, "\"" + aColumn1 + "\" = \"" + aColumn2 + "\"")
            }, null, null, new SqlColumn { ColumnName = JW_Windows.UUID });
            int _Count = 0;
            using (DbDataReader _Reader = windowsDal.ExecuteReader(_Comm))
            {
                while (_Reader.Read())
                {
                    _Count++;
                }
            }
            return _Count;
        }
    }
}
