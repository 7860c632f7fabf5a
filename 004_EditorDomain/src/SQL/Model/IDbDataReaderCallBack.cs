using System.Data.Common;

namespace Editor.Domain.SQL.Model
{
    /// <summary>
    /// 获取Reader 回调
    /// </summary>
    public delegate void IDbDataReaderCallBack(DbDataReader aRead);
}
