namespace Editor.BLL.EditorDB
{
    using Bootstrap2;
    using Editor.BLL.Factory;
    using Editor.DalInterface.EditorDB;
    using Editor.Domain.EditorDB;
    using Editor.Domain.SQL.Model;
    using Pro.Common;
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Linq;

    /// <summary>
    /// 关键词分组（JW_Tabs）：TabsItem 读取全部分组并写回分组下的关键词
    /// </summary>
    public class BTabs
    {
        /// <summary>
        /// 成批替换（不存在就新建），返回影响行数，出错返回 -1
        /// </summary>
        public static int Replace(DbConnection aConn, List<MTabs> aList)
        {
            try
            {
                int _Count = 0;
                DbCommand _Comm = tabsDal.GetReplaceCommand(aConn);
                foreach (MTabs _Item in aList)
                {
                    tabsDal.SetParameter(_Comm, _Item);
                    _Count += tabsDal.ExecuteNonQuery(_Comm);
                }
                return _Count;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }

        /// <summary>
        /// 根据条件将查询结果通过回调方法来读取
        /// </summary>
        public static void GetDataReader(DbConnection aConn, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            try
            {
                DbCommand _Comm = tabsDal.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
                using (DbDataReader _Reader = tabsDal.ExecuteReader(_Comm))
                {
                    if (_Reader != null)
                    {
                        aCallback(_Reader);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 读取当前行到实体：给出的列，未给出时读取行中的全部列
        /// </summary>
        public static void ReaderToModel(DbDataReader aReader, MTabs aTargetModel, params SqlColumn[] aColumns)
        {
            IEnumerable<string> _Columns = aColumns != null && aColumns.Length > 0
                ? aColumns.Select(aColumn => aColumn.ColumnName)
                : Enumerable.Range(0, aReader.FieldCount).Select(aReader.GetName);
            foreach (string _Column in _Columns)
            {
                object _Value = aReader[_Column];
                switch (_Column)
                {
                    case JW_Tabs.UUID: aTargetModel.UUID = MyConvert.ToLong(_Value); break;
                    case JW_Tabs.ID: aTargetModel.ID = MyConvert.ToLong(_Value); break;
                    case JW_Tabs.TabsName: aTargetModel.TabsName = MyConvert.ToStr(_Value); break;
                    case JW_Tabs.KeywordIDs: aTargetModel.KeywordIDs = MyConvert.ToStr(_Value); break;
                }
            }
        }

        private static ITabs tabsDal = DalFactory.EditorDB.Tabs;
    }
}
