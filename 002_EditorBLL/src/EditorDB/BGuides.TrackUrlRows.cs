/*
 * Rewrites the stored guides whose keys are in a given list, so that each one points at a tracked
 * URL built from the shared template. The guides are read back with one select command. An update
 * command and a tag command are prepared once, and both are reused for every row by rebinding
 * their parameters. Each row whose URL tracking succeeds is validated, has its local error status
 * merged, is re-tagged and stamped with the shared update time, and is written back. Progress,
 * success counts and affected groups are recorded on the owner as rows complete. Cancellation and
 * an earlier failure (_TaskResult false) stop the work at the start and before each row.
 */
using Editor.DalInterface.Basic;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 编辑区指南信息增删改查相关功能
    /// </summary>
    public partial class BGuides
    {
        private sealed partial class GuideUpdateState
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

            internal void ProcessGuideUpdates(System.Collections.Generic.List<long> taskUuid)
            {
                // Any exception is logged and clears _TaskResult rather than propagating, so
                // failures surface only through that flag.
                try
                {
                    // A failure recorded earlier leaves _TaskResult false, and then no query is
                    // issued at all.
                    if (!_TaskResult)
                    {
                        return;
                    }
                    // On cancellation the operation is completed with a null result and a message,
                    // instead of being left pending.
                    if (Owner.aComm.IsCancel)
                    {
                        Owner.aComm.Complate(default(System.Nullable<bool>), null, StringTable.StringTable.GetString(41462), 0);
                        return;
                    }
                    System.Collections.Generic.List<Editor.Domain.SQL.Model.SqlWhere> whereList = new System.Collections.Generic.List<Editor.Domain.SQL.Model.SqlWhere>();
                    // The same key string is used at 134 and 139 as the parameter bound to
                    // guide.UUID, so the rows selected here match the keys that the update and tag
                    // commands later target.
                    Editor.Domain.SQL.Model.SqlWhere uuidWhere = BGuides.guidesDal.GetWhereContain(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    whereList.Add(uuidWhere);
                    System.Data.Common.DbCommand selectCommand = BGuides.guidesDal.GetSelectUnionCommand(Owner._DBHelper.Conn, whereList, null, null);
                    // The update and tag commands are built once, outside the loop, and only their
                    // parameter values change per row, so one command object serves the whole
                    // batch.
                    System.Data.Common.DbCommand updateCommand = ExtendAdRows.UpdateCommand(guidesDal, Owner._DBHelper.Conn, _UpdateColumns.ToArray());
                    System.Data.Common.DbCommand tagCommand = DefaultTagCommand(Owner._DBHelper.Conn);
                    using (System.Data.Common.DbDataReader reader = BGuides.guidesDal.ExecuteReader(selectCommand))
                    {
                        // A null reader is treated as an empty result: nothing is updated and no
                        // progress is reported.
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                // The flags are checked again before each row, so a cancellation
                                // or failure stops the batch mid-way and leaves the rows already
                                // written as they are.
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (Owner.aComm.IsCancel)
                                {
                                    Owner.aComm.Complate(default(System.Nullable<bool>), null, StringTable.StringTable.GetString(41462), 0);
                                    return;
                                }
                                Editor.Domain.EditorDB.MGuides guide = new Editor.Domain.EditorDB.MGuides();
                                BGuides.ReaderToModel(reader, guide);
                                object value = new object();
                                // The two extra columns supply PName and GName; a DBNull leaves
                                // the value ReaderToModel set in place.
                                value = reader[StringTable.StringTable.GetString(18150)];
                                if (value != System.DBNull.Value)
                                {
                                    guide.PName = value.ToString();
                                }
                                value = reader[StringTable.StringTable.GetString(18136)];
                                if (value != System.DBNull.Value)
                                {
                                    guide.GName = value.ToString();
                                }
                                System.Text.StringBuilder urlBuilder = new System.Text.StringBuilder();
                                // The URL is rebuilt from TargetURL on every row, so conditions
                                // from one guide never carry over to the next. The result is
                                // written into the shared template's URLModel before URLTrackFun
                                // is called, which receives that template.
                                urlBuilder.Append(Owner.aTemplate.TargetURL.ToString());
                                Editor.Domain.Common.ParameterValue parameterValue = new Editor.Domain.Common.ParameterValue {
                                    GName = guide.GName,
                                    PName = guide.PName
                                };
                                ConditionBuilding.ConditionStringBuilder.BuildConditions(Owner.aTemplate, parameterValue, urlBuilder);
                                Owner.aTemplate.URLModel.URLString = urlBuilder.ToString();
                                if (!BGuides.URLTrackFun(guide, Owner.aTemplate))
                                {
                                    // A guide that fails URL tracking is not written and
                                    // _TaskCurrentCount is not incremented; progress is reported
                                    // with the count unchanged.
                                    Owner.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                }
                                else
                                {
                                    System.Collections.Generic.List<Editor.Domain.Error.ValidResult> validResults = BGuides.ToValid(Owner.aKey, guide);
                                    System.Collections.Generic.List<Editor.Domain.Common.LocalStatusModel> errorStatuses = null;
                                    System.Collections.Generic.List<Editor.Domain.Common.LocalStatusModel> localStatuses;
                                    // Each validation result becomes a status entry that carries
                                    // only its column name and error code.
                                    if (validResults != null && validResults.Count > 0)
                                    {
                                        errorStatuses = new System.Collections.Generic.List<Editor.Domain.Common.LocalStatusModel>();
                                        foreach (Editor.Domain.Error.ValidResult validResult in validResults)
                                        {
                                            Editor.Domain.Common.LocalStatusModel status = new Editor.Domain.Common.LocalStatusModel();
                                            status.ColumnName = validResult.ColumnName;
                                            status.ErrorCode = validResult.ErrorCode;
                                            errorStatuses.Add(status);
                                        }
                                    }
                                    // The guide's stored LocalStatus JSON is merged with the new
                                    // results rather than replaced outright.
                                    localStatuses = Editor.Domain.Common.JsonHelper.Deserialize<System.Collections.Generic.List<Editor.Domain.Common.LocalStatusModel>>(guide.LocalStatus);
                                    // When there are new errors, entries matching the Thirteen
                                    // filter are removed from the existing list and the new errors
                                    // are appended. When there are none, only entries matching the
                                    // Fourteen filter are removed, and any other stored statuses
                                    // remain.
                                    if (errorStatuses != null && errorStatuses.Count > 0)
                                    {
                                        if (localStatuses == null)
                                        {
                                            localStatuses = new System.Collections.Generic.List<Editor.Domain.Common.LocalStatusModel>();
                                        }
                                        else
                                        {
                                            localStatuses.RemoveAll((BGuides.ColumnFilterCache.ColumnFilterThirteen ?? (BGuides.ColumnFilterCache.ColumnFilterThirteen = new System.Predicate<Editor.Domain.Common.LocalStatusModel>(BGuides.ColumnFilterCache.Instance.MatchColumnThirteen))));
                                        }
                                        localStatuses.AddRange(errorStatuses);
                                    }
                                    else if (localStatuses != null)
                                    {
                                        localStatuses.RemoveAll((BGuides.ColumnFilterCache.ColumnFilterFourteen ?? (BGuides.ColumnFilterCache.ColumnFilterFourteen = new System.Predicate<Editor.Domain.Common.LocalStatusModel>(BGuides.ColumnFilterCache.Instance.MatchColumnFourteen))));
                                    }
                                    // An empty or missing list is stored as a fixed table string
                                    // rather than as serialized JSON of an empty list.
                                    if (localStatuses == null || localStatuses.Count == 0)
                                    {
                                        guide.LocalStatus = StringTable.StringTable.GetString(28414);
                                    }
                                    else
                                    {
                                        guide.LocalStatus = Editor.Domain.Common.JsonHelper.SerializeObject(localStatuses);
                                    }
                                    // Only a Default tag is promoted to Update; any other tag on
                                    // the guide stays as it is.
                                    if (guide.Tag == Editor.Domain.CommEnum.ETagType.Default)
                                    {
                                        guide.Tag = Editor.Domain.CommEnum.ETagType.Update;
                                    }
                                    // Every guide in this batch receives the same _UpdateTime, not
                                    // the time at which its own row was written.
                                    guide.LastUpdateTime = _UpdateTime;
                                    // The key is bound first, then the values of the columns in
                                    // _UpdateColumns are copied from the guide, and only then is
                                    // the command run.
                                    BGuides.guidesDal.SetParameter(updateCommand, StringTable.StringTable.GetString(12488), guide.UUID);
                                    BGuides.guidesDal.SetParameter(updateCommand, guide, _UpdateColumns.ToArray());
                                    BGuides.guidesDal.ExecuteNonQuery(updateCommand);
                                    // The tag command runs only when IgnoreTagCheck is exactly 0;
                                    // any other value skips it.
                                    if (Editor.Domain.Config.EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        BGuides.guidesDal.SetParameter(tagCommand, StringTable.StringTable.GetString(12488), guide.UUID);
                                        BGuides.guidesDal.ExecuteNonQuery(tagCommand);
                                    }
                                    // The guide's group is recorded in _TreeStatus, and only after
                                    // its row has been written.
                                    Owner._TreeStatus.Add(Editor.Domain.CommEnum.EDataType.Group, guide.GroupUUID);
                                    // Success adds one to both the task progress count and the
                                    // owner's SuccessCount, and the progress report sits between
                                    // the two increments.
                                    Pro.Common.MyTools.CountIncrement(ref _TaskCurrentCount);
                                    Owner.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    Pro.Common.MyTools.CountIncrement(ref Owner._EditResult.SuccessCount);
                                }
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    // Clearing _TaskResult makes later calls that check the flag return at once.
                    _TaskResult = false;
                }
            }
        }
    }
}
