/*
 * Rewrites the URL columns of a link record through URLEditHelper, and defines the private helpers
 * that batch link tasks share. LinkOrderComparer orders links by positions held in a UUID-keyed
 * dictionary. ConflictWorker and DefaultTagWorker each run one command on a connection assigned to
 * them beforehand. PauseEditState.ProcessLinks takes one batch of UUIDs and writes the pause value
 * and the update time onto every matching row. It resets tags, records groups for tree refresh and
 * reports progress. It stops as soon as the task is cancelled or an earlier batch has cleared
 * _TaskResult.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.DalInterface.EditorDB;
using Editor.Domain.Config;
using System.Data;
using Pro.Common;

namespace Editor.BLL.EditorDB
{
	/// <summary>
	/// 链接清单BLL
	/// </summary>
	public partial class BLinks
	{
        #region URL计数替换

        /// <summary>
        /// 链接清单计数替换
        /// </summary>
        /// <param name="aModel"></param>
        /// <returns></returns>
        public static Boolean URLTrackFun(MLinks aSource, MConditionTemplate aModel)
        {
            // Becomes true once any listed column is changed, and stays true even if a later
            // column fails or throws.
            Boolean _Result = false;
            try
            {
                // Names other than Url1 to Url10 match no case and are skipped. A name listed
                // twice edits the already rewritten value a second time.
                foreach (String _Column in aModel.URLModel.Coloums)
                {
                    switch (_Column)
                    {
                        case "Url1":
                            {
                                // The field is replaced only when Result is true, so a failed edit
                                // leaves the old URL in place.
                                URLEditResult _URLResult = URLEditHelper.URLEditHttp(aSource.Url1, aModel);
                                if (_URLResult.Result)
                                {
                                    aSource.Url1 = _URLResult.NewValue;
                                    _Result = true;
                                }
                            }
                            break;
                        case "Url2":
                            {
                                URLEditResult _URLResult = URLEditHelper.URLEditHttp(aSource.Url2, aModel);
                                if (_URLResult.Result)
                                {
                                    aSource.Url2 = _URLResult.NewValue;
                                    _Result = true;
                                }
                            }
                            break;
                        case "Url3":
                            {
                                URLEditResult _URLResult = URLEditHelper.URLEditHttp(aSource.Url3, aModel);
                                if (_URLResult.Result)
                                {
                                    aSource.Url3 = _URLResult.NewValue;
                                    _Result = true;
                                }
                            }
                            break;
                        case "Url4":
                            {
                                URLEditResult _URLResult = URLEditHelper.URLEditHttp(aSource.Url4, aModel);
                                if (_URLResult.Result)
                                {
                                    aSource.Url4 = _URLResult.NewValue;
                                    _Result = true;
                                }
                            }
                            break;
                        case "Url5":
                            {
                                URLEditResult _URLResult = URLEditHelper.URLEditHttp(aSource.Url5, aModel);
                                if (_URLResult.Result)
                                {
                                    aSource.Url5 = _URLResult.NewValue;
                                    _Result = true;
                                }
                            }
                            break;
                        case "Url6":
                            {
                                URLEditResult _URLResult = URLEditHelper.URLEditHttp(aSource.Url6, aModel);
                                if (_URLResult.Result)
                                {
                                    aSource.Url6 = _URLResult.NewValue;
                                    _Result = true;
                                }
                            }
                            break;
                        case "Url7":
                            {
                                URLEditResult _URLResult = URLEditHelper.URLEditHttp(aSource.Url7, aModel);
                                if (_URLResult.Result)
                                {
                                    aSource.Url7 = _URLResult.NewValue;
                                    _Result = true;
                                }
                            }
                            break;
                        case "Url8":
                            {
                                URLEditResult _URLResult = URLEditHelper.URLEditHttp(aSource.Url8, aModel);
                                if (_URLResult.Result)
                                {
                                    aSource.Url8 = _URLResult.NewValue;
                                    _Result = true;
                                }
                            }
                            break;
                        case "Url9":
                            {
                                URLEditResult _URLResult = URLEditHelper.URLEditHttp(aSource.Url9, aModel);
                                if (_URLResult.Result)
                                {
                                    aSource.Url9 = _URLResult.NewValue;
                                    _Result = true;
                                }
                            }
                            break;
                        case "Url10":
                            {
                                URLEditResult _URLResult = URLEditHelper.URLEditHttp(aSource.Url10, aModel);
                                if (_URLResult.Result)
                                {
                                    aSource.Url10 = _URLResult.NewValue;
                                    _Result = true;
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the remaining columns. Fields already rewritten on aSource
                // keep their new values, and _Result still reports them.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

            return _Result;
        }

        #endregion

        /// <summary>
        /// Compares two links by the number stored for each UUID in dicpost. For example, with
        /// dicpost {10:0, 20:3}, comparing 20 with 10 gives 3 &gt; 0 and returns 1. Comparing an
        /// absent UUID 30 with 10 gives -1 &lt; 0 and returns -1.
        /// </summary>
        private sealed class LinkOrderComparer
        {
            /// <summary>
            /// Must be assigned before CompareLinks runs, because the lookups use it directly.
            /// </summary>
            public ConcurrentDictionary<Int64, Int32> dicpost;

            internal int CompareLinks(MLinks xm, MLinks ym)
            {
                // -1 is the position given to a UUID that has no entry. Such links sort ahead of
                // links whose stored number is above -1 and compare equal to each other.
                int _S = -1;
                int _Sx = _S;
                int _Sy = _S;

                // TryGetValue overwrites _S even on a miss, which is why the result is copied into
                // _Sx and _Sy only on success.
                if (dicpost.TryGetValue(xm.UUID, out _S))
                {
                    _Sx = _S;
                }
                if (dicpost.TryGetValue(ym.UUID, out _S))
                {
                    _Sy = _S;
                }

                if (_Sx > _Sy)
                {
                    return 1;
                }
                else if (_Sx < _Sy)
                {
                    return -1;
                }
                return 0;
            }
        }

        /// <summary>
        /// aConn must be set before ClearConflict is called.
        /// </summary>
        private sealed class ConflictWorker
        {
            public DbConnection aConn;

            internal void ClearConflict(long ParentUuid)
            {
                try
                {
                    // The command is built with key 0L, and the real ParentUuid is then bound to
                    // the parameter named by string 19108 before execution.
                    DbCommand _ConflictSQL = linksDal.GetConflictValidCommand(aConn, 0L);
                    linksDal.SetParameter(_ConflictSQL, global::StringTable.StringTable.GetString(19108), ParentUuid);
                    linksDal.ExecuteNonQuery(_ConflictSQL);
                }
                catch (Exception ex)
                {
                    // Failures are only logged, so the caller gets no sign that the command did
                    // not run.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }
        }

        /// <summary>
        /// aConn and aIndexs must be set before ResetTags is called.
        /// </summary>
        private sealed class DefaultTagWorker
        {
            public DbConnection aConn;
            public List<long> aIndexs;

            internal void ResetTags(List<long> taskUuid)
            {
                try
                {
                    // The tag command is built from the aIndexs list held on the worker.
                    DbCommand _TagSQL = linksDal.GetDefaultTagCommand(aConn, aIndexs);
                    linksDal.ExecuteNonQuery(_TagSQL);
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }
        }

        /// <summary>
        /// Inputs shared by every pause batch: the task command used for cancel checks and
        /// progress, the connection source, the pause value written to each link and the collector
        /// of edited groups.
        /// </summary>
        private sealed class PauseEditContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public EPause aData;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Mutable state carried across successive ProcessLinks calls. The columns, the update
        /// time, the running count and the total are set by the caller before the first batch.
        /// </summary>
        private sealed class PauseEditState
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public DateTime _UpdateTime;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public PauseEditContext Parent;

            internal void ProcessLinks(List<long> taskUuid)
            {
                try
                {
                    // A batch that failed earlier makes every later call return without touching
                    // the database.
                    if (!_TaskResult)
                    {
                        return;
                    }

                    if (Parent.aComm.IsCancel)
                    {
                        return;
                    }

                    List<SqlWhere> _Wheres = new List<SqlWhere>();
                    // Selects only rows whose column, named by string 12488, matches one of the
                    // UUIDs in this batch.
                    SqlWhere _WheresParent = linksDal.GetWhereContain(ESqlConnectionSign.And, global::StringTable.StringTable.GetString(12488), taskUuid);
                    _Wheres.Add(_WheresParent);

                    DbCommand _GetLinks = linksDal.GetSelectCommand(Parent._DBHelper.Conn, _Wheres, null, null, _SelectColumns);
                    // The update and tag commands are built once per batch and reused for each
                    // row. The 0L key is rebound to the row's UUID before each execution.
                    DbCommand _UpdateSQL = linksDal.GetUpdateCommand(Parent._DBHelper.Conn, 0L, _UpdateColumns);
                    DbCommand _TagSQL = linksDal.GetDefaultTagCommand(Parent._DBHelper.Conn, 0L);

                    using (DbDataReader read = linksDal.ExecuteReader(_GetLinks))
                    {
                        if (read != null)
                        {
                            while (read.Read())
                            {
                                // Checked on every row so that cancellation or failure stops
                                // mid-batch. Rows already updated stay written.
                                if (!_TaskResult)
                                {
                                    return;
                                }

                                if (Parent.aComm.IsCancel)
                                {
                                    return;
                                }

                                MLinks _Item = new MLinks();
                                ReaderToModel(read, _Item, _SelectColumns);

                                if (_Item.Tag == ETagType.Default)
                                {
                                    _Item.Tag = ETagType.Default;
                                }
                                // Every row in the run gets the same pause value and the same
                                // _UpdateTime, so all of them carry one shared timestamp.
                                _Item.Pause = Parent.aData;
                                _Item.LastUpdateTime = _UpdateTime;

                                // The key is bound first, and then the remaining parameters are
                                // filled from the item for exactly the columns in _UpdateColumns.
                                linksDal.SetParameter(_UpdateSQL, global::StringTable.StringTable.GetString(12488), _Item.UUID);
                                linksDal.SetParameter(_UpdateSQL, _Item, _UpdateColumns);
                                linksDal.ExecuteNonQuery(_UpdateSQL);

                                // The tag command runs only when IgnoreTagCheck is 0. Any other
                                // value skips it for every row.
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    linksDal.SetParameter(_TagSQL, global::StringTable.StringTable.GetString(12488), _Item.UUID);
                                    linksDal.ExecuteNonQuery(_TagSQL);
                                }

                                // Records the row's group, so the tree status factory can refresh
                                // the groups that the run touched.
                                Parent._TreeStatus.Add(EDataType.Links, _Item.GroupUUID);
                                // The counter is passed by ref and carries over between batches,
                                // so progress is reported against the run's total rather than this
                                // batch.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Parent.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    // Clearing the flag makes every later batch return at the first check, so one
                    // failure ends the whole run.
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Inputs for a run that writes one string value into a named column: the column, the
        /// value, a key and the same task, connection and tree collectors as the pause run.
        /// </summary>
        private sealed class DefaultEditContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public string aColumn;
            public string aData;
            public DBKey aKey;
            public TreeEditStatusFactory _TreeStatus;
        }

        private sealed partial class DefaultEditState
        {
            /// <summary>
            /// Mirrors PauseEditState: _TaskResult marks whether the run is still healthy, the
            /// counters drive progress reports, and Owner gives access to the shared context.
            /// </summary>
            public bool _TaskResult;
            public List<string> _UpdateColumns;
            public DateTime _UpdateTime;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public DefaultEditContext Owner;
        }
    }
}
