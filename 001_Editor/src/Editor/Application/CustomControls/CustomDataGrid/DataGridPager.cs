using Editor.Domain.Common;
using Editor.Domain.SQL.Model;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace Editor.Application.CustomControls.CustomDataGrid
{
    /// <summary>
    /// 表格数据（不含界面）：按条件与排序查出的索引列表、当前页、选中项。
    /// 索引由 GridSelectIndexCommand 的命令查出，一页的行由 GridLoadData 按索引装入。
    /// </summary>
    public class DataGridPager
    {
        private readonly object _Lock = new object();

        private List<long> _Indexes = new List<long>();

        private readonly HashSet<long> _Selected = new HashSet<long>();

        /// <summary>
        /// 载入指定索引的行（返回的行按索引的顺序）
        /// </summary>
        public Func<DBKey, List<long>, SqlColumn[], List<object>> GridLoadData { get; set; }

        /// <summary>
        /// 只查索引列的命令
        /// </summary>
        public Func<DBKey, List<SqlWhere>, List<SqlSort>, SqlColumn, DbCommand> GridSelectIndexCommand { get; set; }

        /// <summary>
        /// 行载入的列（空为全部列）
        /// </summary>
        public SqlColumn[] ShowColumns { get; set; }

        /// <summary>
        /// 索引列（行的唯一标识）
        /// </summary>
        public SqlColumn IndexColumn { get; set; }

        /// <summary>
        /// 未给排序时使用的排序
        /// </summary>
        public List<SqlSort> DefaultSorts { get; set; }

        /// <summary>
        /// 当前数据库
        /// </summary>
        public DBKey Key { get; private set; }

        public List<SqlWhere> Wheres { get; private set; }

        public List<SqlSort> Sorts { get; private set; }

        /// <summary>
        /// 当前页的首行序号
        /// </summary>
        public int PageStart { get; private set; }

        /// <summary>
        /// 一页的行数
        /// </summary>
        public int PageSize { get; set; } = 30;

        /// <summary>
        /// 按条件与排序重新查出索引列表；换库时回到首页并清空选中，否则保留仍在列表中的选中项
        /// </summary>
        /// <returns>行数</returns>
        public int LoadIndex(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts)
        {
            List<SqlSort> _Sorts = (aSorts == null || aSorts.Count == 0) ? this.DefaultSorts : aSorts;
            List<long> _Indexes = new List<long>();
            if (aKey != null && this.GridSelectIndexCommand != null)
            {
                DbCommand _Comm = this.GridSelectIndexCommand(aKey, aWheres, _Sorts, this.IndexColumn);
                if (_Comm != null)
                {
                    using (DbDataReader _Reader = _Comm.ExecuteReader())
                    {
                        while (_Reader.Read())
                        {
                            if (!_Reader.IsDBNull(0))
                            {
                                _Indexes.Add(Convert.ToInt64(_Reader.GetValue(0)));
                            }
                        }
                    }
                }
            }
            lock (this._Lock)
            {
                bool _SameKey = this.Key != null && aKey != null && DataGridCompare.CompareDBKey(this.Key, aKey);
                this.Key = aKey;
                this.Wheres = aWheres;
                this.Sorts = aSorts;
                this._Indexes = _Indexes;
                HashSet<long> _All = new HashSet<long>(_Indexes);
                if (_SameKey)
                {
                    this._Selected.RemoveWhere(aIndex => !_All.Contains(aIndex));
                }
                else
                {
                    this._Selected.Clear();
                    this.PageStart = 0;
                }
                this.PageStart = Math.Max(0, Math.Min(this.PageStart, _Indexes.Count - this.PageSize));
                return _Indexes.Count;
            }
        }

        /// <summary>
        /// 以相同的条件与排序重新查出索引列表
        /// </summary>
        public int ReloadIndex()
        {
            return this.LoadIndex(this.Key, this.Wheres, this.Sorts);
        }

        /// <summary>
        /// 载入从 aStart 起的一页（aStart 会被限制在有效范围内）
        /// </summary>
        public List<object> LoadPage(int aStart)
        {
            List<long> _Page;
            lock (this._Lock)
            {
                this.PageStart = Math.Max(0, Math.Min(aStart, this._Indexes.Count - this.PageSize));
                _Page = this._Indexes.Skip(this.PageStart).Take(this.PageSize).ToList();
            }
            return this.LoadRows(_Page);
        }

        /// <summary>
        /// 载入指定索引的行
        /// </summary>
        public List<object> LoadRows(List<long> aIndexes)
        {
            if (aIndexes.Count == 0 || this.Key == null || this.GridLoadData == null)
            {
                return new List<object>();
            }
            return this.GridLoadData(this.Key, aIndexes, this.ShowColumns) ?? new List<object>();
        }

        /// <summary>
        /// 加入新行（排在最后）并去掉已删除的行
        /// </summary>
        public void AddDelete(List<long> aAdds, List<long> aDeletes)
        {
            lock (this._Lock)
            {
                if (aDeletes != null && aDeletes.Count > 0)
                {
                    HashSet<long> _Deletes = new HashSet<long>(aDeletes);
                    this._Indexes = this._Indexes.Where(aIndex => !_Deletes.Contains(aIndex)).ToList();
                    this._Selected.RemoveWhere(aIndex => _Deletes.Contains(aIndex));
                }
                if (aAdds != null)
                {
                    HashSet<long> _Has = new HashSet<long>(this._Indexes);
                    this._Indexes.AddRange(aAdds.Where(aIndex => _Has.Add(aIndex)));
                }
            }
        }

        public void Clear()
        {
            lock (this._Lock)
            {
                this.Key = null;
                this._Indexes = new List<long>();
                this._Selected.Clear();
                this.PageStart = 0;
            }
        }

        /// <summary>
        /// 行的索引值（索引列同名的属性）
        /// </summary>
        public long GetIndex(object aRow)
        {
            object _Value = aRow.GetType().GetProperty(this.IndexColumn.ColumnName).GetValue(aRow);
            return Convert.ToInt64(_Value);
        }

        #region 选中

        public int IndexCount
        {
            get { lock (this._Lock) { return this._Indexes.Count; } }
        }

        public List<long> GetIndexAll()
        {
            lock (this._Lock) { return new List<long>(this._Indexes); }
        }

        public int SelectCount
        {
            get { lock (this._Lock) { return this._Selected.Count; } }
        }

        /// <summary>
        /// 选中的索引（按列表顺序）
        /// </summary>
        public List<long> GetSelected()
        {
            lock (this._Lock) { return this._Indexes.Where(aIndex => this._Selected.Contains(aIndex)).ToList(); }
        }

        public bool IsSelected(long aIndex)
        {
            lock (this._Lock) { return this._Selected.Contains(aIndex); }
        }

        /// <summary>
        /// 设置一行的选中（不在列表中的索引不选）
        /// </summary>
        public void SetSelect(long aIndex, bool aSelected)
        {
            lock (this._Lock)
            {
                if (!aSelected)
                {
                    this._Selected.Remove(aIndex);
                }
                else if (this._Indexes.Contains(aIndex))
                {
                    this._Selected.Add(aIndex);
                }
            }
        }

        public void ClearSelect()
        {
            lock (this._Lock) { this._Selected.Clear(); }
        }

        #endregion
    }
}
