using System;
using System.Collections.Generic;
using System.Data.Common;
using Editor.DalInterface.EditorDB;
using Editor.DalSQLite.Basic;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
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

        /// <summary>
        /// 有备份的列
        /// </summary>
        private static readonly string[] _BakColumns = { JW_Plan.Pause, JW_Plan.Repeat, JW_Plan.Name, JW_Plan.PinYin, JW_Plan.Budget, JW_Plan.Regions, JW_Plan.SearchIntention,
            JW_Plan.Precise, JW_Plan.Schedule, JW_Plan.StartDate, JW_Plan.EndDate, JW_Plan.ExtendAdType, JW_Plan.PriceRatio, JW_Plan.Negative, JW_Plan.ExactNegative, JW_Plan.DeviceType };

        public DbCommand GetRestoreCommand(DbConnection aConn, long aUUID, int aNegativeCount, int aExactNegativeCount)
        {
            return this.GetRestoreCommand(aConn, aUUID, aNegativeCount, aExactNegativeCount, _BakColumns);
        }

        public DbCommand GetCopyCommand(DbConnection aConn, long aSourceUUID, long aNewUUID)
        {
            return this.GetCopyCommand(aConn, aSourceUUID, new Dictionary<string, object>
            {
                { JW_Plan.UUID, aNewUUID }, { JW_Plan.ID, 0L }, { JW_Plan.Tag, ETagType.Add }, { JW_Plan.TagBak, ETagType.Add }, { JW_Plan.LastUpdateTime, DateTime.Now }
            });
        }
    }
}
