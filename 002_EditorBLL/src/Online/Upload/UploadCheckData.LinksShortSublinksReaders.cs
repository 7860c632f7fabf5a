/*
 * Reads upload rows for links, PC short sublinks, mobile short sublinks, short guides and phones.
 * Each row's group and plan keys are either collected or checked before upload. The loader classes
 * filter a table by a list of UUIDs, run the query on the owner's task command key, and copy every
 * row's GroupUUID and PlanUUID into two concurrent dictionaries that act as key sets. The checker
 * classes share their state through the owning UploadCheckData: processedCount, the progress and
 * error reporters, SetCorrectRow, and idNameMap. A failed Add writes its UUID to idNameMap, so a
 * later row pointing at that UUID is skipped only if the failure was recorded before the row is
 * read.
 */
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Upload;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;

namespace Editor.BLL.Online.Upload
{
    /// <summary>
    /// 检查数据内容
    /// </summary>
    public partial class UploadCheckData
    {
        private sealed partial class LinkParentKeyLoader
        {
            /// <summary>
            /// Drains the reader and adds each link row's GroupUUID and PlanUUID to the parent
            /// dictionaries. The key is also stored as the value, so a key repeated across rows
            /// stays a single entry.
            /// </summary>
            internal void LoadParentKeys(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    var _Model = new MLinks();
                    BLL.EditorDB.BLinks.ReaderToModel(_Reader, _Model, _SqlColumn);
                    _DicParentGroup[_Model.GroupUUID] = _Model.GroupUUID;
                    _DicParentPlan[_Model.PlanUUID] = _Model.PlanUUID;
                }
            }
        }

        /// <summary>
        /// Checks each link row and sends it to one of three places: an empty progress tick, an
        /// error item, or the owner's correct rows. Every row reads the public fields, so they must
        /// be set before CheckLinks runs.
        /// </summary>
        private sealed class LinkUploadChecker
        {
            /// <summary>
            /// When false, each row is still consumed and ticked as empty progress, but it is never
            /// mapped into a model or validated.
            /// </summary>
            public bool _HasPermission;
            /// <summary>
            /// Upload type passed to every progress, error and correct-row call, and the first half
            /// of the idNameMap label written for a failed Add.
            /// </summary>
            public EUploadDataType _DataType;
            /// <summary>
            /// Column list handed to ReaderToModel for every row read by this checker.
            /// </summary>
            public SqlColumn[] _SqlColumn;
            /// <summary>
            /// Supplies the counter, selection, validators, reporters and idNameMap shared with the
            /// other checkers.
            /// </summary>
            public UploadCheckData Owner;

