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
        private static ILists listDataAccess = Factory.DalFactory.EditorDB.Lists;

        /// <summary>
        /// 插入，返回插入行数（-1 为失败）
        /// </summary>
        public static int Insert(DbConnection aConn, List<MLists> aList)
        {
            return ExtendAdRows.Insert(listDataAccess, aConn, aList);
        }

        /// <summary>
        /// 按UUID取一行（不给列时取全部列）；没有时为 null
        /// </summary>
        public static MLists GetByIndex(DbConnection aConn, long aUUID, params SqlColumn[] aColumns)
        {
            return ExtendAdRows.GetList<MLists>(listDataAccess, aConn, new List<SqlWhere> { listDataAccess.GetWhereEqual(ESqlConnectionSign.And, JW_Lists.UUID, aUUID) }, aColumns).FirstOrDefault();
        }

        /// <summary>
        /// 读取器的当前行写入实体（读取器中的各列）
        /// </summary>
        public static void ReaderToModel(DbDataReader aReader, MLists aTargetModel, params SqlColumn[] aColumns)
        {
            ExtendAdRows.ReaderToModel(aReader, aTargetModel);
        }

        /// <summary>
        /// 按UUID（或UUID列表）的默认标签命令：标为修改而各列都与备份相同的行恢复为无修改；UUID 参数 @UUID
        /// </summary>
        private static DbCommand DefaultTagCommand(DbConnection aConn, List<long> aIndexs = null)
        {
            IEnumerable<string> _Columns = typeof(JW_Lists).GetFields().Select(aField => (string)aField.GetValue(null));
            return aIndexs == null ? ExtendAdRows.DefaultTagCommand(listDataAccess, aConn, JW_Lists.TableName, _Columns)
                : ExtendAdRows.DefaultTagCommand(listDataAccess, aConn, JW_Lists.TableName, _Columns, aIndexs);
        }
    }
}
