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
    }
}
