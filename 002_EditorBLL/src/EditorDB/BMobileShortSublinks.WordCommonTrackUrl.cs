/*
 * Applies bulk word edits and URL-tracking edits to the ten text fields and ten URL fields of
 * MMobileShortSublinks records. ApplyWordEdits and URLTrackFun each work on one record in memory:
 * they walk a list of selected column names, match each name against string-table entries, run an
 * edit helper on the matching field, and write back only values the helper reports as changed.
 * TrackURL works on many records by ID inside one database transaction. It splits the IDs into
 * groups, sends each group in parallel to MobileShortSublinksDal.TrackURL, and reports progress to
 * the task command under a lock. It then commits both the transaction and the tree edit status, or
 * rolls the transaction back.
 */
using System;
using System.Collections.Generic;
using System.Web; using System.Data;
using System.Text;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Editor.BLL.Factory;
using Editor.Domain.EditorDB;
using Editor.Domain.Common;
using Editor.Domain;
using Bootstrap2;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using Editor.Domain.Config;
using Editor.DalInterface.EditorDB;
using Editor.BLL.EditorDB;

namespace Editor.BLL.EditorDB
{
    public partial class BMobileShortSublinks
    {
        /// <summary>
        /// Column names are matched with ordinal, case-sensitive string equality against
        /// string-table values, so a name that matches no entry is silently ignored. Returns true
        /// when at least one field received a new value. Fields are changed in place on aSource, so
        /// edits made before an exception stay on the object even though the exception is only
        /// logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Boolean ApplyWordEdits(MMobileShortSublinks aSource, WordCommonEditModel model){
            // Stays false unless some branch actually assigns a new value, so an empty column list
            // or no successful edit yields false.
            Boolean isSucess = false;
            try
            {
                // Edits run in list order. A duplicated column name edits the same field twice,
                // and the second pass receives the already edited value.
                foreach (String _Colum in model.Coloums)
                {
                    if (_Colum == StringTable.StringTable.GetString(30130))
                    {
                        // With IsSkipNull set, a null or empty field is left as is. Without it,
                        // the helper receives the null or empty value and decides for itself
                        // whether there is anything to change.
                        if (model.IsSkipNull && String.IsNullOrEmpty(aSource.Text1)) continue;
                        WordEditResult _WordEditResult =  WordEditHelper.WordEditCommon(aSource.Text1, model.CommonString);
                        // A false Result means the helper produced no change, so the field keeps
                        // its old value and isSucess is not set by this column.
                        if (!_WordEditResult.Result) continue;
                        aSource.Text1 = _WordEditResult.NewValue;
                        // One successful column is enough to make the whole call report success.
                        isSucess = true;
                    }
                    else if (_Colum == StringTable.StringTable.GetString(30158))
                    {
                        if (model.IsSkipNull && String.IsNullOrEmpty(aSource.Text2)) continue;
                        WordEditResult WordEditResult2 =  WordEditHelper.WordEditCommon(aSource.Text2, model.CommonString);
                        if (!WordEditResult2.Result) continue;
                        aSource.Text2 = WordEditResult2.NewValue;
                        isSucess = true;
                    }
                    else if (_Colum == StringTable.StringTable.GetString(30186))
                    {
                        if (model.IsSkipNull && String.IsNullOrEmpty(aSource.Text3)) continue;
                        WordEditResult WordEditResult3 =  WordEditHelper.WordEditCommon(aSource.Text3, model.CommonString);
                        if (!WordEditResult3.Result) continue;
                        aSource.Text3 = WordEditResult3.NewValue;
                        isSucess = true;
                    }
                    else if (_Colum == StringTable.StringTable.GetString(30214))
                    {
                        if (model.IsSkipNull && String.IsNullOrEmpty(aSource.Text4)) continue;
                        WordEditResult WordEditResult4 =  WordEditHelper.WordEditCommon(aSource.Text4, model.CommonString);
                        if (!WordEditResult4.Result) continue;
                        aSource.Text4 = WordEditResult4.NewValue;
                        isSucess = true;
                    }
                    else if (_Colum == StringTable.StringTable.GetString(30242))
                    {
                        if (model.IsSkipNull && String.IsNullOrEmpty(aSource.Text5)) continue;
                        WordEditResult WordEditResult5 =  WordEditHelper.WordEditCommon(aSource.Text5, model.CommonString);
                        if (!WordEditResult5.Result) continue;
                        aSource.Text5 = WordEditResult5.NewValue;
                        isSucess = true;
                    }
                    else if (_Colum == StringTable.StringTable.GetString(30282))
                    {
                        if (model.IsSkipNull && String.IsNullOrEmpty(aSource.Text6)) continue;
                        WordEditResult WordEditResult6 =  WordEditHelper.WordEditCommon(aSource.Text6, model.CommonString);
                        if (!WordEditResult6.Result) continue;
                        aSource.Text6 = WordEditResult6.NewValue;
                        isSucess = true;
                    }
                    else if (_Colum == StringTable.StringTable.GetString(30322))
                    {
                        if (model.IsSkipNull && String.IsNullOrEmpty(aSource.Text7)) continue;
                        WordEditResult WordEditResult7 =  WordEditHelper.WordEditCommon(aSource.Text7, model.CommonString);
                        if (!WordEditResult7.Result) continue;
                        aSource.Text7 = WordEditResult7.NewValue;
                        isSucess = true;
                    }
                    else if (_Colum == StringTable.StringTable.GetString(30362))
                    {
                        if (model.IsSkipNull && String.IsNullOrEmpty(aSource.Text8)) continue;
                        WordEditResult WordEditResult8 =  WordEditHelper.WordEditCommon(aSource.Text8, model.CommonString);
                        if (!WordEditResult8.Result) continue;
                        aSource.Text8 = WordEditResult8.NewValue;
                        isSucess = true;
                    }
                    else if (_Colum == StringTable.StringTable.GetString(30402))
                    {
                        if (model.IsSkipNull && String.IsNullOrEmpty(aSource.Text9)) continue;
                        WordEditResult WordEditResult9 =  WordEditHelper.WordEditCommon(aSource.Text9, model.CommonString);
                        if (!WordEditResult9.Result) continue;
                        aSource.Text9 = WordEditResult9.NewValue;
                        isSucess = true;
                    }
                    else if (_Colum == StringTable.StringTable.GetString(30444))
                    {
                        if (model.IsSkipNull && String.IsNullOrEmpty(aSource.Text10)) continue;
                        WordEditResult WordEditResult10 =  WordEditHelper.WordEditCommon(aSource.Text10, model.CommonString);
                        if (!WordEditResult10.Result) continue;
                        aSource.Text10 = WordEditResult10.NewValue;
                        isSucess = true;
                    }
                    else if (_Colum == StringTable.StringTable.GetString(29016))
                    {
                        // URL columns go through WordEditCommonHttp instead of WordEditCommon, so
                        // URL fields get a different edit routine from the text fields, with the
                        // same skip-null and write-back rules.
                        if (model.IsSkipNull && String.IsNullOrEmpty(aSource.Url1)) continue;
                        WordEditResult WordEditResult11 =  WordEditHelper.WordEditCommonHttp(aSource.Url1, model.CommonString);
                        if (!WordEditResult11.Result) continue;
                        aSource.Url1 = WordEditResult11.NewValue;
                        isSucess = true;
                    }
                    else if (_Colum == StringTable.StringTable.GetString(29072))
                    {
                        if (model.IsSkipNull && String.IsNullOrEmpty(aSource.Url2)) continue;
                        WordEditResult WordEditResult12 =  WordEditHelper.WordEditCommonHttp(aSource.Url2, model.CommonString);
                        if (!WordEditResult12.Result) continue;
                        aSource.Url2 = WordEditResult12.NewValue;
                        isSucess = true;
                    }
                    else if (_Colum == StringTable.StringTable.GetString(29128))
                    {
                        if (model.IsSkipNull && String.IsNullOrEmpty(aSource.Url3)) continue;
                        WordEditResult WordEditResult13 =  WordEditHelper.WordEditCommonHttp(aSource.Url3, model.CommonString);
                        if (!WordEditResult13.Result) continue;
                        aSource.Url3 = WordEditResult13.NewValue;
                        isSucess = true;
                    }
                    else if (_Colum == StringTable.StringTable.GetString(29184))
                    {
                        if (model.IsSkipNull && String.IsNullOrEmpty(aSource.Url4)) continue;
                        WordEditResult WordEditResult14 =  WordEditHelper.WordEditCommonHttp(aSource.Url4, model.CommonString);
                        if (!WordEditResult14.Result) continue;
                        aSource.Url4 = WordEditResult14.NewValue;
                        isSucess = true;
                    }
                    else if (_Colum == StringTable.StringTable.GetString(30256))
                    {
                        if (model.IsSkipNull && String.IsNullOrEmpty(aSource.Url5)) continue;
                        WordEditResult WordEditResult15 =  WordEditHelper.WordEditCommonHttp(aSource.Url5, model.CommonString);
                        if (!WordEditResult15.Result) continue;
                        aSource.Url5 = WordEditResult15.NewValue;
                        isSucess = true;
                    }
                    else if (_Colum == StringTable.StringTable.GetString(30296))
                    {
                        if (model.IsSkipNull && String.IsNullOrEmpty(aSource.Url6)) continue;
                        WordEditResult WordEditResult16 =  WordEditHelper.WordEditCommonHttp(aSource.Url6, model.CommonString);
                        if (!WordEditResult16.Result) continue;
                        aSource.Url6 = WordEditResult16.NewValue;
                        isSucess = true;
                    }
                    else if (_Colum == StringTable.StringTable.GetString(30336))
                    {
                        if (model.IsSkipNull && String.IsNullOrEmpty(aSource.Url7)) continue;
                        WordEditResult WordEditResult17 =  WordEditHelper.WordEditCommonHttp(aSource.Url7, model.CommonString);
                        if (!WordEditResult17.Result) continue;
                        aSource.Url7 = WordEditResult17.NewValue;
                        isSucess = true;
                    }
                    else if (_Colum == StringTable.StringTable.GetString(30376))
                    {
                        if (model.IsSkipNull && String.IsNullOrEmpty(aSource.Url8)) continue;
                        WordEditResult WordEditResult18 =  WordEditHelper.WordEditCommonHttp(aSource.Url8, model.CommonString);
                        if (!WordEditResult18.Result) continue;
                        aSource.Url8 = WordEditResult18.NewValue;
                        isSucess = true;
                    }
                    else if (_Colum == StringTable.StringTable.GetString(30416))
                    {
                        if (model.IsSkipNull && String.IsNullOrEmpty(aSource.Url9)) continue;
                        WordEditResult WordEditResult19 =  WordEditHelper.WordEditCommonHttp(aSource.Url9, model.CommonString);
                        if (!WordEditResult19.Result) continue;
                        aSource.Url9 = WordEditResult19.NewValue;
                        isSucess = true;
                    }
                    else if (_Colum == StringTable.StringTable.GetString(30460))
                    {
                        if (model.IsSkipNull && String.IsNullOrEmpty(aSource.Url10)) continue;
                        WordEditResult WordEditResult20 =  WordEditHelper.WordEditCommonHttp(aSource.Url10, model.CommonString);
                        if (!WordEditResult20.Result) continue;
                        aSource.Url10 = WordEditResult20.NewValue;
                        isSucess = true;
                    }
                }
            }
            catch (System.Exception _Ex)
            {
                // The exception is logged and swallowed. The method then returns whatever isSucess
                // held when the failure happened, so a partly edited record can still report true.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_Ex);
            }
            // Callers only learn whether something changed, not which fields.
            return isSucess;
        }
        /// <summary>
        /// Returns an AdvEditResult whose Result is true only when every group succeeded, no
        /// cancellation was seen, and both commits ran. Progress and the final message go through
        /// aComm.Complate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AdvEditResult TrackURL(TaskCommand aComm, DBKey aKey, List<Int64> UUIDs, MConditionTemplate aTemplate)
        {
            
            // One DBHelper is shared by all parallel groups, so every group's writes belong to the
            // same transaction and are committed or rolled back together.
            var _DBHelper = new DBHelper(aKey);
            
            _DBHelper.BeginTransaction();
            // Collects tree edit status for this run. It is committed only after the database
            // commit succeeds and is never committed on a failed or cancelled run.
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            AdvEditResult _EditResult = new AdvEditResult();
            try
            {
                // A cancellation requested before any work starts reports a null result with zero
                // progress and returns false without calling the data layer. The finally block
                // still releases the writer.
                if (aComm.IsCancel)
                {
                    aComm.Complate(default(bool?), null, StringTable.StringTable.GetString(41462), 0);
                    _EditResult.Result = false;
                    return _EditResult;
                }

                List<String> _UpdateColumns = new List<String>();
                // The update column list starts with three fixed string-table entries. The
                // template's selected URL columns are appended to it, and a null column list
                // leaves only the three fixed ones.
                _UpdateColumns = new List<string>() { StringTable.StringTable.GetString(19150), StringTable.StringTable.GetString(19160), StringTable.StringTable.GetString(27668) };
                if (aTemplate.URLModel.Coloums != null)
                {
                    _UpdateColumns.AddRange(aTemplate.URLModel.Coloums);
                }
                // A single timestamp is shared by every group. A group whose result asks for a
                // callback replaces it with the database time, and later groups then pass that
                // value.
                DateTime _UpdateTime = DateTime.Now;
                // Used as the denominator for progress. Example: with 250 IDs, after a first group
                // of 100 the progress is 100 * 100 / 250 = 40, using integer arithmetic, so
                // fractions are truncated.
                int _TaskTotalCount = UUIDs.Count;
                int _TaskCurrentCount = 0;
                var _TaskResult = true;
                // The IDs are split into groups by EditorConfig.TaskCount, and the groups run
                // concurrently. All of them share _DBHelper, _TreeStatus, aTemplate,
                // _UpdateColumns and the counters below.
                Parallel.ForEach(TaskSplitHelper<Int64>.SplitCollectionsByPer(UUIDs, EditorConfig.TaskCount), _UUIDs =>
                {

                                // The data layer does the actual per-record URL update for this
                                // group, using the shared helper, tree status, column list and
                                // current update time.
                                var pResult = MobileShortSublinksDal.TrackURL(_DBHelper, _TreeStatus, aTemplate, _UUIDs, _UpdateColumns, _UpdateTime);
                                // Locking on aComm serializes the counter, the result flag,
                                // progress reports and the timestamp swap across the parallel
                                // groups.
                                lock (aComm)
                                {
                                    // The running total grows by group size, so after the last
                                    // group the progress reaches 100 when the group sizes add up
                                    // to the ID count.
                                    _TaskCurrentCount += _UUIDs.Count;
                                    // One failed group sets the flag to false for good. Other
                                    // groups keep running, because the loop is not stopped, and
                                    // the outcome is decided after it.
                                    if (!pResult.Result) { _TaskResult = false; }
                                    // The progress message carries the running result, so the
                                    // caller can see a failure before the loop ends.
                                    aComm.Complate(_TaskResult, null, StringTable.StringTable.GetString(41513), _TaskCurrentCount * 100 / _TaskTotalCount);
                                    // A cancellation noticed between groups marks the run as
                                    // failed. Remaining groups still execute, but their writes are
                                    // discarded by the rollback below.
                                    if (aComm.IsCancel) { _TaskResult = false; }
                                    // The database-supplied time becomes the update time that
                                    // groups starting after this point pass to the data layer.
                                    if (pResult.IsCallBack) { _UpdateTime = pResult.CallBackDBTime; }
                                }
                            
                });
                // Any failed group or any cancellation rolls back the whole transaction, so no
                // group's writes persist and the tree status is not committed.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }
                // The database commit comes before the tree status commit, so tree status is only
                // committed once the database commit has returned without throwing.
                _DBHelper.Commit();
                _TreeStatus.Commit();
                _EditResult.Result = true;
                return _EditResult;
            }
            catch (System.Exception _Ex)
            {
                // Exceptions thrown inside Parallel.ForEach arrive here wrapped in an
                // AggregateException. The transaction is rolled back, the exception is logged, and
                // false is returned instead of rethrowing.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_Ex);
                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                // The writer is released on every exit from the try block, including the early
                // cancellation return and the exception path.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// Per-record URL edit that covers only the ten URL fields named in
        /// aModel.URLModel.Coloums. Unlike ApplyWordEdits it has no skip-null check, so null or
        /// empty URLs are passed to URLEditHelper.URLEditHttp too. A null column list raises a
        /// NullReferenceException at the loop, which is caught and logged, and the method returns
        /// false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool URLTrackFun(MMobileShortSublinks aSource, MConditionTemplate aModel)
        {
            // True only if at least one URL field was given a new value.
            Boolean isSucess = false;
            try
            {
                // The same column-name matching as ApplyWordEdits: ordinal string equality,
                // unmatched names ignored, and duplicate names edit the same field twice.
                foreach (String _Colum in aModel.URLModel.Coloums)
                {
                    if (_Colum == StringTable.StringTable.GetString(29016))
                    {
                        // The helper receives the whole template rather than a single edit string,
                        // so any template setting it reads can affect every URL field.
                        URLEditResult URLEditResult19 = URLEditHelper.URLEditHttp(aSource.Url1, aModel);
                        // A false Result leaves the URL unchanged and does not count toward
                        // success.
                        if (!URLEditResult19.Result) continue;
                        aSource.Url1 = URLEditResult19.NewValue;
                        isSucess = true;
                    }
                    else if (_Colum == StringTable.StringTable.GetString(29072))
                    {
                        URLEditResult URLEditResult20 = URLEditHelper.URLEditHttp(aSource.Url2, aModel);
                        if (!URLEditResult20.Result) continue;
                        aSource.Url2 = URLEditResult20.NewValue;
                        isSucess = true;
                    }
                    else if (_Colum == StringTable.StringTable.GetString(29128))
                    {
                        URLEditResult URLEditResult21 = URLEditHelper.URLEditHttp(aSource.Url3, aModel);
                        if (!URLEditResult21.Result) continue;
                        aSource.Url3 = URLEditResult21.NewValue;
                        isSucess = true;
                    }
                    else if (_Colum == StringTable.StringTable.GetString(29184))
                    {
                        URLEditResult URLEditResult22 = URLEditHelper.URLEditHttp(aSource.Url4, aModel);
                        if (!URLEditResult22.Result) continue;
                        aSource.Url4 = URLEditResult22.NewValue;
                        isSucess = true;
                    }
                    else if (_Colum == StringTable.StringTable.GetString(30256))
                    {
                        URLEditResult URLEditResult23 = URLEditHelper.URLEditHttp(aSource.Url5, aModel);
                        if (!URLEditResult23.Result) continue;
                        aSource.Url5 = URLEditResult23.NewValue;
                        isSucess = true;
                    }
                    else if (_Colum == StringTable.StringTable.GetString(30296))
                    {
                        URLEditResult URLEditResult24 = URLEditHelper.URLEditHttp(aSource.Url6, aModel);
                        if (!URLEditResult24.Result) continue;
                        aSource.Url6 = URLEditResult24.NewValue;
                        isSucess = true;
                    }
                    else if (_Colum == StringTable.StringTable.GetString(30336))
                    {
                        URLEditResult URLEditResult25 = URLEditHelper.URLEditHttp(aSource.Url7, aModel);
                        if (!URLEditResult25.Result) continue;
                        aSource.Url7 = URLEditResult25.NewValue;
                        isSucess = true;
                    }
                    else if (_Colum == StringTable.StringTable.GetString(30376))
                    {
                        URLEditResult URLEditResult26 = URLEditHelper.URLEditHttp(aSource.Url8, aModel);
                        if (!URLEditResult26.Result) continue;
                        aSource.Url8 = URLEditResult26.NewValue;
                        isSucess = true;
                    }
                    else if (_Colum == StringTable.StringTable.GetString(30416))
                    {
                        URLEditResult URLEditResult27 = URLEditHelper.URLEditHttp(aSource.Url9, aModel);
                        if (!URLEditResult27.Result) continue;
                        aSource.Url9 = URLEditResult27.NewValue;
                        isSucess = true;
                    }
                    else if (_Colum == StringTable.StringTable.GetString(30460))
                    {
                        URLEditResult URLEditResult28 = URLEditHelper.URLEditHttp(aSource.Url10, aModel);
                        if (!URLEditResult28.Result) continue;
                        aSource.Url10 = URLEditResult28.NewValue;
                        isSucess = true;
                    }
                }
            }
            catch (System.Exception _Ex)
            {
                // Logged and swallowed, so URL edits already assigned on aSource remain and may
                // make the method return true.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_Ex);
            }
            // Reports only whether any URL changed, not which ones.
            return isSucess;
        }
    }
}
