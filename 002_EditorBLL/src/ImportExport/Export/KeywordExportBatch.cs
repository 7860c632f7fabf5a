/*
 * Builds tab-separated text for a batch edit from the keywords whose IDs were selected.
 * ExportToBatch picks the output columns from the select type and the batch column config. It then
 * queries the keyword table one chunk of IDs at a time, over a connection opened in the
 * constructor, and turns each row into an MKeyword. ExportLine renders that model as one string
 * per column through ExportHelper. Rows are joined with tabs and newlines into a single
 * StringBuilder, progress and cancellation go through the TaskCommand, and errors are logged
 * rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using System.Data.Common;
using Pro.Common.Tools;
using Pro.Common;

using Editor.BLL.EditorDB;
using Editor.Domain.Config;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Import;
using Editor.Domain.EditorDB;
using Editor.Domain.Common.StringCache;
using Editor.Domain.Common.Export;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Bootstrap2;


namespace Editor.BLL.ImportExport.Export
{
    public class KeywordExportBatch
    {
        private ExportHelper _ExportHelper = new ExportHelper();
        private TaskCommand _TaskCommand;
        private DBKey _DBKey;
        private List<long> _SelectedUuid;
        private EBatchEditSelectType _BatchEditSelectType;

        /// <summary>
        /// One instance is shared by every ExportLine call, so each cell text passes through it.
        /// </summary>
        private StringReference _StringReference;
        /// <summary>
        /// Fetched once for the DBKey in the constructor and reused by the query of every chunk.
        /// </summary>
        private DbConnection _Conn;

        public KeywordExportBatch(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, EBatchEditSelectType aBatchEditSelectType)
        {
            _DBKey = aKey;
            _BatchEditSelectType = aBatchEditSelectType;
            _TaskCommand = aComm;
            _SelectedUuid = aSelectedUuid;
            _Conn = Editor.BLL.Factory.DalFactory.DBManager.DBConn.GetConn(aKey);
            _StringReference = new StringReference();
        }

        /// <summary>
        /// Returns false on cancellation before the query stage or on an error outside the chunk
        /// loop. Otherwise it returns true, even when some chunk failed and was only logged.
        /// oBatchText starts empty so it is assigned on every path.
        /// </summary>
        public bool ExportToBatch(out string oBatchText)
        {
            oBatchText = "";
            try
            {
                if (_TaskCommand.IsCancel) { return false; }
                // Progress is counted against the number of selected IDs, so with 10 IDs the third
                // row read reports 3 of 10; an ID with no matching row leaves the final count
                // short of the total.
                int _TaskTotalCount = _SelectedUuid.Count;
                int _TaskCurrentCount = 0;

                StringBuilder _ExportSB = new StringBuilder();

                List<string> KeywordColumn = new List<string>();
                // Only in Contain mode do PName and GName lead each line, ahead of the configured
                // batch columns.
                if(_BatchEditSelectType==EBatchEditSelectType.Contain)
                {
                    KeywordColumn.Add(DBName.FN_PName);
                    KeywordColumn.Add(DBName.FN_GName);
                }
                KeywordColumn.AddRange(ExportColumnConfig.Keyword_Batch);

                if (_TaskCommand.IsCancel) { return false; }

                // The select list always begins with the two columns named by string-table entries
                // 12488 and 21694, and entry 12488 is also the column each chunk is filtered on
                // below.
                List<SqlColumn> _KeywordSelectColumn = new List<SqlColumn>();
                _KeywordSelectColumn.Add(new SqlColumn() { ColumnName = StringTable.StringTable.GetString(12488), TableName = JW_Keyword.TableName });
                _KeywordSelectColumn.Add(new SqlColumn() { ColumnName = StringTable.StringTable.GetString(21694), TableName = JW_Keyword.TableName });
                foreach (string _Column in KeywordColumn)
                {
                    // PName and GName are kept out of the select list because, when needed, they
                    // are read from the reader by name rather than mapped by ReaderToModel.
                    if (_Column != DBName.FN_PName && _Column != DBName.FN_GName)
                    {
                        _KeywordSelectColumn.Add(new SqlColumn() { ColumnName = _Column, TableName = JW_Keyword.TableName });
                    }
                }

                // Splitting the IDs by EditorConfig.TaskCount bounds the ID list in each query's
                // contain condition; each chunk runs its own query and its own reader callback.
                List<List<long>> _ScopeSelectedUuid = TaskSplitHelper<long>.SplitCollectionsByPer(this._SelectedUuid, EditorConfig.TaskCount);
                foreach (var _Scope in _ScopeSelectedUuid)
                {
                    try
                    {
                        //查询条件
                        List<SqlWhere> _Where = new List<SqlWhere>();
                        SqlWhere _WhereOne = Editor.BLL.Factory.DalFactory.EditorDB.Keyword.GetWhereContain(ESqlConnectionSign.And,
                            StringTable.StringTable.GetString(12488), _Scope);
                        _Where.Add(_WhereOne);

                        BKeyword.GetDataReader(Editor.BLL.Factory.DalFactory.EditorDB.Keyword.GetSelectUnionCommand(_Conn,
                                _Where, null, null, _KeywordSelectColumn.ToArray()), delegate(DbDataReader _Reader)
                        {

                            while (_Reader.Read())
                            {
                                // Cancellation is checked once per row, and returning here leaves
                                // only the reader callback, not ExportToBatch.
                                if (this._TaskCommand.IsCancel) { return; }

                                MKeyword _Model = new MKeyword();
                                BKeyword.ReaderToModel(_Reader, _Model, _KeywordSelectColumn.ToArray());
                                if (_BatchEditSelectType == EBatchEditSelectType.Contain)
                                {
                                    _Model.PName = _Reader[DBName.FN_PName].ToString();
                                    _Model.GName = _Reader[DBName.FN_GName].ToString();
                                }
                                // GPrice is always overwritten by a parse of the reader's text
                                // value, whatever ReaderToModel put there. This means GPrice
                                // must be present in the result.
                                _Model.GPrice = MyConvert.ToDouble(_Reader[DBName.FN_GPrice].ToString());

                                List<string> _LResult = this.ExportLine(_Model, KeywordColumn);
                                // Cells are joined with tabs and no trailing tab, so values a, b
                                // and c become "a\tb\tc", followed by the newline appended below.
                                for (int i = 0; i < _LResult.Count; i++)
                                {
                                    _ExportSB.Append(_LResult[i]);
                                    if (i != _LResult.Count - 1)
                                    {
                                        _ExportSB.Append("\t");
                                    }
                                }
                                _ExportSB.AppendLine();

                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                _TaskCommand.ReportValue(_TaskCurrentCount, _TaskTotalCount);  //递增显示进度
                            }
                        });

                        // The builder accumulates across chunks, so this holds every row so far;
                        // if a later chunk throws it is logged and skipped, and the earlier text
                        // stays in oBatchText.
                        oBatchText = _ExportSB.ToString();
                    }
                    catch (Exception _Ex)
                    {
                        ServiceLocator.GetLogParent().Print.Error(_Ex);
                    }
                }

                return true;
            }
            catch (Exception _Ex)
            {
                ServiceLocator.GetLogParent().Print.Error(_Ex);
                return false;
            }
        }

        /// <summary>
        /// Produces one cell per entry of aKeywordColumn in the same order, so the cells line up
        /// with the columns chosen in ExportToBatch. Returns null for a null model or when a text
        /// lookup throws.
        /// </summary>
        private List<string> ExportLine(MKeyword c, List<string> aKeywordColumn)
        {
            try
            {
                if (c == null) { return null; }

                List<string> _KeywordResult = new List<string>();
                foreach (string item in aKeywordColumn)
                {
                    _KeywordResult.Add(_StringReference.GetReference(this._ExportHelper.Keyword_GetText(this._DBKey, c, item)));
                }
                return _KeywordResult;
            }
            catch (Exception _Ex)
            {
                ServiceLocator.GetLogParent().Print.Error(_Ex);
                return null;
            }
        }
    }
}
