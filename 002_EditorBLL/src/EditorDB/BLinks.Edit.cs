using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    public partial class BLinks
    {
        /// <summary>
        /// 在给定连接上按UUID读一行（全部列），没有时为 null
        /// </summary>
        public static MLinks GetOne(DbConnection aConn, long aUUID)
        {
            List<MLinks> _List = GetList(aConn, new List<SqlWhere> { linksDal.GetWhereEqual(ESqlConnectionSign.And, JW_Links.UUID, aUUID) }, null, null);
            return _List == null ? null : _List.FirstOrDefault();
        }

        /// <summary>
        /// 按UUID修改一行的指定字段，返回影响行数
        /// </summary>
        public static int UpdateByColumns(DbConnection aConn, MLinks aItem, params string[] aColumns)
        {
            List<SqlWhere> _Wheres = new List<SqlWhere> { linksDal.GetWhereEqual(ESqlConnectionSign.And, JW_Links.UUID, aItem.UUID) };
            return Update(aConn, _Wheres, new List<MLinks> { aItem }, aColumns);
        }

        /// <summary>
        /// 复制一行的全部字段（修改列表另起）
        /// </summary>
        private static MLinks CopyOf(MLinks aSource)
        {
            MLinks _Copy = new MLinks();
            ModelCopy.CopyProperties(aSource, _Copy);
            _Copy.Modfs = new List<ModfColumn>();
            return _Copy;
        }
    }
}
