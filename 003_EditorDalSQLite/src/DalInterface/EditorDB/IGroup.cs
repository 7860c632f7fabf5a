using System.Collections.Generic;
using System.Data.Common;
using Editor.DalInterface.Basic;

namespace Editor.DalInterface.EditorDB
{
    /// <summary>
    /// 表 JW_Group 的数据访问
    /// </summary>
    public interface IGroup : IBasic
    {
        /// <summary>
        /// 按UUID还原默认标签（参数 UUID 由调用方按行设置）
        /// </summary>
        DbCommand GetDefaultTagCommand(DbConnection aConn, long aUUID);

        /// <summary>
        /// 这些单元中标签为修改且各备份列未变的行：标签改为无修改
        /// </summary>
        DbCommand GetDefaultTagCommand(DbConnection aConn, List<long> aIndexs);
    }
}
