using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading;
using Bootstrap2;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 数据表 sublink：批量编辑（BSublink.4）所用的按 UUID 读写与进度
    /// </summary>
    public partial class BSublink
    {
        /// <summary>
        /// 在给定连接上按UUID列表查询
        /// </summary>
        public static List<MSublink> GetListFull(DbConnection aConn, List<long> aUUIDs, params SqlColumn[] aColumns)
        {
            List<SqlWhere> _Wheres = new List<SqlWhere> { sublinkDal.GetWhereContain(ESqlConnectionSign.And, JW_Sublink.UUID, aUUIDs) };
            return GetList(aConn, _Wheres, null, null, aColumns);
        }

        /// <summary>
        /// 写回各行的默认值标识
        /// </summary>
        public static void UpdateDefaultTag(DbConnection aConn, List<MSublink> aList)
        {
            foreach (MSublink _Item in aList)
            {
                UpdateByColumns(aConn, _Item, JW_Sublink.DefTag);
            }
        }

        /// <summary>
        /// 按UUID修改一行的指定字段，返回影响行数（-1 为失败）
        /// </summary>
        public static int UpdateByColumns(DbConnection aConn, MSublink aItem, params string[] aColumns)
        {
            List<SqlWhere> _Wheres = new List<SqlWhere> { sublinkDal.GetWhereEqual(ESqlConnectionSign.And, JW_Sublink.UUID, aItem.UUID) };
            return Update(aConn, _Wheres, new List<MSublink> { aItem }, aColumns);
        }

        /// <summary>
        /// 完成一批：计数加一，并报告进度（每秒至多一次，最后一批必报）
        /// </summary>
        private static void ModifyCountPlus(TaskCommand aComm, ref int aCurrent, int aTotal, ref DateTime aLastReport)
        {
            int _Current = Interlocked.Increment(ref aCurrent);
            if (_Current >= aTotal || (DateTime.Now - aLastReport).TotalSeconds >= 1)
            {
                aLastReport = DateTime.Now;
                aComm.ReportValue(_Current, aTotal);
            }
        }
    }
}
