using System.Data.Common;
using Editor.DalInterface.EditorDB;
using Editor.DalSQLite.Basic;
using Editor.Domain.CommEnum;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.DalSQLite.EditorDB
{
    /// <summary>
    /// 表 JW_Plan 的数据访问（SQLite）
    /// </summary>
    public class DPlan : DBasic, IPlan
    {
        public DbCommand GetRepeatValidCommand(DbConnection aConn)
        {
            DbCommand _Comm = NewCommand(aConn);
            _Comm.CommandText = "UPDATE \"JW_Plan\" SET \"RepeatStatus\" = CASE WHEN \"Tag\" <> @Delete AND EXISTS (SELECT 1 FROM \"JW_Plan\" AS p"
                + " WHERE p.\"Repeat\" = \"JW_Plan\".\"Repeat\" AND p.\"UUID\" <> \"JW_Plan\".\"UUID\" AND p.\"Tag\" <> @Delete) THEN 1 ELSE 0 END";
            AddParameter(_Comm, "Delete", (int)ETagType.Delete);
            return _Comm;
        }

        public SqlWhere GetWhereLike(ESqlConnectionSign aSign, string aColumn, string aValue)
        {
            return new SqlWhere() { ConnectionSign = aSign, SearchSign = ESqlSearchSign.Like, ColumnName = aColumn, Value = "%" + aValue + "%" };
        }

        public SqlWhere GetWhereCustom(ESqlConnectionSign aSign, string aSql)
        {
            return new SqlWhere() { ConnectionSign = aSign, SearchSign = ESqlSearchSign.Custom, Value = aSql };
        }
    }
}
