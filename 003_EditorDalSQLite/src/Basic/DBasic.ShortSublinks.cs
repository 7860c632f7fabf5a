using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace Editor.DalSQLite.Basic
{
    public abstract partial class DBasic
    {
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
        /// 按UUID复位标签：改过的行各备份列都与备份相同时标签回到默认；条件参数 @UUID（置 0 后逐行设）
        /// </summary>
        public DbCommand GetDefaultTagCommand(DbConnection aConn, long aUUID)
        {
            DbCommand _Comm = this.NewBakDefaultTagCommand(aConn);
            AddParameter(_Comm, "UUID", aUUID);
            _Comm.CommandText += " AND \"UUID\" = @UUID";
            return _Comm;
        }

        /// <summary>
        /// 按所给各UUID复位标签（同上）
        /// </summary>
        public DbCommand GetDefaultTagCommand(DbConnection aConn, List<long> aIndexs)
        {
            DbCommand _Comm = this.NewBakDefaultTagCommand(aConn);
            _Comm.CommandText += " AND " + this.WhereText(_Comm, new List<Domain.SQL.Model.SqlWhere>() { this.GetWhereContain(Domain.SQL.Enum.ESqlConnectionSign.And, "UUID", aIndexs) }, null).Substring(" WHERE ".Length);
            return _Comm;
        }

        private DbCommand NewBakDefaultTagCommand(DbConnection aConn)
        {
            DbCommand _Comm = NewCommand(aConn);
            AddParameter(_Comm, "DefaultTag", (long)Domain.CommEnum.ETagType.Default);
            AddParameter(_Comm, "UpdateTag", (long)Domain.CommEnum.ETagType.Update);
            _Comm.CommandText = "UPDATE " + Quote(_TableName) + " SET \"Tag\" = @DefaultTag WHERE \"Tag\" = @UpdateTag AND "
                + string.Join(" AND ", _Columns.Where(aColumn => aColumn != "Tag" && _Columns.Contains(aColumn + "Bak")).Select(aColumn => Quote(aColumn) + " IS " + Quote(aColumn + "Bak")));
            return _Comm;
        }

        /// <summary>
        /// 批量修改所写的列：所给列中本表有的，加上修改时一并改的重复、本地状态、标签与修改时间
        /// </summary>
        public List<string> FieldEachColumn(Domain.CommEnum.EDataType aDataType, List<string> aColumns)
        {
            return (aColumns ?? new List<string>()).Concat(new[] { "Repeat", "LocalStatus", "Tag", "LastUpdateTime" }).Where(aColumn => _Columns.Contains(aColumn)).Distinct().ToList();
        }

        /// <summary>
        /// 整行修改所写的列：除UUID与ID外的各列
        /// </summary>
        public string[] GetUpdateColumn()
        {
            return _Columns.Where(aColumn => aColumn != "UUID" && aColumn != "ID").ToArray();
        }
    }
}
