/*
 * Rewrites the visit links of a set of idea rows from a condition template and saves each row
 * back. TrackURLByRow gives TrackURLRunner.Run a factory that builds a TemplateSaveContext and
 * returns a batch callback. Each call of that callback passes a list of UUIDs to ProcessIdeaBatch
 * and reports whether the run is still healthy. ProcessIdeaBatch reads the rows and builds each
 * URL from the template's target address plus conditions filled with the row's plan and group
 * names. It then applies the link, validates the template's columns, merges the errors into the
 * row's local status JSON and writes the update. The _TaskResult flag is shared by all batches, so
 * once an exception clears it, later batches stop at once.
 */
using Bootstrap2;
using Editor.DalInterface.Basic;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Pro.Common;
using System;
using System.Collections.Generic;
using System.Text;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 编辑器 数据业务类
    /// </summary>
    public static partial class BIdea
    {
        #region 更新文件内转链接

        /// <summary>
        /// Holds the state that lives across every batch of one run, so counters and the failure
        /// flag carry over from one ProcessIdeaBatch call to the next.
        /// </summary>
        private sealed class TemplateSaveContext
        {
            /// <summary>
            /// Starts true and is cleared only by the catch block; it is checked before each batch
            /// and each row, and the batch callback returns it to the runner.
            /// </summary>
            public bool _TaskResult;
            /// <summary>
            /// Columns the update command writes: the template's columns plus LastUpdateTime, Tag
            /// and LocalStatus, as built by TrackURLRunner.Columns.
            /// </summary>
            public List<string> _UpdateColumns;
            /// <summary>
            /// Counts saved rows over the whole run, not per batch; rows that URLTrackFun rejects
            /// are not counted.
            /// </summary>
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            /// <summary>
            /// Taken once when the context is built, so every row of the run gets the same
            /// LastUpdateTime.
            /// </summary>
            public DateTime _UpdateTime;
            public TemplateFilterContext TemplateContext;

            /// <summary>
            /// Handles one batch of UUIDs by reading the rows with one reader and updating each row
            /// as it is read.
            /// </summary>
            internal void ProcessIdeaBatch(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (TemplateContext.aComm.IsCancel)
                    {
                        TemplateContext.aComm.Complate(null, null, "用户取消操作", 0);
                        return;
                    }

                    #region 读取数据
                    List<Domain.SQL.Model.SqlWhere> _wh = new List<Domain.SQL.Model.SqlWhere>();
                    // Restricts the select to the UUIDs of this batch only.
                    Domain.SQL.Model.SqlWhere _whereUUID = BIdea.ideaDal.GetWhereContain(Domain.SQL.Enum.ESqlConnectionSign.And, Domain.EditorDB.JW_Idea.UUID, taskUuid);
                    _wh.Add(_whereUUID);

                    // The columns ReaderToModel fills: the key, tag, status, group and the two links the
                    // template rewrites (the plan and group names are read by name below).
                    Domain.SQL.Model.SqlColumn[] sqlColumns = IdeaColumns(Domain.EditorDB.JW_Idea.UUID, Domain.EditorDB.JW_Idea.Tag, Domain.EditorDB.JW_Idea.LocalStatus,
                        Domain.EditorDB.JW_Idea.GroupUUID, Domain.EditorDB.JW_Idea.VisitUrl, Domain.EditorDB.JW_Idea.MobileVisitUrl);

                    IBasic _iBasic = BIdea.ideaDal;
                    // The select, update and tag commands are built once per batch with 0 as a
                    // placeholder key; each row then only resets the UUID and value parameters
                    // before running them.
                    System.Data.Common.DbCommand comm = BIdea.ideaDal.GetSelectUnionCommand(TemplateContext._DBHelper.Conn, _wh, null, null, sqlColumns);
                    System.Data.Common.DbCommand commUpdate = BIdea.ideaDal.GetUpdateCommand(TemplateContext._DBHelper.Conn, 0, _UpdateColumns.ToArray());
                    System.Data.Common.DbCommand commTag = BIdea.ideaDal.GetDefaultTagCommand(TemplateContext._DBHelper.Conn, 0);
                    #endregion

                    using (System.Data.Common.DbDataReader reader = _iBasic.ExecuteReader(comm))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                // Repeated per row so that a cancel or an earlier failure stops
                                // the batch between rows, not only between batches.
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (TemplateContext.aComm.IsCancel)
                                {
                                    TemplateContext.aComm.Complate(null, null, "用户取消操作", 0);
                                    return;
                                }

                                #region 记录

                                Domain.EditorDB.MIdea _Template = new Domain.EditorDB.MIdea();
                                BIdea.ReaderToModel(reader, _Template, sqlColumns);
                                // _Idea and _Template refer to the same object; changes made
                                // through either name land in the saved row.
                                Domain.EditorDB.MIdea _Idea = _Template;

                                //去取关联字段赋值---------------------------------------------------------
                                object _PName = new object();
                                // PName and GName come from the joined plan and group names; a
                                // DBNull value leaves the model's field unset.
                                _PName = reader["PName"];
                                if (_PName != DBNull.Value)
                                {
                                    _Template.PName = _PName.ToString();
                                }
                                object _GName = new object();
                                _GName = reader["GName"];
                                if (_GName != DBNull.Value)
                                {
                                    _Template.GName = _GName.ToString();
                                }
                                //--------------------------------------------------------------------------
                                #endregion

                                StringBuilder _sbURL = new StringBuilder();
                                // The URL is the template's TargetURL followed by the conditions
                                // that BuildConditions appends using this row's names.
                                _sbURL.Append(TemplateContext.aTemplate.TargetURL.ToString());
                                Domain.Common.ParameterValue _pv = new Domain.Common.ParameterValue();
                                _pv.GName = _Template.GName;
                                _pv.PName = _Template.PName;
                                ConditionBuilding.ConditionStringBuilder.BuildConditions(TemplateContext.aTemplate, _pv, _sbURL);
                                // The shared template is changed for each row, so URLString must
                                // be set before URLTrackFun reads it.
                                TemplateContext.aTemplate.URLModel.URLString = _sbURL.ToString();
                                // When the link is not applied, progress is reported with the
                                // count unchanged and the row is skipped without a write. For
                                // example, with 250 UUIDs and 3 rejected rows, the count ends at
                                // 247 of 250.
                                if (!BIdea.URLTrackFun(_Template, TemplateContext.aTemplate))
                                {
                                    TemplateContext.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    continue;
                                }

                                #region 列验证
                                // Only the template's columns are validated; each error becomes a
                                // LocalStatusModel entry with its column name and error code.
                                List<Domain.Error.ValidResult> _Results = BIdea.ToValid(TemplateContext.aKey, _Template, TemplateContext.aTemplate.URLModel.Coloums, true);
                                List<Domain.Common.LocalStatusModel> _ValidResults = null;
                                if (_Results != null && _Results.Count > 0)
                                {
                                    _ValidResults = new List<Domain.Common.LocalStatusModel>();
                                    foreach (Domain.Error.ValidResult _item in _Results)
                                    {
                                        Domain.Common.LocalStatusModel _model = new Domain.Common.LocalStatusModel();
                                        _model.ColumnName = _item.ColumnName;
                                        _model.ErrorCode = _item.ErrorCode;
                                        _ValidResults.Add(_model);
                                    }
                                }

                                // The row's stored LocalStatus JSON, which may deserialize to null
                                // when nothing is stored.
                                List<Domain.Common.LocalStatusModel> _LocalStatus = Domain.Common.JsonHelper.Deserialize<List<Domain.Common.LocalStatusModel>>(_Idea.LocalStatus);
                                #region 同步错误列状态
                                // With new errors, entries selected by MatchesTemplateColumn are
                                // removed from an existing list, or a new list is started, and the
                                // fresh errors are added.
                                if (_ValidResults != null && _ValidResults.Count > 0)
                                {
                                    if (_LocalStatus == null)
                                    {
                                        _LocalStatus = new List<Domain.Common.LocalStatusModel>();
                                    }
                                    else
                                    {
                                        // The predicates are created the first time they are
                                        // needed and cached on the shared TemplateFilterContext
                                        // for later rows.
                                        if (TemplateContext.RemovePredicate == null)
                                        {
                                            TemplateContext.RemovePredicate = new Predicate<Domain.Common.LocalStatusModel>(TemplateContext.MatchesTemplateColumn);
                                        }
                                        _LocalStatus.RemoveAll(TemplateContext.RemovePredicate);
                                    }
                                    _LocalStatus.AddRange(_ValidResults);
                                }
                                else if (_LocalStatus != null)
                                {
                                    // With no new errors, entries selected by
                                    // MatchesTemplateColumnAlt are removed from an existing status
                                    // list.
                                    if (TemplateContext.AddPredicate == null)
                                    {
                                        TemplateContext.AddPredicate = new Predicate<Domain.Common.LocalStatusModel>(TemplateContext.MatchesTemplateColumnAlt);
                                    }
                                    _LocalStatus.RemoveAll(TemplateContext.AddPredicate);
                                }
                                #endregion
                                // An empty or missing list is stored as an empty string instead of
                                // the JSON of an empty array.
                                if (_LocalStatus == null || _LocalStatus.Count == 0)
                                {
                                    _Idea.LocalStatus = "";
                                }
                                else
                                {
                                    _Idea.LocalStatus = Domain.Common.JsonHelper.SerializeObject(_LocalStatus);
                                }
                                #endregion

                                #region 本地编辑
                                // Only a Default tag becomes Update; any other tag is left as it
                                // is.
                                if (_Idea.Tag == ETagType.Default)
                                {
                                    _Idea.Tag = ETagType.Update;
                                }
                                _Idea.LastUpdateTime = _UpdateTime;
                                _iBasic.SetParameter(commUpdate, Domain.EditorDB.JW_Idea.UUID, _Idea.UUID);
                                BIdea.ideaDal.SetParameter(commUpdate, _Idea, _UpdateColumns.ToArray());
                                _iBasic.ExecuteNonQuery(commUpdate);
                                // The default-tag command runs only when the IgnoreTagCheck
                                // setting is 0.
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    _iBasic.SetParameter(commTag, Domain.EditorDB.JW_Idea.UUID, _Idea.UUID);
                                    _iBasic.ExecuteNonQuery(commTag);
                                }
                                // Records the row's group so the idea tree status for that group
                                // can be refreshed.
                                TemplateContext._TreeStatus.Add(EDataType.Idea, _Idea.GroupUUID);
                                // Counts are raised through MyTools.CountIncrement by reference;
                                // the success count lives on the shared edit result.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                TemplateContext.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                MyTools.CountIncrement(ref TemplateContext._EditResult.SuccessCount);
                                #endregion
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception is logged and clears _TaskResult, which ends this batch and
                    // makes later batches return at once.
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// 追踪URL：各行的链接为模板的目标地址接上按本行计划名、单元名填值的条件，由 TemplateSaveContext.ProcessIdeaBatch 逐批写回
        /// </summary>
        public static Domain.Common.AdvEditResult TrackURLByRow(Domain.Common.TaskCommand aComm, Domain.Common.DBKey aKey, List<long> UUIDs, Domain.Common.MConditionTemplate aTemplate)
        {
            // The runner supplies the database helper, tree status and edit result, and drives the
            // returned callback with batches of IDs.
            return TrackURLRunner.Run(aComm, aKey, UUIDs, (aDBHelper, aTreeStatus, aEditResult) =>
            {
                // _TaskTotalCount is the full UUID count, so progress is reported against the
                // whole run rather than against each batch.
                TemplateSaveContext _Task = new TemplateSaveContext()
                {
                    _TaskResult = true, _TaskTotalCount = UUIDs.Count, _UpdateTime = DateTime.Now,
                    _UpdateColumns = TrackURLRunner.Columns(aTemplate, Domain.EditorDB.JW_Idea.LastUpdateTime, Domain.EditorDB.JW_Idea.Tag, Domain.EditorDB.JW_Idea.LocalStatus),
                    TemplateContext = new TemplateFilterContext() { aComm = aComm, aKey = aKey, aTemplate = aTemplate, _DBHelper = aDBHelper, _TreeStatus = aTreeStatus, _EditResult = aEditResult }
                };
                // After each batch the callback returns _TaskResult, telling the runner whether to
                // go on.
                return aIds => { _Task.ProcessIdeaBatch(aIds); return _Task._TaskResult; };
            });
        }

        #endregion
    }
}
