using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Editor.DalInterface.EditorDB;
using Editor.DalSQLite.Basic;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.DalSQLite.EditorDB
{
    /// <summary>
    /// 表 JW_Group 的数据访问（SQLite）
    /// </summary>
    public class DGroup : DBasic, IGroup
    {
        /// <summary>
        /// 有备份的列（与 BGroup.UpdateBak/RestoreBak 相同）
        /// </summary>
        private static readonly string[] _BakColumns = { JW_Group.Pause, JW_Group.Repeat, JW_Group.Name, JW_Group.PinYin, JW_Group.Price, JW_Group.Negative, JW_Group.ExactNegative };

        public DbCommand GetDefaultTagCommand(DbConnection aConn, long aUUID)
        {
            DbCommand _Comm = this.NewDefaultTagCommand(aConn);
            AddParameter(_Comm, JW_Group.UUID, aUUID);
            _Comm.CommandText += " AND \"UUID\" = @UUID";
            return _Comm;
        }

        public DbCommand GetDefaultTagCommand(DbConnection aConn, List<long> aIndexs)
        {
            DbCommand _Comm = this.NewDefaultTagCommand(aConn);
            _Comm.CommandText += " AND " + this.WhereText(_Comm, new List<SqlWhere>() { this.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, aIndexs) }, null).Substring(" WHERE ".Length);
            return _Comm;
        }

        public DbCommand GetRestoreCommand(DbConnection aConn, long aUUID, int aNegativeCount, int aExactNegativeCount)
        {
            return this.GetRestoreCommand(aConn, aUUID, aNegativeCount, aExactNegativeCount, _BakColumns);
        }

        public DbCommand GetCopyCommand(DbConnection aConn, long aSourceUUID, long aNewPlanUUID, long aNewPlanID, long aNewUUID)
        {
            return this.GetCopyCommand(aConn, aSourceUUID, new Dictionary<string, object>
            {
                { JW_Group.UUID, aNewUUID }, { JW_Group.ID, 0L }, { JW_Group.PlanUUID, aNewPlanUUID }, { JW_Group.PlanID, aNewPlanID },
                { JW_Group.Tag, ETagType.Add }, { JW_Group.TagBak, ETagType.Add }, { JW_Group.LastUpdateTime, DateTime.Now }
            });
        }

        /// <summary>
        /// 标签为修改且各备份列未变的行：标签改为无修改
        /// </summary>
        private DbCommand NewDefaultTagCommand(DbConnection aConn)
        {
            DbCommand _Comm = NewCommand(aConn);
            AddParameter(_Comm, "DefaultTag", (long)ETagType.Default);
            AddParameter(_Comm, "UpdateTag", (long)ETagType.Update);
            _Comm.CommandText = "UPDATE \"JW_Group\" SET \"Tag\" = @DefaultTag WHERE \"Tag\" = @UpdateTag AND "
                + string.Join(" AND ", _BakColumns.Select(aColumn => "\"" + aColumn + "\" IS \"" + aColumn + "Bak\""));
            return _Comm;
        }
    }
}
