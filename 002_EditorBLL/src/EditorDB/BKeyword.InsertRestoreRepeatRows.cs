/*
 * Nested helper classes of BKeyword carry the state for batch keyword jobs: inserting every word
 * into every group row a reader returns, restoring or deleting keywords chosen by a UUID list,
 * copying keywords under new keys before deleting or marking the originals, and grouping keywords
 * by repeat keys for de-duplication. The database workers check a shared result flag and the task
 * command's cancel state before each row and stop early when either says so. They also raise a
 * current count by ref and report it against a total after each row. The de-duplication collectors
 * split keywords by a string key, pass each group to SelectRepeatKeywords, and append the chosen
 * UUIDs to one shared list.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using Editor.Domain.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.SQL.Model;
using Editor.Domain.SQL.Enum;
using Pro.Common;
using Editor.BLL.Factory;
using Editor.Domain.Setting;
using Editor.DalInterface.EditorDB;
using Editor.Domain.CommEnum;

namespace Editor.BLL.EditorDB
{
    public partial class BKeyword
    {
        #region 新增关键词 —— 按分组插入

        /// <summary>
        /// Inserts keywords for one add task; OuterState supplies the word list, template data, key
        /// source, shared flags, counters and parent map, while _InsertComm is the insert command
        /// used for every row.
        /// </summary>
        private sealed class GroupInsertScope
        {
            /// <summary>
            /// Built before InsertKeywords runs and rebound by SetParameter for each keyword, so
            /// one command serves every insert in the loop.
            /// </summary>
            public DbCommand _InsertComm;
            public AddTask OuterState;

            /// <summary>
            /// Makes one insert per word per reader row, so 3 group rows and 2 words give 6 inserts
            /// and raise the progress counter by 6; a null reader inserts nothing.
            /// </summary>
            internal void InsertKeywords(DbDataReader _Reader)
            {
                if (_Reader != null)
                {
                    while (_Reader.Read())
                    {
                        // Checked before each row and again before each word, so a failure flagged
                        // elsewhere or a cancel stops the nested loops within one insert; rows
                        // already inserted are not undone here.
                        if (!OuterState._TaskResult)
                        {
                            return;
                        }
                        if (OuterState.Context.aComm.IsCancel)
                        {
                            return;
                        }
                        foreach (string word in OuterState.Context.aWords)
                        {
                            if (!OuterState._TaskResult)
                            {
                                return;
                            }
                            if (OuterState.Context.aComm.IsCancel)
                            {
                                return;
                            }
                            MKeyword m = new MKeyword();
                            // The keyword starts from the template aData through a
                            // serialize/deserialize round trip, and the fields below then
                            // overwrite the per-row and per-word values.
                            m = JsonHelper.Deserialize<MKeyword>(JsonHelper.SerializeObject(OuterState.Context.aData));
                            // Group and plan IDs and UUIDs are read from the current reader row
                            // through column names taken from the string table, so every word
                            // inserted for this row lands under the same group.
                            m.GroupID = MyConvert.ToLong(_Reader[StringTable.StringTable.GetString(21694)]);
                            m.GroupUUID = MyConvert.ToLong(_Reader[StringTable.StringTable.GetString(12488)]);
                            m.PlanID = MyConvert.ToLong(_Reader[StringTable.StringTable.GetString(21660)]);
                            m.PlanUUID = MyConvert.ToLong(_Reader[StringTable.StringTable.GetString(19130)]);
                            // ID is reset to 0 and a new UUID is drawn from GuidFactory with the
                            // context key, so the same word inserted into two groups gets two
                            // different UUIDs.
                            m.ID = 0L;
                            m.UUID = GuidFactory.GetGuid(OuterState.Context.aKey);
                            m.Word = word;
                            m.WordBak = m.Word;
                            // The length counts bytes under Encoding.Default, not characters;
                            // "abc" gives 3, while a non-ASCII character can count as more than
                            // one byte under a multibyte code page.
                            m.WordLength = Encoding.Default.GetByteCount(word);
                            m.WordLengthBak = m.WordLength;
                            // Runs after Word and the lengths are set and before the insert, so
                            // the inserted row carries whatever UpdateRepeat changes on m.
                            UpdateRepeat(m);
                            // Used as a set keyed and valued by group UUID; later words for the
                            // same group overwrite the same entry.
                            OuterState._ParentDic[m.GroupUUID] = m.GroupUUID;

                            //插入数据
                            keywordDal.SetParameter(_InsertComm, m);
                            keywordDal.ExecuteNonQuery(_InsertComm);

                            // The grid index and tree status are updated only after
                            // ExecuteNonQuery returns, so a throwing insert leaves them without
                            // this keyword.
                            OuterState.Context._GridAgent.Add(EDataType.Keyword, m.GroupUUID, m.UUID);
                            OuterState.Context._TreeStatus.Add(EDataType.Keyword, m.GroupUUID);
                            // The counter goes by ref into CountIncrement, and the new value is
                            // then reported against the total.
                            Pro.Common.MyTools.CountIncrement(ref OuterState._TaskCurrentCount);
                            OuterState.Context.aComm.ReportValue(OuterState._TaskCurrentCount, OuterState._TaskTotalCount, null);
                        }
                    }
                }
            }
        }

        #endregion

        #region 还原 / 删除

        /// <summary>
        /// Holds the shared resources for DeleteRestoreContext: the task command for cancel checks
        /// and progress, the DB helper whose Conn builds the commands, and the grid and tree
        /// trackers.
        /// </summary>
        private sealed class RestoreContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Per-task state for the restore/delete pass: the result flag, the columns read into each
        /// model, the map of touched groups, and the progress counters.
        /// </summary>
        private sealed class DeleteRestoreContext
        {
            /// <summary>
            /// DeleteOrRestoreKeywords does nothing while this is false and sets it to false on any
            /// exception, so the caller can read it after the pass to learn whether it failed.
            /// </summary>
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public ConcurrentDictionary<long, long> _ParentDic;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public RestoreContext Resources;

            /// <summary>
            /// 请求删除的关键词直接删除，其余的还原
            /// </summary>
            internal void DeleteOrRestoreKeywords(List<long> taskUuid)
            {
                // Selects the rows matching taskUuid, then deletes each row tagged Delete and
                // restores every other row; each processed row records its group and counts one
                // step of progress.
                try
                {
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (Resources.aComm.IsCancel)
                    {
                        return;
                    }

                    //限制条件
                    List<SqlWhere> searchWhere = new List<SqlWhere>();
                    // A Contains condition over every value in taskUuid, so one select covers the
                    // whole batch instead of one query per UUID.
                    SqlWhere where = keywordDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    searchWhere.Add(where);

                    //执行查询
                    DbCommand comm = keywordDal.GetSelectCommand(Resources._DBHelper.Conn, searchWhere, null, null, _SelectColumns);
                    // The restore and delete commands are built once with key 0 and rebound with
                    // each row's UUID before execution, so one command serves the whole reader
                    // loop.
                    DbCommand comm_restore = keywordDal.GetRestoreCommand(Resources._DBHelper.Conn, 0L);
                    DbCommand comm_delete = keywordDal.GetDeleteCommand(Resources._DBHelper.Conn, 0L);
                    // The using block disposes the reader on every exit path, including the early
                    // returns for failure or cancel.
                    using (DbDataReader _Reader = keywordDal.ExecuteReader(comm))
                    {
                        //返回数据
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (Resources.aComm.IsCancel)
                                {
                                    return;
                                }
                                MKeyword m = new MKeyword();
                                ReaderToModel(_Reader, m, _SelectColumns);
                                // A Delete-tagged row is removed from the grid index before its
                                // row is deleted; other rows stay in the grid and are only
                                // restored.
                                if (m.Tag == ETagType.Delete)
                                {
                                    Resources._GridAgent.Delete(EDataType.Keyword, m.UUID);
                                    keywordDal.SetParameter(comm_delete, StringTable.StringTable.GetString(12488), m.UUID);
                                    keywordDal.ExecuteNonQuery(comm_delete);
                                }
                                else
                                {
                                    keywordDal.SetParameter(comm_restore, StringTable.StringTable.GetString(12488), m.UUID);
                                    keywordDal.ExecuteNonQuery(comm_restore);
                                }
                                // Both branches record the group, so the parent map and tree
                                // status cover deleted and restored keywords alike.
                                _ParentDic[m.GroupUUID] = m.GroupUUID;
                                Resources._TreeStatus.Add(EDataType.Keyword, m.GroupUUID);
                                Pro.Common.MyTools.CountIncrement(ref _TaskCurrentCount);
                                Resources.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and the flag cleared; rows processed before the
                    // exception are not rolled back in this method.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        #endregion

        #region 删除后重新添加

        /// <summary>
        /// Same resources as RestoreContext plus aKey, which GuidFactory uses to issue the new
        /// UUIDs for re-added keywords.
        /// </summary>
        private sealed class DeleteReAddContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Per-task state for the copy pass; _UpdateColumns lists the columns the update command
        /// writes back for originals that are kept.
        /// </summary>
        private sealed class DeleteReAddTask
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public DeleteReAddContext Resources;

            /// <summary>
            /// 以新主键重新添加关键词，原关键词请求删除的直接删除，其余标记为已修改
            /// </summary>
            internal void UpdateOrDeleteKeywords(List<long> taskUuid)
            {
                // For each matching row a copy is inserted under a new UUID with the row's plan
                // and group IDs; the original is then deleted if tagged Delete, otherwise tagged
                // Update with the current time.
                try
                {
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (Resources.aComm.IsCancel)
                    {
                        return;
                    }

                    //限制条件
                    List<SqlWhere> searchWhere = new List<SqlWhere>();
                    SqlWhere where = keywordDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    searchWhere.Add(where);

                    //执行查询
                    DbCommand comm = keywordDal.GetSelectCommand(Resources._DBHelper.Conn, searchWhere, null, null, _SelectColumns);
                    DbCommand comm_update = keywordDal.GetUpdateCommand(Resources._DBHelper.Conn, 0L, _UpdateColumns);
                    DbCommand comm_delete = keywordDal.GetDeleteCommand(Resources._DBHelper.Conn, 0L);
                    using (DbDataReader _Reader = keywordDal.ExecuteReader(comm))
                    {
                        //返回数据
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (Resources.aComm.IsCancel)
                                {
                                    return;
                                }
                                MKeyword aData = new MKeyword();
                                ReaderToModel(_Reader, aData, _SelectColumns);

                                // The new UUID is drawn before the copy runs so the same value
                                // goes to GetCopyCommand and to the grid index.
                                long UUID = GuidFactory.GetGuid(Resources.aKey);
                                // Unlike the update and delete commands, the copy command is built
                                // anew for each row because its keys differ per row.
                                DbCommand deleteReAddCommand = GetCopyCommand(Resources._DBHelper.Conn, aData.UUID, aData.PlanUUID, aData.PlanID, aData.GroupUUID, aData.GroupID, UUID);
                                keywordDal.ExecuteNonQuery(deleteReAddCommand);

                                // The copy is added to the grid before the original is handled, so
                                // a Delete-tagged row ends with only its copy indexed.
                                Resources._GridAgent.Add(EDataType.Keyword, aData.GroupUUID, UUID);

                                if (aData.Tag == ETagType.Delete)
                                {
                                    Resources._GridAgent.Delete(EDataType.Keyword, aData.UUID);
                                    keywordDal.SetParameter(comm_delete, StringTable.StringTable.GetString(12488), aData.UUID);
                                    keywordDal.ExecuteNonQuery(comm_delete);
                                }
                                else
                                {
                                    //更新数据
                                    aData.Tag = ETagType.Update;
                                    // Tag and time are set on the model first, because the next
                                    // SetParameter call binds the update columns from the model's
                                    // values.
                                    aData.LastUpdateTime = DateTime.Now;
                                    // The key parameter is bound with the original UUID, so the
                                    // update touches the source row, not the copy.
                                    keywordDal.SetParameter(comm_update, StringTable.StringTable.GetString(12488), aData.UUID);
                                    keywordDal.SetParameter(comm_update, aData, _UpdateColumns);
                                    keywordDal.ExecuteNonQuery(comm_update);
                                }

                                Resources._TreeStatus.Add(EDataType.Keyword, aData.GroupUUID);
                                Pro.Common.MyTools.CountIncrement(ref _TaskCurrentCount);
                                Resources.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        #endregion

        #region 关键词去重

        /// <summary>
        /// Options passed to every SelectRepeatKeywords call: the removal type and the setting
        /// whose IsSaveAllInGroup flag goes along with it.
        /// </summary>
        private sealed class RepeatKeywordContext
        {
            public EDelRepeatKeywordType aType;
            public DelRepeatKeywordSetting aSetting;
        }

        /// <summary>
        /// Collects the UUIDs that the collectors select; _keywordUuids must be created before any
        /// collector runs, since each one appends to it with AddRange.
        /// </summary>
        private sealed class KeywordUuidScope
        {
            public List<long> _keywordUuids;
            public RepeatKeywordContext Options;
        }

        /// <summary>
        /// Each of the three predicates returns whether the keyword's MatchType is in _phrashTypes;
        /// Request links the filter to the shared UUID list and options.
        /// </summary>
        private sealed class PhrashTypeFilter
        {
            public List<EMatchType> _phrashTypes;
            public KeywordUuidScope Request;

            internal bool IsPhrashType(MKeyword m)
            {
                return _phrashTypes.Contains(m.MatchType);
            }

            internal bool IsPhrashTypeSecond(MKeyword m)
            {
                return _phrashTypes.Contains(m.MatchType);
            }

            internal bool IsPhrashTypeThird(MKeyword m)
            {
                return _phrashTypes.Contains(m.MatchType);
            }
        }

        /// <summary>
        /// Groups phrase keywords by Repeat alone, so different phrase match types share a group,
        /// and groups the rest by Repeat plus MatchType; for example types C and D with Repeat "x"
        /// give the separate keys "x,C" and "x,D".
        /// </summary>
        private sealed class PhraseSplitter
        {
            public List<MKeyword> _PhrashList;
            public List<MKeyword> _NotPhrashList;
            public PhrashTypeFilter Filter;

            internal void CollectPhrashGroups()
            {
                foreach (IGrouping<string, MKeyword> t in _PhrashList.GroupBy(aItem => aItem.Repeat))
                {
                    List<MKeyword> sourceList = t.ToList();
                    if (sourceList == null || sourceList.Count == 0) continue;
                    // The group goes to SelectRepeatKeywords with the shared options; a null or
                    // empty result adds nothing to the UUID list.
                    List<MKeyword> resultlist = SelectRepeatKeywords(sourceList, Filter.Request.Options.aType, Filter.Request.Options.aSetting.IsSaveAllInGroup);
                    if (resultlist != null && resultlist.Count > 0)
                    {
                        List<long> keyworduuids = resultlist.Select(aItem => aItem.UUID).ToList();
                        Filter.Request._keywordUuids.AddRange(keyworduuids);
                    }
                }
            }

            internal void CollectNotPhrashGroups()
            {
                // MatchType is part of the key here, so non-phrase keywords only count as repeats
                // when both the repeat text and the match type agree.
                foreach (IGrouping<string, MKeyword> t in _NotPhrashList.GroupBy(aItem => aItem.Repeat + "," + aItem.MatchType))
                {
                    List<MKeyword> sourceList = t.ToList();
                    if (sourceList == null || sourceList.Count == 0) continue;
                    List<MKeyword> resultlist = SelectRepeatKeywords(sourceList, Filter.Request.Options.aType, Filter.Request.Options.aSetting.IsSaveAllInGroup);
                    if (resultlist != null && resultlist.Count > 0)
                    {
                        List<long> keyworduuids = resultlist.Select(aItem => aItem.UUID).ToList();
                        Filter.Request._keywordUuids.AddRange(keyworduuids);
                    }
                }
            }
        }

        /// <summary>
        /// Same grouping as PhraseSplitter but prefixed with PlanUUID, so repeats are only found
        /// inside one plan; keys "123,abc" and "456,abc" form separate groups.
        /// </summary>
        private sealed class PhrashCollectorAlt
        {
            public List<MKeyword> _PhrashList;
            public List<MKeyword> _NotPhrashList;
            public PhrashTypeFilter Filter;

            internal void CollectAltPhrashGroups()
            {
                foreach (IGrouping<string, MKeyword> t in _PhrashList.GroupBy(aItem => aItem.PlanUUID + "," + aItem.Repeat))
                {
                    List<MKeyword> sourceList = t.ToList();
                    if (sourceList == null || sourceList.Count == 0) continue;
                    List<MKeyword> resultlist = SelectRepeatKeywords(sourceList, Filter.Request.Options.aType, Filter.Request.Options.aSetting.IsSaveAllInGroup);
                    if (resultlist != null && resultlist.Count > 0)
                    {
                        List<long> keyworduuids = resultlist.Select(aItem => aItem.UUID).ToList();
                        Filter.Request._keywordUuids.AddRange(keyworduuids);
                    }
                }
            }

            internal void CollectAltNotPhrashGroups()
            {
                // The plan, the repeat text and the match type must all match for two non-phrase
                // keywords to land in one group.
                foreach (IGrouping<string, MKeyword> t in _NotPhrashList.GroupBy(aItem => aItem.PlanUUID + "," + aItem.Repeat + "," + aItem.MatchType))
                {
                    List<MKeyword> sourceList = t.ToList();
                    if (sourceList == null || sourceList.Count == 0) continue;
                    List<MKeyword> resultlist = SelectRepeatKeywords(sourceList, Filter.Request.Options.aType, Filter.Request.Options.aSetting.IsSaveAllInGroup);
                    if (resultlist != null && resultlist.Count > 0)
                    {
                        List<long> keyworduuids = resultlist.Select(aItem => aItem.UUID).ToList();
                        Filter.Request._keywordUuids.AddRange(keyworduuids);
                    }
                }
            }
        }

        /// <summary>
        /// Same grouping again but prefixed with GroupUUID, so repeats are only found among
        /// keywords of one group.
        /// </summary>
        private sealed class PhrashCollectorExtra
        {
            public List<MKeyword> _PhrashList;
            public List<MKeyword> _NotPhrashList;
            public PhrashTypeFilter Filter;

            internal void CollectExtraPhrashGroups()
            {
                foreach (IGrouping<string, MKeyword> t in _PhrashList.GroupBy(aItem => aItem.GroupUUID + "," + aItem.Repeat))
                {
                    List<MKeyword> sourceList = t.ToList();
                    if (sourceList == null || sourceList.Count == 0) continue;
                    List<MKeyword> resultlist = SelectRepeatKeywords(sourceList, Filter.Request.Options.aType, Filter.Request.Options.aSetting.IsSaveAllInGroup);
                    if (resultlist != null && resultlist.Count > 0)
                    {
                        List<long> keyworduuids = resultlist.Select(aItem => aItem.UUID).ToList();
                        Filter.Request._keywordUuids.AddRange(keyworduuids);
                    }
                }
            }

            internal void CollectExtraNotPhrashGroups()
            {
                // The group, the repeat text and the match type must all match for two non-phrase
                // keywords to share a group.
                foreach (IGrouping<string, MKeyword> t in _NotPhrashList.GroupBy(aItem => aItem.GroupUUID + "," + aItem.Repeat + "," + aItem.MatchType))
                {
                    List<MKeyword> sourceList = t.ToList();
                    if (sourceList == null || sourceList.Count == 0) continue;
                    List<MKeyword> resultlist = SelectRepeatKeywords(sourceList, Filter.Request.Options.aType, Filter.Request.Options.aSetting.IsSaveAllInGroup);
                    if (resultlist != null && resultlist.Count > 0)
                    {
                        List<long> keyworduuids = resultlist.Select(aItem => aItem.UUID).ToList();
                        Filter.Request._keywordUuids.AddRange(keyworduuids);
                    }
                }
            }
        }

        private sealed partial class KeywordSource
        {
            /// <summary>
            /// Holds the keyword list for this partial class; this part declares only the field.
            /// </summary>
            public List<MKeyword> aSourceList;
        }

        #endregion
    }
}
