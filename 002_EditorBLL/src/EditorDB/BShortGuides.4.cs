using System;
using System.Collections.Generic;
using System.Data.Common;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.Domain.Common;
using Editor.Domain.Error;
using Editor.Domain.Config;

namespace Editor.BLL.EditorDB
{
    //(同步)例句短句表
    public partial class BShortGuides
    {
        private sealed partial class EditDefaultTaskState
        {
            /// <summary>
            /// Applies the chosen value to one column of every record whose UUID is in taskUuid,
            /// revalidates each record, and saves it with its error status and tag. It returns
            /// early when an earlier batch failed or the run was cancelled. Errors are not thrown;
            /// they set _TaskResult to false.
            /// </summary>
            internal void RunUpdate(List<Int64> taskUuid)
            {
                try
                {
                    // When an earlier batch of the same task has already failed, this batch does
                    // nothing, so one failure stops the whole run.
                    if (!_TaskResult)
                        return;

                    if (Context.aComm.IsCancel)
                        return;

                    //批量修改字段
                    List<SqlWhere> wheres = new List<SqlWhere>();
                    // The select covers only the UUIDs in this batch, so the caller decides the
                    // batch size.
                    SqlWhere where = guideDal.GetWhereContain(ESqlConnectionSign.Default, MShortGuides.nUUID, taskUuid);
                    wheres.Add(where);
                    DbCommand cmdCount = guideDal.GetSelectCommand(Context._DBHelper.Conn, wheres, null, null, null);
                    // The update and tag commands are built once and reused for every row. Only
                    // their parameters are reset per record.
                    DbCommand updateCommand = guideDal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns.ToArray());
                    DbCommand updateTagCommand = guideDal.GetDefaultTagCommand(Context._DBHelper.Conn, 0);

                    using (DbDataReader r = guideDal.ExecuteReader(cmdCount))
                    {
                        if (r != null)
                        {
                            while (r.Read())
                            {
                                // These checks run on every row, so a failure or cancel stops
                                // mid-batch. Rows already written stay written, because no
                                // transaction wraps the loop.
                                if (!_TaskResult)
                                    return;

                                if (Context.aComm.IsCancel)
                                    return;

                                var model = new MShortGuides();
                                BShortGuides.ReaderToModel(r, model, null);
                                // A column name with no case here leaves the model unchanged. The
                                // record is still revalidated, stamped and saved.
                                switch (Context.aColumn)
                                {
                                    case MShortGuides.nTitle1: model.Title1 = Context.aData; break;
                                    case MShortGuides.nTitle2: model.Title2 = Context.aData; break;
                                    case MShortGuides.nTitle3: model.Title3 = Context.aData; break;
                                    case MShortGuides.nTitle4: model.Title4 = Context.aData; break;
                                    case MShortGuides.nText11: model.Text11 = Context.aData; break;
                                    case MShortGuides.nText12: model.Text12 = Context.aData; break;
                                    case MShortGuides.nText13: model.Text13 = Context.aData; break;
                                    case MShortGuides.nText14: model.Text14 = Context.aData; break;
                                    case MShortGuides.nText21: model.Text21 = Context.aData; break;
                                    case MShortGuides.nText22: model.Text22 = Context.aData; break;
                                    case MShortGuides.nText23: model.Text23 = Context.aData; break;
                                    case MShortGuides.nText24: model.Text24 = Context.aData; break;
                                    case MShortGuides.nText31: model.Text31 = Context.aData; break;
                                    case MShortGuides.nText32: model.Text32 = Context.aData; break;
                                    case MShortGuides.nText33: model.Text33 = Context.aData; break;
                                    case MShortGuides.nText34: model.Text34 = Context.aData; break;
                                    case MShortGuides.nText41: model.Text41 = Context.aData; break;
                                    case MShortGuides.nText42: model.Text42 = Context.aData; break;
                                    case MShortGuides.nText43: model.Text43 = Context.aData; break;
                                    case MShortGuides.nText44: model.Text44 = Context.aData; break;
                                    case MShortGuides.nUrl11: model.Url11 = Context.aData; break;
                                    case MShortGuides.nUrl12: model.Url12 = Context.aData; break;
                                    case MShortGuides.nUrl13: model.Url13 = Context.aData; break;
                                    case MShortGuides.nUrl14: model.Url14 = Context.aData; break;
                                    case MShortGuides.nUrl21: model.Url21 = Context.aData; break;
                                    case MShortGuides.nUrl22: model.Url22 = Context.aData; break;
                                    case MShortGuides.nUrl23: model.Url23 = Context.aData; break;
                                    case MShortGuides.nUrl24: model.Url24 = Context.aData; break;
                                    case MShortGuides.nUrl31: model.Url31 = Context.aData; break;
                                    case MShortGuides.nUrl32: model.Url32 = Context.aData; break;
                                    case MShortGuides.nUrl33: model.Url33 = Context.aData; break;
                                    case MShortGuides.nUrl34: model.Url34 = Context.aData; break;
                                    case MShortGuides.nUrl41: model.Url41 = Context.aData; break;
                                    case MShortGuides.nUrl42: model.Url42 = Context.aData; break;
                                    case MShortGuides.nUrl43: model.Url43 = Context.aData; break;
                                    case MShortGuides.nUrl44: model.Url44 = Context.aData; break;
                                }

                                //数据语法校验
                                List<ValidResult> eCodeList = BShortGuides.ToValid(Context.aKey, model);

                                List<LocalStatusModel> addLocalStatus = null;
                                // A null or empty validation result means the record has no new
                                // errors to add.
                                if (eCodeList != null && eCodeList.Count > 0)
                                {
                                    addLocalStatus = new List<LocalStatusModel>();
                                    foreach (var item in eCodeList)
                                    {
                                        LocalStatusModel newLocalStatus = new LocalStatusModel();
                                        newLocalStatus.ColumnName = item.ColumnName;
                                        newLocalStatus.ErrorCode = item.ErrorCode;
                                        addLocalStatus.Add(newLocalStatus);
                                    }
                                }
                                // The stored status is read back from the model, so existing
                                // entries for other columns survive. New error entries are
                                // appended after the matching entries are removed.
                                var tagLocalStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(model.LocalStatus);    //获得当前的tag状态
                                if (addLocalStatus != null && addLocalStatus.Count > 0)
                                {
                                    if (tagLocalStatus == null)
                                    {
                                        tagLocalStatus = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        tagLocalStatus.RemoveAll(e => e.ColumnName == MOxfordDic.nTitle);
                                    }
                                    tagLocalStatus.AddRange(addLocalStatus);
                                }
                                else
                                {
                                    if (tagLocalStatus != null)
                                        tagLocalStatus.RemoveAll(e => e.ColumnName == MOxfordDic.nTitle);
                                }
                                // An empty or missing list is stored as an empty string rather
                                // than an empty JSON array.
                                if (tagLocalStatus == null || tagLocalStatus.Count == 0)
                                {
                                    model.LocalStatus = "";
                                }
                                else
                                {
                                    model.LocalStatus = JsonHelper.SerializeObject(tagLocalStatus);
                                }
                                // Only Synced records move to Edit. Any other tag is kept, so a
                                // record that is not yet synced keeps its own state.
                                if (model.Tag == ETagType.Synced)
                                {
                                    model.Tag = ETagType.Edit;
                                }
                                // Every record in the run gets the same timestamp, taken once for
                                // the task rather than per row.
                                model.LastUpdateTime = _UpdateTime;

                                // The UUID parameter must be set before the column values on the
                                // reused command, or the update would target the previous row.
                                guideDal.SetParameter(updateCommand, MShortGuides.nUUID, model.UUID);
                                guideDal.SetParameter(updateCommand, model, _UpdateColumns.ToArray());

                                guideDal.ExecuteNonQuery(updateCommand);
                                // The separate tag command runs only when IgnoreTagCheck is 0.
                                // Otherwise only the field update is written.
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    guideDal.SetParameter(updateTagCommand, MShortGuides.nUUID, model.UUID);
                                    guideDal.ExecuteNonQuery(updateTagCommand);        //修改导出的Tag的状态
                                }

                                // Records the group of each edited record so its tree view can be
                                // refreshed. The same group may be added many times.
                                Context._TreeStatus.Add(EDataType.ShortGuides, model.GroupUUID);

                                // Goes through the shared counter helper by reference, then
                                // reports current against total after each saved record.
                                Pro.Common.MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    AppServices2.ServiceLocator.GetInstance().Print.Error(ex);
                    // Marks the task as failed, so the check at the top makes later batches return
                    // at once.
                    _TaskResult = false;
                }
            }
        }

