/*
 * Checks uploaded phone, sublink, idea and keyword rows and collects the group and plan ids linked
 * to a set of task ids. Each row checker reads a DbDataReader row by row and maps the row to a
 * model. It skips rows whose group or plan UUID is already in the owner's idNameMap, validates Add
 * and Update rows, and reports every other handled row to the owner as correct. The parent loaders
 * query one table by task ids, plus a flag equal to 1 except for groups, and copy the group and
 * plan UUIDs they read into the concurrent dictionaries assigned to them. PlanUploadRunner runs
 * the owner's per-plan batch steps and counts each step as one unit of progress. All these nested
 * types read and write the owning UploadCheckData's fields directly, so its maps, counters and
 * task command must be set before they run.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

using System.Data.Common;


using System;

using Pro.Common;
using Editor.Domain.Common.Upload;
using Editor.Domain.SQL.Model;
using Editor.Domain.SQL.Enum;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.BLL.EditorDB;
namespace Editor.BLL.Online.Upload
{
    public partial class UploadCheckData
    {
        private sealed partial class PhoneLoadState
        {
            /// <summary>
            /// Reader callback for phone rows; consumes the whole reader and handles each row on
            /// its own, so one bad row never stops the rest.
            /// </summary>
            internal void CheckRows(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    // Counts the row toward overall progress only when phones are the selected
                    // data type; rows read for other selections are handled but not counted here.
                    if (Owner.selectResult.DataType == EDataType.Phone) MyTools.CountIncrement(ref Owner.processedCount);
                    MPhone _Model = new MPhone();
                    // The model is filled only for the columns in _SqlColumn, so those columns
                    // must match the query that opened the reader.
                    BPhone.ReaderToModel(_Reader, _Model, _SqlColumn);

                    // A group or plan UUID found in idNameMap means the parent failed as an Add,
                    // so this row is skipped with empty progress instead of being validated.
                    if (Owner.idNameMap.ContainsKey(_Model.GroupUUID) || Owner.idNameMap.ContainsKey(_Model.PlanUUID))
                    {
                        Owner.ReportEmptyProgress(_DataType);
                        continue;
                    }

                    // Rows whose Tag is not Add, Update or Delete fall out of the switch and reach
                    // neither the error report nor SetCorrectRow.
                    switch (_Model.Tag)
                    {
                        case ETagType.Add:
                            if (!Owner.ValidatePhone(_DataType, _Model, out var error))
                            {
                                // Only a failed Add is recorded under its own UUID. This lets
                                // child rows read later be skipped by the check above, and the
                                // stored text gives a readable label with the phone number as the
                                // name.
                                Owner.idNameMap[_Model.UUID] = $"{_DataType.GetAttachBinderData()}，名称：{_Model.Num}";
                                Owner.ReportErrorItem(_DataType, error); continue;
                            }
                            Owner.SetCorrectRow(_DataType, ETagType.Add, _Model.UUID, _Model.GroupUUID, _Model.PlanUUID);
                            continue;
                        case ETagType.Update:

                            // A failed Update is reported but not added to idNameMap, so its child
                            // rows are still checked.
                            if (!Owner.ValidatePhone(_DataType, _Model, out var error2))
                            {
                                Owner.ReportErrorItem(_DataType, error2); continue;
                            }
                            Owner.SetCorrectRow(_DataType, ETagType.Update, _Model.UUID, _Model.GroupUUID, _Model.PlanUUID);
                            continue;

                        // Deletes skip validation and are always passed on as correct with their
                        // group and plan ids.
                        case ETagType.Delete:
                            Owner.SetCorrectRow(_DataType, ETagType.Delete, _Model.UUID, _Model.GroupUUID, _Model.PlanUUID);
                            continue;

                    }
                }
            }
        }

        /// <summary>
        /// Gathers the distinct group and plan UUIDs of flagged sublink rows for the given tasks.
        /// </summary>
        private sealed class SublinkKeyCollector
        {
            /// <summary>
            /// Column list used both for the query and for mapping rows, so the two stay aligned.
            /// </summary>
            public SqlColumn[] _SqlColumn;
            /// <summary>
            /// Used as a set: each key maps to itself, so repeated UUIDs collapse into one entry.
            /// </summary>
            public ConcurrentDictionary<long, long> _DicParentGroup;
            public ConcurrentDictionary<long, long> _DicParentPlan;
            public UploadCheckData Owner;
            /// <summary>
            /// Created on the first LoadParents call and reused after that, so repeated loads share
            /// one delegate bound to CollectParents.
            /// </summary>
            public IDbDataReaderCallBack ReaderCallback;

            /// <summary>
            /// Builds a two-clause filter joined with And, then streams the matching rows through
            /// CollectParents.
            /// </summary>
            internal void LoadParents(List<long> taskUuid)
            {
                var where = new List<SqlWhere>();
                var _WhereTask = DalFactory.EditorDB.Sublink.GetWhereContain(ESqlConnectionSign.And, global::StringTable.StringTable.GetString(12488), taskUuid);
                // Second clause keeps only rows whose flag column equals 1.
                var _WhereFlag = DalFactory.EditorDB.Sublink.GetWhereEqual(ESqlConnectionSign.And, global::StringTable.StringTable.GetString(19150), 1);
                where.Add(_WhereTask);
                where.Add(_WhereFlag);
                try
                {
                    // The reader is handed to the callback inside this call, so the dictionaries
                    // are filled by the time it returns.
                    BSublink.GetDataReader(Owner.taskCommand.Key, where, null, null, ReaderCallback ?? (ReaderCallback = new IDbDataReaderCallBack(CollectParents)), _SqlColumn);
                }
                catch (Exception ex)
                {
                    // Failures are logged and swallowed, so the caller continues with whatever the
                    // dictionaries held before the error.
                    global::Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }

            /// <summary>
            /// Reads every sublink row and records its group and plan UUIDs.
            /// </summary>
            internal void CollectParents(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    MSublink _Model = new MSublink();
                    BSublink.ReaderToModel(_Reader, _Model, _SqlColumn);
                    // Indexer assignment overwrites instead of throwing on a duplicate key, so two
                    // rows in the same group add one entry.
                    _DicParentGroup[_Model.GroupUUID] = _Model.GroupUUID;
                    _DicParentPlan[_Model.PlanUUID] = _Model.PlanUUID;
                }
            }
        }

        /// <summary>
        /// Validates sublink rows with the same skip, validate and report flow as the phone
        /// checker, choosing the upload type per row.
        /// </summary>
        private sealed class SublinkRowChecker
        {
            public SqlColumn[] _SqlColumn;
            public EUploadDataType _DataType;
            public UploadCheckData Owner;

            /// <summary>
            /// Reader callback; _DataType is rewritten on every row, so after the loop it holds the
            /// type of the last row read.
            /// </summary>
            internal void CheckRows(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    // Progress is counted only when sublinks are the selected data type.
                    if (Owner.selectResult.DataType == EDataType.Sublink) MyTools.CountIncrement(ref Owner.processedCount);
                    MSublink _Model = new MSublink();
                    BSublink.ReaderToModel(_Reader, _Model, _SqlColumn);
                    // PC rows report as Sublink and every other device type as MobileSublink. For
                    // example, a mobile row is validated and reported under MobileSublink.
                    if (_Model.DeviceType == EDeviceType.PC)
                        _DataType = EUploadDataType.Sublink;
                    else
                        _DataType = EUploadDataType.MobileSublink;

                    // Skips rows under a group or plan whose Add already failed; the empty
                    // progress uses this row's device-based type.
                    if (Owner.idNameMap.ContainsKey(_Model.GroupUUID) || Owner.idNameMap.ContainsKey(_Model.PlanUUID))
                    {
                        Owner.ReportEmptyProgress(_DataType);
                        continue;
                    }

                    switch (_Model.Tag)
                    {
                        case ETagType.Add:
                            if (!Owner.ValidateSublink(_DataType, _Model, out var error))
                            {
                                // A failed Add is labelled with the sublink's Desc and stored
                                // under its UUID, so its children are skipped later.
                                Owner.idNameMap[_Model.UUID] = $"{_DataType.GetAttachBinderData()}，名称：{_Model.Desc}";
                                Owner.ReportErrorItem(_DataType, error); continue;
                            }
                            Owner.SetCorrectRow(_DataType, ETagType.Add, _Model.UUID, _Model.GroupUUID, _Model.PlanUUID);
                            continue;
                        case ETagType.Update:

                            // A failed Update is reported only, leaving idNameMap unchanged.
                            if (!Owner.ValidateSublink(_DataType, _Model, out var error2))
                            {
                                Owner.ReportErrorItem(_DataType, error2); continue;
                            }
                            Owner.SetCorrectRow(_DataType, ETagType.Update, _Model.UUID, _Model.GroupUUID, _Model.PlanUUID);
                            continue;
                        // Deletes are accepted without validation.
                        case ETagType.Delete:
                            Owner.SetCorrectRow(_DataType, ETagType.Delete, _Model.UUID, _Model.GroupUUID, _Model.PlanUUID);
                            continue;

                    }
                }
            }
        }

        /// <summary>
        /// Collects the distinct group and plan UUIDs of flagged idea rows for the given tasks, in
        /// the same way as the sublink collector.
        /// </summary>
        private sealed class IdeaParentLoader
        {
            public SqlColumn[] _SqlColumn;
            public ConcurrentDictionary<long, long> _DicParentGroup;
            public ConcurrentDictionary<long, long> _DicParentPlan;
            public UploadCheckData Owner;
            public IDbDataReaderCallBack ReaderCallback;

            /// <summary>
            /// Filters on the task column and the flag column equal to 1, then reads through the
            /// cached callback.
            /// </summary>
            internal void LoadParents(List<long> taskUuid)
            {
                var where = new List<SqlWhere>();
                var _WhereTask = DalFactory.EditorDB.Idea.GetWhereContain(ESqlConnectionSign.And, global::StringTable.StringTable.GetString(12488), taskUuid);
                var _WhereFlag = DalFactory.EditorDB.Idea.GetWhereEqual(ESqlConnectionSign.And, global::StringTable.StringTable.GetString(19150), 1);
                where.Add(_WhereTask);
                where.Add(_WhereFlag);
                try
                {
                    // Errors from this call are caught below, so an empty or partial result is not
                    // signalled to the caller.
                    BIdea.GetDataReader(Owner.taskCommand.Key, where, null, null, ReaderCallback ?? (ReaderCallback = new IDbDataReaderCallBack(CollectParents)), _SqlColumn);
                }
                catch (Exception ex)
                {
                    global::Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }

            /// <summary>
            /// Reads every idea row and records its group and plan UUIDs.
            /// </summary>
            internal void CollectParents(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    MIdea _Model = new MIdea();
                    BIdea.ReaderToModel(_Reader, _Model, _SqlColumn);
                    // Each key maps to itself, so the dictionaries act as sets of parent ids.
                    _DicParentGroup[_Model.GroupUUID] = _Model.GroupUUID;
                    _DicParentPlan[_Model.PlanUUID] = _Model.PlanUUID;
                }
            }
        }

        /// <summary>
        /// Validates idea rows; _DataType is fixed by whoever sets it, not per row.
        /// </summary>
        private sealed class IdeaRowChecker
        {
            public SqlColumn[] _SqlColumn;
            public EUploadDataType _DataType;
            public UploadCheckData Owner;

            /// <summary>
            /// Reader callback that handles each idea row independently until the reader is
            /// exhausted.
            /// </summary>
            internal void CheckRows(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    // Counts toward progress only when ideas are the selected data type.
                    if (Owner.selectResult.DataType == EDataType.Idea) MyTools.CountIncrement(ref Owner.processedCount);
                    MIdea _Model = new MIdea();
                    BIdea.ReaderToModel(_Reader, _Model, _SqlColumn);

                    // Skips rows whose group or plan already failed as an Add.
                    if (Owner.idNameMap.ContainsKey(_Model.GroupUUID) || Owner.idNameMap.ContainsKey(_Model.PlanUUID))
                    {
                        Owner.ReportEmptyProgress(_DataType);
                        continue;
                    }

                    switch (_Model.Tag)
                    {
                        case ETagType.Add:
                            if (!Owner.ValidateIdea(_DataType, _Model, out var error))
                            {
                                // Stores a failed Add under its UUID, named by its Title, so its
                                // child rows are skipped.
                                Owner.idNameMap[_Model.UUID] = $"{_DataType.GetAttachBinderData()}，名称：{_Model.Title}";
                                Owner.ReportErrorItem(_DataType, error); continue;
                            }
                            Owner.SetCorrectRow(_DataType, ETagType.Add, _Model.UUID, _Model.GroupUUID, _Model.PlanUUID);
                            continue;
                        case ETagType.Update:

                            // A failed Update is reported but not recorded in idNameMap.
                            if (!Owner.ValidateIdea(_DataType, _Model, out var error2))
                            {
                                Owner.ReportErrorItem(_DataType, error2); continue;
                            }
                            Owner.SetCorrectRow(_DataType, ETagType.Update, _Model.UUID, _Model.GroupUUID, _Model.PlanUUID);
                            continue;
                        case ETagType.Delete:
                            Owner.SetCorrectRow(_DataType, ETagType.Delete, _Model.UUID, _Model.GroupUUID, _Model.PlanUUID);
                            continue;

                    }
                }
            }
        }

        /// <summary>
        /// Collects the distinct group and plan UUIDs of flagged keyword rows for the given tasks.
        /// </summary>
        private sealed class KeywordParentLoader
        {
            public SqlColumn[] _SqlColumn;
            public ConcurrentDictionary<long, long> _DicParentGroup;
            public ConcurrentDictionary<long, long> _DicParentPlan;
            public UploadCheckData Owner;
            public IDbDataReaderCallBack ReaderCallback;

            /// <summary>
            /// Uses the same task and flag filter as the other parent loaders, applied to the
            /// keyword table.
            /// </summary>
            internal void LoadParents(List<long> taskUuid)
            {
                var where = new List<SqlWhere>();
                var _WhereTask = DalFactory.EditorDB.Keyword.GetWhereContain(ESqlConnectionSign.And, global::StringTable.StringTable.GetString(12488), taskUuid);
                var _WhereFlag = DalFactory.EditorDB.Keyword.GetWhereEqual(ESqlConnectionSign.And, global::StringTable.StringTable.GetString(19150), 1);
                where.Add(_WhereTask);
                where.Add(_WhereFlag);
                try
                {
                    // The callback is created once and reused; any exception is logged below
                    // rather than thrown.
                    BKeyword.GetDataReader(Owner.taskCommand.Key, where, null, null, ReaderCallback ?? (ReaderCallback = new IDbDataReaderCallBack(CollectParents)), _SqlColumn);
                }
                catch (Exception ex)
                {
                    global::Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }

            /// <summary>
            /// Reads every keyword row and records its group and plan UUIDs as set entries.
            /// </summary>
            internal void CollectParents(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    MKeyword _Model = new MKeyword();
                    BKeyword.ReaderToModel(_Reader, _Model, _SqlColumn);
                    _DicParentGroup[_Model.GroupUUID] = _Model.GroupUUID;
                    _DicParentPlan[_Model.PlanUUID] = _Model.PlanUUID;
                }
            }
        }

        /// <summary>
        /// Validates keyword rows with the shared skip, validate and report flow.
        /// </summary>
        private sealed class KeywordRowChecker
        {
            public SqlColumn[] _SqlColumn;
            public EUploadDataType _DataType;
            public UploadCheckData Owner;

            /// <summary>
            /// Reader callback for keyword rows.
            /// </summary>
            internal void CheckRows(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    // Counts toward progress only when keywords are the selected data type.
                    if (Owner.selectResult.DataType == EDataType.Keyword) MyTools.CountIncrement(ref Owner.processedCount);
                    MKeyword _Model = new MKeyword();
                    BKeyword.ReaderToModel(_Reader, _Model, _SqlColumn);

                    // Skips rows whose group or plan already failed as an Add.
                    if (Owner.idNameMap.ContainsKey(_Model.GroupUUID) || Owner.idNameMap.ContainsKey(_Model.PlanUUID))
                    {
                        Owner.ReportEmptyProgress(_DataType);
                        continue;
                    }

                    switch (_Model.Tag)
                    {
                        case ETagType.Add:
                            if (!Owner.ValidateKeyword(_DataType, _Model, out var error))
                            {
                                // Stores a failed Add under its UUID, named by its Word, so its
                                // child rows are skipped.
                                Owner.idNameMap[_Model.UUID] = $"{_DataType.GetAttachBinderData()}，名称：{_Model.Word}";
                                Owner.ReportErrorItem(_DataType, error); continue;
                            }
                            Owner.SetCorrectRow(_DataType, ETagType.Add, _Model.UUID, _Model.GroupUUID, _Model.PlanUUID);
                            continue;
                        case ETagType.Update:

                            // A failed Update is reported only; its children are still validated.
                            if (!Owner.ValidateKeyword(_DataType, _Model, out var error2))
                            {
                                Owner.ReportErrorItem(_DataType, error2); continue;
                            }
                            Owner.SetCorrectRow(_DataType, ETagType.Update, _Model.UUID, _Model.GroupUUID, _Model.PlanUUID);
                            continue;
                        case ETagType.Delete:
                            Owner.SetCorrectRow(_DataType, ETagType.Delete, _Model.UUID, _Model.GroupUUID, _Model.PlanUUID);
                            continue;

                    }
                }
            }
        }

        /// <summary>
        /// Collects the distinct plan UUIDs of groups for the given tasks; groups only have a plan
        /// parent.
        /// </summary>
        private sealed class GroupParentLoader
        {
            public SqlColumn[] _SqlColumn;
            public ConcurrentDictionary<long, long> _DicParentPlan;
            public UploadCheckData Owner;
            public IDbDataReaderCallBack ReaderCallback;

            /// <summary>
            /// Unlike the other loaders, this filters on the task column alone, with no flag
            /// clause.
            /// </summary>
            internal void LoadParents(List<long> taskUuid)
            {
                var where = new List<SqlWhere>();
                var _WhereTask = DalFactory.EditorDB.Group.GetWhereContain(ESqlConnectionSign.And, global::StringTable.StringTable.GetString(12488), taskUuid);
                where.Add(_WhereTask);
                try
                {
                    // Reads through the cached callback; exceptions are logged below and not
                    // rethrown.
                    BGroup.GetDataReader(Owner.taskCommand.Key, where, null, null, ReaderCallback ?? (ReaderCallback = new IDbDataReaderCallBack(CollectParents)), _SqlColumn);
                }
                catch (Exception ex)
                {
                    global::Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }

            /// <summary>
            /// Reads every group row and records its plan UUID.
            /// </summary>
            internal void CollectParents(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    MGroup _Model = new MGroup();
                    BGroup.ReaderToModel(_Reader, _Model, _SqlColumn);
                    // Each key maps to itself, so a plan shared by several groups appears once.
                    _DicParentPlan[_Model.PlanUUID] = _Model.PlanUUID;
                }
            }
        }

        private sealed partial class PlanUploadRunner
        {
            /// <summary>
            /// Owning checker whose batch methods, counters and task command each stage calls.
            /// </summary>
            public UploadCheckData Owner;
            /// <summary>
            /// Plan ids passed unchanged to every stage.
            /// </summary>
            public List<long> aPlanUuids;

            /// <summary>
            /// Loads groups whose column matches any of the task ids; this column key differs from
            /// the one the parent loaders use.
            /// </summary>
            internal void BuildGroupFilter(List<long> taskUuid)
            {
                var where = new List<SqlWhere>();
                var _WhereTask = DalFactory.EditorDB.Group.GetWhereContain(ESqlConnectionSign.And, global::StringTable.StringTable.GetString(19130), taskUuid);
                where.Add(_WhereTask);
                Owner.LoadGroupData(where);
            }

            /// <summary>
            /// Each stage runs one owner batch step, then adds exactly one to processedCount and
            /// reports it against totalCount. For example, with totalCount 10, finishing this stage
            /// from 3 reports 4 of 10.
            /// </summary>
            internal void RunStageOne()
            {
                // Sublink batches for the plans run before the progress step is counted.
                Owner.ProcessSublinkPlanBatches(aPlanUuids);
                MyTools.CountIncrement(ref Owner.processedCount);
                Owner.taskCommand.ReportValue(Owner.processedCount, Owner.totalCount, null);
            }

            /// <summary>
            /// Same pattern as stage one, applied to idea batches.
            /// </summary>
            internal void RunStageTwo()
            {
                Owner.ProcessIdeaPlanBatches(aPlanUuids);
                MyTools.CountIncrement(ref Owner.processedCount);
                Owner.taskCommand.ReportValue(Owner.processedCount, Owner.totalCount, null);
            }

            /// <summary>
            /// Same pattern, applied to phone status batches.
            /// </summary>
            internal void RunStageThree()
            {
                Owner.ProcessPhoneStatusBatches(aPlanUuids);
                MyTools.CountIncrement(ref Owner.processedCount);
                Owner.taskCommand.ReportValue(Owner.processedCount, Owner.totalCount, null);
            }

            /// <summary>
            /// Same pattern, applied to guide status batches.
            /// </summary>
            internal void RunStageFour()
            {
                Owner.ProcessGuideStatusBatches(aPlanUuids);
                MyTools.CountIncrement(ref Owner.processedCount);
                Owner.taskCommand.ReportValue(Owner.processedCount, Owner.totalCount, null);
            }

            /// <summary>
            /// Same pattern; the owner's chunk handler processes the plan ids.
            /// </summary>
            internal void RunStageFive()
            {
                // The stage is counted only after this call returns, so an exception here leaves
                // progress not advanced.
                Owner.ProcessChunksWithHandler(aPlanUuids);
                MyTools.CountIncrement(ref Owner.processedCount);
                Owner.taskCommand.ReportValue(Owner.processedCount, Owner.totalCount, null);
            }
        }
    }
}
