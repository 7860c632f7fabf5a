using System;
using System.Collections.Generic;
using System.Data.Common;
using Editor.BLL.Factory;
using Editor.DalInterface.Basic;
using Editor.Domain.Common;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 导航、列表、短导航按条件读出（连同上级计划、组）交给回调，如 BWindows.GetDataReaderUnion；上传读待上传的行时用
    /// </summary>
    internal static class FengWuUnionReader
    {
        internal static void Read(IBasic aDal, DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, SqlColumn[] aColumns)
        {
            try
            {
                DBHelper _Helper = new DBHelper(aKey);
                using (DbDataReader _Reader = aDal.ExecuteReader(aDal.GetSelectUnionCommand(_Helper.Conn, aWheres, aSorts, aGroups, aColumns)))
                {
                    if (_Reader != null)
                    {
                        aCallback.Invoke(_Reader);
                    }
                }
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }
    }

    public partial class BGuides
    {
        public static void GetDataReaderUnion(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            FengWuUnionReader.Read(DalFactory.EditorDB.Guides, aKey, aWheres, aSorts, aGroups, aCallback, aColumns);
        }
    }

    public partial class BLists
    {
        public static void GetDataReaderUnion(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            FengWuUnionReader.Read(DalFactory.EditorDB.Lists, aKey, aWheres, aSorts, aGroups, aCallback, aColumns);
        }
    }

    public partial class BShortGuides
    {
        public static void GetDataReaderUnion(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            FengWuUnionReader.Read(DalFactory.EditorDB.ShortGuides, aKey, aWheres, aSorts, aGroups, aCallback, aColumns);
        }
    }
}