        [Serializable]
        private sealed class ColumnNamePredicates
        {
            public static readonly ColumnNamePredicates Instance = new ColumnNamePredicates();
            public static Predicate<LocalStatusModel> ColumnNameAddMatch;
            public static Predicate<LocalStatusModel> ColumnNameRemoveMatch;
            public static Predicate<LocalStatusModel> ColumnNameMatch04;
            public static Predicate<LocalStatusModel> ColumnNameMatch05;
            public static Predicate<LocalStatusModel> ColumnNameMatch06;
            public static Predicate<LocalStatusModel> ColumnNameMatch07;
            public static Predicate<LocalStatusModel> ColumnNameMatch08;
            public static Predicate<LocalStatusModel> ColumnNameMatch09;
            public static Predicate<LocalStatusModel> ColumnNameMatch10;
            public static Predicate<LocalStatusModel> ColumnNameMatch11;
            public static Predicate<LocalStatusModel> ColumnNameMatch12;
            public static Predicate<LocalStatusModel> ColumnNameMatch13;
            public static Predicate<LocalStatusModel> ColumnNameMatch14;
            public static Predicate<LocalStatusModel> ColumnNameMatch15;
            public static Predicate<LocalStatusModel> ColumnNameMatch16;
            public static Predicate<LocalStatusModel> ColumnNameMatch17;

