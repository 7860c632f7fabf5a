using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Editor.DalInterface.EditorDB;
using Editor.DalSQLite.Basic;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.DalSQLite.EditorDB
{
    /// <summary>
    /// 表 JW_Windows 的数据访问（SQLite）
    /// </summary>
    public class DWindows : DBasic, IWindows
    {
        /// <summary>
        /// 有备份的列（与 BWindows.UpdateBak/RestoreBak 相同）
        /// </summary>
        private static readonly string[] _BakColumns = _ColumnsWithBak();

        private static string[] _ColumnsWithBak()
        {
            List<string> _Names = typeof(JW_Windows).GetFields().Select(aField => (string)aField.GetRawConstantValue()).ToList();
            return _Names.Where(aName => aName != JW_Windows.Tag && _Names.Contains(aName + "Bak")).ToArray();
        }

        /// <summary>
        /// 按UUID修改所给各列；条件参数 @UUID（SetParameter 可重设）
        /// </summary>
        public DbCommand GetUpdateCommand(DbConnection aConn, long aUUID, params string[] aValueColumns)
        {
            return this.GetUpdateCommand(aConn, new List<SqlWhere> { this.GetWhereEqual(ESqlConnectionSign.And, JW_Windows.UUID, aUUID) }, aValueColumns);
        }

        /// <summary>
        /// 按UUID还原一行：标签与有备份的各列取其备份；参数 @UUID
        /// </summary>
        public DbCommand GetRestoreCommand(DbConnection aConn, long aUUID)
        {
            DbCommand _Comm = NewCommand(aConn);
            AddParameter(_Comm, JW_Windows.UUID, aUUID);
            _Comm.CommandText = "UPDATE \"" + JW_Windows.TableName + "\" SET \"Tag\" = \"TagBak\", "
                + string.Join(", ", _BakColumns.Select(aColumn => "\"" + aColumn + "\" = \"" + aColumn + "Bak\"")) + " WHERE \"UUID\" = @UUID";
            return _Comm;
        }

        /// <summary>
        /// 所给各行中标签为修改且各备份列未变的：标签改为无修改
        /// </summary>
        public DbCommand GetDefaultTagCommand(DbConnection aConn, long aUUID)
        {
            return this.GetDefaultTagCommand(aConn, new List<long> { aUUID });
        }

        public DbCommand GetDefaultTagCommand(DbConnection aConn, List<long> aIndexs)
        {
            List<SqlWhere> _Wheres = new List<SqlWhere> { this.GetWhereContain(ESqlConnectionSign.And, JW_Windows.UUID, aIndexs), this.GetWhereEqual(ESqlConnectionSign.And, JW_Windows.Tag, ETagType.Update) };
            _Wheres.AddRange(_BakColumns.Select(aColumn => this.GetWhereCustom(ESqlConnectionSign.And, "\"" + aColumn + "\" IS \"" + aColumn + "Bak\"")));
            DbCommand _Comm = this.GetUpdateCommand(aConn, _Wheres, JW_Windows.Tag);
            this.SetParameter(_Comm, JW_Windows.Tag, ETagType.Default);
            return _Comm;
        }
    }
}
