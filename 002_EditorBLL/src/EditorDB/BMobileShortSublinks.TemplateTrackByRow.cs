/*
 * Rewrites the tracking URL of mobile short sublink rows by reading each requested row with its
 * joined plan and unit names, building a URL from the template's target address plus conditions
 * filled with those names, converting and validating it, and writing the row back. TrackURLByRow
 * creates one TemplateBatchWorker per run and hands TrackURLRunner.Run a delegate that calls
 * UpdateSublinks with lists of ids and returns the worker's success flag. The worker's _TaskResult
 * flag, progress counters and Context (command, key, template, database helper, tree status, edit
 * result) are shared across those calls.
 */
using Bootstrap2;
using Editor.DalInterface.Basic;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace Editor.BLL.EditorDB
{
    public partial class BMobileShortSublinks
    {
        #region CustomOperate
        private sealed partial class TemplateBatchWorker
        {
            /// <summary>
            /// 构建URL-数据
            /// </summary>
            internal void UpdateSublinks(List<long> taskUuid)
            {
                // Any exception ends this call and sets _TaskResult to false; rows already written
                // by this call are not rolled back.
                try
                {
                    // Once an earlier call has failed, later calls do nothing, so a run stops at
                    // the first failed batch.
                    if (!_TaskResult)
                    {
                        return;
                    }

                    // Cancellation is checked before any query is built; it reports completion
                    // with a string-table message and a count of 0.
                    if (Context.aComm.IsCancel)
                    {
                        Context.aComm.Complate(null, null, StringTable.StringTable.GetString(41462), 0);
                        return;
                    }

                    //过滤条件
                    List<SqlWhere> whereContains = new List<SqlWhere>();
                    // Restricts the joined select to exactly the UUIDs passed in.
                    SqlWhere where = MobileShortSublinksDal.GetWhereContain(ESqlConnectionSign.And, JW_MobileShortSublinks.UUID, taskUuid);
                    whereContains.Add(where);

                    //过滤条件-连接查询
                    DbCommand commSelect = MobileShortSublinksDal.GetSelectUnionCommand(Context._DBHelper.Conn, whereContains, null, null, new SqlColumn[] { });

                    //更新数据
                    DbCommand commUpdate = MobileShortSublinksDal.GetUpdateCommand(Context._DBHelper.Conn, 0L, _UpdateColumns.ToArray());

                    //更待标签
                    DbCommand commTagUpdate = MobileShortSublinksDal.GetDefaultTagCommand(Context._DBHelper.Conn, 0L);

                    // The update and tag commands are built once with key 0 and have their
                    // parameters reset for each row, so one prepared command serves the whole
                    // reader.
                    using (DbDataReader readerOutside = MobileShortSublinksDal.ExecuteReader(commSelect))
                    {
                        // A null reader means no row is processed; it is not treated as a failure.
                        if (readerOutside != null)
                        {
                            while (readerOutside.Read())
                            {
                                // Failure and cancellation are checked again for every row so that
                                // a cancel takes effect partway through a batch.
                                if (!_TaskResult)
                                {
                                    return;
                                }

                                if (Context.aComm.IsCancel)
                                {
                                    Context.aComm.Complate(null, null, StringTable.StringTable.GetString(41462), 0);
                                    return;
                                }

                                MMobileShortSublinks model = new MMobileShortSublinks();
                                // ReaderToModel fills the table columns; PName and GName come from
                                // the joined columns and stay unset when the value is DBNull.
                                ReaderToModel(readerOutside, model, null);

                                object objTemp = new object();

                                objTemp = readerOutside[DBName.FN_PName];
                                if (objTemp != DBNull.Value)
                                {
                                    model.PName = objTemp.ToString();
                                }

                                objTemp = readerOutside[DBName.FN_GName];
                                if (objTemp != DBNull.Value)
                                {
                                    model.GName = objTemp.ToString();
                                }

                                // The URL is the template's TargetURL followed by the conditions
                                // BuildConditions appends for this row's GName and PName.
                                StringBuilder URLString = new StringBuilder();
                                URLString.Append(Context.aTemplate.TargetURL.ToString());
                                ParameterValue PValue = new ParameterValue()
                                {
                                    GName = model.GName,
                                    PName = model.PName,
                                };
                                ConditionBuilding.ConditionStringBuilder.BuildConditions(Context.aTemplate, PValue, URLString);

                                // The shared template's URLString is overwritten for each row, and
                                // URLTrackFun reads it on the next step, so this assignment must
                                // come first.
                                Context.aTemplate.URLModel.URLString = URLString.ToString();

                                //URL转化
                                if (!URLTrackFun(model, Context.aTemplate))
                                {
                                    // A row whose conversion fails still reports progress, but the
                                    // current count and SuccessCount are not incremented and the
                                    // row is not written.
                                    Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    continue;
                                }

                                //效验
                                List<ValidResult> valids = ToValid(Context.aKey, model);
                                // newStatus stays null when validation returns no results.
                                List<LocalStatusModel> newStatus = null;
                                if (valids != null && valids.Count > 0)
                                {
                                    newStatus = new List<LocalStatusModel>();
                                    foreach (var valid in valids)
                                    {
                                        LocalStatusModel status = new LocalStatusModel();
                                        status.ColumnName = valid.ColumnName;
                                        status.ErrorCode = valid.ErrorCode;
                                        newStatus.Add(status);
                                    }
                                }

                                // Entries for columns in RField columns are replaced by fresh
                                // validation results; other entries are kept. Example: old [A:e1,
                                // B:e2] with only A in RField and new [A:e3] becomes [B:e2, A:e3].
                                List<LocalStatusModel> oldStatus = Editor.Domain.Common.JsonHelper.Deserialize<List<LocalStatusModel>>(model.LocalStatus);

                                // With no new results, RField entries are only removed, clearing
                                // errors that no longer apply.
                                if (newStatus != null && newStatus.Count > 0)
                                {
                                    if (oldStatus == null)
                                    {
                                        oldStatus = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        oldStatus.RemoveAll((item) => RFieldModel.RFieldColumns.Contains(item.ColumnName));
                                    }
                                    oldStatus.AddRange(newStatus);
                                }
                                else if (oldStatus != null)
                                {
                                    oldStatus.RemoveAll((item) => RFieldModel.RFieldColumns.Contains(item.ColumnName));
                                }

                                if (oldStatus == null || oldStatus.Count == 0)
                                {
                                    // An empty or missing status list is stored as an empty
                                    // string, not as an empty JSON array.
                                    model.LocalStatus = "";
                                }
                                else
                                {
                                    model.LocalStatus = Editor.Domain.Common.JsonHelper.SerializeObject(oldStatus);
                                }

                                // Only a Default tag is promoted to Update; any other tag is left
                                // as it was.
                                if (model.Tag == ETagType.Default)
                                {
                                    model.Tag = ETagType.Update;
                                }

                                // Every row in the run gets the same timestamp, fixed when the
                                // worker was created.
                                model.LastUpdateTime = _UpdateTime;

                                // The key parameter is set first, then the values of the update
                                // columns are taken from the model.
                                MobileShortSublinksDal.SetParameter(commUpdate, JW_MobileShortSublinks.UUID, model.UUID);
                                MobileShortSublinksDal.SetParameter(commUpdate, model, _UpdateColumns.ToArray());
                                MobileShortSublinksDal.ExecuteNonQuery(commUpdate);

                                // The extra tag command runs only when IgnoreTagCheck is 0.
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    //更待标签
                                    MobileShortSublinksDal.SetParameter(commTagUpdate, JW_MobileShortSublinks.UUID, model.UUID);
                                    MobileShortSublinksDal.ExecuteNonQuery(commTagUpdate);
                                }

                                // Records the row's group under the MobileShortSublinks data type
                                // in the shared tree status.
                                Context._TreeStatus.Add(EDataType.MobileShortSublinks, model.GroupUUID);
                                // Progress and SuccessCount are counted only for rows that were
                                // written.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                MyTools.CountIncrement(ref Context._EditResult.SuccessCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Setting the flag makes the delegate return false and makes any later call
                    // return at once.
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// 追踪URL：各行的链接为模板的目标地址接上按本行计划名、单元名填值的条件，由 TemplateBatchWorker.UpdateSublinks 逐批写回
        /// </summary>
        public static AdvEditResult TrackURLByRow(TaskCommand aComm, DBKey aKey, List<long> UUIDs, MConditionTemplate aTemplate)
        {
            // Run supplies the database helper, tree status and edit result; the factory returns
            // the delegate that processes ids.
            return TrackURLRunner.Run(aComm, aKey, UUIDs, (aDBHelper, aTreeStatus, aEditResult) =>
            {
                // The worker is created once per run with all UUIDs as the total, so progress is
                // measured across every batch.
                TemplateBatchWorker _Task = new TemplateBatchWorker()
                {
                    _TaskResult = true, _TaskTotalCount = UUIDs.Count, _UpdateTime = DateTime.Now,
                    _UpdateColumns = TrackURLRunner.Columns(aTemplate, JW_MobileShortSublinks.LastUpdateTime, JW_MobileShortSublinks.Tag, JW_MobileShortSublinks.LocalStatus),
                    Context = new TemplateBatchContext() { aComm = aComm, aKey = aKey, aTemplate = aTemplate, _DBHelper = aDBHelper, _TreeStatus = aTreeStatus, _EditResult = aEditResult }
                };
                // Returns _TaskResult after each call; it stays false once any call has failed.
                return aIds => { _Task.UpdateSublinks(aIds); return _Task._TaskResult; };
            });
        }
        #endregion
    }
}
