#region using

using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Text;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.BLL.Factory;
using Pro.Common;
using Bootstrap2;
using ConditionBuilding;

#endregion

namespace Editor.BLL.EditorDB
{
    public partial class BLinks
    {
        #region 批量修改任务

        /// <summary>
        /// 素材批量修改任务(按UUID批次处理)
        /// </summary>
        private sealed partial class LinkSyncJob
        {
            /// <summary>
            /// 处理一个批次的素材数据
            /// </summary>
            /// <param name="taskUuid">本批次的素材UUID</param>
            internal void ProcessLinkRows(List<long> taskUuid)
            {
                // The whole batch sits in one try, so an exception from building commands, reading
                // or writing is logged and turns _TaskResult false instead of leaving the method.
                try
                {
                    // _TaskResult acts as the job's stop flag: once a batch on this job has failed
                    // it is false, and any later batch returns here without touching the database.
                    if (!_TaskResult) { return; }
                    // A cancel request ends the batch without changing _TaskResult, so a caller
                    // has to read the cancel state from aComm rather than from the flag.
                    if (Context.aComm.IsCancel) { return; }
                    #region 操作

                    //创建选择语句
                    var sqlWheres = new List<SqlWhere>();
                    // Builds one condition on the UUID column that joins the batch's values with
                    // OR, so the select matches any row whose UUID appears in taskUuid.
                    var regUuidWhere = linksDal.GetWhereContain(
                        ESqlConnectionSign.OR, nameof(MLinks.UUID),
                        taskUuid);
                    sqlWheres.Add(regUuidWhere);
                    // The two null arguments add nothing to the select, so only the UUID condition
                    // limits which rows are read.
                    var cmdSelect = linksDal.GetSelectCommand(
                        Context._DBHelper.Conn, sqlWheres, null, null);
                    //更新语句
                    DbCommand cmdUpdate = null;
                    // NeedBackup picks the write shape for the whole batch: a full-row insert when
                    // a backup copy is kept, otherwise an update limited to _UpdateColumns.
                    if (Context.aData.NeedBackup)
                    {
                        // This insert command is later filled from every field of the model
                        // through SetParameter(cmdUpdate, ContentModel), not from a column list.
                        cmdUpdate = linksDal.GetInsertCommand(Context._DBHelper.Conn);
                    }
                    else
                    {
                        // The same _UpdateColumns list is passed again to SetParameter below, so
                        // the command's parameters and the bound row values come from one source.
                        cmdUpdate = linksDal.GetUpdateCommand(
                            Context._DBHelper.Conn,
                            0, _UpdateColumns.ToArray());
                    }
                    //默认最终状态语句
                    var cmdTag = linksDal.GetDefaultTagCommand(
                        Context._DBHelper.Conn, 0);
                    //执行读取语句
                    using (var reader = linksDal.ExecuteReader(cmdSelect))
                    {
                        // When ExecuteReader gives back null, the batch writes nothing and leaves
                        // every counter unchanged.
                        if (reader != null)
                        {
                            // The three commands built above are reused for every row; each row
                            // rebinds their parameters before running them.
                            while (reader.Read())
                            {
                                // Checked again for each row, so a failure in another batch of
                                // this job, or a cancel, stops the loop between rows; rows already
                                // written stay written.
                                if (!_TaskResult) { return; }
                                if (Context.aComm.IsCancel)
                                {
                                    return;
                                }
                                //创建容器对象
                                var ContentModel = new MLinks();
                                // A fresh MLinks per row means no value from the previous row can
                                // leak into this one.
                                ReaderToModel(reader, ContentModel, null);
                                // NeesUpdateInCondition weighs the row against the edit settings
                                // in aData; a false result leaves the row untouched in the
                                // database.
                                var IsRender =
                                    NeesUpdateInCondition(ContentModel, Context.aData);
                                if (!IsRender)
                                {
                                    // A skipped row still counts as processed: with 10 rows of
                                    // which 3 are skipped, 7 written plus 3 skipped bring
                                    // _TaskCurrentCount up by 10.
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    // Skipped rows are left out of SuccessCount, both caches and
                                    // _ParentDic.
                                    continue;
                                }
                                //设置异常状态相关注入时间，并存储修改历史记录
                                if (Context.aData.NeedBackup)
                                {
                                    //存储素材注入历史备份信息
                                    SetAddDefault(Context.aKey, ContentModel);
                                    //记录重复数据处理记录
                                    if (_NeedRepeat)
                                    {
                                        // In backup mode the order is SetAddDefault, then
                                        // UpdateRepeat when _NeedRepeat is set, then UpdateBak,
                                        // all on the same model and all before validation.
                                        UpdateRepeat(ContentModel);
                                    }
                                    UpdateBak(ContentModel);
                                }
                                else
                                {
                                    // Without backup only LastUpdateTime is stamped, from
                                    // _UpdateTime, which is one value for every row of this job.
                                    ContentModel.LastUpdateTime = _UpdateTime;
                                    // Repeat handling here runs after the timestamp, so it sees
                                    // the new LastUpdateTime.
                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(ContentModel);
                                    }
                                }
                                //获取对象验证结果，标记数据异常状态
                                var ValiResult = ToValid(Context.aKey, ContentModel);
                                // LocalStatus holds the new errors from validation; it stays null
                                // when ToValid returns null or an empty list, which leads to the
                                // removal branch below.
                                List<LocalStatusModel> LocalStatus = null;
                                if (ValiResult != null && ValiResult.Count > 0)
                                {
                                    LocalStatus = new List<LocalStatusModel>();
                                    // Only ColumnName and ErrorCode are copied from each
                                    // ValidResult into the stored status entry.
                                    foreach (ValidResult result in ValiResult)
                                    {
                                        //需要添加的异常条目
                                        var ContentStatu = new LocalStatusModel();
                                        ContentStatu.ColumnName = result.ColumnName;
                                        ContentStatu.ErrorCode = result.ErrorCode;
                                        LocalStatus.Add(ContentStatu);
                                    }
                                }
                                //获取当前条目的状态异常信息
                                var LocalStatusList =
                                    JsonHelper.Deserialize<
                                    List<LocalStatusModel>>(
                                        ContentModel.LocalStatus);
                                //设置数据的状态异常信息
                                if (LocalStatus != null
                                    && LocalStatus.Count > 0)
                                {
                                    //操作素材状态异常信息
                                    if (LocalStatusList == null)
                                    {
                                        // No stored list came back from the JSON, so the new
                                        // errors become the whole list and nothing needs removing.
                                        LocalStatusList =
                                            new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        //移除原有的状态异常条目
                                        LocalStatusList.RemoveAll(
                                            ColumnMatchers.Default.MatchesColumn9);
                                    }
                                    // Worked case: the stored list holds A and B, MatchesColumn9
                                    // removes A, and validation yields C; the saved list is B
                                    // followed by C.
                                    LocalStatusList.AddRange(
                                        LocalStatus);
                                }
                                else if (LocalStatusList != null)
                                {
                                    //移除外部所指定的条目状态
                                    LocalStatusList.RemoveAll(
                                        ColumnMatchers.Default.MatchesColumn10);
                                }
                                //设置最终状态异常值
                                if (LocalStatusList == null || LocalStatusList.Count == 0)
                                {
                                    // A missing or emptied list is saved as an empty string rather
                                    // than an empty JSON array; for example, when the predicate
                                    // removes the only stored entry and validation found nothing,
                                    // LocalStatus becomes empty.
                                    ContentModel.LocalStatus = "";
                                }
                                else
                                {
                                    // Whatever survives the merge is written back as JSON into the
                                    // same field it was read from.
                                    ContentModel.LocalStatus =
                                        JsonHelper.SerializeObject(
                                            LocalStatusList);
                                }
                                //当为初始化标签阶段则修改统配最终状态
                                if (ContentModel.Tag == ETagType.Default)
                                {
                                    ContentModel.Tag = ETagType.Default;
                                }
                                //存储父节点(更新重复计算值)
                                if (_NeedRepeat || Context.aData.NeedBackup)
                                {
                                    // Using GroupUUID as both key and value makes _ParentDic a set
                                    // of touched groups; three rows in group 7 leave the single
                                    // entry 7 to 7. It is filled only when repeat or backup
                                    // handling ran.
                                    _ParentDic[ContentModel.GroupUUID] =
                                        ContentModel.GroupUUID;
                                }
                                //存储素材处理后的信息
                                if (Context.aData.NeedBackup)
                                {
                                    // In backup mode the whole model is bound and inserted as a
                                    // new row, and the tag statement below is not run.
                                    linksDal.SetParameter(cmdUpdate,
                                        ContentModel);
                                    linksDal.ExecuteNonQuery(cmdUpdate);
                                }
                                else
                                {
                                    // @UUID picks the target row; the values bound next cover only
                                    // the columns named in _UpdateColumns.
                                    linksDal.SetParameter(cmdUpdate,
                                        "@UUID", ContentModel.UUID);
                                    linksDal.SetParameter(cmdUpdate,
                                        ContentModel, _UpdateColumns.ToArray());
                                    linksDal.ExecuteNonQuery(cmdUpdate);
                                    //强制执行广告的数据最终状态重置
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        // When EditorConfig.IgnoreTagCheck is 0, the
                                        // GetDefaultTagCommand statement runs for the same UUID
                                        // right after the update; any other value skips it.
                                        linksDal.SetParameter(cmdTag,
                                            "@UUID", ContentModel.UUID);
                                        linksDal.ExecuteNonQuery(cmdTag);
                                    }
                                }
                                //添加数据到统计缓存类中
                                var IlinkModel = ContentModel;
                                // The grid cache receives group and row only for backup inserts,
                                // while the tree status cache below records the group for every
                                // written row.
                                if (Context.aData.NeedBackup)
                                {
                                    Context._GridAgent.Add(
                                        EDataType.Links,
                                        IlinkModel.GroupUUID,
                                        IlinkModel.UUID);
                                }
                                Context._TreeStatus.Add(
                                    EDataType.Links,
                                    IlinkModel.GroupUUID);
                                // Progress and SuccessCount move only after the write calls
                                // return, so a row whose write throws is counted in neither.
                                MyTools.CountIncrement(
                                    ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                MyTools.CountIncrement(
                                    ref Context._EditResult.SuccessCount);
                            }
                        }
                    }
                    #endregion
                }
                catch (Exception exception)
                {
                    // The exception is logged through the service locator and not rethrown;
                    // callers learn of it only through _TaskResult.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
                    // Setting false here makes every remaining row and every later batch on this
                    // job return at their next check.
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// 批量修改任务的公共数据
        /// </summary>
        private sealed class LinkTaskContext
        {
            /// <summary>
            /// 任务控制命令
            /// </summary>
            public TaskCommand aComm;

            /// <summary>
            /// 基础数据库帮助类
            /// </summary>
            public DBHelper _DBHelper;

            /// <summary>
            /// 数据信息
            /// </summary>
            public WordCommonEditModel aData;

            /// <summary>
            /// 数据对象基本信息
            /// </summary>
            public DBKey aKey;

            /// <summary>
            /// 列表统计缓存类
            /// </summary>
            public GridIndexFactory _GridAgent;

            /// <summary>
            /// 树状图状态缓存类
            /// </summary>
            public TreeEditStatusFactory _TreeStatus;

            /// <summary>
            /// 数据质检信息
            /// </summary>
            public AdvEditResult _EditResult;
        }

        /// <summary>
        /// 素材批量修改任务(重复数据处理方式)
        /// </summary>
        private sealed class LinkRepeatSyncJob
        {
            /// <summary>
            /// 任务返回结果,false代表任务取消
            /// </summary>
            public bool _TaskResult;

            /// <summary>
            /// 需要修改的列的列表
            /// </summary>
            public List<string> _UpdateColumns;

            /// <summary>
            /// 当前处理数量
            /// </summary>
            public int _TaskCurrentCount;

            /// <summary>
            /// 处理总数
            /// </summary>
            public int _TaskTotalCount;

            /// <summary>
            /// 是否需要处理重复
            /// </summary>
            public bool _NeedRepeat;

            /// <summary>
            /// 修改时间
            /// </summary>
            public DateTime _UpdateTime;

            /// <summary>
            /// 父容器映射字典
            /// </summary>
            public ConcurrentDictionary<long, long> _ParentDic;

            /// <summary>
            /// 任务公共数据
            /// </summary>
            public LinkTaskContext Context;

            /// <summary>
            /// 处理一个批次的素材数据
            /// </summary>
            /// <param name="taskUuid">本批次的素材UUID</param>
            internal void ProcessRepeatLinkRows(List<long> taskUuid)
            {
                // Same guard as the plain link batch: any exception below is logged and turns
                // _TaskResult false for the rest of this job.
                try
                {
                    if (!_TaskResult) { return; }
                    // Cancel returns quietly here as well, without calling Complate.
                    if (Context.aComm.IsCancel) { return; }
                    #region 操作

                    //创建选择语句
                    var sqlWheres = new List<SqlWhere>();
                    // The OR-joined UUID condition limits the select to this batch's rows.
                    var regUuidWhere = linksDal.GetWhereContain(
                        ESqlConnectionSign.OR, nameof(MLinks.UUID),
                        taskUuid);
                    sqlWheres.Add(regUuidWhere);
                    var cmdSelect = linksDal.GetSelectCommand(
                        Context._DBHelper.Conn, sqlWheres, null, null);
                    //更新语句
                    DbCommand cmdUpdate = null;
                    // The choice between the full-row insert and the column update is made once
                    // per batch from NeedBackup.
                    if (Context.aData.NeedBackup)
                    {
                        cmdUpdate = linksDal.GetInsertCommand(Context._DBHelper.Conn);
                    }
                    else
                    {
                        cmdUpdate = linksDal.GetUpdateCommand(
                            Context._DBHelper.Conn,
                            0, _UpdateColumns.ToArray());
                    }
                    //默认最终状态语句
                    var cmdTag = linksDal.GetDefaultTagCommand(
                        Context._DBHelper.Conn, 0);
                    //执行读取语句
                    using (var reader = linksDal.ExecuteReader(cmdSelect))
                    {
                        if (reader != null)
                        {
                            // Each row reuses the insert or update command and the tag command,
                            // rebinding parameters before execution.
                            while (reader.Read())
                            {
                                // Rechecked per row so a failure elsewhere in the job, or a
                                // cancel, stops between rows.
                                if (!_TaskResult) { return; }
                                if (Context.aComm.IsCancel)
                                {
                                    return;
                                }
                                //创建容器对象
                                var ContentModel = new MLinks();
                                ReaderToModel(reader, ContentModel, null);
                                var IsRender =
                                    NeesUpdateInCondition(ContentModel, Context.aData);
                                // Rows rejected by NeesUpdateInCondition advance the progress
                                // count but not SuccessCount.
                                if (!IsRender)
                                {
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    continue;
                                }
                                //设置异常状态相关注入时间，并存储修改历史记录
                                if (Context.aData.NeedBackup)
                                {
                                    //存储素材注入历史备份信息
                                    SetAddDefault(Context.aKey, ContentModel);
                                    //记录重复数据处理记录
                                    if (_NeedRepeat)
                                    {
                                        // UpdateRepeat runs only when _NeedRepeat is set, after
                                        // SetAddDefault and before UpdateBak.
                                        UpdateRepeat(ContentModel);
                                    }
                                    UpdateBak(ContentModel);
                                }
                                else
                                {
                                    // The shared _UpdateTime stamp is applied before validation
                                    // and before repeat handling.
                                    ContentModel.LastUpdateTime = _UpdateTime;
                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(ContentModel);
                                    }
                                }
                                //获取对象验证结果，标记数据异常状态
                                var ValiResult = ToValid(Context.aKey, ContentModel);
                                List<LocalStatusModel> LocalStatus = null;
                                // A null or empty validation result leaves LocalStatus null and
                                // selects the removal branch further down.
                                if (ValiResult != null && ValiResult.Count > 0)
                                {
                                    LocalStatus = new List<LocalStatusModel>();
                                    foreach (ValidResult result in ValiResult)
                                    {
                                        //需要添加的异常条目
                                        var ContentStatu = new LocalStatusModel();
                                        ContentStatu.ColumnName = result.ColumnName;
                                        ContentStatu.ErrorCode = result.ErrorCode;
                                        LocalStatus.Add(ContentStatu);
                                    }
                                }
                                //获取当前条目的状态异常信息
                                var LocalStatusList =
                                    JsonHelper.Deserialize<
                                    List<LocalStatusModel>>(
                                        ContentModel.LocalStatus);
                                //设置数据的状态异常信息
                                if (LocalStatus != null
                                    && LocalStatus.Count > 0)
                                {
                                    //操作素材状态异常信息
                                    if (LocalStatusList == null)
                                    {
                                        // With nothing stored, the new error entries form the
                                        // entire list.
                                        LocalStatusList =
                                            new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        //移除原有的状态异常条目
                                        LocalStatusList.RemoveAll(
                                            ColumnMatchers.Default.MatchesColumn11);
                                    }
                                    // Here the old entries dropped before appending are those
                                    // matched by MatchesColumn11, and MatchesColumn12 is used when
                                    // validation found nothing.
                                    LocalStatusList.AddRange(
                                        LocalStatus);
                                }
                                else if (LocalStatusList != null)
                                {
                                    //移除外部所指定的条目状态
                                    LocalStatusList.RemoveAll(
                                        ColumnMatchers.Default.MatchesColumn12);
                                }
                                //设置最终状态异常值
                                if (LocalStatusList == null || LocalStatusList.Count == 0)
                                {
                                    // An empty result list is stored as an empty string instead of
                                    // JSON.
                                    ContentModel.LocalStatus = "";
                                }
                                else
                                {
                                    ContentModel.LocalStatus =
                                        JsonHelper.SerializeObject(
                                            LocalStatusList);
                                }
                                //当为初始化标签阶段则修改统配最终状态
                                if (ContentModel.Tag == ETagType.Default)
                                {
                                    ContentModel.Tag = ETagType.Default;
                                }
                                //存储父节点(更新重复计算值)
                                if (_NeedRepeat || Context.aData.NeedBackup)
                                {
                                    // Records the row's group once, whatever the number of rows
                                    // from that group in the batch.
                                    _ParentDic[ContentModel.GroupUUID] =
                                        ContentModel.GroupUUID;
                                }
                                //存储素材处理后的信息
                                if (Context.aData.NeedBackup)
                                {
                                    // Backup mode inserts the whole model and does not run the tag
                                    // statement.
                                    linksDal.SetParameter(cmdUpdate,
                                        ContentModel);
                                    linksDal.ExecuteNonQuery(cmdUpdate);
                                }
                                else
                                {
                                    // The update binds @UUID first, then the values of the
                                    // _UpdateColumns list.
                                    linksDal.SetParameter(cmdUpdate,
                                        "@UUID", ContentModel.UUID);
                                    linksDal.SetParameter(cmdUpdate,
                                        ContentModel, _UpdateColumns.ToArray());
                                    linksDal.ExecuteNonQuery(cmdUpdate);
                                    //强制执行广告的数据最终状态重置
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        linksDal.SetParameter(cmdTag,
                                            "@UUID", ContentModel.UUID);
                                        linksDal.ExecuteNonQuery(cmdTag);
                                    }
                                }
                                //添加数据到统计缓存类中
                                var IlinkModel = ContentModel;
                                if (Context.aData.NeedBackup)
                                {
                                    // Grid cache entries are added only for backup inserts; the
                                    // tree status entry is added for every written row.
                                    Context._GridAgent.Add(
                                        EDataType.Links,
                                        IlinkModel.GroupUUID,
                                        IlinkModel.UUID);
                                }
                                Context._TreeStatus.Add(
                                    EDataType.Links,
                                    IlinkModel.GroupUUID);
                                // Counters advance only once the writes for this row have
                                // returned.
                                MyTools.CountIncrement(
                                    ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                MyTools.CountIncrement(
                                    ref Context._EditResult.SuccessCount);
                            }
                        }
                    }
                    #endregion
                }
                catch (Exception exception)
                {
                    // The error is logged and swallowed; the false flag is the only signal left
                    // for the caller.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// URL改写任务的公共数据
        /// </summary>
        private sealed class UrlTaskContext
        {
            /// <summary>
            /// 任务控制命令
            /// </summary>
            public TaskCommand aComm;

            /// <summary>
            /// 基础数据库帮助类
            /// </summary>
            public DBHelper _DBHelper;

            /// <summary>
            /// 数据URL变更条件
            /// </summary>
            public MConditionTemplate aTemplate;

            /// <summary>
            /// 数据对象基本信息
            /// </summary>
            public DBKey aKey;

            /// <summary>
            /// 树状图状态缓存类
            /// </summary>
            public TreeEditStatusFactory _TreeStatus;

            /// <summary>
            /// 数据质检信息
            /// </summary>
            public AdvEditResult _EditResult;
        }

        /// <summary>
        /// 素材URL改写任务
        /// </summary>
        private sealed class UrlSyncJob
        {
            /// <summary>
            /// 任务返回结果,false代表任务取消
            /// </summary>
            public bool _TaskResult;

            /// <summary>
            /// 需要修改的列的列表
            /// </summary>
            public List<string> _UpdateColumns;

            /// <summary>
            /// 当前处理数量
            /// </summary>
            public int _TaskCurrentCount;

            /// <summary>
            /// 处理总数
            /// </summary>
            public int _TaskTotalCount;

            /// <summary>
            /// 修改时间
            /// </summary>
            public DateTime _UpdateTime;

            /// <summary>
            /// 任务公共数据
            /// </summary>
            public UrlTaskContext Context;

            /// <summary>
            /// 处理一个批次的素材URL
            /// </summary>
            /// <param name="taskUuid">本批次的素材UUID</param>
            internal void ProcessUrlRows(List<long> taskUuid)
            {
                // Exceptions anywhere in the batch are logged and make _TaskResult false, like the
                // two link jobs.
                try
                {
                    if (!_TaskResult) { return; }
                    // Unlike the link jobs, a cancel here calls Complate with the cancel marker
                    // before returning, so each batch that sees the cancel reports completion.
                    if (Context.aComm.IsCancel)
                    {
                        Context.aComm.Complate(null, null, "#cancel", 0);
                        return;
                    }
                    //创建选择语句
                    var sqlWheres = new List<SqlWhere>();
                    // Matches any row whose UUID is in this batch, joined by OR.
                    var regUuidWhere = linksDal.GetWhereContain(
                        ESqlConnectionSign.OR, nameof(MLinks.UUID),
                        taskUuid);
                    sqlWheres.Add(regUuidWhere);
                    // The union select with an empty column array is used instead of the plain
                    // select; its rows carry the PName and GName columns read below.
                    var cmdSelect = linksDal.GetSelectUnionCommand(Context._DBHelper.Conn,
                        sqlWheres, null, null, new SqlColumn[] { });
                    //更新语句
                    var cmdUpdate = linksDal.GetUpdateCommand(Context._DBHelper.Conn,
                        0, _UpdateColumns.ToArray());
                    //默认最终状态语句
                    var cmdTag = linksDal.GetDefaultTagCommand(Context._DBHelper.Conn, 0);
                    //执行读取语句
                    using (var reader = linksDal.ExecuteReader(cmdSelect))
                    {
                        if (reader != null)
                        {
                            // The update and tag commands are reused for every row, with
                            // parameters rebound each time.
                            while (reader.Read())
                            {
                                // Rechecked per row so a failure or cancel stops the loop between
                                // rows; each cancelled batch calls Complate again.
                                if (!_TaskResult) { return; }
                                if (Context.aComm.IsCancel)
                                {
                                    Context.aComm.Complate(null, null, "#cancel", 0);
                                    return;
                                }
                                //创建容器对象
                                var ContentModel = new MLinks();
                                // ReaderToModel fills the common fields; PName and GName are then
                                // taken from the reader by name.
                                ReaderToModel(reader, ContentModel, null);
                                var PName = new Object();
                                PName = reader["PName"];
                                // PName and GName are copied only when not DBNull, so a null
                                // column leaves whatever ReaderToModel set on the model.
                                if (PName != DBNull.Value) { ContentModel.PName = PName.ToString(); }
                                var GName = new Object();
                                GName = reader["GName"];
                                if (GName != DBNull.Value) { ContentModel.GName = GName.ToString(); }
                                var URLString = new StringBuilder();
                                // Each row starts a new builder from the template's TargetURL, so
                                // text appended for one row never carries into the next.
                                URLString.Append(Context.aTemplate.TargetURL.ToString());
                                //添加数据参数支持
                                var aValue = new ParameterValue();
                                aValue.GName = ContentModel.GName;
                                aValue.PName = ContentModel.PName;
                                // BuildConditions appends to URLString according to the template
                                // and this row's GName and PName.
                                ConditionStringBuilder.BuildConditions(
                                    Context.aTemplate, aValue, URLString);
                                // The built string is written into the template's URLModel,
                                // replacing the previous row's value, before the template is
                                // passed to URLTrackFun.
                                Context.aTemplate.URLModel.URLString = URLString.ToString();
                                //判断素材URL是否符合改写条件
                                var RenderResult = URLTrackFun(
                                    ContentModel, Context.aTemplate);
                                // A row that URLTrackFun rejects reports progress without raising
                                // _TaskCurrentCount and is not written.
                                if (!RenderResult)
                                {
                                    Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    continue;
                                }
                                //获取对象验证结果，标记数据异常状态
                                var ValiResult = ToValid(Context.aKey, ContentModel);
                                List<LocalStatusModel> LocalStatus = null;
                                // Only ColumnName and ErrorCode of each validation result are kept
                                // for the status list.
                                if (ValiResult != null && ValiResult.Count > 0)
                                {
                                    LocalStatus =
                                        new List<LocalStatusModel>();
                                    foreach (ValidResult result in ValiResult)
                                    {
                                        //需要添加的异常条目
                                        var ContentStatu = new LocalStatusModel();
                                        ContentStatu.ColumnName =
                                            result.ColumnName;
                                        ContentStatu.ErrorCode =
                                            result.ErrorCode;
                                        LocalStatus.Add(ContentStatu);
                                    }
                                }
                                //获取当前条目的状态异常信息
                                var LocalStatusList =
                                    JsonHelper.Deserialize<
                                        List<LocalStatusModel>>(
                                        ContentModel.LocalStatus);
                                //设置数据的状态异常信息
                                if (LocalStatus != null
                                    && LocalStatus.Count > 0)
                                {
                                    //操作素材状态异常信息
                                    if (LocalStatusList == null)
                                    {
                                        // Nothing was stored before, so the new entries make up
                                        // the whole list.
                                        LocalStatusList =
                                            new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        //移除原有的状态异常条目
                                        LocalStatusList.RemoveAll(
                                            ColumnMatchers.Default.MatchesColumn13);
                                    }
                                    // Existing entries matched by MatchesColumn13 were dropped
                                    // first; those matched by MatchesColumn14 are dropped when
                                    // validation reports nothing.
                                    LocalStatusList.AddRange(
                                        LocalStatus);
                                }
                                else if (LocalStatusList != null)
                                {
                                    //移除外部所指定的条目状态
                                    LocalStatusList.RemoveAll(
                                        ColumnMatchers.Default.MatchesColumn14);
                                }
                                //设置最终状态异常值
                                if (LocalStatusList == null
                                    || LocalStatusList.Count == 0)
                                {
                                    // An empty or missing list is saved as an empty string rather
                                    // than an empty JSON array.
                                    ContentModel.LocalStatus = "";
                                }
                                else
                                {
                                    ContentModel.LocalStatus =
                                        JsonHelper.SerializeObject(
                                            LocalStatusList);
                                }
                                //当为初始化标签阶段则修改统配最终状态
                                if (ContentModel.Tag == ETagType.Default)
                                {
                                    ContentModel.Tag = ETagType.Default;
                                }

                                //添加库中数据修改支持
                                ContentModel.LastUpdateTime = _UpdateTime;
                                //存储素材处理后的信息
                                linksDal.SetParameter(cmdUpdate,
                                    "@UUID", ContentModel.UUID);
                                // This job has no backup insert; every accepted row goes through
                                // the _UpdateColumns update, with LastUpdateTime set after
                                // validation.
                                linksDal.SetParameter(cmdUpdate,
                                    ContentModel, _UpdateColumns.ToArray());
                                linksDal.ExecuteNonQuery(cmdUpdate);
                                //强制执行广告的数据最终状态重置
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    // When IgnoreTagCheck is 0 the tag statement runs for the same
                                    // UUID right after the update.
                                    linksDal.SetParameter(cmdTag,
                                        "@UUID", ContentModel.UUID);
                                    linksDal.ExecuteNonQuery(cmdTag);
                                }
                                //添加数据到统计缓存类中
                                var IlinkModel = ContentModel;
                                // Only the tree status cache is updated, since this context has no
                                // grid cache.
                                Context._TreeStatus.Add(
                                    EDataType.Links,
                                    IlinkModel.GroupUUID);
                                // The count and SuccessCount move only after the writes return, so
                                // a failed write is counted in neither.
                                MyTools.CountIncrement(
                                    ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                MyTools.CountIncrement(
                                    ref Context._EditResult.SuccessCount);
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    // The exception is logged and not rethrown; the caller sees it only as
                    // _TaskResult being false.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
                    // Once false, every later batch and every remaining row on this job returns at
                    // its next check.
                    _TaskResult = false;
                }
            }
        }

        #endregion
    }
}
