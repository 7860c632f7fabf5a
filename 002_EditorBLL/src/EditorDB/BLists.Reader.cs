using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.CompilerServices;
using Editor.BLL.Factory;
using Editor.DalInterface.Basic;
using Editor.Domain.Common;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 凤舞列表、导航、短导航按系统号读取（上传检查所用，同 BWindows 的 GetDataReader）
    /// </summary>
    public partial class BLists
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReader(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            ReadByKey(DalFactory.EditorDB.Lists, aKey, aWheres, aSorts, aGroups, aCallback, aColumns);
        }

        /// <summary>
        /// 按系统号取连接，执行查询并把阅读器交给回调；异常只记日志
        /// </summary>
        internal static void ReadByKey(IBasic aDal, DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, SqlColumn[] aColumns)
        {
            try
            {
                DBHelper dBHelper = new DBHelper(aKey);
                DbCommand Command = aDal.GetSelectCommand(dBHelper.Conn, aWheres, aSorts, aGroups, aColumns);
                using (DbDataReader Reader = aDal.ExecuteReader(Command))
                {
                    if (Reader != null)
                    {
                        aCallback.Invoke(Reader);
                    }
                }
            }
            catch (Exception e1) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e1); }
        }
    }

    public partial class BGuides
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReader(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            BLists.ReadByKey(DalFactory.EditorDB.Guides, aKey, aWheres, aSorts, aGroups, aCallback, aColumns);
        }
    }

    public partial class BShortGuides
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReader(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            BLists.ReadByKey(DalFactory.EditorDB.ShortGuides, aKey, aWheres, aSorts, aGroups, aCallback, aColumns);
        }
    }
}
