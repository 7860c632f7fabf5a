/*
 * Applies bulk edits to the Text1–Text10 and Url1–Url10 fields of MPCShortSublinks records.
 * TrackURL is the batch entry point: it opens one transaction, loads each UUID's record, and
 * passes it to URLTrackFun, which rewrites the selected URL fields through URLEditHelper. Only
 * records that URLTrackFun reports as changed are written back. The whole batch commits only if no
 * chunk fails and no cancel is seen, and otherwise it rolls back. ApplyWordEdits follows the same
 * per-column pattern for word edits and also covers the text fields, but it changes the record
 * only in memory.
 */
using Bootstrap2;
using Editor.BLL.Factory;
using Editor.DalInterface.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using System.Web;

namespace Editor.BLL.EditorDB
{
    public partial class BPCShortSublinks
    {
        /// <summary>
        /// Runs the word edit described by aModel on each column named in aModel.Coloums and writes
        /// the new value back into aSource in memory. It returns true when at least one field
        /// changed, so a caller can tell whether the record needs saving.
        /// </summary>
        private static bool ApplyWordEdits(MPCShortSublinks aSource, WordCommonEditModel aModel)
        {
            // Stays false unless some column's edit reports a change; one changed column is enough
            // to make the method return true.
            bool result = false;
            try
            {
                // Names are matched against the JW_PCShortSublinks member names through nameof.
                // Unknown names fall through the switch and are ignored. A name listed twice is
                // edited twice, and the second pass works on the already edited value.
                foreach (String col in aModel.Coloums)
                {
                    switch (col)
                    {
                        // Every TextN and UrlN case below follows the same steps: an optional skip
                        // of empty values, the edit call, then a write-back only on success. The
                        // continue statements move on to the next column, just as break does here.
                        case nameof(JW_PCShortSublinks.Text1):
                            // With IsSkipNull set, a null or empty field is left untouched rather
                            // than handed to the edit helper. Without it, empty values are edited
                            // too, for example so that text can be filled in.
                            if (aModel.IsSkipNull
                                && string.IsNullOrEmpty(aSource.Text1))
                            {
                                continue;
                            }
                            // The helper gets the current field value and the shared CommonString
                            // edit definition. Its Result flag says whether it produced a
                            // replacement.
                            WordEditResult val1 = WordEditHelper.WordEditCommon(aSource.Text1, aModel.CommonString);
                            // A false Result means no change, so the field keeps its old value and
                            // result is not set for this column.
                            if (!val1.Result)
                            {
                                continue;
                            }
                            // Only a successful edit overwrites the field, so a failed edit never
                            // replaces a value with NewValue.
                            aSource.Text1 = val1.NewValue;
                            result = true;
                            break;
                        case nameof(JW_PCShortSublinks.Text2):
                            if (aModel.IsSkipNull
                                && string.IsNullOrEmpty(aSource.Text2))
                            {
                                continue;
                            }
                            WordEditResult val2 = WordEditHelper.WordEditCommon(aSource.Text2, aModel.CommonString);
                            if (!val2.Result)
                            {
                                continue;
                            }
                            aSource.Text2 = val2.NewValue;
                            result = true;
                            break;
                        case nameof(JW_PCShortSublinks.Text3):
                            if (aModel.IsSkipNull
                                && string.IsNullOrEmpty(aSource.Text3))
                            {
                                continue;
                            }
                            WordEditResult val3 = WordEditHelper.WordEditCommon(aSource.Text3, aModel.CommonString);
                            if (!val3.Result)
                            {
                                continue;
                            }
                            aSource.Text3 = val3.NewValue;
                            result = true;
                            break;
                        case nameof(JW_PCShortSublinks.Text4):
                            if (aModel.IsSkipNull
                                && string.IsNullOrEmpty(aSource.Text4))
                            {
                                continue;
                            }
                            WordEditResult val4 = WordEditHelper.WordEditCommon(aSource.Text4, aModel.CommonString);
                            if (!val4.Result)
                            {
                                continue;
                            }
                            aSource.Text4 = val4.NewValue;
                            result = true;
                            break;
                        case nameof(JW_PCShortSublinks.Text5):
                            if (aModel.IsSkipNull
                                && string.IsNullOrEmpty(aSource.Text5))
                            {
                                continue;
                            }
                            WordEditResult val5 = WordEditHelper.WordEditCommon(aSource.Text5, aModel.CommonString);
                            if (!val5.Result)
                            {
                                continue;
                            }
                            aSource.Text5 = val5.NewValue;
                            result = true;
                            break;
                        case nameof(JW_PCShortSublinks.Text6):
                            if (aModel.IsSkipNull
                                && string.IsNullOrEmpty(aSource.Text6))
                            {
                                continue;
                            }
                            WordEditResult val6 = WordEditHelper.WordEditCommon(aSource.Text6, aModel.CommonString);
                            if (!val6.Result)
                            {
                                continue;
                            }
                            aSource.Text6 = val6.NewValue;
                            result = true;
                            break;
                        case nameof(JW_PCShortSublinks.Text7):
                            if (aModel.IsSkipNull
                                && string.IsNullOrEmpty(aSource.Text7))
                            {
                                continue;
                            }
                            WordEditResult val7 = WordEditHelper.WordEditCommon(aSource.Text7, aModel.CommonString);
                            if (!val7.Result)
                            {
                                continue;
                            }
                            aSource.Text7 = val7.NewValue;
                            result = true;
                            break;
                        case nameof(JW_PCShortSublinks.Text8):
                            if (aModel.IsSkipNull
                                && string.IsNullOrEmpty(aSource.Text8))
                            {
                                continue;
                            }
                            WordEditResult val8 = WordEditHelper.WordEditCommon(aSource.Text8, aModel.CommonString);
                            if (!val8.Result)
                            {
                                continue;
                            }
                            aSource.Text8 = val8.NewValue;
                            result = true;
                            break;
                        case nameof(JW_PCShortSublinks.Text9):
                            if (aModel.IsSkipNull
                                && string.IsNullOrEmpty(aSource.Text9))
                            {
                                continue;
                            }
                            WordEditResult val9 = WordEditHelper.WordEditCommon(aSource.Text9, aModel.CommonString);
                            if (!val9.Result)
                            {
                                continue;
                            }
                            aSource.Text9 = val9.NewValue;
                            result = true;
                            break;
                        case nameof(JW_PCShortSublinks.Text10):
                            if (aModel.IsSkipNull
                                && string.IsNullOrEmpty(aSource.Text10))
                            {
                                continue;
                            }
                            WordEditResult val10 = WordEditHelper.WordEditCommon(aSource.Text10, aModel.CommonString);
                            if (!val10.Result)
                            {
                                continue;
                            }
                            aSource.Text10 = val10.NewValue;
                            result = true;
                            break;
                        // URL columns use the Http variant of the word edit instead of
                        // WordEditCommon, but the skip and write-back rules are the same as for
                        // the text columns.
                        case nameof(JW_PCShortSublinks.Url1):
                            if (aModel.IsSkipNull
                                && string.IsNullOrEmpty(aSource.Url1))
                            {
                                continue;
                            }
                            WordEditResult val11 = WordEditHelper.WordEditCommonHttp(aSource.Url1, aModel.CommonString);
                            if (!val11.Result)
                            {
                                continue;
                            }
                            aSource.Url1 = val11.NewValue;
                            result = true;
                            break;
                        case nameof(JW_PCShortSublinks.Url2):
                            if (aModel.IsSkipNull
                                && string.IsNullOrEmpty(aSource.Url2))
                            {
                                continue;
                            }
                            WordEditResult val12 = WordEditHelper.WordEditCommonHttp(aSource.Url2, aModel.CommonString);
                            if (!val12.Result)
                            {
                                continue;
                            }
                            aSource.Url2 = val12.NewValue;
                            result = true;
                            break;
                        case nameof(JW_PCShortSublinks.Url3):
                            if (aModel.IsSkipNull
                                && string.IsNullOrEmpty(aSource.Url3))
                            {
                                continue;
                            }
                            WordEditResult val13 = WordEditHelper.WordEditCommonHttp(aSource.Url3, aModel.CommonString);
                            if (!val13.Result)
                            {
                                continue;
                            }
                            aSource.Url3 = val13.NewValue;
                            result = true;
                            break;
                        case nameof(JW_PCShortSublinks.Url4):
                            if (aModel.IsSkipNull
                                && string.IsNullOrEmpty(aSource.Url4))
                            {
                                continue;
                            }
                            WordEditResult val14 = WordEditHelper.WordEditCommonHttp(aSource.Url4, aModel.CommonString);
                            if (!val14.Result)
                            {
                                continue;
                            }
                            aSource.Url4 = val14.NewValue;
                            result = true;
                            break;
                        case nameof(JW_PCShortSublinks.Url5):
                            if (aModel.IsSkipNull
                                && string.IsNullOrEmpty(aSource.Url5))
                            {
                                continue;
                            }
                            WordEditResult val15 = WordEditHelper.WordEditCommonHttp(aSource.Url5, aModel.CommonString);
                            if (!val15.Result)
                            {
                                continue;
                            }
                            aSource.Url5 = val15.NewValue;
                            result = true;
                            break;
                        case nameof(JW_PCShortSublinks.Url6):
                            if (aModel.IsSkipNull
                                && string.IsNullOrEmpty(aSource.Url6))
                            {
                                continue;
                            }
                            WordEditResult val16 = WordEditHelper.WordEditCommonHttp(aSource.Url6, aModel.CommonString);
                            if (!val16.Result)
                            {
                                continue;
                            }
                            aSource.Url6 = val16.NewValue;
                            result = true;
                            break;
                        case nameof(JW_PCShortSublinks.Url7):
                            if (aModel.IsSkipNull
                                && string.IsNullOrEmpty(aSource.Url7))
                            {
                                continue;
                            }
                            WordEditResult val17 = WordEditHelper.WordEditCommonHttp(aSource.Url7, aModel.CommonString);
                            if (!val17.Result)
                            {
                                continue;
                            }
                            aSource.Url7 = val17.NewValue;
                            result = true;
                            break;
                        case nameof(JW_PCShortSublinks.Url8):
                            if (aModel.IsSkipNull
                                && string.IsNullOrEmpty(aSource.Url8))
                            {
                                continue;
                            }
                            WordEditResult val18 = WordEditHelper.WordEditCommonHttp(aSource.Url8, aModel.CommonString);
                            if (!val18.Result)
                            {
                                continue;
                            }
                            aSource.Url8 = val18.NewValue;
                            result = true;
                            break;
                        case nameof(JW_PCShortSublinks.Url9):
                            if (aModel.IsSkipNull
                                && string.IsNullOrEmpty(aSource.Url9))
                            {
                                continue;
                            }
                            WordEditResult val19 = WordEditHelper.WordEditCommonHttp(aSource.Url9, aModel.CommonString);
                            if (!val19.Result)
                            {
                                continue;
                            }
                            aSource.Url9 = val19.NewValue;
                            result = true;
                            break;
                        case nameof(JW_PCShortSublinks.Url10):
                            if (aModel.IsSkipNull
                                && string.IsNullOrEmpty(aSource.Url10))
                            {
                                continue;
                            }
                            WordEditResult val20 = WordEditHelper.WordEditCommonHttp(aSource.Url10, aModel.CommonString);
                            if (!val20.Result)
                            {
                                continue;
                            }
                            aSource.Url10 = val20.NewValue;
                            result = true;
                            break;
                    }
                }
            }
            catch (Exception aex)
            {
                // Any exception stops the loop and is logged, not rethrown. Fields edited before
                // the failure keep their new values on aSource, and the return value still
                // reflects them.
                ServiceLocator.GetLogParent().Print.Error(aex);
            }
            // The caller gets true if at least one field was rewritten, including when a later
            // column threw.
            return result;
        }

