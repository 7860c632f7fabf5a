/*
 * Applies bulk text edits to the Url1–Url10 and Text1–Text10 fields of MMobileShortSublinks
 * records. URLEditFun edits the URL fields of one in-memory record through URLEditHelper.
 * WordReplace loads the selected records by UUID in parallel batches, runs ApplyWordReplace on
 * each, and writes the chosen columns back inside one database transaction. Column choices arrive
 * as names that are compared with StringTable entries, so a name matching no entry is ignored.
 * WordReplace commits the transaction and the grid and tree status factories only when nothing was
 * cancelled; otherwise it rolls back, and its finally block releases the writer.
 */
using System;
using System.Collections.Generic;
using Editor.Domain.EditorDB;
using System.Collections.Concurrent;
using Editor.DalInterface.EditorDB;
using Pro.Common;
using Editor.BLL.Factory;
using System.Data;
using Editor.Domain.Common;
using Editor.Domain.Config;
using CsvHelper;
using CsvHelper.Configuration;
using Editor.Domain.CommEnum;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Editor.BLL.EditorDB
{
    public partial class BMobileShortSublinks
    {

        /// <summary>
        /// Edits the ten URL fields of aSource in place, following the entries of aModel.Coloums,
        /// and returns true once any field takes a new value. On an exception the error is logged
        /// and fields changed so far keep their new values. NoInlining stops the JIT from inlining
        /// the method.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool URLEditFun(MMobileShortSublinks aSource, URLEditModel aModel)
        {
            // Stays false unless some URLEditHttp call reports a change, so an empty Coloums list
            // returns false.
            bool _Result = false;
            try
            {
                // Columns are handled in list order. A name listed twice is edited twice, the
                // second time starting from the first result. A name matching none of the ten
                // entries does nothing.
                foreach (string _Col in aModel.Coloums)
                {
                    // Each branch compares the column name with one StringTable entry and maps it
                    // to a single Url field. ApplyWordReplace uses the same ten entries to select
                    // Url1 through Url10.
                    if (_Col == StringTable.StringTable.GetString(29016))
                    {
                        // With IsSkipNull set, a null or empty URL is left untouched and never
                        // reaches the helper; with it cleared, empty values are passed in too.
                        if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url1))
                        {
                            continue;
                        }
                        // The helper receives the whole model, so it decides what kind of edit is
                        // made. Only a true Result lets NewValue overwrite the field.
                        URLEditResult _EResult_299 = URLEditHelper.URLEditHttp(aSource.Url1, aModel);
                        if (_EResult_299.Result)
                        {
                            aSource.Url1 = _EResult_299.NewValue;
                            _Result = true;
                        }
                    }
                    else if (_Col == StringTable.StringTable.GetString(29072))
                    {
                        // Same steps as the Url1 branch, applied to Url2: skip-empty check, helper
                        // call, write back on success.
                        if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url2))
                        {
                            continue;
                        }
                        URLEditResult _EResult_300 = URLEditHelper.URLEditHttp(aSource.Url2, aModel);
                        if (_EResult_300.Result)
                        {
                            aSource.Url2 = _EResult_300.NewValue;
                            _Result = true;
                        }
                    }
                    else if (_Col == StringTable.StringTable.GetString(29128))
                    {
                        if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url3))
                        {
                            continue;
                        }
                        URLEditResult _EResult_301 = URLEditHelper.URLEditHttp(aSource.Url3, aModel);
                        if (_EResult_301.Result)
                        {
                            aSource.Url3 = _EResult_301.NewValue;
                            _Result = true;
                        }
                    }
                    else if (_Col == StringTable.StringTable.GetString(29184))
                    {
                        if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url4))
                        {
                            continue;
                        }
                        URLEditResult _EResult_302 = URLEditHelper.URLEditHttp(aSource.Url4, aModel);
                        if (_EResult_302.Result)
                        {
                            aSource.Url4 = _EResult_302.NewValue;
                            _Result = true;
                        }
                    }
                    else if (_Col == StringTable.StringTable.GetString(30256))
                    {
                        if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url5))
                        {
                            continue;
                        }
                        URLEditResult _EResult_303 = URLEditHelper.URLEditHttp(aSource.Url5, aModel);
                        if (_EResult_303.Result)
                        {
                            aSource.Url5 = _EResult_303.NewValue;
                            _Result = true;
                        }
                    }
                    else if (_Col == StringTable.StringTable.GetString(30296))
                    {
                        if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url6))
                        {
                            continue;
                        }
                        URLEditResult _EResult_304 = URLEditHelper.URLEditHttp(aSource.Url6, aModel);
                        if (_EResult_304.Result)
                        {
                            aSource.Url6 = _EResult_304.NewValue;
                            _Result = true;
                        }
                    }
                    else if (_Col == StringTable.StringTable.GetString(30336))
                    {
                        if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url7))
                        {
                            continue;
                        }
                        URLEditResult _EResult_305 = URLEditHelper.URLEditHttp(aSource.Url7, aModel);
                        if (_EResult_305.Result)
                        {
                            aSource.Url7 = _EResult_305.NewValue;
                            _Result = true;
                        }
                    }
                    else if (_Col == StringTable.StringTable.GetString(30376))
                    {
                        if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url8))
                        {
                            continue;
                        }
                        URLEditResult _EResult_306 = URLEditHelper.URLEditHttp(aSource.Url8, aModel);
                        if (_EResult_306.Result)
                        {
                            aSource.Url8 = _EResult_306.NewValue;
                            _Result = true;
                        }
                    }
                    else if (_Col == StringTable.StringTable.GetString(30416))
                    {
                        if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url9))
                        {
                            continue;
                        }
                        URLEditResult _EResult_307 = URLEditHelper.URLEditHttp(aSource.Url9, aModel);
                        if (_EResult_307.Result)
                        {
                            aSource.Url9 = _EResult_307.NewValue;
                            _Result = true;
                        }
                    }
                    else if (_Col == StringTable.StringTable.GetString(30460))
                    {
                        // Url10 is the last URL field. A column name reaching past this branch
                        // matches nothing and leaves the record unchanged.
                        if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url10))
                        {
                            continue;
                        }
                        URLEditResult _EResult_308 = URLEditHelper.URLEditHttp(aSource.Url10, aModel);
                        if (_EResult_308.Result)
                        {
                            aSource.Url10 = _EResult_308.NewValue;
                            _Result = true;
                        }
                    }
                }
       
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so a failure partway through the loop
                // returns the current flag.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return _Result;
        }

        /// <summary>
        /// Runs a find-and-replace over the chosen columns of every record whose UUID is in
        /// aSelectedUuid and saves the results in one transaction. aComm.IsCancel is checked before
        /// any work, for each record during the parallel pass, and again before commit. A
        /// cancellation or an exception rolls back and returns Result false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static AdvEditResult WordReplace(TaskCommand aComm,DBKey aKey,List<long> aSelectedUuid, WordReplaceEditModel aData)
        {
            // The transaction is opened before the try block, so any later step can roll it back.
            // Every parallel batch shares the same connection.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            // _GridAgent is used here only through its Commit call, which runs only when
            // NeedBackup is set. Edits recorded in _TreeStatus take effect only when it is
            // committed after the database commit.
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            AdvEditResult _EditResult = new AdvEditResult();
            try
            {
                // An already cancelled command returns before any rows are read, so nothing has
                // been written yet.
                if (aComm.IsCancel)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }
                // These three columns are always part of the update statement, placed ahead of the
                // user's chosen columns.
                List<string> _UpdateColumns = new List<string>
                {
                    StringTable.StringTable.GetString(19150),
                    StringTable.StringTable.GetString(19160),
                    StringTable.StringTable.GetString(27668)
                };

                // NeedRepeat inspects the chosen columns. When it or NeedBackup is true, one more
                // column is written and UpdateRepeat refreshes each record before saving.
                bool _NeedRepeat = NeedRepeat(aData.Coloums);
                if (_NeedRepeat||aData.NeedBackup)
                {
                    _UpdateColumns.Add(StringTable.StringTable.GetString(102716));
                }

                // The chosen names are appended as given. The same list builds each UPDATE command
                // and binds its parameters, so both calls see the same names in the same order.
                _UpdateColumns.AddRange(aData.Coloums);
                // Shared by all parallel batches, hence concurrent. It serves as a set of
                // GroupUUID values whose repeat state is checked after the pass; key and value are
                // equal.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                Regex _Regex = null;
                // For example, with ROpt None and FindString "Abc", the pattern is Abc with
                // IgnoreCase, so "aBC" in a chosen field is replaced. With Case it is not.
                string _Find = Regex.Escape(aData.FindString);
                // IgnoreCase is the starting value, so an ROpt outside the four cases keeps
                // case-insensitive matching with no word wrapping.
                RegexOptions _Options = RegexOptions.IgnoreCase;
                // Matching ignores case unless the option asks for case sensitivity. The
                // whole-word options wrap the find text between two table strings. FindString is
                // escaped, so any metacharacters in it match themselves.
                switch (aData.ROpt)
                {
                    case EWordReplaceOpt.Case:
                        _Options = RegexOptions.None;
                        break;
                    case EWordReplaceOpt.MatchWord:
                        // The two table strings are added after escaping, so they act as regex
                        // syntax around the literal find text.
                        _Find = StringTable.StringTable.GetString(818) + _Find + StringTable.StringTable.GetString(103344);
                        break;
                    case EWordReplaceOpt.Both:
                        _Options = RegexOptions.None;
                        _Find = StringTable.StringTable.GetString(818) + _Find + StringTable.StringTable.GetString(103344);
                        break;
                    case EWordReplaceOpt.None:
                        _Options = RegexOptions.IgnoreCase;
                        break;
                }
                // Built once and reused for every record in every batch.
                _Regex = new Regex(_Find, _Options);
                DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                // The selected UUIDs are split into groups according to EditorConfig.TaskCount,
                // and each group runs in one parallel body. The body loads its records with one
                // query, edits them all, then writes them back one UPDATE at a time.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), m => 
                {
                    {
                        // The where clause matches UUIDs contained in this group. Reads go through
                        // the shared _DBHelper.Conn, so every batch works inside the one open
                        // transaction.
                        List<MMobileShortSublinks> _Sources = GetList(_DBHelper.Conn, new List<Editor.Domain.SQL.Model.SqlWhere>() { MobileShortSublinksDal.GetWhereContain(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, JW_MobileShortSublinks.UUID, m) }, null, null);
                        List<MMobileShortSublinks> _Result = new List<MMobileShortSublinks>();
                        foreach (MMobileShortSublinks _S in _Sources)
                        {
                            // A cancel during the pass stops only the current batch, before any of
                            // its updates are written. Setting _TaskResult to false then forces
                            // the rollback after all batches finish.
                            if (aComm.IsCancel)
                            {
                                _TaskResult = false;
                                return;
                            }
                            MMobileShortSublinks _Item = _S;
                            // The record is edited in memory. The return value is not checked, so
                            // every loaded record goes on the update list whether or not a field
                            // changed.
                            ApplyWordReplace(_Item, _Regex, aData);

                            // The repeat refresh runs after the replacement, so it sees the new
                            // field values.
                            if (_NeedRepeat || aData.NeedBackup)
                            {
                                UpdateRepeat(_Item);
                                // Keying by GroupUUID merges records of the same group into one
                                // entry, so RepeatValid receives each group once.
                                _ParentDic[_Item.GroupUUID] = _Item.GroupUUID;
                            }

                            _Result.Add(_Item);
                            _TaskCurrentCount++;
                        }
                        // Updates start only after the whole batch has been edited, so a batch
                        // cancelled in the loop above writes nothing.
                        foreach (MMobileShortSublinks _Item in _Result)
                        {
                            // Each update targets one row by UUID and sets exactly the columns in
                            // _UpdateColumns, taking values from the edited record.
                            System.Data.Common.DbCommand _Update = MobileShortSublinksDal.GetUpdateCommand(_DBHelper.Conn, _Item.UUID, _UpdateColumns.ToArray());
                            MobileShortSublinksDal.SetParameter(_Update, _Item, _UpdateColumns.ToArray());
                            MobileShortSublinksDal.ExecuteNonQuery(_Update);
                            // Marks the record's group as edited. These marks take effect only
                            // when _TreeStatus.Commit runs.
                            _TreeStatus.Add(EDataType.MobileShortSublinks, _Item.GroupUUID);
                        }
                    }

                });

                // The repeat check runs after every batch has finished, so it sees all rows
                // updated in the transaction.
                if (_NeedRepeat||aData.NeedBackup)
                {
                    // An IgnoreRepeatCheck setting other than 0 skips the check. An empty group
                    // set skips it too, for example when aSelectedUuid is empty.
                    if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                    {
                        RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                    }
                }

                // Either the command flag or a batch that stopped early leads to rollback, so a
                // partial replace is never committed.
                if (aComm.IsCancel||!_TaskResult)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }
                // The database commit happens first; the grid and tree factories are committed
                // only after it succeeds.
                _DBHelper.Commit();
                if (aData.NeedBackup)
                {
                    _GridAgent.Commit();
                }
                _TreeStatus.Commit();
                _EditResult.Result = true;
                return _EditResult;
            }
            catch (Exception ex)
            {
                // Any exception rolls back every batch's updates. This includes one thrown inside
                // a parallel batch, which Parallel.ForEach surfaces as an AggregateException.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                // Runs on every exit from the try block, including the cancel and error returns.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// Applies the prebuilt regex and ReplaceString to each field named in aModel.Coloums and
        /// writes changed values back into source. The ten Url fields go through
        /// WordEditReplaceHttp and the ten Text fields through WordEditReplace, selected by
        /// StringTable comparisons like those in URLEditFun. Returns true if any field changed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool ApplyWordReplace(MMobileShortSublinks source, Regex aToggleRegex,WordReplaceEditModel aModel)
        {
            bool _Result = false;
            string _MatchValue = aToggleRegex.ToString();
            string _Replace = aModel.ReplaceString;
            try
            {
                // Unknown names are skipped. A repeated name runs the replacement again on the
                // already replaced value.
                foreach (string _Col in aModel.Coloums)
                {
                    if (_Col == StringTable.StringTable.GetString(29016))
                    {
                        // Only a true Result writes NewValue back, so a field with no match keeps
                        // its original value.
                        WordEditResult _UrlR0_0 = WordEditHelper.WordEditReplaceHttp(source.Url1, _Replace, aToggleRegex);
                        if (_UrlR0_0.Result)
                        {
                            source.Url1 = _UrlR0_0.NewValue;
                            _Result = true;
                        }
                    }
                    else if (_Col == StringTable.StringTable.GetString(29072))
                    {
                        WordEditResult _UrlR0_1 = WordEditHelper.WordEditReplaceHttp(source.Url2, _Replace, aToggleRegex);
                        if (_UrlR0_1.Result)
                        {
                            source.Url2 = _UrlR0_1.NewValue;
                            _Result = true;
                        }
                    }
                    else if (_Col == StringTable.StringTable.GetString(29128))
                    {
                        WordEditResult _UrlR0_2 = WordEditHelper.WordEditReplaceHttp(source.Url3, _Replace, aToggleRegex);
                        if (_UrlR0_2.Result)
                        {
                            source.Url3 = _UrlR0_2.NewValue;
                            _Result = true;
                        }
                    }
                    else if (_Col == StringTable.StringTable.GetString(29184))
                    {
                        WordEditResult _UrlR0_3 = WordEditHelper.WordEditReplaceHttp(source.Url4, _Replace, aToggleRegex);
                        if (_UrlR0_3.Result)
                        {
                            source.Url4 = _UrlR0_3.NewValue;
                            _Result = true;
                        }
                    }
                    else if (_Col == StringTable.StringTable.GetString(30256))
                    {
                        WordEditResult _UrlR0_4 = WordEditHelper.WordEditReplaceHttp(source.Url5, _Replace, aToggleRegex);
                        if (_UrlR0_4.Result)
                        {
                            source.Url5 = _UrlR0_4.NewValue;
                            _Result = true;
                        }
                    }
                    else if (_Col == StringTable.StringTable.GetString(30296))
                    {
                        WordEditResult _UrlR0_5 = WordEditHelper.WordEditReplaceHttp(source.Url6, _Replace, aToggleRegex);
                        if (_UrlR0_5.Result)
                        {
                            source.Url6 = _UrlR0_5.NewValue;
                            _Result = true;
                        }
                    }
                    else if (_Col == StringTable.StringTable.GetString(30336))
                    {
                        WordEditResult _UrlR0_6 = WordEditHelper.WordEditReplaceHttp(source.Url7, _Replace, aToggleRegex);
                        if (_UrlR0_6.Result)
                        {
                            source.Url7 = _UrlR0_6.NewValue;
                            _Result = true;
                        }
                    }
                    else if (_Col == StringTable.StringTable.GetString(30376))
                    {
                        WordEditResult _UrlR0_7 = WordEditHelper.WordEditReplaceHttp(source.Url8, _Replace, aToggleRegex);
                        if (_UrlR0_7.Result)
                        {
                            source.Url8 = _UrlR0_7.NewValue;
                            _Result = true;
                        }
                    }
                    else if (_Col == StringTable.StringTable.GetString(30416))
                    {
                        WordEditResult _UrlR0_8 = WordEditHelper.WordEditReplaceHttp(source.Url9, _Replace, aToggleRegex);
                        if (_UrlR0_8.Result)
                        {
                            source.Url9 = _UrlR0_8.NewValue;
                            _Result = true;
                        }
                    }
                    else if (_Col == StringTable.StringTable.GetString(30460))
                    {
                        WordEditResult _UrlR0_9 = WordEditHelper.WordEditReplaceHttp(source.Url10, _Replace, aToggleRegex);
                        if (_UrlR0_9.Result)
                        {
                            source.Url10 = _UrlR0_9.NewValue;
                            _Result = true;
                        }
                    }
                    else if (_Col == StringTable.StringTable.GetString(30130))
                    {
                        // The Text fields use the plain WordEditReplace helper, not the Http
                        // variant used for the Url fields.
                        WordEditResult _Text1R0_0 = WordEditHelper.WordEditReplace(source.Text1, _Replace, aToggleRegex);
                        if (_Text1R0_0.Result)
                        {
                            source.Text1 = _Text1R0_0.NewValue;
                            _Result = true;
                        }
                    }
                    else if (_Col == StringTable.StringTable.GetString(30158))
                    {
                        WordEditResult _Text2R0_1 = WordEditHelper.WordEditReplace(source.Text2, _Replace, aToggleRegex);
                        if (_Text2R0_1.Result)
                        {
                            source.Text2 = _Text2R0_1.NewValue;
                            _Result = true;
                        }
                    }
                    else if (_Col == StringTable.StringTable.GetString(30186))
                    {
                        WordEditResult _Text3R0_2 = WordEditHelper.WordEditReplace(source.Text3, _Replace, aToggleRegex);
                        if (_Text3R0_2.Result)
                        {
                            source.Text3 = _Text3R0_2.NewValue;
                            _Result = true;
                        }
                    }
                    else if (_Col == StringTable.StringTable.GetString(30214))
                    {
                        WordEditResult _Text4R0_3 = WordEditHelper.WordEditReplace(source.Text4, _Replace, aToggleRegex);
                        if (_Text4R0_3.Result)
                        {
                            source.Text4 = _Text4R0_3.NewValue;
                            _Result = true;
                        }
                    }
                    else if (_Col == StringTable.StringTable.GetString(30242))
                    {
                        WordEditResult _Text5R0_4 = WordEditHelper.WordEditReplace(source.Text5, _Replace, aToggleRegex);
                        if (_Text5R0_4.Result)
                        {
                            source.Text5 = _Text5R0_4.NewValue;
                            _Result = true;
                        }
                    }
                    else if (_Col == StringTable.StringTable.GetString(30282))
                    {
                        WordEditResult _Text6R0_5 = WordEditHelper.WordEditReplace(source.Text6, _Replace, aToggleRegex);
                        if (_Text6R0_5.Result)
                        {
                            source.Text6 = _Text6R0_5.NewValue;
                            _Result = true;
                        }
                    }
                    else if (_Col == StringTable.StringTable.GetString(30322))
                    {
                        WordEditResult _Text7R0_6 = WordEditHelper.WordEditReplace(source.Text7, _Replace, aToggleRegex);
                        if (_Text7R0_6.Result)
                        {
                            source.Text7 = _Text7R0_6.NewValue;
                            _Result = true;
                        }
                    }
                    else if (_Col == StringTable.StringTable.GetString(30362))
                    {
                        WordEditResult _Text8R0_7 = WordEditHelper.WordEditReplace(source.Text8, _Replace, aToggleRegex);
                        if (_Text8R0_7.Result)
                        {
                            source.Text8 = _Text8R0_7.NewValue;
                            _Result = true;
                        }
                    }
                    else if (_Col == StringTable.StringTable.GetString(30402))
                    {
                        WordEditResult _Text9R0_8 = WordEditHelper.WordEditReplace(source.Text9, _Replace, aToggleRegex);
                        if (_Text9R0_8.Result)
                        {
                            source.Text9 = _Text9R0_8.NewValue;
                            _Result = true;
                        }
                    }
                    else if (_Col == StringTable.StringTable.GetString(30444))
                    {
                        WordEditResult _Text10R0_9 = WordEditHelper.WordEditReplace(source.Text10, _Replace, aToggleRegex);
                        if (_Text10R0_9.Result)
                        {
                            source.Text10 = _Text10R0_9.NewValue;
                            _Result = true;
                        }
                    }
                } 
             
            }
            catch (Exception ex)
            {
                // Logged and swallowed, so WordReplace goes on and still saves the record with
                // whatever fields were edited before the failure.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            // WordReplace does not read this value.
            return _Result;
        }

    }
}
