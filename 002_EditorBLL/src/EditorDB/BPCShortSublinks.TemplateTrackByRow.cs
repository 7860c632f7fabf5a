/*
 * Re-tracks the URLs of short sublink rows and writes the results back. TrackURLByRow gives
 * TrackURLRunner a factory that builds one ShortLinkTemplateJob sharing the runner's DB helper,
 * tree status and edit result, and returns a callback that takes a list of ids. For those ids,
 * UpdateSublinks reads the matching rows and builds each row's URL from the template's target
 * address plus conditions filled from the row's group and project names. It then runs URL tracking
 * and validation, merges the new validation entries into the stored LocalStatus JSON, and updates
 * the row. The job's _TaskResult flag carries failure between calls: once it is false, later calls
 * return at once.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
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
    ///<summary>
    /// 业务处理类
    ///</summary>
    public partial class BPCShortSublinks
    {
        private sealed partial class ShortLinkTemplateJob
        {
            /// <summary>
            /// Processes one list of row ids and returns nothing, so callers read _TaskResult
            /// afterwards; any exception sets it false. Each row that passes URL tracking is
            /// updated, tag-updated unless IgnoreTagCheck is nonzero, has its group recorded in the
            /// tree status and counts as a success.
            /// </summary>
            internal void UpdateSublinks(List<long> taskUuid)
            {
                try
                {
                    // A failure from an earlier call leaves the flag false, so this whole list is
                    // skipped.
                    if (_TaskResult == false)
                    {
                        return;
                    }

                    //取消操作
                    if (Owner.aComm.IsCancel)
                    {
                        // Cancelling completes the command with a string table message before any
                        // row is read.
                        Owner.aComm.Complate(null, null, StringTable.StringTable.GetString(41462), 0);
                        return;
                    }

                    List<SqlWhere> _SqlWhereList = new List<SqlWhere>();
                    // The where clause limits the select to the given ids; the same key string
                    // later binds each row's UUID on both write commands.
                    SqlWhere _Where = dal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    _SqlWhereList.Add(_Where);
                    DbCommand _Command = dal.GetSelectUnionCommand(Owner._DBHelper.Conn, _SqlWhereList, null, null);

                    // Both write commands are built once, before the read loop, and reused for
                    // every row with only their parameters rebound.
                    DbCommand _UpdateCommand = dal.GetUpdateCommand(Owner._DBHelper.Conn, 0, _UpdateColumns.ToArray());
                    DbCommand _UpdateTagCommand = dal.GetDefaultTagCommand(Owner._DBHelper.Conn, 0);

                    IBasic _BasicUpdateDal = dal;

                    // The using block disposes the reader on every exit, including the early
                    // returns inside the loop.
                    using (DbDataReader _Reader = _BasicUpdateDal.ExecuteReader(_Command))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                // Also checked per row, so a cancel or failure mid-list stops at
                                // the next row; rows already written stay written.
                                if (_TaskResult == false)
                                {
                                    return;
                                }

                                //取消操作
                                if (Owner.aComm.IsCancel)
                                {
                                    Owner.aComm.Complate(null, null, StringTable.StringTable.GetString(41462), 0);
                                    return;
                                }
                                MPCShortSublinks _Model = new MPCShortSublinks();
                                ReaderToModel(_Reader, _Model, null);

                                // Project and group names come from extra columns of the union
                                // query; a DB null leaves the names as ReaderToModel set them.
                                object _RProject = new object();
                                _RProject = _Reader[StringTable.StringTable.GetString(18150)];
                                if (_RProject != DBNull.Value)
                                {
                                    _Model.PName = _RProject.ToString();
                                }
                                object _RGroup = new object();
                                _RGroup = _Reader[StringTable.StringTable.GetString(18136)];
                                if (_RGroup != DBNull.Value)
                                {
                                    _Model.GName = _RGroup.ToString();
                                }

                                // Every row rebuilds the URL and stores it in the shared
                                // template's URLModel, overwriting the previous row's, before
                                // URLTrackFun receives the template.
                                StringBuilder _UrlBuilder = new StringBuilder();
                                _UrlBuilder.Append(Owner.aTemplate.TargetURL.ToString());
                                ParameterValue _Parameter = new ParameterValue() { GName = _Model.GName, PName = _Model.PName };
                                ConditionBuilding.ConditionStringBuilder.BuildConditions(Owner.aTemplate, _Parameter, _UrlBuilder);
                                Owner.aTemplate.URLModel.URLString = _UrlBuilder.ToString();

                                //URL跟踪
                                if (!URLTrackFun(_Model, Owner.aTemplate))
                                {
                                    // A row that fails tracking is neither written nor counted;
                                    // progress is reported with the unchanged current count.
                                    Owner.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    continue;
                                }

                                // Each validation error becomes a LocalStatus entry holding its
                                // column name and error code.
                                List<ValidResult> _ValidList = ToValid(Owner.aKey, _Model);

                                //组装LocalStatus

                                //本次得到的验证结构列表
                                List<LocalStatusModel> _CurrentStatusList = null;
                                // A null or empty result leaves _CurrentStatusList null, which
                                // sends the merge below to its second branch.
                                if (_ValidList != null && _ValidList.Count > 0)
                                {
                                    _CurrentStatusList = new List<LocalStatusModel>();
                                    foreach (ValidResult _ValidResult in _ValidList)
                                    {
                                        LocalStatusModel _CurrentStatus = new LocalStatusModel();
                                        _CurrentStatus.ColumnName = _ValidResult.ColumnName;
                                        _CurrentStatus.ErrorCode = _ValidResult.ErrorCode;
                                        _CurrentStatusList.Add(_CurrentStatus);
                                    }
                                }

                                //本次以前的验证结构
                                List<LocalStatusModel> _OldStatusList = JsonHelper.Deserialize<List<LocalStatusModel>>(_Model.LocalStatus);

                                //更新验证结构
                                if (_CurrentStatusList != null && _CurrentStatusList.Count > 0)
                                {
                                    // Entries for URL columns are replaced by this run's results,
                                    // and entries for other columns are kept. Example: old entries
                                    // for non-URL column X and URL column U, plus a new error on
                                    // U, give X followed by the new U.
                                    if (_OldStatusList == null)
                                    {
                                        _OldStatusList = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        _OldStatusList.RemoveAll(e => UrlColumns.Contains(e.ColumnName));
                                    }
                                    _OldStatusList.AddRange(_CurrentStatusList);
                                }
                                else if(_OldStatusList != null)
                                {
                                    // With no new errors, old URL column entries are dropped, so a
                                    // URL that now passes clears its status.
                                    _OldStatusList.RemoveAll(e => UrlColumns.Contains(e.ColumnName));
                                }

                                //保存验证结构
                                if (_OldStatusList == null || _OldStatusList.Count == 0)
                                {
                                    // An empty merged list is stored as an empty string, not as an
                                    // empty JSON array.
                                    _Model.LocalStatus = "";
                                }
                                else
                                {
                                    _Model.LocalStatus = JsonHelper.SerializeObject(_OldStatusList);
                                }
                                // Only Default rows change to Update; any other tag is kept.
                                if (_Model.Tag == ETagType.Default)
                                {
                                    _Model.Tag = ETagType.Update;
                                }

                                _Model.LastUpdateTime = _UpdateTime;

                                // The key parameter is bound first, then the model's values for
                                // the update columns.
                                _BasicUpdateDal.SetParameter(_UpdateCommand, StringTable.StringTable.GetString(12488), _Model.UUID);
                                dal.SetParameter(_UpdateCommand, _Model, _UpdateColumns.ToArray());
                                _BasicUpdateDal.ExecuteNonQuery(_UpdateCommand);

                                // The tag command runs only when IgnoreTagCheck is 0.
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    _BasicUpdateDal.SetParameter(_UpdateTagCommand, StringTable.StringTable.GetString(12488), _Model.UUID);
                                    _BasicUpdateDal.ExecuteNonQuery(_UpdateTagCommand);
                                }

                                // Records the row's group UUID under PCShortSublinks in the tree
                                // status shared with the runner.
                                Owner._TreeStatus.Add(EDataType.PCShortSublinks, _Model.GroupUUID);

                                // Counters are passed by ref; the success count lives on the
                                // shared edit result, so it accumulates across calls.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Owner.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);

                                MyTools.CountIncrement(ref Owner._EditResult.SuccessCount);

                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // The exception is logged, not rethrown; the failure shows only through
                    // _TaskResult.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// 追踪URL：各行的链接为模板的目标地址接上按本行计划名、单元名填值的条件，由 ShortLinkTemplateJob.UpdateSublinks 逐批写回
        /// </summary>
        public static AdvEditResult TrackURLByRow(TaskCommand aComm, DBKey aKey, List<long> UUIDs, MConditionTemplate aTemplate)
        {
            // The lambda receives the runner's DB helper, tree status and edit result, and returns
            // the callback that processes a list of ids.
            return TrackURLRunner.Run(aComm, aKey, UUIDs, (aDBHelper, aTreeStatus, aEditResult) =>
            {
                // One job serves all calls, so counters and the update time are shared between
                // them. _TaskTotalCount is the count of all UUIDs, and the update columns come
                // from the template plus LastUpdateTime, Tag and LocalStatus.
                ShortLinkTemplateJob _Task = new ShortLinkTemplateJob()
                {
                    _TaskResult = true, _TaskTotalCount = UUIDs.Count, _UpdateTime = DateTime.Now,
                    _UpdateColumns = TrackURLRunner.Columns(aTemplate, JW_PCShortSublinks.LastUpdateTime, JW_PCShortSublinks.Tag, JW_PCShortSublinks.LocalStatus),
                    Owner = new ShortLinkTemplateContext() { aComm = aComm, aKey = aKey, aTemplate = aTemplate, _DBHelper = aDBHelper, _TreeStatus = aTreeStatus, _EditResult = aEditResult }
                };
                // The callback reports success by returning the job's flag after each list.
                return aIds => { _Task.UpdateSublinks(aIds); return _Task._TaskResult; };
            });
        }
    }
}
