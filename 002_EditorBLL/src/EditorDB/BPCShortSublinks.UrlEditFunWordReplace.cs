/*
 * Applies find-and-replace edits to the text and URL columns of short sublink rows, either on one
 * row object or across a whole selection in the database. URLEditFun and ApplyWordReplace both
 * walk the chosen column names, pass each matching field to a helper, write the new value back
 * only when the helper reports a change, and return whether any field changed. WordReplace builds
 * one Regex from the options, then loads each selected row on parallel chunks that share a single
 * transaction and runs ApplyWordReplace on it. Each edited row is either inserted again as a
 * backup copy or updated in place, and the groups touched are gathered for a final repeat
 * validation. After that the transaction is committed together with the tree status, and with the
 * grid index when backups were made, or the whole run is rolled back.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Windows;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;
using Editor.DalInterface.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain;
using Editor.Domain.Config;
using System.Data.Common;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 业务实现：MPCShortSublinks
    	/// </summary>
    public partial class BPCShortSublinks  
    {
	        /// <summary>
        /// URL单项替换回调方法，在多线程中关键数据域数据修改切勿用全局变量、使用临时变量做数据和变更检测！！
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static bool URLEditFun(MPCShortSublinks aSource, URLEditModel aModel)
		{
            // _Result starts false and only ever turns true, so it reports whether at least one
            // chosen URL column was rewritten. The fields of aSource are changed in place, so the
            // caller sees the new values through the same object.
            bool _Result = false;
            try
            {
				// Column names are matched exactly and case-sensitively by the switch, and a name
				// other than Url1 to Url10 is ignored. Columns are edited in list order, and a
				// name listed twice is edited twice, the second time on the already changed value.
				foreach (string _colum in aModel.Coloums)
				{
					switch (_colum)
					{
						case "Url1":
						{
							// This continue leaves the switch and moves the foreach on to the next
							// column, so with IsSkipNull set a null or empty Url1 never reaches
							// the helper. Without IsSkipNull, null and empty values are still
							// passed to URLEditHttp.
							if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url1)) continue;
								URLEditResult _Temp = URLEditHelper.URLEditHttp(aSource.Url1, aModel);
							// When the helper reports no change, the field keeps its old value and
							// _Result is left as it was; only a true Result copies NewValue back.
							// The cases for Url2 to Url10 below repeat these three steps for their
							// own field.
							if (!_Temp.Result) continue;
								aSource.Url1 = _Temp.NewValue;
								_Result = true;
						}
						break;
						case "Url2":
						{
							if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url2)) continue;
								URLEditResult _Temp = URLEditHelper.URLEditHttp(aSource.Url2, aModel);
							if (!_Temp.Result) continue;
								aSource.Url2 = _Temp.NewValue;
								_Result = true;
						}
						break;
						case "Url3":
						{
							if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url3)) continue;
								URLEditResult _Temp = URLEditHelper.URLEditHttp(aSource.Url3, aModel);
							if (!_Temp.Result) continue;
								aSource.Url3 = _Temp.NewValue;
								_Result = true;
						}
						break;
						case "Url4":
						{
							if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url4)) continue;
								URLEditResult _Temp = URLEditHelper.URLEditHttp(aSource.Url4, aModel);
							if (!_Temp.Result) continue;
								aSource.Url4 = _Temp.NewValue;
								_Result = true;
						}
						break;
						case "Url5":
						{
							if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url5)) continue;
								URLEditResult _Temp = URLEditHelper.URLEditHttp(aSource.Url5, aModel);
							if (!_Temp.Result) continue;
								aSource.Url5 = _Temp.NewValue;
								_Result = true;
						}
						break;
						case "Url6":
						{
							if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url6)) continue;
								URLEditResult _Temp = URLEditHelper.URLEditHttp(aSource.Url6, aModel);
							if (!_Temp.Result) continue;
								aSource.Url6 = _Temp.NewValue;
								_Result = true;
						}
						break;
						case "Url7":
						{
							if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url7)) continue;
								URLEditResult _Temp = URLEditHelper.URLEditHttp(aSource.Url7, aModel);
							if (!_Temp.Result) continue;
								aSource.Url7 = _Temp.NewValue;
								_Result = true;
						}
						break;
						case "Url8":
						{
							if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url8)) continue;
								URLEditResult _Temp = URLEditHelper.URLEditHttp(aSource.Url8, aModel);
							if (!_Temp.Result) continue;
								aSource.Url8 = _Temp.NewValue;
								_Result = true;
						}
						break;
						case "Url9":
						{
							if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url9)) continue;
								URLEditResult _Temp = URLEditHelper.URLEditHttp(aSource.Url9, aModel);
							if (!_Temp.Result) continue;
								aSource.Url9 = _Temp.NewValue;
								_Result = true;
						}
						break;
						case "Url10":
						{
							if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url10)) continue;
								URLEditResult _Temp = URLEditHelper.URLEditHttp(aSource.Url10, aModel);
							if (!_Temp.Result) continue;
								aSource.Url10 = _Temp.NewValue;
								_Result = true;
						}
						break;
					}
                }
            }
            catch (System.Exception e)
            {
                // The exception is logged, not rethrown, so fields rewritten before it stay
                // changed and the return value still counts them. For example, if Url1 was edited
                // and the call for Url2 throws, the method returns true.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
            return _Result;
        }
		
	        /// <summary>
        /// 单词替换
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AdvEditResult WordReplace(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, WordReplaceEditModel aData)
        {
            // The helper opens the writer and the transaction that every chunk below shares, and
            // the finally block releases that writer on every way out of the method. The grid and
            // tree factories are committed only at the end, and only on success.
            var _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction(); 
            var _GridAgent = new GridIndexFactory(aKey);
            var _TreeStatus = new TreeEditStatusFactory(aKey);
            AdvEditResult _EditResult = new AdvEditResult();
            try
            {
                // A cancel seen before any work returns false without reading a row. The finally
                // block still releases the writer.
                if (aComm.IsCancel)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }
				// LastUpdateTime and Tag are always written. Repeat is added only
				// when a repeat check or a backup can happen. Then the chosen columns follow, so
				// only those columns are touched.
				List<string> _UpdateColumns = new List<string>() { JW_PCShortSublinks.LastUpdateTime, JW_PCShortSublinks.Tag };

				// The repeat check is needed only for some of the chosen columns, as NeedRepeat
				// decides. It also decides whether Repeat is written.
				bool _NeedRepeat = NeedRepeat(aData.Coloums);
                if (_NeedRepeat || aData.NeedBackup)
                {
                    _UpdateColumns.Add(JW_PCShortSublinks.Repeat);
                }
                // _UpdateColumns is passed only to SaveWordEdit, so it shapes the in-place update.
                // The backup path does not use this list.
                _UpdateColumns.AddRange(aData.Coloums);

                // Used as a concurrent set of group UUIDs whose values are always 0. Parallel
                // chunks add to it at the same time and TryAdd drops duplicates, so each group is
                // validated once at the end, however many of its rows were edited.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                Regex _Regex = null;
                string _RParttern = Regex.Escape(aData.FindString);
                RegexOptions _ROptions = RegexOptions.IgnoreCase;
                // Case makes matching case-sensitive. MatchWord adds word boundaries but still
                // ignores case, Both does both, and None keeps plain case-insensitive matching.
                // Any other value keeps the defaults set just above. For example, with Case "Cat"
                // is not found in "cat food", while with None it is.
                switch (aData.ROpt)
                {
                    case EWordReplaceOpt.Case:
                        _ROptions = RegexOptions.None;
                        break;
                    case EWordReplaceOpt.MatchWord:
                        // FindString goes into the pattern escaped, so regex metacharacters in
                        // it match themselves. With Word, "cat" becomes "\bcat\b": it matches "a cat."
                        // but not "concat".
                        _RParttern = @"\b" + _RParttern + @"\b";
                        break;
                    case EWordReplaceOpt.Both:
                        _ROptions = RegexOptions.None;
                        _RParttern = @"\b" + _RParttern + @"\b";
                        break;
                    case EWordReplaceOpt.None:
                        _ROptions = RegexOptions.IgnoreCase;
                        break;
                }
                // One Regex instance is built and shared by all chunks. .NET allows a Regex to be
                // used for matching from several threads at once.
                _Regex = new Regex(_RParttern, _ROptions);

				// Taken once, before the loop, so every row edited in this run gets the same
				// LastUpdateTime.
				DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                // Chunks only ever set _TaskResult to false. So one chunk that stops on a cancel
                // or a missing connection makes the whole run roll back after all chunks finish.
                bool _TaskResult = true;
				// SplitCollectionsByPer splits the selection using EditorConfig.TaskCount, and
				// each piece runs as its own Parallel.ForEach body. The ids inside one piece are
				// processed in order.
				Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), (_LoopList) =>
				{
					foreach (var _SelectedUuid in _LoopList)
					{

                          // This return ends only this chunk's lambda. Other chunks stop at their
                          // own cancel check, and the rollback happens after Parallel.ForEach has
                          // finished.
                          if (aComm.IsCancel)
                          {
                              _TaskResult = false;
                              return;
                          }
                          // The job's connection is the writer: every chunk writes on it inside
                          // the one transaction.
                          var _DBWriter = _DBHelper.Conn;
                          if (_DBWriter == null)
                          {
                              _TaskResult = false;
                              return;
                          }
						// Stays 0 unless the backup branch sets it from the row's group.
						long _ParentUuid = 0;
                        // Incremented with Interlocked because chunks run at the same time, and a
                        // plain increment could lose counts.
                        System.Threading.Interlocked.Add(ref _TaskCurrentCount, 1);
                        MPCShortSublinks _LastModel = null;
                        // The loaded row is kept in _LastModel because ApplyWordReplace changes it
                        // in place. The later update and backup write these changed values.
                        bool _Edited = ApplyWordReplace(_LastModel = GetList(_DBWriter, new List<SqlWhere>() { dal.GetWhereEqual(ESqlConnectionSign.And, JW_PCShortSublinks.UUID, _SelectedUuid) }, null, null).FirstOrDefault(), _Regex, aData);
						// Rows where no chosen column changed are neither inserted nor updated,
						// and their groups are not collected.
						if (_Edited)
						{
							// With a backup, the edited row is written as a new row of its group and
							// the grid gets a matching entry under that group.
							if ( aData.NeedBackup)
							{
                                // SetAddDefault, UpdateRepeat and UpdateBak run before
                                // SetParameter, so the inserted row carries the values they set.
                                // The grid entry below uses _LastModel.UUID as it stands after
                                // these calls.
                                _LastModel.LastUpdateTime = _UpdateTime;
                                SetAddDefault(aKey, _LastModel);
                                UpdateRepeat(_LastModel);
                                UpdateBak(_LastModel);
                                DbCommand _Insert = dal.GetInsertCommand(_DBWriter);
                                dal.SetParameter(_Insert, _LastModel);
                                dal.ExecuteNonQuery(_Insert);
								_ParentUuid = _LastModel.GroupUUID;
								// When IgnoreRepeatCheck is not 0, the group is not collected
								// here, and the same setting also skips the final RepeatValid.
								if (EditorConfig.IgnoreRepeatCheck == 0) _ParentDic.TryAdd(_ParentUuid, 0);
                                // A grid entry and a tree entry are registered for each inserted
                                // row. The grid is committed at the end only when NeedBackup is
                                // set.
                                _GridAgent.Add(EDataType.PCShortSublinks, _ParentUuid, _LastModel.UUID);
                                _TreeStatus.Add(EDataType.PCShortSublinks, _ParentUuid);
							}
							else
                          	{
                                // Without a backup, the repeat mark is recomputed per row before the
                                // update, and the dictionary collects the groups for the final
                                // validation.
                                if (_NeedRepeat)
                                {
                                    // On this path the group is collected whenever a repeat check
                                    // is needed, whatever IgnoreRepeatCheck says. The setting is
                                    // applied only at the final validation.
                                    UpdateRepeat(_LastModel);
                                    _ParentDic.TryAdd(_LastModel.GroupUUID, 0);
                                }
                                _LastModel.LastUpdateTime = _UpdateTime;
                                // The update by UUID tags a downloaded row modified and tells its
                                // group to the tree status.
                          	    SaveWordEdit(_DBWriter, _LastModel, _UpdateColumns, _TreeStatus);
                          	}
						}
					}
				});

                // The validation runs after all chunks finish and before the commit or rollback
                // decision, on the job's connection. It also runs when a chunk stopped early.
                if (_NeedRepeat || aData.NeedBackup)
                {
                    if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                    {
                        RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                    }
                }
                // Checking IsCancel again here catches a cancel that arrived after the last
                // chunk's checks. In either case every insert and update of this run is discarded.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }
                else
                {
                    // The database commit comes first. Grid entries exist only on the backup path,
                    // so they are committed only then. Tree status is committed in both modes,
                    // because both paths report groups to it.
                    _DBHelper.Commit();
                    if (aData.NeedBackup)
                    {
                        _GridAgent.Commit();
                    }
                    _TreeStatus.Commit();
                    _EditResult.Result = true;
                    return _EditResult;
                }
            }
            catch (Exception e)
            {
                // An exception from setup, from a chunk (Parallel.ForEach wraps it in an
                // AggregateException) or from the commit lands here. The transaction is rolled
                // back, the error is logged and false is returned.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                // Runs after every return above, including the early cancel return.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 按被勾选列进行单词替换
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool ApplyWordReplace(MPCShortSublinks aSource, Regex aRegex, WordReplaceEditModel aModel)
        {
            // Returns true if at least one chosen column changed. The fields of aSource are
            // rewritten in place, and WordReplace later writes that same object to the database.
            bool _Result = false;
            string _Part = aRegex.ToString();
            string _Rep = aModel.ReplaceString;
            try
            {
                // Text1 to Text10 go through WordEditReplace and Url1 to Url10 through
                // WordEditReplaceHttp, all with the shared Regex and the same replacement string.
                // Unknown names are ignored, and unlike URLEditFun there is no option to skip
                // empty values here.
                foreach (string _Colum in aModel.Coloums)
                {
                    switch (_Colum)
                    {
                        case "Text1":
                            // Only a true Result writes NewValue back; otherwise the field is
                            // untouched. Every later case repeats this for its own field.
                            WordEditResult _Temp1 = WordEditHelper.WordEditReplace(aSource.Text1, _Rep, aRegex);
                            if (_Temp1.Result)
                            {
                                aSource.Text1 = _Temp1.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Text2":
                            WordEditResult _Temp2 = WordEditHelper.WordEditReplace(aSource.Text2, _Rep, aRegex);
                            if (_Temp2.Result)
                            {
                                aSource.Text2 = _Temp2.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Text3":
                            WordEditResult _Temp3 = WordEditHelper.WordEditReplace(aSource.Text3, _Rep, aRegex);
                            if (_Temp3.Result)
                            {
                                aSource.Text3 = _Temp3.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Text4":
                            WordEditResult _Temp4 = WordEditHelper.WordEditReplace(aSource.Text4, _Rep, aRegex);
                            if (_Temp4.Result)
                            {
                                aSource.Text4 = _Temp4.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Text5":
                            WordEditResult _Temp5 = WordEditHelper.WordEditReplace(aSource.Text5, _Rep, aRegex);
                            if (_Temp5.Result)
                            {
                                aSource.Text5 = _Temp5.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Text6":
                            WordEditResult _Temp6 = WordEditHelper.WordEditReplace(aSource.Text6, _Rep, aRegex);
                            if (_Temp6.Result)
                            {
                                aSource.Text6 = _Temp6.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Text7":
                            WordEditResult _Temp7 = WordEditHelper.WordEditReplace(aSource.Text7, _Rep, aRegex);
                            if (_Temp7.Result)
                            {
                                aSource.Text7 = _Temp7.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Text8":
                            WordEditResult _Temp8 = WordEditHelper.WordEditReplace(aSource.Text8, _Rep, aRegex);
                            if (_Temp8.Result)
                            {
                                aSource.Text8 = _Temp8.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Text9":
                            WordEditResult _Temp9 = WordEditHelper.WordEditReplace(aSource.Text9, _Rep, aRegex);
                            if (_Temp9.Result)
                            {
                                aSource.Text9 = _Temp9.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Text10":
                            WordEditResult _Temp10 = WordEditHelper.WordEditReplace(aSource.Text10, _Rep, aRegex);
                            if (_Temp10.Result)
                            {
                                aSource.Text10 = _Temp10.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Url1":
                            // URL columns go through the Http variant of the helper rather than
                            // the plain one used for the Text columns.
                            WordEditResult _Temp21 = WordEditHelper.WordEditReplaceHttp(aSource.Url1, _Rep, aRegex);
                            if (_Temp21.Result)
                            {
                                aSource.Url1 = _Temp21.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Url2":
                            WordEditResult _Temp22 = WordEditHelper.WordEditReplaceHttp(aSource.Url2, _Rep, aRegex);
                            if (_Temp22.Result)
                            {
                                aSource.Url2 = _Temp22.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Url3":
                            WordEditResult _Temp23 = WordEditHelper.WordEditReplaceHttp(aSource.Url3, _Rep, aRegex);
                            if (_Temp23.Result)
                            {
                                aSource.Url3 = _Temp23.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Url4":
                            WordEditResult _Temp24 = WordEditHelper.WordEditReplaceHttp(aSource.Url4, _Rep, aRegex);
                            if (_Temp24.Result)
                            {
                                aSource.Url4 = _Temp24.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Url5":
                            WordEditResult _Temp25 = WordEditHelper.WordEditReplaceHttp(aSource.Url5, _Rep, aRegex);
                            if (_Temp25.Result)
                            {
                                aSource.Url5 = _Temp25.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Url6":
                            WordEditResult _Temp26 = WordEditHelper.WordEditReplaceHttp(aSource.Url6, _Rep, aRegex);
                            if (_Temp26.Result)
                            {
                                aSource.Url6 = _Temp26.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Url7":
                            WordEditResult _Temp27 = WordEditHelper.WordEditReplaceHttp(aSource.Url7, _Rep, aRegex);
                            if (_Temp27.Result)
                            {
                                aSource.Url7 = _Temp27.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Url8":
                            WordEditResult _Temp28 = WordEditHelper.WordEditReplaceHttp(aSource.Url8, _Rep, aRegex);
                            if (_Temp28.Result)
                            {
                                aSource.Url8 = _Temp28.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Url9":
                            WordEditResult _Temp29 = WordEditHelper.WordEditReplaceHttp(aSource.Url9, _Rep, aRegex);
                            if (_Temp29.Result)
                            {
                                aSource.Url9 = _Temp29.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Url10":
                            WordEditResult _Temp30 = WordEditHelper.WordEditReplaceHttp(aSource.Url10, _Rep, aRegex);
                            if (_Temp30.Result)
                            {
                                aSource.Url10 = _Temp30.NewValue;
                                _Result = true;
                            }
                            break;
                    }
                }
            }
            catch (System.Exception e)
            {
                // The exception is logged and swallowed, so columns changed before it keep their
                // new values. The method still returns true if any had changed, and WordReplace
                // then saves them.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
            return _Result;
        }
}
}
