/*
 * Tracks promotion URLs for selected keywords, one row at a time. TrackURLByRow builds one
 * TrackUrlJob and gives TrackURLRunner.Run a delegate that runs RunUpdate on each batch of UUIDs.
 * For each keyword read, RunUpdate appends the template conditions to the target URL, filled from
 * the row's plan name, group name and word. It then stores the result in the shared template's
 * URLModel, lets URLTrackFun apply it, revalidates the URL columns, rewrites LocalStatus and Tag,
 * and saves the row to the local database. Objects shared by the run sit in ImportContext, while
 * counters and the success flag live on the job, so they carry across batches.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using Editor.DalInterface.Basic;
using Editor.BLL.EditorDB;
using Editor.DalSQLite.EditorDB;
using Editor.DalInterface.EditorDB;
using Pro.Common;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.SQL.Model;
using Editor.Domain.SQL.Enum;
using Editor.Domain.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Error;
using ConditionBuilding;

namespace Editor.BLL.EditorDB
{
    public partial class BKeyword
    {
        /// <summary>
        /// Holds the objects every batch of one run shares: the command used for cancel and
        /// progress, the database helper, the template, the key, the tree status collector and the
        /// result whose SuccessCount grows.
        /// </summary>
        private sealed class ImportContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public MConditionTemplate aTemplate;
            public DBKey aKey;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;

            /// <summary>
            /// Predicate for List.RemoveAll that is true when a status entry's column is one of the
            /// template's URL columns, so those entries are dropped before fresh validation results
            /// are added.
            /// </summary>
            internal bool IsUrlColumn(LocalStatusModel e)
            {
                return aTemplate.URLModel.Coloums.Contains(e.ColumnName);
            }

            /// <summary>
            /// Same test as IsUrlColumn, used when validation found no errors, so only entries on
            /// URL columns are cleared and entries for other columns stay.
            /// </summary>
            internal bool IsUrlColumnFallback(LocalStatusModel e)
            {
                return aTemplate.URLModel.Coloums.Contains(e.ColumnName);
            }
        }

        private sealed class TrackUrlJob
        {
            /// <summary>
            /// Stays true until an exception is caught; once false, each later RunUpdate returns at
            /// once and the delegate in TrackURLByRow returns false.
            /// </summary>
            public bool _TaskResult;
            public List<string> _UpdateColumns;
            /// <summary>
            /// Rows written so far across all batches, reported against _TaskTotalCount, which is
            /// the number of UUIDs passed to TrackURLByRow.
            /// </summary>
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public DateTime _UpdateTime;
            public ImportContext Context;

            /// <summary>
            /// Checks the flag and cancellation before reading and again before each row;
            /// cancellation completes the command with the manual-cancel text and returns without
            /// clearing _TaskResult.
            /// </summary>
            internal void RunUpdate(List<long> taskUuid)
            {
                try
                {
                    if (_TaskResult == false)
                        return;

                    if (Context.aComm.IsCancel)
                    {
                        Context.aComm.Complate(null, null, "手动取消", 0);
                        return;
                    }

                    //加载所有选中关键词
                    List<SqlWhere> wheres = new List<SqlWhere>();
                    // Restricts the select to the rows whose UUID is in this batch.
                    SqlWhere where = keywordDal.GetWhereContain(ESqlConnectionSign.And, JW_Keyword.UUID, taskUuid);
                    wheres.Add(where);
                    // Fields ReaderToModel copies from the reader into the MKeyword; the plan and
                    // group names are read separately below.
                    SqlColumn[] columns = new SqlColumn[] { 
                        new SqlColumn(){ TableName= JW_Keyword.TableName, ColumnName=JW_Keyword.Tag },
                        new SqlColumn(){ TableName= JW_Keyword.TableName, ColumnName=JW_Keyword.UUID },
                        new SqlColumn(){ TableName= JW_Keyword.TableName, ColumnName=JW_Keyword.Word },
                        new SqlColumn(){ TableName= JW_Keyword.TableName, ColumnName=JW_Keyword.PlanUUID },
                        new SqlColumn(){ TableName= JW_Keyword.TableName, ColumnName=JW_Keyword.GroupUUID }
                    };
                    DbCommand keywordComm = keywordDal.GetSelectUnionCommand(Context._DBHelper.Conn, wheres, null, null);
                    // The update and default-tag commands are built once per batch and reused for
                    // every row, with only their parameter values changing per row.
                    DbCommand keywordUpdateCommand = keywordDal.GetUpdateCommand(Context._DBHelper.Conn, 0L, _UpdateColumns.ToArray());
                    //提交修改到本地默认正选表
                    DbCommand keywordSetDefaultTagCommand = keywordDal.GetDefaultTagCommand(Context._DBHelper.Conn, new List<long> { 0L });

                    //加载关键词
                    using (DbDataReader reader = keywordDal.ExecuteReader(keywordComm))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                if (_TaskResult == false)
                                    return;

                                if (Context.aComm.IsCancel)
                                {
                                    Context.aComm.Complate(null, null, "手动取消", 0);
                                    return;
                                }

                                MKeyword keyword = new MKeyword();
                                //获取关键字关联表的名称
                                ReaderToModel(reader, keyword, columns);
                                object linkTemp = new object();
                                // Plan and group names come from extra columns of the union query;
                                // a DBNull leaves PName or GName unset.
                                linkTemp = reader[DBName.FN_PName];
                                if (linkTemp != DBNull.Value)
                                    keyword.PName = linkTemp.ToString();
                                linkTemp = reader[DBName.FN_GName];
                                if (linkTemp != DBNull.Value)
                                    keyword.GName = linkTemp.ToString();


                                //转化计划组推广URL
                                StringBuilder url = new StringBuilder();
                                // The built string replaces URLString on the shared template, and
                                // this must happen before URLTrackFun is called with that
                                // template, otherwise it would see the previous row's URL.
                                url.Append(Context.aTemplate.TargetURL.ToString());
                                ParameterValue pramValue = new ParameterValue()
                                {
                                    GName = keyword.GName,
                                    PName = keyword.PName,
                                    Word = keyword.Word
                                };
                                ConditionStringBuilder.BuildConditions(Context.aTemplate, pramValue, url);
                                Context.aTemplate.URLModel.URLString = url.ToString();
                                // When URLTrackFun returns false the row is not written; progress
                                // is reported with the count unchanged and the loop moves on.
                                if (URLTrackFun(keyword, Context.aTemplate) == false)
                                {
                                    Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    continue;
                                }

                                // Validates only the template's URL columns; each error becomes a
                                // LocalStatusModel carrying its column name and error code.
                                List<ValidResult> errorResult = BKeyword.ToValid(Context.aKey, keyword, Context.aTemplate.URLModel.Coloums, true);
                                List<LocalStatusModel> localstatus = null;
                                if (errorResult != null && errorResult.Count > 0)
                                {
                                    localstatus = new List<LocalStatusModel>();
                                    foreach (ValidResult validR in errorResult)
                                    {
                                        LocalStatusModel localStatus = new LocalStatusModel();
                                        localStatus.ColumnName = validR.ColumnName;
                                        localStatus.ErrorCode = validR.ErrorCode;
                                        localstatus.Add(localStatus);
                                    }
                                }
                                // With new errors, old entries for URL columns are replaced by the
                                // new ones; without errors, those entries are just removed.
                                // Example: existing [A non-URL, U URL] plus a new error on U gives
                                // [A, new U]; no errors gives [A].
                                var deserializeStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(keyword.LocalStatus);
                                if (localstatus != null && localstatus.Count > 0)
                                {
                                    if (deserializeStatus == null)
                                        deserializeStatus = new List<LocalStatusModel>();
                                    else
                                        deserializeStatus.RemoveAll(Context.IsUrlColumn);
                                    //状态中，新增选中的修复过异常列
                                    deserializeStatus.AddRange(localstatus);
                                }
                                else
                                {
                                    if (deserializeStatus != null)
                                        deserializeStatus.RemoveAll(Context.IsUrlColumnFallback);
                                }
                                // A missing or empty list is stored as an empty string rather than
                                // a serialized empty array.
                                if (deserializeStatus == null || deserializeStatus.Count == 0)
                                    keyword.LocalStatus = "";
                                else
                                    keyword.LocalStatus = JsonHelper.SerializeObject(deserializeStatus);
                                // Only rows tagged Default move to Update; any other tag is kept.
                                if (keyword.Tag == ETagType.Default)
                                {
                                    keyword.Tag = ETagType.Update;
                                }
                                //更新URL，把推广URL更新入库
                                keyword.LastUpdateTime = _UpdateTime;

                                //创建command的相应参数
                                keywordDal.SetParameter(keywordUpdateCommand, JW_Keyword.UUID, keyword.UUID); //绑定commod参数的生成顺序
                                // Binds the values of all update columns from the modified
                                // keyword.
                                keywordDal.SetParameter(keywordUpdateCommand, keyword, _UpdateColumns.ToArray());

                                //修改本地sqlte库中记录
                                keywordDal.ExecuteNonQuery(keywordUpdateCommand);
                                //设置默认选中
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    keywordDal.SetParameter(keywordSetDefaultTagCommand, JW_Keyword.UUID, keyword.UUID);
                                    keywordDal.ExecuteNonQuery(keywordSetDefaultTagCommand);
                                }
                                //更新树
                                Context._TreeStatus.Add(EDataType.Keyword, keyword.GroupUUID);

                                // The current count, progress report and SuccessCount rise only
                                // for rows actually written.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                MyTools.CountIncrement(ref Context._EditResult.SuccessCount);
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    // 添加错误日志
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    // The exception is logged and the flag cleared, so the rest of this batch and
                    // all later batches are skipped.
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// 追踪URL：各行的链接为模板的目标地址接上按本行计划名、单元名与关键词填值的条件，由 TrackUrlJob.RunUpdate 逐批写回
        /// </summary>
        public static AdvEditResult TrackURLByRow(TaskCommand aComm, DBKey aKey, List<long> UUIDs, MConditionTemplate aTemplate)
        {
            // TrackURLRunner.Run supplies the database helper, tree status and edit result, and
            // receives from this lambda a function it calls with UUID batches.
            return TrackURLRunner.Run(aComm, aKey, UUIDs, (aDBHelper, aTreeStatus, aEditResult) =>
            {
                // One job instance serves all batches, so counts and the failure flag carry over
                // between calls.
                TrackUrlJob _Task = new TrackUrlJob()
                {
                    _TaskResult = true, _TaskTotalCount = UUIDs.Count, _UpdateTime = DateTime.Now,
                    _UpdateColumns = TrackURLRunner.Columns(aTemplate, JW_Keyword.LastUpdateTime, JW_Keyword.Tag, JW_Keyword.LocalStatus),
                    Context = new ImportContext() { aComm = aComm, aKey = aKey, aTemplate = aTemplate, _DBHelper = aDBHelper, _TreeStatus = aTreeStatus, _EditResult = aEditResult }
                };
                // Each batch call reports whether the job is still free of failure.
                return aIds => { _Task.RunUpdate(aIds); return _Task._TaskResult; };
            });
        }
    }
}
