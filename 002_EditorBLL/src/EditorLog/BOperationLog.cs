using System;
using Editor.DalInterface.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.EditorLog;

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
    }
}
