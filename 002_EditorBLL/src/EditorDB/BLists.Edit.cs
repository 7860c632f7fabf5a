using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Editor.DalInterface.EditorDB;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 列表表：本地编辑（BLists、BLists.2 至 BLists.6）所用的读写
    /// </summary>
    public partial class BLists
    {
        // 接口对象
        private static ILists listsDal = Factory.DalFactory.EditorDB.Lists;

        /// <summary>
        /// 插入，返回插入行数（-1 为失败）
        /// </summary>
        public static int Insert(DbConnection aConn, List<MLists> aList)
        {
            return ExtendAdRows.Insert(listsDal, aConn, aList);
        }

        /// <summary>
        /// 按UUID取一行（不给列时取全部列）；没有时为 null
        /// </summary>
        public static MLists GetByIndex(DbConnection aConn, long aUUID, params SqlColumn[] aColumns)
        {
            return ExtendAdRows.GetList<MLists>(listsDal, aConn, new List<SqlWhere> { listsDal.GetWhereEqual(ESqlConnectionSign.And, JW_Lists.UUID, aUUID) }, aColumns).FirstOrDefault();
        }
    }
}
