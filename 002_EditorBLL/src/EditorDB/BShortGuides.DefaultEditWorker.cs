/*
 * Updates one chosen column across a batch of short-guide rows picked by UUID. Each matching row
 * is read into a model and the field named by Context.aColumn is overwritten with Context.aData.
 * The row is then re-validated, its JSON LocalStatus list is merged with the new results, a
 * Default tag is promoted to Update, and the row is written back through an update command
 * prepared once per batch. Progress is counted and reported per row, and a cancel request or a
 * false _TaskResult stops the loop. Any exception is logged and sets _TaskResult false. The file
 * also declares a holder of column-name predicates and the context and state types for a delete
 * task.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.Domain.Common;
using Editor.Domain.Error;
using Editor.Domain.Config;

namespace Editor.BLL.EditorDB
{
    //(同步)例句短句表
    public partial class BShortGuides
    {
        private sealed partial class EditDefaultTaskState
        {
            /// <summary>
            /// Processes one batch of UUIDs. Every row in it gets the same new value, a fresh
            /// validation status and the same timestamp _UpdateTime.
            /// </summary>
            internal void RunUpdate(List<Int64> taskUuid)
            {
                try
                {
                    // The catch block below sets this flag false, so after one failed batch any
                    // later call returns here without touching the database.
                    if (!_TaskResult)
                        return;

                    // Cancellation is checked once before any command is built and again for every
                    // row read.
                    if (Context.aComm.IsCancel)
                        return;

                    //批量修改字段
                    List<SqlWhere> wheres = new List<SqlWhere>();
                    // Limits the select to rows whose UUID comes from taskUuid. The select and
                    // update commands both use the shared Context._DBHelper.Conn connection.
                    SqlWhere where = guideDal.GetWhereContain(ESqlConnectionSign.And, JW_ShortGuides.UUID, taskUuid);
                    wheres.Add(where);
                    DbCommand cmdCount = guideDal.GetSelectCommand(Context._DBHelper.Conn, wheres, null, null, null);
                    // The update command is built once for _UpdateColumns and reused for every
                    // row. Only its parameter values change per row.
                    DbCommand updateCommand = ExtendAdRows.UpdateCommand(guideDal, Context._DBHelper.Conn, _UpdateColumns.ToArray());
                    // The tag command is also built once, but it runs only when
                    // EditorConfig.IgnoreTagCheck is 0.
                    DbCommand updateTagCommand = DefaultTagCommand(Context._DBHelper.Conn);

                    // The using block disposes the reader on every exit path, including the early
                    // returns inside the loop.
                    using (DbDataReader r = guideDal.ExecuteReader(cmdCount))
                    {
                        // A null reader means no row is processed and no progress is reported for
                        // this batch.
                        if (r != null)
                        {
                            while (r.Read())
                            {
                                // Checked per row, so a failure or cancel can stop a batch
                                // halfway. Rows written before that point stay updated.
                                if (!_TaskResult)
                                    return;

                                if (Context.aComm.IsCancel)
                                    return;

                                var model = new MShortGuides();
                                // Loads the stored values first, so all fields except the one
                                // overwritten below are written back unchanged.
                                BShortGuides.ReaderToModel(r, model, null);
                                // Only the Title, Text and Url fields can be edited here. A column
                                // name matching no case leaves the data fields as read, but
                                // LocalStatus, Tag and LastUpdateTime are still refreshed and
                                // written.
                                switch (Context.aColumn)
                                {
                                    case JW_ShortGuides.Title1: model.Title1 = Context.aData; break;
                                    case JW_ShortGuides.Title2: model.Title2 = Context.aData; break;
                                    case JW_ShortGuides.Title3: model.Title3 = Context.aData; break;
                                    case JW_ShortGuides.Title4: model.Title4 = Context.aData; break;
                                    case JW_ShortGuides.Text11: model.Text11 = Context.aData; break;
                                    case JW_ShortGuides.Text12: model.Text12 = Context.aData; break;
                                    case JW_ShortGuides.Text13: model.Text13 = Context.aData; break;
                                    case JW_ShortGuides.Text14: model.Text14 = Context.aData; break;
                                    case JW_ShortGuides.Text21: model.Text21 = Context.aData; break;
                                    case JW_ShortGuides.Text22: model.Text22 = Context.aData; break;
                                    case JW_ShortGuides.Text23: model.Text23 = Context.aData; break;
                                    case JW_ShortGuides.Text24: model.Text24 = Context.aData; break;
                                    case JW_ShortGuides.Text31: model.Text31 = Context.aData; break;
                                    case JW_ShortGuides.Text32: model.Text32 = Context.aData; break;
                                    case JW_ShortGuides.Text33: model.Text33 = Context.aData; break;
                                    case JW_ShortGuides.Text34: model.Text34 = Context.aData; break;
                                    case JW_ShortGuides.Text41: model.Text41 = Context.aData; break;
                                    case JW_ShortGuides.Text42: model.Text42 = Context.aData; break;
                                    case JW_ShortGuides.Text43: model.Text43 = Context.aData; break;
                                    case JW_ShortGuides.Text44: model.Text44 = Context.aData; break;
                                    case JW_ShortGuides.Url11: model.Url11 = Context.aData; break;
                                    case JW_ShortGuides.Url12: model.Url12 = Context.aData; break;
                                    case JW_ShortGuides.Url13: model.Url13 = Context.aData; break;
                                    case JW_ShortGuides.Url14: model.Url14 = Context.aData; break;
                                    case JW_ShortGuides.Url21: model.Url21 = Context.aData; break;
                                    case JW_ShortGuides.Url22: model.Url22 = Context.aData; break;
                                    case JW_ShortGuides.Url23: model.Url23 = Context.aData; break;
                                    case JW_ShortGuides.Url24: model.Url24 = Context.aData; break;
                                    case JW_ShortGuides.Url31: model.Url31 = Context.aData; break;
                                    case JW_ShortGuides.Url32: model.Url32 = Context.aData; break;
                                    case JW_ShortGuides.Url33: model.Url33 = Context.aData; break;
                                    case JW_ShortGuides.Url34: model.Url34 = Context.aData; break;
                                    case JW_ShortGuides.Url41: model.Url41 = Context.aData; break;
                                    case JW_ShortGuides.Url42: model.Url42 = Context.aData; break;
                                    case JW_ShortGuides.Url43: model.Url43 = Context.aData; break;
                                    case JW_ShortGuides.Url44: model.Url44 = Context.aData; break;
                                }

                                //数据语法校验
                                List<ValidResult> eCodeList = BShortGuides.ToValid(Context.aKey, model);

                                // Keeps only the column name and error code of each validation
                                // result. The list stays null when validation returns null or
                                // nothing.
                                List<LocalStatusModel> addLocalStatus = null;
                                if (eCodeList != null && eCodeList.Count > 0)
                                {
                                    addLocalStatus = new List<LocalStatusModel>();
                                    foreach (var item in eCodeList)
                                    {
                                        LocalStatusModel newLocalStatus = new LocalStatusModel();
                                        newLocalStatus.ColumnName = item.ColumnName;
                                        newLocalStatus.ErrorCode = item.ErrorCode;
                                        addLocalStatus.Add(newLocalStatus);
                                    }
                                }
                                // LocalStatus holds a JSON list of status entries; a null result
                                // is treated as no entries.
                                var tagLocalStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(model.LocalStatus);    //获得当前的tag状态
                                // With new errors, entries whose ColumnName equals the table name
                                // are dropped and the new ones appended. Example: a stored list of
                                // two entries, one carrying the table name, plus one new error
                                // gives two entries: the surviving old one and the new one.
                                if (addLocalStatus != null && addLocalStatus.Count > 0)
                                {
                                    if (tagLocalStatus == null)
                                    {
                                        tagLocalStatus = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        tagLocalStatus.RemoveAll(e => e.ColumnName == JW_ShortGuides.TableName);
                                    }
                                    tagLocalStatus.AddRange(addLocalStatus);
                                }
                                else
                                {
                                    // With no new errors, only the table-name entries are removed
                                    // and any other stored entries are kept.
                                    if (tagLocalStatus != null)
                                        tagLocalStatus.RemoveAll(e => e.ColumnName == JW_ShortGuides.TableName);
                                }
                                // An empty list is stored as an empty string rather than as a
                                // serialized empty array.
                                if (tagLocalStatus == null || tagLocalStatus.Count == 0)
                                {
                                    model.LocalStatus = "";
                                }
                                else
                                {
                                    model.LocalStatus = JsonHelper.SerializeObject(tagLocalStatus);
                                }
                                // Only a Default tag is changed, to Update. Any other tag value is
                                // kept as it is.
                                if (model.Tag == ETagType.Default)
                                {
                                    model.Tag = ETagType.Update;
                                }
                                model.LastUpdateTime = _UpdateTime;

                                // Sets the UUID parameter that selects the row to update, then
                                // fills the column parameters from the edited model.
                                guideDal.SetParameter(updateCommand, JW_ShortGuides.UUID, model.UUID);
                                guideDal.SetParameter(updateCommand, model, _UpdateColumns.ToArray());

                                guideDal.ExecuteNonQuery(updateCommand);
                                // Runs after the main update for the same UUID, and only when the
                                // config value IgnoreTagCheck is 0.
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    guideDal.SetParameter(updateTagCommand, JW_ShortGuides.UUID, model.UUID);
                                    guideDal.ExecuteNonQuery(updateTagCommand);        //修改导出的Tag的状态
                                }

                                // Records the row's group UUID under the ShortGuides data type. It
                                // is added once per processed row, so rows sharing a group add the
                                // same UUID again.
                                Context._TreeStatus.Add(EDataType.ShortGuides, model.GroupUUID);

                                // The counter is incremented through a ref, then the current and
                                // total counts are reported through the task command.
                                Pro.Common.MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // This method opens no transaction, so rows written before the exception stay
                    // written. Only the flag records the failure.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Holds a single shared Instance. Each MatchesColumn method applies the same test as the
        /// RemoveAll lambdas in RunUpdate: ColumnName equal to JW_ShortGuides.TableName. The static
        /// Predicate fields have the matching delegate type for such tests.
        /// </summary>
        [Serializable]
        private sealed class ColumnNamePredicates
        {
            public static readonly ColumnNamePredicates Instance = new ColumnNamePredicates();
            public static Predicate<LocalStatusModel> ColumnNameAddMatch;
            public static Predicate<LocalStatusModel> ColumnNameRemoveMatch;
            public static Predicate<LocalStatusModel> ColumnNameMatch04;
            public static Predicate<LocalStatusModel> ColumnNameMatch05;
            public static Predicate<LocalStatusModel> ColumnNameMatch06;
            public static Predicate<LocalStatusModel> ColumnNameMatch07;
            public static Predicate<LocalStatusModel> ColumnNameMatch08;
            public static Predicate<LocalStatusModel> ColumnNameMatch09;
            public static Predicate<LocalStatusModel> ColumnNameMatch10;
            public static Predicate<LocalStatusModel> ColumnNameMatch11;
            public static Predicate<LocalStatusModel> ColumnNameMatch12;
            public static Predicate<LocalStatusModel> ColumnNameMatch13;
            public static Predicate<LocalStatusModel> ColumnNameMatch14;
            public static Predicate<LocalStatusModel> ColumnNameMatch15;
            public static Predicate<LocalStatusModel> ColumnNameMatch16;
            public static Predicate<LocalStatusModel> ColumnNameMatch17;

            /// <summary>
            /// Like every method of this class, returns true only for an entry whose ColumnName
            /// equals JW_ShortGuides.TableName; a null ColumnName compares false.
            /// </summary>
            internal bool MatchesColumnA(LocalStatusModel e)
            {
                return e.ColumnName == JW_ShortGuides.TableName;
            }

            internal bool MatchesColumnB(LocalStatusModel e)
            {
                return e.ColumnName == JW_ShortGuides.TableName;
            }

            internal bool MatchesColumnC(LocalStatusModel e)
            {
                return e.ColumnName == JW_ShortGuides.TableName;
            }

            internal bool MatchesColumnD(LocalStatusModel e)
            {
                return e.ColumnName == JW_ShortGuides.TableName;
            }

            internal bool MatchesColumnE(LocalStatusModel e)
            {
                return e.ColumnName == JW_ShortGuides.TableName;
            }

            internal bool MatchesColumnF(LocalStatusModel e)
            {
                return e.ColumnName == JW_ShortGuides.TableName;
            }

            internal bool MatchesColumnG(LocalStatusModel e)
            {
                return e.ColumnName == JW_ShortGuides.TableName;
            }

            internal bool MatchesColumnH(LocalStatusModel e)
            {
                return e.ColumnName == JW_ShortGuides.TableName;
            }

            internal bool MatchesColumnI(LocalStatusModel e)
            {
                return e.ColumnName == JW_ShortGuides.TableName;
            }

            internal bool MatchesColumnJ(LocalStatusModel e)
            {
                return e.ColumnName == JW_ShortGuides.TableName;
            }

            internal bool MatchesColumnK(LocalStatusModel e)
            {
                return e.ColumnName == JW_ShortGuides.TableName;
            }

            internal bool MatchesColumnL(LocalStatusModel e)
            {
                return e.ColumnName == JW_ShortGuides.TableName;
            }

            internal bool MatchesColumnM(LocalStatusModel e)
            {
                return e.ColumnName == JW_ShortGuides.TableName;
            }

            internal bool MatchesColumnN(LocalStatusModel e)
            {
                return e.ColumnName == JW_ShortGuides.TableName;
            }

            internal bool MatchesColumnO(LocalStatusModel e)
            {
                return e.ColumnName == JW_ShortGuides.TableName;
            }

            /// <summary>
            /// Uses the same test as the other MatchesColumn methods, so any one of them gives the
            /// same result for the same entry.
            /// </summary>
            internal bool MatchesColumnP(LocalStatusModel e)
            {
                return e.ColumnName == JW_ShortGuides.TableName;
            }
        }

        /// <summary>
        /// Groups what a delete task needs: the task command for cancel and progress reports, the
        /// database helper and its connection, the key and the tree-status collector.
        /// </summary>
        private sealed class EditDelete3And4Context
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public DBKey aKey;
            public TreeEditStatusFactory _TreeStatus;
        }

        private sealed partial class EditDelete3And4TaskState
        {
            /// <summary>
            /// _TaskResult is the failure flag, _UpdateColumns and _UpdateTime set what each write
            /// sets, and the two counts feed progress reports, the same roles these fields play in
            /// RunUpdate.
            /// </summary>
            public Boolean _TaskResult;
            public List<string> _UpdateColumns;
            public DateTime _UpdateTime;
            public Int32 _TaskCurrentCount;
            public Int32 _TaskTotalCount;
            public EditDelete3And4Context Context;
        }
    }
}