            internal void CheckLinks(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    // processedCount moves only when the selected data type is Links. Under
                    // another selection, rows here still report progress but add nothing to the
                    // count.
                    if (Owner.selectResult.DataType == EDataType.Links)
                    {
                        Pro.Common.MyTools.CountIncrement(ref Owner.processedCount);
                    }

                    // The flag is fixed for the whole pass, so without permission every remaining
                    // row takes this branch.
                    if (!_HasPermission)
                    {
                        Owner.ReportEmptyProgress(_DataType);
                        continue;//直接略过 不进行检查
                    }

                    var _Model = new MLinks();
                    BLL.EditorDB.BLinks.ReaderToModel(_Reader, _Model, _SqlColumn);

                    // A row whose group or plan UUID is already a key in idNameMap is skipped as
                    // empty progress and gets no error of its own. For example, if an Add with
                    // UUID 7 failed earlier, a row with PlanUUID 7 stops here.
                    if (Owner.idNameMap.ContainsKey(_Model.GroupUUID) || Owner.idNameMap.ContainsKey(_Model.PlanUUID))
                    {
                        Owner.ReportEmptyProgress(_DataType);
                        continue;
                    }

                    // A tag other than Add, Update or Delete matches no case, so that row is
                    // counted but gets no progress, error or correct-row call.
                    switch (_Model.Tag)
                    {
                        case ETagType.Add:
                            if (!Owner.ValidateLinkRecord(_DataType, _Model, out UploadCheckErrorItem _UploadCheckErrorItem))
                            {
                                // Only a failed Add is recorded, keyed by the row's own UUID, with
                                // a label made of this checker's binder data, a dash, and the
                                // Links binder data. Rows that later name this UUID as their group
                                // or plan are then skipped by the check above.
                                Owner.idNameMap[_Model.UUID] = $"{_DataType.GetAttachBinderData()}-{EUploadDataType.Links.GetAttachBinderData()}";
                                Owner.ReportErrorItem(_DataType, _UploadCheckErrorItem);
                            }
                            else
                            {
                                Owner.SetCorrectRow(_DataType, ETagType.Add , _Model.UUID, _Model.GroupUUID, _Model.PlanUUID);
                            }
                            break;
                        // A failed Update only produces an error item. Its UUID is not added to
                        // idNameMap, so rows that point at it are still checked.
                        case ETagType.Update:
                            if (!Owner.ValidateLinkRecord(_DataType, _Model, out UploadCheckErrorItem _UploadCheckErrorItem1))
                            {
                                Owner.ReportErrorItem(_DataType, _UploadCheckErrorItem1);
                            }
                            else
                            {
                                Owner.SetCorrectRow(_DataType, ETagType.Update, _Model.UUID, _Model.GroupUUID, _Model.PlanUUID);
                            }
                            break;

                        // Deletes are not validated and are always marked correct, together with
                        // their group and plan keys.
                        case ETagType.Delete:
                            Owner.SetCorrectRow(_DataType, ETagType.Delete, _Model.UUID, _Model.GroupUUID, _Model.PlanUUID);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Collects the group and plan keys of PC short sublink rows. QueryPcShortSublinks builds
        /// the filter and runs the query, and ReadPcShortSublinks is the callback that receives the
        /// reader.
        /// </summary>
        private sealed class PcShortSublinkParentLoader
        {
            public SqlColumn[] _SqlColumn;
            /// <summary>
            /// Group key set; each value equals its key.
            /// </summary>
            public ConcurrentDictionary<long, long> _DicParentGroup;
            /// <summary>
            /// Plan key set; each value equals its key.
            /// </summary>
            public ConcurrentDictionary<long, long> _DicParentPlan;
            public UploadCheckData Owner;

            internal void QueryPcShortSublinks(List<long> taskUuid)
            {
                var _List1 = new List<SqlWhere>();

                // The single condition matches the rows' own UUID column against taskUuid, so the
                // list must hold PC short sublink ids, not parent ids.
                var _WhereTaskUUID1_1 = DalFactory.EditorDB.PCShortSublinks.GetWhereContain(ESqlConnectionSign.And, JW_PCShortSublinks.UUID, taskUuid);

                _List1.Add(_WhereTaskUUID1_1);

                try
                {
                    // The reader is consumed inside GetDataReader through the ReadPcShortSublinks
                    // callback, on the connection named by the owner's task command key.
                    BLL.EditorDB.BPCShortSublinks.GetDataReader(Owner.taskCommand.Key, _List1, null, null, ReadPcShortSublinks, _SqlColumn);
                }
                catch (Exception _Exception)
                {
                    // The failure is logged and swallowed, so the caller goes on with whatever
                    // keys were added before the error, possibly none.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_Exception);
                }
            }

            /// <summary>
            /// Same set-building as the link loader, applied to PC short sublink rows.
            /// </summary>
            internal void ReadPcShortSublinks(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    var _Model1 = new MPCShortSublinks();
                    BLL.EditorDB.BPCShortSublinks.ReaderToModel(_Reader, _Model1, _SqlColumn);
                    _DicParentGroup[_Model1.GroupUUID] = _Model1.GroupUUID;
                    _DicParentPlan[_Model1.PlanUUID] = _Model1.PlanUUID;
                }
            }
        }

        /// <summary>
        /// Runs the same per-row flow as LinkUploadChecker, using ValidateShortSublinkRecord as the
        /// validator and the PC short sublinks binder data in the failure label.
        /// </summary>
        private sealed class PcShortSublinkUploadChecker
        {
            public bool _HasPermission;
            public EUploadDataType _DataType;
            public SqlColumn[] _SqlColumn;
            public UploadCheckData Owner;

            internal void CheckPcShortSublinks(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    // Counting is tied to the PCShortSublinks selection, so under any other
                    // selection these rows are not counted.
                    if (Owner.selectResult.DataType == EDataType.PCShortSublinks)
                    {
                        Pro.Common.MyTools.CountIncrement(ref Owner.processedCount);
                    }

                    if (!_HasPermission)
                    {
                        Owner.ReportEmptyProgress(_DataType);
                        continue;
                    }

                    var _Model = new MPCShortSublinks();
                    BLL.EditorDB.BPCShortSublinks.ReaderToModel(_Reader, _Model, _SqlColumn);

                    // Children of a group or plan already recorded in idNameMap are skipped
                    // without an error item.
                    if (Owner.idNameMap.ContainsKey(_Model.GroupUUID) || Owner.idNameMap.ContainsKey(_Model.PlanUUID))
                    {
                        Owner.ReportEmptyProgress(_DataType);
                        continue;
                    }

                    switch (_Model.Tag)
                    {
                        case ETagType.Add:
                            if (!Owner.ValidateShortSublinkRecord(_DataType, _Model, out UploadCheckErrorItem _UploadCheckErrorItem))
                            {
                                // The label pairs this checker's data type with PC short sublinks,
                                // so later rows referencing this UUID are skipped.
                                Owner.idNameMap[_Model.UUID] = $"{_DataType.GetAttachBinderData()}-{EUploadDataType.PCShortSublinks.GetAttachBinderData()}";
                                Owner.ReportErrorItem(_DataType, _UploadCheckErrorItem);
                            }
                            else
                            {
                                Owner.SetCorrectRow(_DataType, ETagType.Add, _Model.UUID, _Model.GroupUUID, _Model.PlanUUID);
                            }
                            break;
                        case ETagType.Update:
                            if (!Owner.ValidateShortSublinkRecord(_DataType, _Model, out UploadCheckErrorItem _UploadCheckErrorItem1))
                            {
                                Owner.ReportErrorItem(_DataType, _UploadCheckErrorItem1);
                            }
                            else
                            {
                                Owner.SetCorrectRow(_DataType, ETagType.Update, _Model.UUID, _Model.GroupUUID, _Model.PlanUUID);
                            }
                            break;

                        // Deletes bypass validation and are marked correct directly.
                        case ETagType.Delete:
                            Owner.SetCorrectRow(_DataType, ETagType.Delete, _Model.UUID, _Model.GroupUUID, _Model.PlanUUID);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Collects the group and plan keys of mobile short sublink rows whose own UUID is in the
        /// given list.
        /// </summary>
        private sealed class MobileShortSublinkParentLoader
        {
            public SqlColumn[] _SqlColumn;
            public ConcurrentDictionary<long, long> _DicParentGroup;
            public ConcurrentDictionary<long, long> _DicParentPlan;
            public UploadCheckData Owner;

            internal void QueryMobileShortSublinks(List<long> taskUuid)
            {
                var _List1 = new List<SqlWhere>();

                // The filter matches the rows' UUID column against taskUuid, joined with And.
                var _WhereTaskUUID1 = DalFactory.EditorDB.MobileShortSublinks.GetWhereContain(ESqlConnectionSign.And , JW_MobileShortSublinks.UUID , taskUuid);

                _List1.Add(_WhereTaskUUID1);

                try
                {
                    // ReadMobileShortSublinks receives the reader while GetDataReader runs, and
                    // fills the two key sets.
                    BLL.EditorDB.BMobileShortSublinks.GetDataReader(Owner.taskCommand.Key, _List1, null, null, ReadMobileShortSublinks, _SqlColumn);
                }
                catch (Exception _Exception)
                {
                    // Errors are only logged, so the key sets may be left partly filled.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_Exception);
                }
            }

            /// <summary>
            /// Each row adds its group and plan UUID to the sets. A repeated UUID overwrites an
            /// equal entry.
            /// </summary>
            internal void ReadMobileShortSublinks(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    var _Model1 = new MMobileShortSublinks();
                    BLL.EditorDB.BMobileShortSublinks.ReaderToModel(_Reader, _Model1, _SqlColumn);
                    _DicParentGroup[_Model1.GroupUUID] = _Model1.GroupUUID;
                    _DicParentPlan[_Model1.PlanUUID] = _Model1.PlanUUID;
                }
            }
        }

        /// <summary>
        /// Runs the per-row check for mobile short sublinks, with ValidateMobileSublink as the
        /// validator and counting tied to the MobileShortSublinks selection.
        /// </summary>
        private sealed class MobileShortSublinkUploadChecker
        {
            public bool _HasPermission;
            public EUploadDataType _DataType;
            public SqlColumn[] _SqlColumn;
            public UploadCheckData Owner;

            internal void CheckMobileShortSublinks(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    if (Owner.selectResult.DataType == EDataType.MobileShortSublinks)
                    {
                        Pro.Common.MyTools.CountIncrement(ref Owner.processedCount);
                    }

                    #region 执行检查

                    // Without permission the row is ticked as empty progress before it is mapped,
                    // so no validation runs.
                    if (!_HasPermission)
                    {
                        Owner.ReportEmptyProgress(_DataType);
                        continue;
                    }

                    var _Model = new MMobileShortSublinks();

                    BLL.EditorDB.BMobileShortSublinks.ReaderToModel(_Reader, _Model, _SqlColumn);

                    // Rows whose group or plan UUID is already in idNameMap are skipped as empty
                    // progress, with no error item.
                    if (Owner.idNameMap.ContainsKey(_Model.GroupUUID) || Owner.idNameMap.ContainsKey(_Model.PlanUUID))
                    {
                        Owner.ReportEmptyProgress(_DataType);
                        continue;
                    }

                    switch (_Model.Tag)
                    {
                        case ETagType.Add:
                            if (!Owner.ValidateMobileSublink(_DataType, _Model, out UploadCheckErrorItem _UploadCheckErrorItem))
                            {
                                // Recording the failed Add lets later rows that use this UUID as
                                // their group or plan be skipped.
                                Owner.idNameMap[_Model.UUID] = $"{_DataType.GetAttachBinderData()}-{EUploadDataType.MobileShortSublinks.GetAttachBinderData()}";
                                Owner.ReportErrorItem(_DataType, _UploadCheckErrorItem);
                            }
                            else
                            {
                                Owner.SetCorrectRow(_DataType, ETagType.Add, _Model.UUID, _Model.GroupUUID, _Model.PlanUUID);
                            }
                            break;
                        case ETagType.Update:
                            // A failed Update is reported only and is not added to idNameMap.
                            if (!Owner.ValidateMobileSublink(_DataType, _Model, out UploadCheckErrorItem _UploadCheckErrorItem1))
                            {
                                Owner.ReportErrorItem(_DataType, _UploadCheckErrorItem1);
                            }
                            else
                            {
                                Owner.SetCorrectRow(_DataType, ETagType.Update, _Model.UUID, _Model.GroupUUID, _Model.PlanUUID);
                            }
                            break;

                        case ETagType.Delete:
                            Owner.SetCorrectRow(_DataType, ETagType.Delete, _Model.UUID, _Model.GroupUUID, _Model.PlanUUID);
                            break;
                    }

                    #endregion 执行检查
                }
            }
        }

        /// <summary>
        /// Collects group and plan keys from short guide rows. QueryShortGuides filters by their
        /// UUID, and ReadShortGuides fills the two sets.
        /// </summary>
        private sealed class ParentKeyCollector
        {
            public SqlColumn[] _SqlColumn;
            public ConcurrentDictionary<long, long> _DicParentGroup;
            public ConcurrentDictionary<long, long> _DicParentPlan;
            public UploadCheckData Owner;

            internal void QueryShortGuides(List<long> taskUuid)
            {
                var _List1 = new List<SqlWhere>();

                var _WhereTaskUUID2 = DalFactory.EditorDB.ShortGuides.GetWhereContain(ESqlConnectionSign.And , JW_ShortGuides.UUID , taskUuid);

                _List1.Add(_WhereTaskUUID2);

                try
                {
                    // The reader is handed to ReadShortGuides inside GetDataReader, on the owner's
                    // task command key.
                    BLL.EditorDB.BShortGuides.GetDataReader(Owner.taskCommand.Key, _List1, null, null, ReadShortGuides, _SqlColumn);
                }
                catch (Exception _Exception)
                {
                    // Exceptions are logged and swallowed, so a failed query leaves the sets as
                    // they were.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_Exception);
                }
            }

            /// <summary>
            /// Same set-building as the other loaders, applied to short guide rows.
            /// </summary>
            internal void ReadShortGuides(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    var _Model1 = new MShortGuides();
                    BLL.EditorDB.BShortGuides.ReaderToModel(_Reader, _Model1, _SqlColumn);
                    _DicParentGroup[_Model1.GroupUUID] = _Model1.GroupUUID;
                    _DicParentPlan[_Model1.PlanUUID] = _Model1.PlanUUID;
                }
            }
        }

        /// <summary>
        /// Runs the per-row upload check for short guides, with ValidateShortGuide as the validator
        /// and processedCount tied to the ShortGuides selection.
        /// </summary>
        private sealed class GuideLoadState
        {
            public bool _HasPermission;
            public EUploadDataType _DataType;
            public SqlColumn[] _SqlColumn;
            public UploadCheckData Owner;

            internal void CheckShortGuides(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    if (Owner.selectResult.DataType == EDataType.ShortGuides)
                    {
                        Pro.Common.MyTools.CountIncrement(ref Owner.processedCount);
                    }

                    if (!_HasPermission)
                    {
                        Owner.ReportEmptyProgress(_DataType);
                        continue;
                    }

                    var _Model = new MShortGuides();
                    BLL.EditorDB.BShortGuides.ReaderToModel(_Reader, _Model, _SqlColumn);

                    // Short guides under a group or plan recorded in idNameMap are skipped as
                    // empty progress.
                    if (Owner.idNameMap.ContainsKey(_Model.GroupUUID) || Owner.idNameMap.ContainsKey(_Model.PlanUUID))
                    {
                        Owner.ReportEmptyProgress(_DataType);
                        continue;
                    }

                    switch (_Model.Tag)
                    {
                        case ETagType.Add:
                            if (!Owner.ValidateShortGuide(_DataType, _Model, out UploadCheckErrorItem _UploadCheckErrorItem))
                            {
                                // A failed Add stores this guide's UUID with a label ending in the
                                // ShortGuides binder data, so rows referencing it are skipped
                                // later.
                                Owner.idNameMap[_Model.UUID] = $"{_DataType.GetAttachBinderData()}-{EUploadDataType.ShortGuides.GetAttachBinderData()}";
                                Owner.ReportErrorItem(_DataType, _UploadCheckErrorItem);
                            }
                            else
                            {
                                Owner.SetCorrectRow(_DataType, ETagType.Add, _Model.UUID, _Model.GroupUUID, _Model.PlanUUID);
                            }
                            break;
                        case ETagType.Update:
                            if (!Owner.ValidateShortGuide(_DataType, _Model, out UploadCheckErrorItem _UploadCheckErrorItem1))
                            {
                                Owner.ReportErrorItem(_DataType, _UploadCheckErrorItem1);
                            }
                            else
                            {
                                Owner.SetCorrectRow(_DataType, ETagType.Update, _Model.UUID, _Model.GroupUUID, _Model.PlanUUID);
                            }
                            break;
                        // Deletes are marked correct without validation.
                        case ETagType.Delete:
                            Owner.SetCorrectRow(_DataType, ETagType.Delete, _Model.UUID, _Model.GroupUUID, _Model.PlanUUID);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Collects group and plan keys from phone rows. QueryPhones filters by phone UUID, and
        /// ReadPhones fills the two sets.
        /// </summary>
        private sealed class GuideKeyCollector
        {
            public SqlColumn[] _SqlColumn;
            public ConcurrentDictionary<long, long> _DicParentGroup;
            public ConcurrentDictionary<long, long> _DicParentPlan;
            public UploadCheckData Owner;

            internal void QueryPhones(List<long> taskUuid)
            {
                var _List1 = new List<SqlWhere>();

                // The condition matches the phone table's own UUID column against taskUuid.
                var _WhereTaskUUID3 = DalFactory.EditorDB.Phone.GetWhereContain(ESqlConnectionSign.And , JW_Phone.UUID , taskUuid);

                _List1.Add(_WhereTaskUUID3);

                try
                {
                    // ReadPhones consumes the reader inside GetDataReader, on the owner's task
                    // command key.
                    BLL.EditorDB.BPhone.GetDataReader(Owner.taskCommand.Key, _List1, null, null, ReadPhones, _SqlColumn);
                }
                catch (Exception _Exception)
                {
                    // Failures are logged only, so the caller proceeds with whatever keys were
                    // collected.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_Exception);
                }
            }

            /// <summary>
            /// Each phone row adds its GroupUUID and PlanUUID to the sets, with each value equal to
            /// its key.
            /// </summary>
            internal void ReadPhones(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    var _Model1 = new MPhone();
                    BLL.EditorDB.BPhone.ReaderToModel(_Reader, _Model1, _SqlColumn);
                    _DicParentGroup[_Model1.GroupUUID] = _Model1.GroupUUID;
                    _DicParentPlan[_Model1.PlanUUID] = _Model1.PlanUUID;
                }
            }
        }

        private sealed partial class PhoneLoadState
        {
            /// <summary>
            /// Column list used when phone rows are mapped into models.
            /// </summary>
            public SqlColumn[] _SqlColumn;
            /// <summary>
            /// Upload type used in this state's progress and error reporting.
            /// </summary>
            public EUploadDataType _DataType;
            /// <summary>
            /// Supplies the shared counter, reporters and maps used while phone rows are processed.
            /// </summary>
            public UploadCheckData Owner;
        }
    }
}
