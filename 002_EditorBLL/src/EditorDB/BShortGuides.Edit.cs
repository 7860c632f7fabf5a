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
    /// 短攻略表：本地编辑（BShortGuides.2 至 BShortGuides.6）所用的读取
    /// </summary>
    public partial class BShortGuides
    {
        // 接口对象
        private static IShortGuides guideDal = Factory.DalFactory.EditorDB.ShortGuides;

        /// <summary>
        /// 按UUID取一行（不给列时取全部列）；没有时为 null
        /// </summary>
        public static MShortGuides GetByIndex(DbConnection aConn, long aUUID, params SqlColumn[] aColumns)
        {
            return ExtendAdRows.GetList<MShortGuides>(guideDal, aConn, new List<SqlWhere> { guideDal.GetWhereEqual(ESqlConnectionSign.And, JW_ShortGuides.UUID, aUUID) }, aColumns).FirstOrDefault();
        }
    

        /// <summary>
        /// 读取器的当前行写入实体（读取器中的各列）
        /// </summary>
        public static void ReaderToModel(DbDataReader aReader, MShortGuides aTargetModel, params SqlColumn[] aColumns)
        {
            ExtendAdRows.ReaderToModel(aReader, aTargetModel);
        }

        /// <summary>
        /// 各单元内重复的短攻略（同一重复值、未删除）标为重复，其余清除
        /// </summary>
        public static void RepeatValid(DbConnection aConn, List<long> aGroupUUIDs)
        {
            ExtendAdRows.RepeatValid(guideDal, aConn, JW_ShortGuides.TableName, aGroupUUIDs);
        }
    }
}
