using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Editor.DalInterface.EditorDB;
using Editor.DalSQLite.Basic;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;

namespace Editor.DalSQLite.EditorDB
{
    /// <summary>
    /// 表 JW_Account 的数据访问（SQLite）
    /// </summary>
    public class DAccount : DBasic, IAccount
    {
        /// <summary>
        /// 有备份的列（与 BAccount.UpdateBak/RestoreBak 相同）
        /// </summary>
        private static readonly string[] _BakColumns = { JW_Account.Budget, JW_Account.MvBudget, JW_Account.ExcludeIps, JW_Account.AppBudget };

        public DbCommand GetDefaultTagCommand(DbConnection aConn, long aUUID)
        {
            DbCommand _Comm = this.NewDefaultTagCommand(aConn);
            AddParameter(_Comm, JW_Account.UUID, aUUID);
            _Comm.CommandText += " AND \"UUID\" = @UUID";
            return _Comm;
        }

        public DbCommand GetDefaultTagCommand(DbConnection aConn, List<long> aIndexs)
        {
            DbCommand _Comm = this.NewDefaultTagCommand(aConn);
            _Comm.CommandText += " AND " + this.WhereText(_Comm, new List<SqlWhere>() { this.GetWhereContain(Domain.SQL.Enum.ESqlConnectionSign.And, JW_Account.UUID, aIndexs) }, null).Substring(" WHERE ".Length);
            return _Comm;
        }

        public DbCommand GetRestoreCommand(DbConnection aConn, List<SqlWhere> aWheres)
        {
            DbCommand _Comm = NewCommand(aConn);
            _Comm.CommandText = "UPDATE \"JW_Account\" SET \"Tag\" = \"TagBak\", "
                + string.Join(", ", _BakColumns.Select(aColumn => "\"" + aColumn + "\" = \"" + aColumn + "Bak\""))
                + this.WhereText(_Comm, aWheres, null);
            return _Comm;
        }

        /// <summary>
        /// 标签为修改且各备份列未变的行：标签改为无修改
        /// </summary>
        private DbCommand NewDefaultTagCommand(DbConnection aConn)
        {
            DbCommand _Comm = NewCommand(aConn);
            AddParameter(_Comm, "DefaultTag", (long)ETagType.Default);
            AddParameter(_Comm, "UpdateTag", (long)ETagType.Update);
            _Comm.CommandText = "UPDATE \"JW_Account\" SET \"Tag\" = @DefaultTag WHERE \"Tag\" = @UpdateTag AND "
                + string.Join(" AND ", _BakColumns.Select(aColumn => "\"" + aColumn + "\" IS \"" + aColumn + "Bak\""));
            return _Comm;
        }
    }
}