        /// <summary>
        /// 批量增加网址追踪
        /// </summary>
        public static AdvEditResult TrackURL(TaskCommand aComm, DBKey aKey, List<Int64> UUIDs, MConditionTemplate aTemplate)
        {
            // One DBHelper and one transaction cover the whole batch, so every record update
            // either commits together or rolls back together.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            // Tree edit status is committed only after the database commit succeeds, further down.
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            AdvEditResult _EditResult = new AdvEditResult();
            try
            {
                // A cancel requested before any work returns at once with Result false. The
                // finally block still releases the writer.
                if (aComm.IsCancel)
                {
                    aComm.Complate(null, null, "正在取消");
                    _EditResult.Result = false;
                    return _EditResult;
                }

                // LastUpdateTime and Tag are always written, because every changed record gets a
                // new timestamp and possibly a new tag. The template's URL columns are added so
                // that the edited URL values are saved too.
                List<string> _UpdateColumns = new List<string>() { JW_PCShortSublinks.LastUpdateTime, JW_PCShortSublinks.Tag };
                // If Coloums is null, only the two fixed columns are listed. URLTrackFun then
                // throws in its loop, catches the error and reports no change, so no record is
                // updated.
                if (aTemplate.URLModel.Coloums != null)
                {
                    _UpdateColumns.AddRange(aTemplate.URLModel.Coloums);
                }
                //同一时间应该是同一个
                DateTime _UpdateTime = DateTime.Now;
                // Progress is measured against the full UUID count, including UUIDs whose record
                // is not found.
                int _TaskTotalCount = UUIDs.Count;
                // This counter and _TaskResult are captured by the parallel lambda, so every chunk
                // writes to the same variables.
                int _TaskCurrentCount = 0;
                Boolean _TaskResult = true;
                // The UUIDs are cut into sublists according to EditorConfig.TaskCount, and each
                // sublist becomes one unit of parallel work.
                List<List<Int64>> spuuids = TaskSplitHelper<Int64>.SplitCollectionsByPer(UUIDs, EditorConfig.TaskCount);
                // Chunks run in parallel, but the records within a chunk are processed in order.
                Parallel.ForEach(spuuids, _kvp =>
                {
                    DbConnection aConn = null;
                    try
                    {
                        // Every chunk uses the same connection from _DBHelper, which is the one
                        // holding the open transaction, so their commands take part in that
                        // transaction.
                        aConn = _DBHelper.Conn;
                        foreach (Int64 _kvpI in _kvp)
                        {
                            // The cancel check runs before each record. Returning here ends only
                            // this chunk; other chunks stop when they reach their own check, and
                            // the cleared flag forces a rollback.
                            if (aComm.IsCancel)
                            {
                                _TaskResult = false;
                                return;
                            }
                            // The anonymous object only carries the UUID into the equality
                            // condition used for the lookup.
                            var _dic = new
                            {
                                UUID = _kvpI
                            };
                            // Loads at most one record by an equality match on a column named from
                            // the string table. A null result list also yields null through the ?.
                            // operator.
                            MPCShortSublinks _MPCShortSublinks = GetList(aConn, new List<SqlWhere>() { dal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(30482), _dic.UUID) }, null, null)?.FirstOrDefault();
                            // Missing records are skipped without being written or counted in
                            // progress, so the reported fraction can finish below 1.0.
                            if (_MPCShortSublinks == null)
                            {
                                continue;
                            }
                            // A record is written back only when at least one URL column changed.
                            // Unchanged records still count toward progress below.
                            if (URLTrackFun(_MPCShortSublinks, aTemplate))
                            {
                                //更新
                                _MPCShortSublinks.LastUpdateTime = _UpdateTime;
                                // A record still tagged Add keeps that tag, so it stays marked as
                                // new rather than being turned into an update.
                                if (_MPCShortSublinks.Tag != ETagType.Add)
                                {
                                    _MPCShortSublinks.Tag = ETagType.Update;
                                }
                                // The update command is built per record and limited to
                                // _UpdateColumns, so fields outside that list are not written.
                                DbCommand _UpdateComm = dal.GetUpdateCommand(aConn, _MPCShortSublinks.UUID, _UpdateColumns.ToArray());
                                dal.SetParameter(_UpdateComm, _MPCShortSublinks, _UpdateColumns.ToArray());
                                // Exactly one affected row is required. Any other count, for
                                // example 0 when the row is gone, marks the batch as failed and
                                // ends this chunk.
                                if (dal.ExecuteNonQuery(_UpdateComm) != 1)
                                {
                                    _TaskResult = false;
                                    return;
                                }
                            }
                            // Reports progress as processed over total. For example, the 3rd of 10
                            // UUIDs gives 3 / 10.0 = 0.3, with a message that joins string-table
                            // text and the two counts.
                            aComm.Complate((++_TaskCurrentCount / (double)_TaskTotalCount), null, string.Concat(StringTable.StringTable.GetString(30498), (_TaskCurrentCount).ToString(), StringTable.StringTable.GetString(17138), (_TaskTotalCount).ToString()));
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception ends only this chunk. It is logged, and the cleared flag
                        // makes the whole transaction roll back after all chunks finish.
                        _TaskResult = false;
                        ServiceLocator.GetLogParent().Print.Error(ex);
                    }
                }
                );
                // Parallel.ForEach has returned, so every chunk has finished. A cancel seen at
                // this point discards work even if all updates succeeded.
                if (aComm.IsCancel
                    || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }
                else
                {
                    // The database commit comes first, and tree status is committed only when that
                    // call does not throw. If it throws, the outer catch rolls back.
                    _DBHelper.Commit();
                    _TreeStatus.Commit();
                    _EditResult.Result = true;
                    return _EditResult;
                }
            }
            catch (Exception ex)
            {
                // Covers failures outside the chunks, such as while building the column list,
                // splitting the UUIDs or committing.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                // Runs on every path, including the early cancel return, so the writer taken by
                // DBHelper is always released.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// Applies the template's URL tracking edit to each URL column listed in
        /// aModel.URLModel.Coloums and returns true if any URL changed. It has no skip-empty
        /// option, so empty URLs are passed to URLEditHttp as they are.
        /// </summary>
        public static Boolean URLTrackFun(MPCShortSublinks aSource, MConditionTemplate aModel)
        {
            // Set by any column that changes. Once true it stays true for the rest of the loop.
            Boolean result = false;
            try
            {
                // Only Url1–Url10 are handled. Text column names or unknown names in the list
                // match no case and are ignored.
                foreach (String col in aModel.URLModel.Coloums)
                {
                    switch (col)
                    {
                        case nameof(JW_PCShortSublinks.Url1):
                            // The whole template is passed to URLEditHttp, not just one edit
                            // string, so the helper decides from aModel how the URL is rewritten.
                            URLEditResult val11 = URLEditHelper.URLEditHttp(aSource.Url1, aModel);
                            // A false Result leaves the URL as it was. Unlike ApplyWordEdits, this
                            // method uses if and break instead of continue, with the same effect.
                            if (val11.Result)
                            {
                                aSource.Url1 = val11.NewValue;
                                result = true;
                            }
                            break;
                        case nameof(JW_PCShortSublinks.Url2):
                            URLEditResult val12 = URLEditHelper.URLEditHttp(aSource.Url2, aModel);
                            if (val12.Result)
                            {
                                aSource.Url2 = val12.NewValue;
                                result = true;
                            }
                            break;
                        case nameof(JW_PCShortSublinks.Url3):
                            URLEditResult val13 = URLEditHelper.URLEditHttp(aSource.Url3, aModel);
                            if (val13.Result)
                            {
                                aSource.Url3 = val13.NewValue;
                                result = true;
                            }
                            break;
                        case nameof(JW_PCShortSublinks.Url4):
                            URLEditResult val14 = URLEditHelper.URLEditHttp(aSource.Url4, aModel);
                            if (val14.Result)
                            {
                                aSource.Url4 = val14.NewValue;
                                result = true;
                            }
                            break;
                        case nameof(JW_PCShortSublinks.Url5):
                            URLEditResult val15 = URLEditHelper.URLEditHttp(aSource.Url5, aModel);
                            if (val15.Result)
                            {
                                aSource.Url5 = val15.NewValue;
                                result = true;
                            }
                            break;
                        case nameof(JW_PCShortSublinks.Url6):
                            URLEditResult val16 = URLEditHelper.URLEditHttp(aSource.Url6, aModel);
                            if (val16.Result)
                            {
                                aSource.Url6 = val16.NewValue;
                                result = true;
                            }
                            break;
                        case nameof(JW_PCShortSublinks.Url7):
                            URLEditResult val17 = URLEditHelper.URLEditHttp(aSource.Url7, aModel);
                            if (val17.Result)
                            {
                                aSource.Url7 = val17.NewValue;
                                result = true;
                            }
                            break;
                        case nameof(JW_PCShortSublinks.Url8):
                            URLEditResult val18 = URLEditHelper.URLEditHttp(aSource.Url8, aModel);
                            if (val18.Result)
                            {
                                aSource.Url8 = val18.NewValue;
                                result = true;
                            }
                            break;
                        case nameof(JW_PCShortSublinks.Url9):
                            URLEditResult val19 = URLEditHelper.URLEditHttp(aSource.Url9, aModel);
                            if (val19.Result)
                            {
                                aSource.Url9 = val19.NewValue;
                                result = true;
                            }
                            break;
                        case nameof(JW_PCShortSublinks.Url10):
                            URLEditResult val20 = URLEditHelper.URLEditHttp(aSource.Url10, aModel);
                            if (val20.Result)
                            {
                                aSource.Url10 = val20.NewValue;
                                result = true;
                            }
                            break;
                    }
                }
            }
            catch (Exception aex)
            {
                // An exception, including a null Coloums list, is logged and not rethrown. URL
                // fields changed before it keep their new values.
                ServiceLocator.GetLogParent().Print.Error(aex);
            }
            // TrackURL uses this value to decide whether to write the record to the database.
            return result;
        }
    }
}
