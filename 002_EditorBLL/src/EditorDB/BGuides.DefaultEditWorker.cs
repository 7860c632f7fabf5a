/*
 * Bulk-edits one text or URL field across a batch of guide entries and stores the result row by
 * row. The method selects the batch by UUID, loads each row into an MGuides model, writes the new
 * value into the chosen field, rebuilds the validation errors kept as JSON in LocalStatus, marks
 * the row changed and writes it back. It then optionally retags the row, records the entry's group
 * for tree refresh and advances the progress counter. Batches share the task fields _TaskResult,
 * _TaskCurrentCount, _TaskTotalCount, _UpdateColumns and _UpdateTime. A failure or a cancel in one
 * batch therefore stops the work of every batch that follows.
 */
using Pro.Common;
using System;
using System.Collections.Generic;
using System.Data.Common;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    public partial class BGuides
    {
        private sealed partial class DefaultTaskState
        {
            /// <summary>
            /// Applies Context.aData to column Context.aColumn on every entry whose UUID is
            /// in taskUuid, then revalidates, retags and reports progress per row. Any exception is
            /// logged and turns _TaskResult false, so later batches return at once.
            /// </summary>
            internal void UpdateGuidesForTasks(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult)
                        return;

                    // A cancel is checked before any command is built, so a cancelled task opens
                    // no reader for this batch.
                    if (Context.aComm.IsCancel)
                        return;

                    List<SqlWhere> sqlWheres = new List<SqlWhere>();

                    // The condition restricts the select to rows whose UUID appears in the given
                    // list, joined to the rest of the filter with And.
                    SqlWhere idWhere = guidesDal.GetWhereContain(
                        ESqlConnectionSign.And,
                        "UUID",
                        taskUuid);

                    sqlWheres.Add(idWhere);

                    // The select command is built once per batch; the rows it returns drive the
                    // whole loop below.
                    DbCommand selectCmd = guidesDal.GetSelectCommand(Context._DBHelper.Conn, sqlWheres, null, null);
                    // The update command is prepared once from _UpdateColumns and reused for every
                    // row. Only its parameter values are rebound per row, so the loop issues one
                    // statement per entry without rebuilding SQL.
                    DbCommand updateCmd = ExtendAdRows.UpdateCommand(guidesDal, Context._DBHelper.Conn, _UpdateColumns.ToArray());
                    // The tag command is also built once per batch. It runs only when
                    // EditorConfig.IgnoreTagCheck is 0.
                    DbCommand tagCmd = DefaultTagCommand(Context._DBHelper.Conn);

                    // The using block disposes the reader on every exit, including the early
                    // returns inside the loop and a thrown exception.
                    using (DbDataReader reader = guidesDal.ExecuteReader(selectCmd))
                    {
                        // A null reader means the batch is skipped silently. No row is touched and
                        // no progress is reported.
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                // The flag and the cancel are checked again for every row, so work
                                // can stop in the middle of a batch. Rows already written before
                                // the stop keep their new values, because this method opens no
                                // transaction.
                                if (!_TaskResult)
                                    return;

                                if (Context.aComm.IsCancel)
                                    return;

                                MGuides jW_Guides = new MGuides();

                                // The model is filled from the current reader row, so every stored
                                // field, including LocalStatus and Tag, starts from its saved
                                // value.
                                ReaderToModel(reader, jW_Guides);

                                // The match is on the exact, case-sensitive column name. A name
                                // not listed falls to default and leaves the data unchanged, yet
                                // the row is still revalidated, stamped, saved and counted.
                                switch (Context.aColumn)
                                {
                                    case "Title1": jW_Guides.Title1 = Context.aData; break;
                                    case "Title2": jW_Guides.Title2 = Context.aData; break;
                                    case "Title3": jW_Guides.Title3 = Context.aData; break;
                                    case "Text11": jW_Guides.Text11 = Context.aData; break;
                                    case "Text12": jW_Guides.Text12 = Context.aData; break;
                                    case "Text13": jW_Guides.Text13 = Context.aData; break;
                                    case "Text14": jW_Guides.Text14 = Context.aData; break;
                                    case "Text15": jW_Guides.Text15 = Context.aData; break;
                                    case "Text16": jW_Guides.Text16 = Context.aData; break;
                                    case "Text17": jW_Guides.Text17 = Context.aData; break;
                                    case "Text18": jW_Guides.Text18 = Context.aData; break;
                                    case "Text19": jW_Guides.Text19 = Context.aData; break;
                                    case "Text110": jW_Guides.Text110 = Context.aData; break;
                                    case "Text21": jW_Guides.Text21 = Context.aData; break;
                                    case "Text22": jW_Guides.Text22 = Context.aData; break;
                                    case "Text23": jW_Guides.Text23 = Context.aData; break;
                                    case "Text24": jW_Guides.Text24 = Context.aData; break;
                                    case "Text25": jW_Guides.Text25 = Context.aData; break;
                                    case "Text26": jW_Guides.Text26 = Context.aData; break;
                                    case "Text27": jW_Guides.Text27 = Context.aData; break;
                                    case "Text28": jW_Guides.Text28 = Context.aData; break;
                                    case "Text29": jW_Guides.Text29 = Context.aData; break;
                                    case "Text210": jW_Guides.Text210 = Context.aData; break;
                                    case "Text31": jW_Guides.Text31 = Context.aData; break;
                                    case "Text32": jW_Guides.Text32 = Context.aData; break;
                                    case "Text33": jW_Guides.Text33 = Context.aData; break;
                                    case "Text34": jW_Guides.Text34 = Context.aData; break;
                                    case "Text35": jW_Guides.Text35 = Context.aData; break;
                                    case "Text36": jW_Guides.Text36 = Context.aData; break;
                                    case "Text37": jW_Guides.Text37 = Context.aData; break;
                                    case "Text38": jW_Guides.Text38 = Context.aData; break;
                                    case "Text39": jW_Guides.Text39 = Context.aData; break;
                                    case "Text310": jW_Guides.Text310 = Context.aData; break;
                                    case "Url11": jW_Guides.Url11 = Context.aData; break;
                                    case "Url12": jW_Guides.Url12 = Context.aData; break;
                                    case "Url13": jW_Guides.Url13 = Context.aData; break;
                                    case "Url14": jW_Guides.Url14 = Context.aData; break;
                                    case "Url15": jW_Guides.Url15 = Context.aData; break;
                                    case "Url16": jW_Guides.Url16 = Context.aData; break;
                                    case "Url17": jW_Guides.Url17 = Context.aData; break;
                                    case "Url18": jW_Guides.Url18 = Context.aData; break;
                                    case "Url19": jW_Guides.Url19 = Context.aData; break;
                                    case "Url110": jW_Guides.Url110 = Context.aData; break;
                                    case "Url21": jW_Guides.Url21 = Context.aData; break;
                                    case "Url22": jW_Guides.Url22 = Context.aData; break;
                                    case "Url23": jW_Guides.Url23 = Context.aData; break;
                                    case "Url24": jW_Guides.Url24 = Context.aData; break;
                                    case "Url25": jW_Guides.Url25 = Context.aData; break;
                                    case "Url26": jW_Guides.Url26 = Context.aData; break;
                                    case "Url27": jW_Guides.Url27 = Context.aData; break;
                                    case "Url28": jW_Guides.Url28 = Context.aData; break;
                                    case "Url29": jW_Guides.Url29 = Context.aData; break;
                                    case "Url210": jW_Guides.Url210 = Context.aData; break;
                                    case "Url31": jW_Guides.Url31 = Context.aData; break;
                                    case "Url32": jW_Guides.Url32 = Context.aData; break;
                                    case "Url33": jW_Guides.Url33 = Context.aData; break;
                                    case "Url34": jW_Guides.Url34 = Context.aData; break;
                                    case "Url35": jW_Guides.Url35 = Context.aData; break;
                                    case "Url36": jW_Guides.Url36 = Context.aData; break;
                                    case "Url37": jW_Guides.Url37 = Context.aData; break;
                                    case "Url38": jW_Guides.Url38 = Context.aData; break;
                                    case "Url39": jW_Guides.Url39 = Context.aData; break;
                                    case "Url310": jW_Guides.Url310 = Context.aData; break;
                                    default: break;
                                }

                                // Validation runs on the edited model, so errors reflect the new
                                // value. A null or empty result counts as no new errors.
                                List<ValidResult> keyErrors = ToValid(Context.aKey, jW_Guides);

                                List<LocalStatusModel> localStatusModels = null;
                                if (keyErrors != null && keyErrors.Count > 0)
                                {
                                    // Only the column name and the error code are carried over
                                    // from each validation result into the stored form.
                                    localStatusModels = new List<LocalStatusModel>();
                                    foreach (ValidResult keyError in keyErrors)
                                    {
                                        LocalStatusModel symbol = new LocalStatusModel();
                                        symbol.ColumnName = keyError.ColumnName;
                                        symbol.ErrorCode = keyError.ErrorCode;
                                        localStatusModels.Add(symbol);
                                    }
                                }


                                // Stored errors are kept as JSON in LocalStatus; only the entries
                                // ToValid records (keyed by the guides table) are replaced, and
                                // errors recorded for other columns survive.
                                List<LocalStatusModel> localStatusList = JsonHelper.Deserialize<List<LocalStatusModel>>(jW_Guides.LocalStatus);
                                if (localStatusModels != null && localStatusModels.Count > 0)
                                {
                                    // A missing or empty LocalStatus deserializes to null here, so
                                    // a fresh list is started instead.
                                    if (localStatusList == null)
                                        localStatusList = new List<LocalStatusModel>();
                                    else
                                        localStatusList.RemoveAll(delegate (LocalStatusModel t) { return t.ColumnName == JW_Guides.TableName; });

                                    // Example: stored [JW_Guides:e1, Url11:e2], an edit with new
                                    // error e3 gives [Url11:e2, JW_Guides:e3].
                                    localStatusList.AddRange(localStatusModels);
                                }
                                else
                                {
                                    // With no new errors the old validation errors are dropped, so
                                    // a corrected value clears its error marks.
                                    if (localStatusList != null)
                                        localStatusList.RemoveAll(t => t.ColumnName == JW_Guides.TableName);
                                }

                                // An empty error list is stored as an empty string rather than as
                                // an empty JSON array. This keeps an error-free row's LocalStatus
                                // blank.
                                if (localStatusList == null || localStatusList.Count == 0)
                                {
                                    jW_Guides.LocalStatus = "";
                                }
                                else
                                {
                                    jW_Guides.LocalStatus = JsonHelper.SerializeObject(localStatusList);
                                }

                                // Only an untagged row (the enum's default value) becomes Update.
                                // A row that already carries another tag keeps it, so an earlier,
                                // stronger mark is not overwritten.
                                if (jW_Guides.Tag == default(ETagType))
                                    jW_Guides.Tag = ETagType.Update;

                                // _UpdateTime is task-wide, so every row edited by this task gets
                                // the same LastUpdateTime, whichever batch it falls in.
                                jW_Guides.LastUpdateTime = _UpdateTime;

                                // The row key is bound separately from the data columns, so the
                                // statement writes back to the row it was read from.
                                guidesDal.SetParameter(updateCmd, "UUID", jW_Guides.UUID);
                                // The values are bound with the same column array used to build
                                // the command, so parameters and placeholders line up. Fields
                                // outside _UpdateColumns are not written, even if they changed on
                                // the model.
                                guidesDal.SetParameter(updateCmd, jW_Guides, _UpdateColumns.ToArray());
                                guidesDal.ExecuteNonQuery(updateCmd);

                                // Any value other than 0 skips the tag statement, leaving only the
                                // Tag value written by the update.
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    guidesDal.SetParameter(tagCmd, "UUID", jW_Guides.UUID);
                                    guidesDal.ExecuteNonQuery(tagCmd);
                                }

                                // The group of each edited entry is recorded under the Guides data
                                // type. Several rows in one group add the same group UUID more
                                // than once.
                                Context._TreeStatus.Add(EDataType.Guides, jW_Guides.GroupUUID);

                                // The shared counter is advanced by reference through a helper,
                                // because batches add to one task-wide count. For example, after
                                // the 3rd of 10 rows, progress is reported as 3 of 10.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception from any row ends this batch at that row. After it is logged,
                    // the cleared flag makes later batches return without querying.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }
    }
}
