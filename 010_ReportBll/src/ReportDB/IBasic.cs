using System.Data.Common;

namespace Report.DataInterface.Basic
{
    /// <summary>
    /// 报告表数据访问的公共操作
    /// </summary>
    public interface IBasic
    {
        int ExecuteNonQuery(DbCommand aComm);
    }
}
