/*
 * Builds a tab-separated text block of idea records for batch editing. The rows come from the
 * database in chunks of the selected UUIDs. The constructor stores the task command, the DB key
 * and the selection, and gets one connection. ExportToBatch then fixes the output column list,
 * builds one select per chunk of UUIDs and reads each row into an MIdea. GetValues turns each
 * MIdea into strings, and ExportToBatch joins them into one line. Progress and cancellation go
 * through the shared TaskCommand. All chunks append to one StringBuilder, so the out text holds
 * every row read so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Pro.Common;

using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.StringCache;
using Editor.Domain.Common.Export;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;

using Editor.BLL;
using Editor.BLL.Factory;

namespace Editor.BLL.ImportExport.Export
{
    public class IdeaExportBatch
    {
        private TaskCommand _TaskCommand;
        private DBKey _DBKeyName;

        /// <summary>
        /// Its Count is the progress total, so a row that is never read leaves the reported
        /// progress short of 100%.
        /// </summary>
        private List<long> _SelectedUuid;
        /// <summary>
        /// Contain mode adds PName and GName as the first two output columns and reads through the
        /// union select instead of the plain select.
        /// </summary>
        private EBatchEditSelectType _BatchEditSelectType;

        private ExportHelper _ExportHelper;
        private StringReference _StringReference;

        /// <summary>
        /// Opened once from the DB key in the constructor and shared by every chunk's select
        /// command.
        /// </summary>
        System.Data.Common.DbConnection DBConn;

        public IdeaExportBatch(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, EBatchEditSelectType aBatchEditSelectType)
        {
            _ExportHelper = new ExportHelper();

            this._DBKeyName = aKey;
            this._BatchEditSelectType = aBatchEditSelectType;
            this._TaskCommand = aComm;
            this._SelectedUuid = aSelectedUuid;

            DBConn = Editor.BLL.Factory.DalFactory.DBManager.DBConn.GetConn(aKey);

            _StringReference = new StringReference();
        }

        /// <summary>
        /// Returns false only on an early cancel or an outer exception, and then oBatchText stays
        /// empty. A chunk that throws is logged and skipped, and the method still returns true with
        /// the rows that were collected.
        /// </summary>
        public bool ExportToBatch(out string oBatchText)
        {
            oBatchText = "";
            try
            {
                if (_TaskCommand.IsCancel)
                {
                    return false;
                }

                int _TaskTotalCount, _TaskCurrentCount;
                _TaskTotalCount = _SelectedUuid.Count;
                _TaskCurrentCount = 0;

                StringBuilder _ExportSB = new StringBuilder();

                //列
                List<string> IdeaColumn = new List<string>();
                // These two names lead the output column list, so in Contain mode every line
                // starts with PName and GName.
                if (_BatchEditSelectType == EBatchEditSelectType.Contain)
                {
                    IdeaColumn.Add(DBName.FN_PName);
                    IdeaColumn.Add(DBName.FN_GName);
                }

                // The configured idea columns follow in their configured order, and this list
                // fixes the order of the fields on each line.
                IdeaColumn.AddRange(ExportColumnConfig.Idea_Batch);

                if (_TaskCommand.IsCancel)
                {
                    return false;
                }
                //select
                List<SqlColumn> _IdeaSelectColumn = new List<SqlColumn>();
                // The UUID is always selected, ahead of the configured columns.
                _IdeaSelectColumn.Add(new SqlColumn() { ColumnName = Editor.Domain.EditorDB.JW_Idea.UUID, TableName = Editor.Domain.EditorDB.JW_Idea.TableName });

                foreach (string item in IdeaColumn)
                {
                    // PName and GName are not idea-table columns, so they stay out of the select
                    // list and are read by name from the reader further down.
                    if (item == DBName.FN_PName || item == DBName.FN_GName)
                        continue;
                    _IdeaSelectColumn.Add(new SqlColumn() { ColumnName = item, TableName = Editor.Domain.EditorDB.JW_Idea.TableName });
                }

                //数据
                List<List<long>> SplitSelectedUuid = TaskSplitHelper<long>.SplitCollectionsByPer(_SelectedUuid, EditorConfig.TaskCount);

                // Each chunk from the split gets its own WHERE-IN clause, command and reader. The
                // rows still go into the same builder in chunk order.
                foreach (var _SplitIDS in SplitSelectedUuid)
                {
                    // This catch covers one chunk only, so a failing chunk is logged and the loop
                    // goes on to the next one.
                    try
                    {
                        //where
                        List<SqlWhere> _SqlWhere = new List<SqlWhere>();
                        var in1 = Factory.DalFactory.EditorDB.Idea.GetWhereContain(ESqlConnectionSign.And, JW_Idea.UUID, _SplitIDS);
                        _SqlWhere.Add(in1);

                        System.Data.Common.DbCommand _selectcmd = null;
                        if (_BatchEditSelectType == EBatchEditSelectType.Contain)
                        {
                            _selectcmd = Factory.DalFactory.EditorDB.Idea.GetSelectUnionCommand(DBConn, _SqlWhere, null, null, _IdeaSelectColumn.ToArray());
                        }
                        else
                        {
                            _selectcmd = Factory.DalFactory.EditorDB.Idea.GetSelectCommand(DBConn, _SqlWhere, null, null, _IdeaSelectColumn.ToArray());
                        }

                        EditorDB.BIdea.GetDataReader(_selectcmd, _IdeaReader =>
                        {
                            while (_IdeaReader.Read())
                            {
                                // A cancel only ends the reader loop of the current chunk. Any
                                // text already appended stays in the builder.
                                if (this._TaskCommand.IsCancel)
                                {
                                    return;
                                }
                                MIdea _tmpVal = new MIdea();
                                EditorDB.BIdea.ReaderToModel(_IdeaReader, _tmpVal, _IdeaSelectColumn.ToArray());

                                // These names come from the reader columns that the union command
                                // returns. ReaderToModel does not fill them because they are not
                                // in _IdeaSelectColumn.
                                if (_BatchEditSelectType == EBatchEditSelectType.Contain)
                                {
                                    _tmpVal.PName = _IdeaReader[DBName.FN_PName].ToString();
                                    _tmpVal.GName = _IdeaReader[DBName.FN_GName].ToString();
                                }

                                // The fields are joined with tabs and no tab follows the last one.
                                // For example, values a, b, c give "a\tb\tc" followed by
                                // Environment.NewLine.
                                List<string> _tmpdata = GetValues(_tmpVal, IdeaColumn);
                                for (int i = 0; i < _tmpdata.Count; i++)
                                {
                                    _ExportSB.Append(_tmpdata[i]);
                                    if (i != _tmpdata.Count - 1)
                                    {
                                        _ExportSB.Append("\t");
                                    }
                                }
                                _ExportSB.AppendLine();

                                // The count rises once per row written, so with 250 UUIDs
                                // selected, progress reads 100/250 after the hundredth row.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                this._TaskCommand.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        });

                        // The builder is cumulative, so after the last chunk this holds every line
                        // from all chunks.
                        oBatchText = _ExportSB.ToString();
                    }
                    catch (Exception ex)
                    {
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Each value is formatted by ExportHelper for this DB key and column, then passed through
        /// the shared StringReference. The result has the same order and count as aColumn, and null
        /// is returned for a null idea or on an exception.
        /// </summary>
        private List<string> GetValues(MIdea idea, List<string> aColumn)
        {
            try
            {
                if (idea == null)
                {
                    return null;
                }

                List<string> _tmpVal = new List<string>();

                foreach (string item in aColumn)
                {
                    _tmpVal.Add(_StringReference.GetReference(_ExportHelper.Idea_GetText(_DBKeyName, idea, item)));
                }

                return _tmpVal;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
    }
}
