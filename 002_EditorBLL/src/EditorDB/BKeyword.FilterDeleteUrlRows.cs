/*
 * Holds nested helpers used by BKeyword's batch keyword operations. KeywordSource gets predicates
 * that test whether a keyword's field equals the minimum or maximum of that field across
 * aSourceList. AllWordListHolder removes a word from a list by UUID. Each context/state pair
 * drives one batch task: the context carries the shared command, connection and tracking objects,
 * and the state carries flags, columns and progress counters. RunDelete and RunUrlEdit are called
 * once per batch of UUIDs; both read the matching keyword rows and write each one back, and both
 * stop early once _TaskResult is false or the command is cancelled.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using Editor.BLL.Factory;
using Editor.DalInterface.Basic;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;


namespace Editor.BLL.EditorDB
{
    public partial class BKeyword
    {
        private sealed partial class KeywordSource
        {
            /// <summary>
            /// True when c's MobileQuality equals the smallest MobileQuality in aSourceList; the
            /// minimum is recomputed on every call, so filtering n items with this predicate scans
            /// the list n times.
            /// </summary>
            internal bool MatchesMinMobileQuality(MKeyword c)
            {
                // Ties all match: with source values 3, 5, 3, both keywords holding 3 return true.
                return c.MobileQuality == aSourceList.Min(e => e.MobileQuality);
            }

            internal bool MatchesMinQuality(MKeyword c)
            {
                return c.Quality == aSourceList.Min(e => e.Quality);
            }

            /// <summary>
            /// Same pattern as the other minimum predicates, compared on Price; uses == on the
            /// field values, so only exact equality counts as a match.
            /// </summary>
            internal bool MatchesMinPrice(MKeyword c)
            {
                return c.Price == aSourceList.Min(e => e.Price);
            }

            internal bool MatchesMinRClick(MKeyword c)
            {
                return c.RClick == aSourceList.Min(e => e.RClick);
            }

            internal bool MatchesMinRCost(MKeyword c)
            {
                return c.RCost == aSourceList.Min(e => e.RCost);
            }

            internal bool MatchesMinRCpc(MKeyword c)
            {
                return c.RCpc == aSourceList.Min(e => e.RCpc);
            }

            internal bool MatchesMinRCtr(MKeyword c)
            {
                return c.RCtr == aSourceList.Min(e => e.RCtr);
            }

            internal bool MatchesMinRImpression(MKeyword c)
            {
                return c.RImpression == aSourceList.Min(e => e.RImpression);
            }

            /// <summary>
            /// Maximum counterparts of the minimum predicates; with prices 1.5, 2.0, 2.0, both
            /// keywords priced 2.0 match.
            /// </summary>
            internal bool MatchesMaxPrice(MKeyword c)
            {
                return c.Price == aSourceList.Max(e => e.Price);
            }

            internal bool MatchesMaxQuality(MKeyword c)
            {
                return c.Quality == aSourceList.Max(e => e.Quality);
            }

            internal bool MatchesMaxMobileQuality(MKeyword c)
            {
                return c.MobileQuality == aSourceList.Max(e => e.MobileQuality);
            }
        }

        /// <summary>
        /// Wraps the word list so a removal-by-UUID method can be passed around with the list it
        /// edits.
        /// </summary>
        private sealed class AllWordListHolder
        {
            public List<MKeyword> aAllWord;

            internal void RemoveWord(MKeyword m)
            {
                // Find returns only the first keyword with the same UUID, so at most one entry is
                // removed; if none matches, Find yields null and no keyword is removed.
                aAllWord.Remove(aAllWord.Find(c => c.UUID == m.UUID));
            }
        }

        /// <summary>
        /// Objects shared by every delete batch: the command used for cancel checks and progress,
        /// the open connection, the grid index and the tree edit-status tracker.
        /// </summary>
        private sealed class DeleteContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// _TaskResult must start true for any batch to do work; a failing batch sets it false so
        /// every later or still-running batch exits at its next check. _ParentDic is used as a set
        /// of touched group UUIDs, key and value both being the group UUID.
        /// </summary>
        private sealed class DeleteTaskState
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public ConcurrentDictionary<long, long> _ParentDic;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public DeleteContext Context;

            /// <summary>
            /// Handles one batch: selects the rows whose UUID is in taskUuid, then removes or marks
            /// each row and records its group and progress.
            /// </summary>
            internal void RunDelete(List<long> taskUuid)
            {
                try
                {
                    // Checked before any command is built, so a failed or cancelled task skips the
                    // whole batch.
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (Context.aComm.IsCancel)
                    {
                        return;
                    }


                    List<SqlWhere> tWhereList = new List<SqlWhere>();
                    var tWhere = keywordDal.GetWhereContain(ESqlConnectionSign.And, JW_Keyword.UUID, taskUuid);
                    tWhereList.Add(tWhere);


                    var tGetDBCommand = keywordDal.GetSelectCommand(Context._DBHelper.Conn, tWhereList, null, null, _SelectColumns);
                    // The update and delete commands are built once per batch with a placeholder
                    // UUID of 0; the real UUID is set as a parameter for each row before
                    // execution.
                    var tGetDataCommand = keywordDal.GetUpdateCommand(Context._DBHelper.Conn, 0L, _UpdateColumns);
                    var tDelCmd = keywordDal.GetDeleteCommand(Context._DBHelper.Conn, 0);
                    var tBasic = (IBasic)keywordDal;

                    using (DbDataReader tReader = tBasic.ExecuteReader(tGetDBCommand))
                    {
                        if (tReader != null)
                        {
                            // The flags are re-checked per row so a failure or cancel stops
                            // reading mid-batch; returning inside the using still disposes the
                            // reader.
                            while (tReader.Read())
                            {
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (Context.aComm.IsCancel)
                                {
                                    return;
                                }
                                MKeyword tData = new MKeyword();
                                ReaderToModel(tReader, tData, _SelectColumns);

                                //做增删操作
                                if (tData.Tag == ETagType.Add)
                                {
                                    // Rows still tagged Add are removed from the grid index and
                                    // physically deleted from the table; rows with any other tag
                                    // are kept and rewritten with the Delete tag and a fresh
                                    // LastUpdateTime.
                                    Context._GridAgent.Delete(EDataType.Keyword, tData.UUID);
                                    tBasic.SetParameter(tDelCmd, JW_Keyword.UUID, tData.UUID);
                                    tBasic.ExecuteNonQuery(tDelCmd);
                                }
                                else
                                {
                                    tData.Tag = ETagType.Delete;
                                    tData.LastUpdateTime = DateTime.Now;
                                    tBasic.SetParameter(tGetDataCommand, JW_Keyword.UUID, tData.UUID);
                                    // Copies the changed Tag and LastUpdateTime into the update
                                    // command's column parameters, after the UUID parameter has
                                    // been set for this row.
                                    keywordDal.SetParameter(tGetDataCommand, tData, _UpdateColumns);
                                    tBasic.ExecuteNonQuery(tGetDataCommand);
                                }

                                // Indexer assignment means a group reached by several rows is
                                // stored once, with no duplicate-key error.
                                _ParentDic[tData.GroupUUID] = tData.GroupUUID;

                                Context._TreeStatus.Add(EDataType.Keyword, tData.GroupUUID);

                                // Progress counts every processed row in both branches, and is
                                // reported after each one against _TaskTotalCount.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);

                            }//end while
                        }//reader not null
                    }//using
                }
                catch (Exception ex)
                {
                    // The exception is logged rather than rethrown; the caller learns of the
                    // failure only through _TaskResult being false.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                    return;

                }
            }
        }

        /// <summary>
        /// Per-task inputs for a URL edit; ColumnMatchOnAdd and ColumnMatchOnClear start null and
        /// are filled with delegates on first use.
        /// </summary>
        private sealed class UrlEditContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public URLEditModel aData;
            public DBKey aKey;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
            public Predicate<LocalStatusModel> ColumnMatchOnAdd;
            public Predicate<LocalStatusModel> ColumnMatchOnClear;

            /// <summary>
            /// True when the status entry's column is one of the edited columns in aData.Coloums;
            /// MatchesEditedColumnForClear applies the same test.
            /// </summary>
            internal bool MatchesEditedColumn(LocalStatusModel e)
            {
                return aData.Coloums.Contains(e.ColumnName);
            }

            internal bool MatchesEditedColumnForClear(LocalStatusModel e)
            {
                return aData.Coloums.Contains(e.ColumnName);
            }
        }

        /// <summary>
        /// _UpdateTime is a single timestamp applied to every row in the task, unlike the delete
        /// path, which stamps each row with DateTime.Now.
        /// </summary>
        private sealed class UrlEditTaskState
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public List<string> _UpdateColumns;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public DateTime _UpdateTime;
            public UrlEditContext Context;

            /// <summary>
            /// Handles one batch: selects the rows, applies the URL edit, revalidates the edited
            /// columns, merges the validation results into LocalStatus and writes each changed row
            /// back.
            /// </summary>
            internal void RunUrlEdit(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (Context.aComm.IsCancel)
                    {
                        return;
                    }

                    #region where sort group

                    List<SqlWhere> tWhereList = new List<SqlWhere>();
                    var tWhere = keywordDal.GetWhereContain(ESqlConnectionSign.And, JW_Keyword.UUID, taskUuid);
                    tWhereList.Add(tWhere);

                    #endregion
                    var tGetDBCommand = keywordDal.GetSelectCommand(Context._DBHelper.Conn, tWhereList, null, null, _SelectColumns);
                    var tGetDataCommand = keywordDal.GetUpdateCommand(Context._DBHelper.Conn, 0L, _UpdateColumns.ToArray());
                    // Built with a placeholder UUID list of 0 and re-parameterised with each row's
                    // UUID before it runs.
                    var tGetTagCommand = keywordDal.GetDefaultTagCommand(Context._DBHelper.Conn, new List<long> { 0L });
                    var tBasic = (IBasic)keywordDal;

                    using (DbDataReader tReader = tBasic.ExecuteReader(tGetDBCommand))
                    {
                        if (tReader != null)
                        {
                            while (tReader.Read())
                            {
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (Context.aComm.IsCancel)
                                {
                                    return;
                                }
                                MKeyword tKeyword = new MKeyword();

                                ReaderToModel(tReader, tKeyword, _SelectColumns);

                                // Rows that URLEditFun rejects still advance progress but are not
                                // written and do not add to SuccessCount.
                                if (!URLEditFun(tKeyword, Context.aData))
                                {
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    continue;
                                }

                                // Only the edited columns are validated, so status entries for
                                // other columns are left as they were.
                                List<ValidResult> tValid = ToValid(Context.aKey, tKeyword, Context.aData.Coloums, true);
                                //本地状态
                                List<LocalStatusModel> tLocalStatus = null;
                                if (tValid != null && tValid.Count > 0)
                                {
                                    tLocalStatus = new List<LocalStatusModel>();
                                    foreach (ValidResult tResult in tValid)
                                    {
                                        LocalStatusModel newLocalStatus = new LocalStatusModel();
                                        newLocalStatus.ColumnName = tResult.ColumnName;
                                        newLocalStatus.ErrorCode = tResult.ErrorCode;
                                        tLocalStatus.Add(newLocalStatus);
                                    }
                                }

                                // Merge example: old status has errors on columns A and B and the
                                // edited columns are {B}. A new error on B replaces the old B
                                // entry, giving A plus the new B; no new errors removes B and
                                // leaves only A.
                                List<LocalStatusModel> oldLocalStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(tKeyword.LocalStatus);
                                if (tLocalStatus != null && tLocalStatus.Count > 0)
                                {
                                    if (oldLocalStatus == null)
                                    {
                                        oldLocalStatus = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        // The ?? assignment stores the predicate on first use, so
                                        // later rows reuse it instead of creating a new delegate
                                        // each time.
                                        oldLocalStatus.RemoveAll(Context.ColumnMatchOnAdd ?? (Context.ColumnMatchOnAdd = Context.MatchesEditedColumn));
                                    }
                                    oldLocalStatus.AddRange(tLocalStatus);
                                }
                                else
                                {
                                    if (oldLocalStatus != null)
                                    {
                                        oldLocalStatus.RemoveAll(Context.ColumnMatchOnClear ?? (Context.ColumnMatchOnClear = Context.MatchesEditedColumnForClear));
                                    }
                                }
                                // An empty or missing status list is stored as an empty string
                                // rather than as serialized "[]".
                                if (oldLocalStatus == null || oldLocalStatus.Count == 0)
                                {
                                    tKeyword.LocalStatus = "";
                                }
                                else
                                {
                                    tKeyword.LocalStatus = JsonHelper.SerializeObject(oldLocalStatus);
                                }

                                // Only Default rows become Update; rows tagged Add or anything
                                // else keep their tag.
                                if (tKeyword.Tag == ETagType.Default)
                                {
                                    tKeyword.Tag = ETagType.Update;
                                }
                                tKeyword.LastUpdateTime = _UpdateTime;
                                tBasic.SetParameter(tGetDataCommand, JW_Keyword.UUID, tKeyword.UUID);
                                keywordDal.SetParameter(tGetDataCommand, tKeyword, _UpdateColumns.ToArray());
                                tBasic.ExecuteNonQuery(tGetDataCommand);
                                // When IgnoreTagCheck is 0, the tag command runs for this row's
                                // UUID straight after its update.
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    tBasic.SetParameter(tGetTagCommand, JW_Keyword.UUID, tKeyword.UUID);
                                    tBasic.ExecuteNonQuery(tGetTagCommand);
                                }

                                Context._TreeStatus.Add(EDataType.Keyword, tKeyword.GroupUUID);

                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                // SuccessCount counts only rows that were actually written, so it
                                // can be lower than the progress count.
                                MyTools.CountIncrement(ref Context._EditResult.SuccessCount);
                            }//end while
                        }//reader not null
                    }//using
                }
                catch (Exception ex)
                {
                    // Logs the error and clears _TaskResult so other batches stop; the reader is
                    // disposed by the using before control reaches here.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                    return;

                }
            }
        }

        /// <summary>
        /// Per-task inputs for a word replace, like UrlEditContext but also carrying the grid
        /// index; the two predicate fields start null.
        /// </summary>
        private sealed class WordReplaceContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public WordReplaceEditModel aData;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
            public Predicate<LocalStatusModel> ReplaceColumnMatchOnAdd;
            public Predicate<LocalStatusModel> ReplaceColumnMatchOnClear;

            /// <summary>
            /// True when the status entry's column is in aData.Coloums;
            /// MatchesReplacedColumnForClear runs the same test.
            /// </summary>
            internal bool MatchesReplacedColumn(LocalStatusModel e)
            {
                return aData.Coloums.Contains(e.ColumnName);
            }

            internal bool MatchesReplacedColumnForClear(LocalStatusModel e)
            {
                return aData.Coloums.Contains(e.ColumnName);
            }
        }

        private sealed partial class WordReplaceTaskState
        {
            public bool _TaskResult;
            public List<string> _UpdateColumns;
            public Regex _Regex;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public bool _NeedRepeat;
            public DateTime _UpdateTime;
            public ConcurrentDictionary<long, long> _ParentDic;
            /// <summary>
            /// Links the state to its WordReplaceContext, whose predicates test status entries
            /// against aData.Coloums.
            /// </summary>
            public WordReplaceContext Context;
        }
    }
}
