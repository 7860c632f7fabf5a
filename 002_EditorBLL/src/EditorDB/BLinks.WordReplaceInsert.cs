/*
 * Applies find-and-replace or text-insertion edits to the selected link rows of one database,
 * inside a single transaction held by DBHelper. Selected ids are split into batches and processed
 * in parallel. Each batch loads its rows, edits the chosen text columns in memory, and writes back
 * only the rows that changed, along with a new tag and timestamp. After all batches finish, the
 * group ids gathered along the way may go through a repeat check. The run then either commits the
 * database, grid index and tree status, or rolls the database back. Per-row helpers decide which
 * columns change; several of them share EditColumns, which finds each column by property name.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Bootstrap2;
using Editor.BLL.Factory;
using Editor.DalSQLite.EditorDB;
using Editor.Domain;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Pro.Common;

namespace Editor.BLL.EditorDB
{
    public partial class BLinks
    {
        /// <summary>
        /// Replaces matches of the find string in the chosen columns of each selected link and
        /// returns an AdvEditResult whose Result is true only when every changed row was written
        /// and the run was not cancelled.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static AdvEditResult WordReplace(TaskCommand aComm, DBKey aKey, List<Int64> aSelectedUuid, WordReplaceEditModel aData)
        {
            AdvEditResult result;
            // The helper is created before the try block so that the finally clause can always
            // release its writer, even on the early cancel return.
            var _DBHelper = new DBHelper(aKey);
            // Every batch writes through _DBHelper.Conn inside this one transaction, so a single
            // Rollback undoes the writes of all batches together.
            _DBHelper.BeginTransaction();
            // Grid index changes are committed only when NeedBackup is set and the whole run
            // succeeds.
            var _GridAgent = new GridIndexFactory(aKey);//edit bg task Grid repeat
            // Collects the group ids of written rows; nothing is committed to it unless the
            // database commit succeeds first.
            var _TreeStatus = new TreeEditStatusFactory(aKey);
            result = new AdvEditResult();
            try
            {
                // A cancel before any work returns false without reading a row; the finally clause
                // still releases the writer.
                if (aComm.IsCancel)
                {
                    result.Result = false;
                    return result;
                }
                #region 处理数据中的链接

                var _UpdateColumns = new List<string>() { JW_Links.LastUpdateTime, JW_Links.Tag };//默认需要更新的字段
                // This single flag controls both whether the Repeat column is written and whether
                // group ids are gathered for RepeatValid.
                bool _NeedRepeat = NeedRepeat(aData.Coloums);
                if (_NeedRepeat || aData.NeedBackup)
                {
                    _UpdateColumns.Add(JW_Links.Repeat);
                }
                // For example, Coloums ["Text1","Url1"] with no repeat need and no backup gives
                // the list LastUpdateTime, Tag, Text1, Url1; the chosen columns are written even
                // when only one of them changed.
                _UpdateColumns.AddRange(aData.Coloums);

                // Used as a thread-safe set of group ids, because many batches add to it at the
                // same time.
                var _ParentDic = new ConcurrentDictionary<Int64, Int64>();
                // The regex is built once and shared by all batches; a Regex instance can be used
                // from several threads.
                Regex _Regex = ReplaceRegexOf(aData);

                // _UpdateTime serves two purposes: it is the timestamp written to rows and the
                // reference point for progress reports. Each report moves it forward, so rows
                // written after a report get a later LastUpdateTime than earlier rows in the same
                // run.
                var _UpdateTime = DateTime.Now;
                // The total counts requested ids, but the current count advances by the number of
                // rows GetIndexs returns. If some ids are missing, the last reported value can
                // stay below the total.
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                // A shared failure flag. A cancel or a failed write sets it to false, and batches
                // that start afterwards return at once without loading rows.
                bool _TaskResult = true;

                var TaskList = TaskSplitHelper<Int64>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount);
                // Parallel.ForEach returns only after all batches have finished, so the repeat
                // check and the commit decision below see the final flag and the full set of ids.
                Parallel.ForEach(TaskList, new System.Action<List<Int64>>((aItem) =>
                {
                    // Skips the whole batch once another batch has failed or seen a cancel.
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (aComm.IsCancel)
                    {
                        // A cancel seen here also marks the run as failed, so the later check
                        // rolls the transaction back.
                        _TaskResult = false;
                        return;
                    }

                    // Loads the link rows for this batch's ids on the shared connection, so they
                    // are read inside the open transaction.
                    List<Editor.Domain.EditorDB.MLinks> _List = GetIndexs(_DBHelper.Conn, aItem);
                    if (_List.Count > 0)
                    {
                        foreach (var _item in _List)
                        {
                            // The snapshot is taken before editing, so the new tag is derived from
                            // the tag the row had when it was loaded.
                            var _OldData = CopyOf(_item);

                            //字段处理
                            var Result = ReplaceInLinkFields(_item, _Regex, aData);
                            // A row with no matching text gets no new tag, no timestamp, no write,
                            // no tree-status entry and no group id.
                            if (!Result)
                            {
                                continue;
                            }

                            //更改验证位、更改人
                            _item.Tag = BGroup.EditedTag(_OldData.Tag);
                            // Every row in one run gets the same _UpdateTime until a progress
                            // report moves it forward.
                            _item.LastUpdateTime = _UpdateTime;

                            //更新数据
                            // One failed update marks the whole run for rollback and abandons the
                            // rest of this batch. The tree status is not told of that row.
                            if (UpdateByColumns(_DBHelper.Conn, _item, _UpdateColumns.ToArray()) < 1)
                            {
                                _TaskResult = false;
                                break;
                            }

                            // This line is reached only after a successful write, so group ids of
                            // unchanged rows are not recorded here.
                            _TreeStatus.Add(EDataType.Links, _item.GroupUUID);//不管有没有更新到结果都要更新索引来避免重复

                            if (_NeedRepeat)//需要重复验证才能加入验证列表
                            {
                                // TryAdd ignores a group id that is already present, so a group
                                // shared by many rows is checked once.
                                _ParentDic.TryAdd(_item.GroupUUID, _item.GroupUUID);
                            }
                        }
                    }
                    // Interlocked keeps the running count correct while batches finish at the same
                    // time.
                    Interlocked.Add(ref _TaskCurrentCount, _List.Count);
                    var _CTime = DateTime.Now;
                    // Reports progress at most about once per second of elapsed time, rather than
                    // once per batch.
                    if ((_CTime - _UpdateTime).TotalSeconds >= 1)
                    {
                        _UpdateTime = _CTime;
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                    }
                }));

                // When only NeedBackup is set, no group ids were gathered, so the inner condition
                // fails and RepeatValid does not run.
                if (_NeedRepeat || aData.NeedBackup)
                {
                    //提交前再做重复检查、因为扩展字段的更新操作不会更新ParentId
                    if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                    {
                        // RepeatValid runs on the same connection before the commit-or-rollback
                        // decision, so it sees this run's uncommitted edits.
                        RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                    }
                }

                // Cancel is checked again after all batches, so a cancel that arrives mid-run
                // rolls back even the batches that already finished.
                if (aComm.IsCancel || _TaskResult == false)
                {
                    _DBHelper.Rollback();
                    result.Result = false;
                    return result;
                }
                // The database commits first and the side stores second. If Commit throws, control
                // goes to the catch block, where the database is rolled back and neither side
                // store is committed.
                _DBHelper.Commit();
                if (aData.NeedBackup)
                {
                    _GridAgent.Commit();
                }
                _TreeStatus.Commit();
                result.Result = true;
                return result;
                #endregion

            }
            catch (Exception exp)
            {
                // Catches failures from loading, editing, writing, RepeatValid and commit.
                // Exceptions raised inside batches reach this block wrapped in an
                // AggregateException from Parallel.ForEach.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exp);
                result.Result = false;                
                return result;
            }
            finally
            {
                // Runs on every exit path, including the early cancel and the exception path.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// Replaces matches of aRegex in place on aSource, in each column named in aData.Coloums.
        /// Returns true if at least one field changed.
        /// </summary>
        /// <summary>
        /// 替换所用的正则：查找内容与大小写、整词选项
        /// </summary>
        private static Regex ReplaceRegexOf(WordReplaceEditModel aData)
        {
            // Builds the pattern used by ReplaceInLinkFields. FindString is always taken
            // literally, and ROpt controls only case sensitivity and whole-word matching. For
            // example, "a.b" with MatchWord becomes \ba\.b\b and ignores case.
            String TempFind = Regex.Escape(aData.FindString);
            // Matching ignores case unless the Case or Both option below turns it off.
            RegexOptions TempO = RegexOptions.IgnoreCase;
            // FindString is escaped in every mode, so characters such as "." or "(" match
            // themselves. Options start as IgnoreCase
            // and only Default and RegExp switch to case-sensitive. An unlisted value keeps
            // IgnoreCase and adds no word boundaries.
            switch (aData.ROpt)
            {
                // Case-sensitive matching, no word boundaries.
                case EWordReplaceOpt.Case:
                    TempO = RegexOptions.None;
                    break;
                // With \b on both sides, a find string that starts or ends with a non-word
                // character, such as "-x", needs a word character right next to it before it can
                // match.
                case EWordReplaceOpt.MatchWord:
                    TempFind = String.Format("\\b{0}\\b", TempFind);//真的整个单词时才替换
                    break;
                // Both case-sensitive matching and word boundaries.
                case EWordReplaceOpt.Both:
                    TempO = RegexOptions.None;
                    TempFind = String.Format("\\b{0}\\b", TempFind);//真的整个单词时才替换
                    break;
                // Sets the same case-insensitive option the method already started with.
                case EWordReplaceOpt.None:
                    TempO = RegexOptions.IgnoreCase;
                    break;
                default:
                    break;
            }
            // Constructing the regex here means a bad pattern would throw inside WordReplace's try
            // block, which logs it and returns false.
            return new Regex(TempFind, TempO);
        }

        /// <summary>
        /// Edits aSource in place, once for each name in aData.Coloums, and returns true if any
        /// field changed. Names other than Dece1–10, Text1–10 and Url1–10 are ignored.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool ReplaceInLinkFields(MLinks aSource, Regex aRegex, WordReplaceEditModel aData)
        {
            // Set to true by the first column that changes and never set back to false.
            bool Result = false;
            var TempPattern = aRegex.ToString();
            // The same replacement text is used for every column. WordEditHelper decides how it is
            // applied to each match.
            String _Replace = aData.ReplaceString;
            try
            {
                // Columns are processed in the order given. A name that appears twice is edited
                // twice, and the second pass sees the output of the first.
                foreach (var item in aData.Coloums)
                {
                    switch (item)
                    {
                        // The Dece columns read the value into a local first. The effect is the
                        // same as the Text and Url cases, which pass the property directly.
                        case "Dece1":
                            {//URL描述1
                                var ResultString = aSource.Dece1;
                                var Result1 = WordEditHelper.WordEditReplace(ResultString, _Replace, aRegex);
                                if (Result1.Result)
                                {
                                    aSource.Dece1 = Result1.NewValue;
                                    Result = true;
                                }
                                break;
                            }
                        case "Dece2":
                            {//URL描述2
                                var ResultString = aSource.Dece2;
                                var Result1 = WordEditHelper.WordEditReplace(ResultString, _Replace, aRegex);
                                if (Result1.Result)
                                {
                                    aSource.Dece2 = Result1.NewValue;
                                    Result = true;
                                }
                                break;
                            }
                        case "Dece3":
                            {//URL描述3
                                var ResultString = aSource.Dece3;
                                var Result1 = WordEditHelper.WordEditReplace(ResultString, _Replace, aRegex);
                                if (Result1.Result)
                                {
                                    aSource.Dece3 = Result1.NewValue;
                                    Result = true;
                                }
                                break;
                            }
                        case "Dece4":
                            {//URL描述4
                                var ResultString = aSource.Dece4;
                                var Result1 = WordEditHelper.WordEditReplace(ResultString, _Replace, aRegex);
                                if (Result1.Result)
                                {
                                    aSource.Dece4 = Result1.NewValue;
                                    Result = true;
                                }
                                break;
                            }
                        case "Dece5":
                            {//URL描述5
                                var ResultString = aSource.Dece5;
                                var Result1 = WordEditHelper.WordEditReplace(ResultString, _Replace, aRegex);
                                if (Result1.Result)
                                {
                                    aSource.Dece5 = Result1.NewValue;
                                    Result = true;
                                }
                                break;
                            }
                        case "Dece6":
                            {//URL描述6
                                var ResultString = aSource.Dece6;
                                var Result1 = WordEditHelper.WordEditReplace(ResultString, _Replace, aRegex);
                                if (Result1.Result)
                                {
                                    aSource.Dece6 = Result1.NewValue;
                                    Result = true;
                                }
                                break;
                            }
                        case "Dece7":
                            {//URL描述7
                                var ResultString = aSource.Dece7;
                                var Result1 = WordEditHelper.WordEditReplace(ResultString, _Replace, aRegex);
                                if (Result1.Result)
                                {
                                    aSource.Dece7 = Result1.NewValue;
                                    Result = true;
                                }
                                break;
                            }
                        case "Dece8":
                            {//URL描述8
                                var ResultString = aSource.Dece8;
                                var Result1 = WordEditHelper.WordEditReplace(ResultString, _Replace, aRegex);
                                if (Result1.Result)
                                {
                                    aSource.Dece8 = Result1.NewValue;
                                    Result = true;
                                }
                                break;
                            }
                        case "Dece9":
                            {//URL描述9
                                var ResultString = aSource.Dece9;
                                var Result1 = WordEditHelper.WordEditReplace(ResultString, _Replace, aRegex);
                                if (Result1.Result)
                                {
                                    aSource.Dece9 = Result1.NewValue;
                                    Result = true;
                                }
                                break;
                            }
                        case "Dece10":
                            {//URL描述10
                                var ResultString = aSource.Dece10;
                                var Result1 = WordEditHelper.WordEditReplace(ResultString, _Replace, aRegex);
                                if (Result1.Result)
                                {
                                    aSource.Dece10 = Result1.NewValue;
                                    Result = true;
                                }
                                break;
                            }
                        // The Text columns use the same replace call as the other columns, with no
                        // special handling.
                        case "Text1":
                            {//链接名称1
                                var Result1 = WordEditHelper.WordEditReplace(aSource.Text1, _Replace, aRegex);
                                if (Result1.Result)
                                {
                                    aSource.Text1 = Result1.NewValue;
                                    Result = true;
                                }
                                break;
                            }
                        case "Text2":
                            {//链接名称2
                                var Result1 = WordEditHelper.WordEditReplace(aSource.Text2, _Replace, aRegex);
                                if (Result1.Result)
                                {
                                    aSource.Text2 = Result1.NewValue;
                                    Result = true;
                                }
                                break;
                            }
                        case "Text3":
                            {//链接名称3
                                var Result1 = WordEditHelper.WordEditReplace(aSource.Text3, _Replace, aRegex);
                                if (Result1.Result)
                                {
                                    aSource.Text3 = Result1.NewValue;
                                    Result = true;
                                }
                                break;
                            }
                        case "Text4":
                            {//链接名称4
                                var Result1 = WordEditHelper.WordEditReplace(aSource.Text4, _Replace, aRegex);
                                if (Result1.Result)
                                {
                                    aSource.Text4 = Result1.NewValue;
                                    Result = true;
                                }
                                break;
                            }
                        case "Text5":
                            {//链接名称5
                                var Result1 = WordEditHelper.WordEditReplace(aSource.Text5, _Replace, aRegex);
                                if (Result1.Result)
                                {
                                    aSource.Text5 = Result1.NewValue;
                                    Result = true;
                                }
                                break;
                            }
                        case "Text6":
                            {//链接名称6
                                var Result1 = WordEditHelper.WordEditReplace(aSource.Text6, _Replace, aRegex);
                                if (Result1.Result)
                                {
                                    aSource.Text6 = Result1.NewValue;
                                    Result = true;
                                }
                                break;
                            }
                        case "Text7":
                            {//链接名称7
                                var Result1 = WordEditHelper.WordEditReplace(aSource.Text7, _Replace, aRegex);
                                if (Result1.Result)
                                {
                                    aSource.Text7 = Result1.NewValue;
                                    Result = true;
                                }
                                break;
                            }
                        case "Text8":
                            {//链接名称8
                                var Result1 = WordEditHelper.WordEditReplace(aSource.Text8, _Replace, aRegex);
                                if (Result1.Result)
                                {
                                    aSource.Text8 = Result1.NewValue;
                                    Result = true;
                                }
                                break;
                            }
                        case "Text9":
                            {//链接名称9
                                var Result1 = WordEditHelper.WordEditReplace(aSource.Text9, _Replace, aRegex);
                                if (Result1.Result)
                                {
                                    aSource.Text9 = Result1.NewValue;
                                    Result = true;
                                }
                                break;
                            }
                        case "Text10":
                            {//链接名称10
                                var Result1 = WordEditHelper.WordEditReplace(aSource.Text10, _Replace, aRegex);
                                if (Result1.Result)
                                {
                                    aSource.Text10 = Result1.NewValue;
                                    Result = true;
                                }
                                break;
                            }
                        // Url columns use the plain WordEditReplace here, unlike the insert and
                        // common edits, which use the Http variants for Url columns.
                        case "Url1":
                            {//URL地址1
                                var Result1 = WordEditHelper.WordEditReplace(aSource.Url1, _Replace, aRegex);
                                if (Result1.Result)
                                {
                                    aSource.Url1 = Result1.NewValue;
                                    Result = true;
                                }
                                break;
                            }
                        case "Url2":
                            {//URL地址2
                                var Result1 = WordEditHelper.WordEditReplace(aSource.Url2, _Replace, aRegex);
                                if (Result1.Result)
                                {
                                    aSource.Url2 = Result1.NewValue;
                                    Result = true;
                                }
                                break;
                            }
                        case "Url3":
                            {//URL地址3
                                var Result1 = WordEditHelper.WordEditReplace(aSource.Url3, _Replace, aRegex);
                                if (Result1.Result)
                                {
                                    aSource.Url3 = Result1.NewValue;
                                    Result = true;
                                }
                                break;
                            }
                        case "Url4":
                            {//URL地址4
                                var Result1 = WordEditHelper.WordEditReplace(aSource.Url4, _Replace, aRegex);
                                if (Result1.Result)
                                {
                                    aSource.Url4 = Result1.NewValue;
                                    Result = true;
                                }
                                break;
                            }
                        case "Url5":
                            {//URL地址5
                                var Result1 = WordEditHelper.WordEditReplace(aSource.Url5, _Replace, aRegex);
                                if (Result1.Result)
                                {
                                    aSource.Url5 = Result1.NewValue;
                                    Result = true;
                                }
                                break;
                            }
                        case "Url6":
                            {//URL地址6
                                var Result1 = WordEditHelper.WordEditReplace(aSource.Url6, _Replace, aRegex);
                                if (Result1.Result)
                                {
                                    aSource.Url6 = Result1.NewValue;
                                    Result = true;
                                }
                                break;
                            }
                        case "Url7":
                            {//URL地址7
                                var Result1 = WordEditHelper.WordEditReplace(aSource.Url7, _Replace, aRegex);
                                if (Result1.Result)
                                {
                                    aSource.Url7 = Result1.NewValue;
                                    Result = true;
                                }
                                break;
                            }
                        case "Url8":
                            {//URL地址8
                                var Result1 = WordEditHelper.WordEditReplace(aSource.Url8, _Replace, aRegex);
                                if (Result1.Result)
                                {
                                    aSource.Url8 = Result1.NewValue;
                                    Result = true;
                                }
                                break;
                            }
                        case "Url9":
                            {//URL地址9
                                var Result1 = WordEditHelper.WordEditReplace(aSource.Url9, _Replace, aRegex);
                                if (Result1.Result)
                                {
                                    aSource.Url9 = Result1.NewValue;
                                    Result = true;
                                }
                                break;
                            }
                        case "Url10":
                            {//URL地址10
                                var Result1 = WordEditHelper.WordEditReplace(aSource.Url10, _Replace, aRegex);
                                if (Result1.Result)
                                {
                                    aSource.Url10 = Result1.NewValue;
                                    Result = true;
                                }
                                break;
                            }
                        // An unknown column name changes nothing and does not affect the result.
                        default:
                            break;
                    }
                }
            }
            catch (Exception exp)
            {
                // Fields changed before the exception keep their new values on aSource, and the
                // method still returns true if any of them changed. The caller can therefore write
                // a partly edited row.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exp);
            }
            // False when no column changed, so WordReplace skips the row completely.
            return Result;
        }

        /// <summary>
        /// Inserts text into the chosen columns of each selected link. It follows the same
        /// transaction, batching, cancel, rollback and commit rules as WordReplace, but edits each
        /// row through the two-argument WordInsert.
        /// </summary>
        /// <summary>
        /// 在一行所选的各列插入文字（地址列保留协议头），有改动时为 true
        /// </summary>
        private static bool WordInsert(MLinks aSource, WordInsertEditModel aData)
        {
            // EditColumns routes Url columns to WordEditInsertHttp and all other columns to
            // WordEditInsert. Both receive InsertString and Post, and null or empty values are not
            // skipped.
            return EditColumns(aSource, aData.Coloums, false, (aValue, aIsUrl) => aIsUrl ? WordEditHelper.WordEditInsertHttp(aValue, aData.InsertString, aData.Post) : WordEditHelper.WordEditInsert(aValue, aData.InsertString, aData.Post));
        }

        /// <summary>
        /// 一行所选的各文字列逐列编辑（地址列 aIsUrl 为 true；aSkipNull 时空值不动），有改动时为 true
        /// </summary>
        private static bool EditColumns(MLinks aSource, List<string> aColumns, bool aSkipNull, Func<string, bool, WordEditResult> aEdit)
        {
            // Shared engine for the per-row edits. It finds each column by property name with
            // reflection and applies aEdit only to string properties.
            bool _Changed = false;
            foreach (string _Column in aColumns)
            {
                // The lookup is by exact, case-sensitive name. A column name with no matching
                // public property returns null and is skipped.
                System.Reflection.PropertyInfo _Property = typeof(MLinks).GetProperty(_Column);
                // Non-string properties are skipped, so a numeric or date column in the list is
                // never passed to aEdit.
                if (_Property == null || _Property.PropertyType != typeof(string))
                    continue;
                string _Value = (string)_Property.GetValue(aSource);
                // With aSkipNull, null and empty values are left unchanged; without it, they are
                // passed to aEdit as they are.
                if (aSkipNull && string.IsNullOrEmpty(_Value))
                    continue;
                // The second argument is true only for names beginning with "Url". For example,
                // "Url3" gives true and "Text3" gives false.
                WordEditResult _Result = aEdit(_Value, _Column.StartsWith("Url"));
                if (_Result.Result)
                {
                    // The property is written back only when aEdit reports a change, so unchanged
                    // columns are never rewritten.
                    _Property.SetValue(aSource, _Result.NewValue);
                    _Changed = true;
                }
            }
            // True when at least one column changed.
            return _Changed;
        }

        /// <summary>
        /// 从一行所选的各列删去要删除的内容，有改动时为 true
        /// </summary>
        private static bool URLreplace(MLinks aSource, WordDeleteEditModel aData)
        {
            // The search text is escaped so it matches literally and case-sensitively with no word
            // boundaries. A null value becomes an empty pattern so the regex can still be built.
            Regex _Regex = new Regex(Regex.Escape(aData.SearchValue ?? ""));
            // An empty or null SearchValue returns false before EditColumns runs, so no column is
            // touched. Otherwise every match is replaced with "", and Url columns are treated the
            // same as the others.
            return !string.IsNullOrEmpty(aData.SearchValue) && EditColumns(aSource, aData.Coloums, false, (aValue, aIsUrl) => WordEditHelper.WordEditReplace(aValue, "", _Regex));
        }

        /// <summary>
        /// 一行所选的各列套用通用文字（地址列保留协议头），有改动时为 true
        /// </summary>
        private static bool NeesUpdateInCondition(MLinks aSource, WordCommonEditModel aData)
        {
            // Passes IsSkipNull through, so empty columns can be left alone. Url columns go to
            // WordEditCommonHttp and all other columns to WordEditCommon, both with CommonString.
            return EditColumns(aSource, aData.Coloums, aData.IsSkipNull, (aValue, aIsUrl) => aIsUrl ? WordEditHelper.WordEditCommonHttp(aValue, aData.CommonString) : WordEditHelper.WordEditCommon(aValue, aData.CommonString));
        }

        /// <summary>
        /// Inserts text into the chosen columns of each selected link, with the same transaction,
        /// batching, cancel, rollback and commit steps as WordReplace. The differences are the
        /// per-row edit and how group ids are gathered.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static AdvEditResult WordInsert(TaskCommand aComm, DBKey aKey, List<Int64> aSelectedUuid, WordInsertEditModel aData)
        {
            AdvEditResult result;
            var _DBHelper = new DBHelper(aKey);
            // All batch writes share this transaction, so the rollback below undoes all of them
            // together.
            _DBHelper.BeginTransaction();
            var _GridAgent = new GridIndexFactory(aKey);//edit bg task Grid repeat
            var _TreeStatus = new TreeEditStatusFactory(aKey);
            result = new AdvEditResult();
            try
            {
                if (aComm.IsCancel)
                {
                    result.Result = false;
                    return result;
                }
                #region 处理数据中的链接

                var _UpdateColumns = new List<string>() { JW_Links.LastUpdateTime, JW_Links.Tag };//默认需要更新的字段
                // As in WordReplace, this flag controls both the Repeat column and the gathering
                // of group ids.
                bool _NeedRepeat = NeedRepeat(aData.Coloums);
                if (_NeedRepeat || aData.NeedBackup)
                {
                    _UpdateColumns.Add(JW_Links.Repeat);
                }
                _UpdateColumns.AddRange(aData.Coloums);
                
                // A thread-safe set of group ids that batches fill in parallel.
                var _ParentDic = new ConcurrentDictionary<Int64, Int64>();

                var _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                // Insert builds no regex; the per-row helper receives aData directly.
                var TaskList = TaskSplitHelper<Int64>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount);
                Parallel.ForEach(TaskList, new System.Action<List<Int64>>((aItem) =>
                {
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (aComm.IsCancel)
                    {
                        _TaskResult = false;
                        return;
                    }
                    List<Editor.Domain.EditorDB.MLinks> _List = GetIndexs(_DBHelper.Conn, aItem);
                    if (_List.Count > 0)
                    {
                        foreach (var _item in _List)
                        {
                            var _OldData = CopyOf(_item);

                            //字段处理
                            var Result = WordInsert(_item, aData);
                            // Rows where no column changed are not written and get no new tag or
                            // timestamp.
                            if (!Result)
                            {
                                continue;
                            }

                            //更改验证位、更改人
                            _item.Tag = BGroup.EditedTag(_OldData.Tag);
                            _item.LastUpdateTime = _UpdateTime;

                            //更新数据
                            if (UpdateByColumns(_DBHelper.Conn, _item, _UpdateColumns.ToArray()) < 1)
                            {
                                // Marks the whole run for rollback and abandons the rest of this
                                // batch.
                                _TaskResult = false;
                                break;
                            }

                            // Reached only after a successful write, so only written rows add
                            // their group to the tree status.
                            _TreeStatus.Add(EDataType.Links, _item.GroupUUID);//不管有没有更新到结果都要更新索引来避免重复
                        }

                        if (_NeedRepeat)//需要重复验证才能加入验证列表
                        {
                            // Unlike WordReplace, this adds the distinct group ids of every row
                            // loaded in the batch, including unchanged rows and rows after a
                            // failed write. For example, rows in groups 5, 5 and 7 add 5 and 7.
                            var _ParentIdList = _List.Select(v => v.GroupUUID).Distinct().ToList();//新的父ID
                            foreach (var _item in _ParentIdList)
                            {
                                _ParentDic.TryAdd(_item, _item);
                            }
                        }
                    }
                    // Counts rows loaded, not ids requested, just as in WordReplace.
                    Interlocked.Add(ref _TaskCurrentCount, _List.Count);
                    var _CTime = DateTime.Now;
                    if ((_CTime - _UpdateTime).TotalSeconds >= 1)
                    {
                        _UpdateTime = _CTime;
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                    }
                }));

                // When only NeedBackup is set, no group ids were gathered, so RepeatValid is
                // skipped.
                if (_NeedRepeat || aData.NeedBackup)
                {
                    //提交前再做重复检查、因为扩展字段的更新操作不会更新ParentId
                    if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                    {
                        RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                    }
                }

                // A late cancel or any failed write rolls back every batch's changes.
                if (aComm.IsCancel || _TaskResult == false)
                {
                    _DBHelper.Rollback();
                    result.Result = false;
                    return result;
                }
                // The database commits before the grid and tree-status stores, so those stores are
                // committed only if the database commit succeeds.
                _DBHelper.Commit();
                if (aData.NeedBackup)
                {
                    _GridAgent.Commit();
                }
                _TreeStatus.Commit();
                result.Result = true;
                return result;
                #endregion

            }
            catch (Exception exp)
            {
                // Catches batch exceptions, wrapped by Parallel.ForEach, as well as commit
                // failures, and rolls back the database.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exp);
                result.Result = false;
                return result;
            }
            finally
            {
                // Releases the writer on every exit path, including the early cancel.
                _DBHelper.ReleaseWriter();
            }
        }
    }
}
