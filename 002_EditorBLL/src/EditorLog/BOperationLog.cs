using System;
using System.Collections.Generic;
using System.Data.Common;
using Editor.DalInterface.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.EditorLog;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorLog
{
    /// <summary>
    /// 操作日志（操作日志数据库的 JW_OperationLog 表）
    /// </summary>
    public class BOperationLog
    {
        private static IOperationLog operationLogDal = Factory.DalFactory.EditorLog.OperationLog;

        /// <summary>
        /// 添加一条操作日志
        /// </summary>
        /// <returns>受影响行数，失败为 -1</returns>
        public static int Add(DBKey aKey, MOperationLog aItem)
        {
            try
            {
                var _Helper = new Factory.DBHelper(aKey);
                var _Comm = operationLogDal.GetInsertCommand(_Helper.Conn);
                operationLogDal.SetParameter(_Comm, aItem);
                return operationLogDal.ExecuteNonQuery(_Comm);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }

        /// <summary>
        /// 表格视图(指定列表)载入数据：按 aSorts 排序的日志行
        /// </summary>
        public static List<object> GridLoadData(DBKey aKey, List<long> aUUIDs, List<SqlSort> aSorts, SqlColumn[] aColumns)
        {
            List<object> _Result = new List<object>();
            try
            {
                if (aUUIDs == null || aUUIDs.Count == 0)
                {
                    return _Result;
                }
                var _Helper = new Factory.DBHelper(aKey);
                List<SqlWhere> _Wheres = new List<SqlWhere>() { operationLogDal.GetWhereContain(ESqlConnectionSign.And, JW_OperationLog.UUID, aUUIDs) };
                DbCommand _Comm = operationLogDal.GetSelectCommand(_Helper.Conn, _Wheres, aSorts, null, aColumns);
                using (DbDataReader _Reader = operationLogDal.ExecuteReader(_Comm))
                {
                    while (_Reader.Read())
                    {
                        MOperationLog _Item = new MOperationLog();
                        for (int i = 0; i < _Reader.FieldCount; i++)
                        {
                            object _Value = _Reader.GetValue(i);
                            if (_Value == DBNull.Value)
                            {
                                continue;
                            }
                            switch (_Reader.GetName(i))
                            {
                                case JW_OperationLog.UUID: _Item.UUID = Convert.ToInt64(_Value); break;
                                case JW_OperationLog.LogData: _Item.LogData = Convert.ToString(_Value); break;
                                case JW_OperationLog.Function: _Item.Function = (EFunctionType)Convert.ToInt32(_Value); break;
                                case JW_OperationLog.AccountName: _Item.AccountName = Convert.ToString(_Value); break;
                            }
                        }
                        _Result.Add(_Item);
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return _Result;
        }

        /// <summary>
        /// 表格视图获取序号选择条件（只取索引列）
        /// </summary>
        public static DbCommand GridSelectIndexCommand(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, SqlColumn aIndexColumn)
        {
            try
            {
                var _Helper = new Factory.DBHelper(aKey);
                return operationLogDal.GetSelectCommand(_Helper.Conn, aWheres, aSorts, aGroups, aIndexColumn);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
    }
}