            internal bool MatchesColumnA(LocalStatusModel e)
            {
                return e.ColumnName == MOxfordDic.nTitle;
            }

            internal bool MatchesColumnB(LocalStatusModel e)
            {
                return e.ColumnName == MOxfordDic.nTitle;
            }

            internal bool MatchesColumnC(LocalStatusModel e)
            {
                return e.ColumnName == MOxfordDic.nTitle;
            }

            internal bool MatchesColumnD(LocalStatusModel e)
            {
                return e.ColumnName == MOxfordDic.nTitle;
            }

            internal bool MatchesColumnE(LocalStatusModel e)
            {
                return e.ColumnName == MOxfordDic.nTitle;
            }

            internal bool MatchesColumnF(LocalStatusModel e)
            {
                return e.ColumnName == MOxfordDic.nTitle;
            }

            internal bool MatchesColumnG(LocalStatusModel e)
            {
                return e.ColumnName == MOxfordDic.nTitle;
            }

            internal bool MatchesColumnH(LocalStatusModel e)
            {
                return e.ColumnName == MOxfordDic.nTitle;
            }

            internal bool MatchesColumnI(LocalStatusModel e)
            {
                return e.ColumnName == MOxfordDic.nTitle;
            }

            internal bool MatchesColumnJ(LocalStatusModel e)
            {
                return e.ColumnName == MOxfordDic.nTitle;
            }

            internal bool MatchesColumnK(LocalStatusModel e)
            {
                return e.ColumnName == MOxfordDic.nTitle;
            }

            internal bool MatchesColumnL(LocalStatusModel e)
            {
                return e.ColumnName == MOxfordDic.nTitle;
            }

            internal bool MatchesColumnM(LocalStatusModel e)
            {
                return e.ColumnName == MOxfordDic.nTitle;
            }

            internal bool MatchesColumnN(LocalStatusModel e)
            {
                return e.ColumnName == MOxfordDic.nTitle;
            }

            internal bool MatchesColumnO(LocalStatusModel e)
            {
                return e.ColumnName == MOxfordDic.nTitle;
            }

            internal bool MatchesColumnP(LocalStatusModel e)
            {
                return e.ColumnName == MOxfordDic.nTitle;
            }
        }

        /// <summary>
        /// Shared services for the task: the cancel and progress command, the database connection,
        /// the key passed to validation, and the tree status collector.
        /// </summary>
        private sealed class EditDelete3And4Context
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public DBKey aKey;
            public TreeEditStatusFactory _TreeStatus;
        }

        private sealed partial class EditDelete3And4TaskState
        {
            /// <summary>
            /// Stays true until any batch fails. Every batch checks it before doing work.
            /// </summary>
            public Boolean _TaskResult;
            public List<string> _UpdateColumns;
            public DateTime _UpdateTime;
            /// <summary>
            /// Counts the records saved so far across all batches. Progress reports it against
            /// _TaskTotalCount.
            /// </summary>
            public Int32 _TaskCurrentCount;
            public Int32 _TaskTotalCount;
            public EditDelete3And4Context Context;
        }
    }
}
