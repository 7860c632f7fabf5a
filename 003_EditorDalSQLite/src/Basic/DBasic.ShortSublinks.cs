using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace Editor.DalSQLite.Basic
{
    public abstract partial class DBasic
    {
        /// <summary>
        /// 按UUID改所给各列（UUID 也在所改列中时共用一个参数）；条件参数 @UUID
        /// </summary>
        protected DbCommand GetUpdateByUUIDCommand(DbConnection aConn, long aUUID, string[] aValueColumns)
        {
            DbCommand _Comm = this.GetUpdateCommand(aConn, new List<Domain.SQL.Model.SqlWhere>(), aValueColumns);
            _Comm.CommandText += " WHERE \"UUID\" = @UUID";
            this.SetParameter(_Comm, "UUID", aUUID);
            return _Comm;
        }

        /// <summary>
        /// 按列名给出的值设置命令参数（只设所给各列，字典中没有的列为空）
        /// </summary>
        public void SetParameter(DbCommand aComm, Dictionary<string, object> aValues, string[] aColumns)
        {
            foreach (string _Column in aColumns)
            {
                object _Value;
                this.SetParameter(aComm, _Column, aValues.TryGetValue(_Column, out _Value) ? _Value : null);
            }
        }

        /// <summary>
        /// 按UUID还原一行：有备份列（列名加 Bak）的各列取回备份值，标签也在其中；条件参数 @UUID
        /// </summary>
        protected DbCommand GetRestoreFromBakCommand(DbConnection aConn, long aUUID)
        {
            DbCommand _Comm = NewCommand(aConn);
            AddParameter(_Comm, "UUID", aUUID);
            _Comm.CommandText = "UPDATE " + Quote(_TableName) + " SET "
                + string.Join(", ", _Columns.Where(aColumn => _Columns.Contains(aColumn + "Bak")).Select(aColumn => Quote(aColumn) + " = " + Quote(aColumn + "Bak")))
                + " WHERE \"UUID\" = @UUID";
            return _Comm;
        }
    }
}
