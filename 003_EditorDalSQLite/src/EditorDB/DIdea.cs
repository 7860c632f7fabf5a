using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Editor.DalInterface.EditorDB;
using Editor.DalSQLite.Basic;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;

namespace Editor.DalSQLite.EditorDB
{
    /// <summary>
    /// 表 JW_Idea 的数据访问（SQLite）
    /// </summary>
    public class DIdea : DBasic, IIdea
    {
        /// <summary>
        /// 有备份的列（与 BIdea.UpdateBak/RestoreBak 相同）
        /// </summary>
        private static readonly string[] _BakColumns = { JW_Idea.Title, JW_Idea.Desc1, JW_Idea.Desc2, JW_Idea.VisitUrl, JW_Idea.ShowUrl, JW_Idea.MobileVisitUrl, JW_Idea.MobileShowUrl, JW_Idea.Pause, JW_Idea.Repeat, JW_Idea.IsMedical };

        public DbCommand GetDefaultTagCommand(DbConnection aConn, long aUUID)
        {
            DbCommand _Comm = NewCommand(aConn);
            AddParameter(_Comm, "DefaultTag", (long)ETagType.Default);
            AddParameter(_Comm, "UpdateTag", (long)ETagType.Update);
            AddParameter(_Comm, JW_Idea.UUID, aUUID);
            _Comm.CommandText = "UPDATE \"JW_Idea\" SET \"Tag\" = @DefaultTag WHERE \"Tag\" = @UpdateTag AND "
                + string.Join(" AND ", _BakColumns.Select(aColumn => "\"" + aColumn + "\" IS \"" + aColumn + "Bak\"")) + " AND \"UUID\" = @UUID";
            return _Comm;
        }

        public DbCommand GetUpdateCommand(DbConnection aConn, long aUUID, params string[] aValueColumns)
        {
            DbCommand _Comm = this.GetUpdateCommand(aConn, null, aValueColumns);
            if (!_Comm.Parameters.Contains("@" + JW_Idea.UUID))
            {
                AddParameter(_Comm, JW_Idea.UUID, aUUID);
            }
            _Comm.CommandText += " WHERE \"UUID\" = @UUID";
            return _Comm;
        }

        public DbCommand GetRestoreCommand(DbConnection aConn, long aUUID)
        {
            DbCommand _Comm = NewCommand(aConn);
            AddParameter(_Comm, JW_Idea.UUID, aUUID);
            _Comm.CommandText = "UPDATE \"JW_Idea\" SET \"Tag\" = \"TagBak\", "
                + string.Join(", ", _BakColumns.Select(aColumn => "\"" + aColumn + "\" = \"" + aColumn + "Bak\"")) + " WHERE \"UUID\" = @UUID";
            return _Comm;
        }

        public DbCommand GetCopyCommand(DbConnection aConn, long aSourceUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID, long aNewUUID)
        {
            return this.GetCopyCommand(aConn, aSourceUUID, new Dictionary<string, object>
            {
                { JW_Idea.UUID, aNewUUID }, { JW_Idea.ID, 0L }, { JW_Idea.PlanUUID, aNewPlanUUID }, { JW_Idea.PlanID, aNewPlanID },
                { JW_Idea.GroupUUID, aNewGroupUUID }, { JW_Idea.GroupID, aNewGroupID },
                { JW_Idea.Tag, ETagType.Add }, { JW_Idea.TagBak, ETagType.Add }, { JW_Idea.LastUpdateTime, DateTime.Now }
            });
        }
    }
}
