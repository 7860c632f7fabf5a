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
            // Returns true if at least one chosen Url column was rewritten. Column names other
            // than Url1 to Url10 are skipped. The fields of aSource change in place.
            bool _Result = false;
            try
            {
				foreach (string _colum in aModel.Coloums)
				{
					switch (_colum)
					{
						case "Url1":
						{
							// With IsSkipNull, an empty or null link is left as it is and never
							// passed to the helper. Without it, empty values are passed on.
							if (aModel.IsSkipNull && string.IsNullOrEmpty(((JW_PCShortSublinks)(aSource)).Url1)) continue;
								URLEditResult _Temp = URLEditHelper.URLEditHttp(((JW_PCShortSublinks)(aSource)).Url1, aModel);
							// continue moves on to the next chosen column, so a link the helper
							// did not change is not written back.
							if (!_Temp.Result) continue;
								((JW_PCShortSublinks)(aSource)).Url1 = _Temp.NewValue;
								_Result = true;
						}
						break;
						case "Url2":
						{
							if (aModel.IsSkipNull && string.IsNullOrEmpty(((JW_PCShortSublinks)(aSource)).Url2)) continue;
								URLEditResult _Temp = URLEditHelper.URLEditHttp(((JW_PCShortSublinks)(aSource)).Url2, aModel);
							if (!_Temp.Result) continue;
								((JW_PCShortSublinks)(aSource)).Url2 = _Temp.NewValue;
								_Result = true;
						}
						break;
						case "Url3":
						{
							if (aModel.IsSkipNull && string.IsNullOrEmpty(((JW_PCShortSublinks)(aSource)).Url3)) continue;
								URLEditResult _Temp = URLEditHelper.URLEditHttp(((JW_PCShortSublinks)(aSource)).Url3, aModel);
							if (!_Temp.Result) continue;
								((JW_PCShortSublinks)(aSource)).Url3 = _Temp.NewValue;
								_Result = true;
						}
						break;
						case "Url4":
						{
							if (aModel.IsSkipNull && string.IsNullOrEmpty(((JW_PCShortSublinks)(aSource)).Url4)) continue;
								URLEditResult _Temp = URLEditHelper.URLEditHttp(((JW_PCShortSublinks)(aSource)).Url4, aModel);
							if (!_Temp.Result) continue;
								((JW_PCShortSublinks)(aSource)).Url4 = _Temp.NewValue;
								_Result = true;
						}
						break;
						case "Url5":
						{
							if (aModel.IsSkipNull && string.IsNullOrEmpty(((JW_PCShortSublinks)(aSource)).Url5)) continue;
								URLEditResult _Temp = URLEditHelper.URLEditHttp(((JW_PCShortSublinks)(aSource)).Url5, aModel);
							if (!_Temp.Result) continue;
								((JW_PCShortSublinks)(aSource)).Url5 = _Temp.NewValue;
								_Result = true;
						}
						break;
						case "Url6":
						{
							if (aModel.IsSkipNull && string.IsNullOrEmpty(((JW_PCShortSublinks)(aSource)).Url6)) continue;
								URLEditResult _Temp = URLEditHelper.URLEditHttp(((JW_PCShortSublinks)(aSource)).Url6, aModel);
							if (!_Temp.Result) continue;
								((JW_PCShortSublinks)(aSource)).Url6 = _Temp.NewValue;
								_Result = true;
						}
						break;
						case "Url7":
						{
							if (aModel.IsSkipNull && string.IsNullOrEmpty(((JW_PCShortSublinks)(aSource)).Url7)) continue;
								URLEditResult _Temp = URLEditHelper.URLEditHttp(((JW_PCShortSublinks)(aSource)).Url7, aModel);
							if (!_Temp.Result) continue;
								((JW_PCShortSublinks)(aSource)).Url7 = _Temp.NewValue;
								_Result = true;
						}
						break;
						case "Url8":
						{
							if (aModel.IsSkipNull && string.IsNullOrEmpty(((JW_PCShortSublinks)(aSource)).Url8)) continue;
								URLEditResult _Temp = URLEditHelper.URLEditHttp(((JW_PCShortSublinks)(aSource)).Url8, aModel);
							if (!_Temp.Result) continue;
								((JW_PCShortSublinks)(aSource)).Url8 = _Temp.NewValue;
								_Result = true;
						}
						break;
						case "Url9":
						{
							if (aModel.IsSkipNull && string.IsNullOrEmpty(((JW_PCShortSublinks)(aSource)).Url9)) continue;
								URLEditResult _Temp = URLEditHelper.URLEditHttp(((JW_PCShortSublinks)(aSource)).Url9, aModel);
							if (!_Temp.Result) continue;
								((JW_PCShortSublinks)(aSource)).Url9 = _Temp.NewValue;
								_Result = true;
						}
						break;
						case "Url10":
						{
							if (aModel.IsSkipNull && string.IsNullOrEmpty(((JW_PCShortSublinks)(aSource)).Url10)) continue;
								URLEditResult _Temp = URLEditHelper.URLEditHttp(((JW_PCShortSublinks)(aSource)).Url10, aModel);
							if (!_Temp.Result) continue;
								((JW_PCShortSublinks)(aSource)).Url10 = _Temp.NewValue;
								_Result = true;
						}
						break;
					}
                }
            }
            catch (System.Exception e)
            {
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
            // Edits the selected rows inside one transaction and returns Result=false on cancel, a
            // failed writer, or any exception. An empty selection commits with no row changed.
            var _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction(); 
            var _GridAgent = new GridIndexFactory(aKey);
            var _TreeStatus = new TreeEditStatusFactory(aKey);
            AdvEditResult _EditResult = new AdvEditResult();
            try
            {
                // A cancel before any work returns false at once. No row has been read at this
                // point.
                if (aComm.IsCancel)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }
				// UpdateTime, DataStatus and EditStatus are always written. IsParent is added only
				// when a repeat check or a backup can happen. Then the chosen columns follow, so
				// only those columns are touched.
				List<string> _UpdateColumns = new List<string>() { "UpdateTime", "DataStatus", "EditStatus"};

				// The repeat check is needed only for some of the chosen columns, as NeedRepeat
				// decides. It also decides whether IsParent is written.
				bool _NeedRepeat = NeedRepeat(aData.Coloums);
                if (_NeedRepeat || aData.NeedBackup)
                {
                    _UpdateColumns.Add("IsParent");
                }
                _UpdateColumns.AddRange(aData.Coloums);

                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                Regex _Regex = null;
                string _RParttern = aData.FindString;
                // Matching ignores case unless the option is Normal or Word_norm. NoCase and any
                // option not listed keep this default.
                RegexOptions _ROptions = RegexOptions.IgnoreCase;
                switch (aData.ROpt)
                {
                    case EWordReplaceOpt.Normal:
                        _ROptions = RegexOptions.None;
                        break;
                    case EWordReplaceOpt.Word:
                        // FindString goes into the pattern unescaped, so regex metacharacters in
                        // it act as regex. With Word, "cat" becomes "\bcat\b": it matches "a cat."
                        // but not "concat".
                        _RParttern = @"\b" + _RParttern + @"\b";
                        break;
                    case EWordReplaceOpt.Word_norm:
                        _ROptions = RegexOptions.None;
                        _RParttern = @"\b" + _RParttern + @"\b";
                        break;
                    case EWordReplaceOpt.NoCase:
                        _ROptions = RegexOptions.IgnoreCase;
                        break;
                }
                _Regex = new Regex(_RParttern, _ROptions);

				DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
				// Rows are split into chunks of EditorConfig.TaskCount and the chunks run in
				// parallel. Every worker shares one transaction through _DBHelper, so nothing is
				// visible until the single commit or rollback after all chunks finish.
				Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), (_LoopList) =>
				{
					foreach (var _SelectedUuid in _LoopList)
					{

                          if (aComm.IsCancel)
                          {
                              // A cancel or a failed writer allocation ends only this chunk's
                              // loop. Other chunks keep running, and the check after the loop then
                              // rolls back the whole transaction.
                              _TaskResult = false;
                              return;
                          }
                          var _DBWriter = _DBHelper.AllocWriter();
                          if (_DBWriter == null)
                          {
                              _TaskResult = false;
                              return;
                          }
						var _DAL = new DPCShortSublinks(_DBWriter);
						long _ParentUuid = 0;
                        System.Threading.Interlocked.Add(ref _TaskCurrentCount, 1);
                        MPCShortSublinks _LastModel = null;
                        // The loaded row is kept in _LastModel because ApplyWordReplace changes it
                        // in place. The later UpdateColumns and grid Edit write these changed
                        // values.
                        bool _Edited = ApplyWordReplace(_LastModel = (MPCShortSublinks) _DAL.GetModel(_SelectedUuid, EColumnType.Default), _Regex, aData);
						if (_Edited)
						{
							// With a backup, the row is copied as a Temp record and the grid gets
							// a matching backup entry under the returned parent id.
							if ( aData.NeedBackup)
							{
								_ParentUuid = _DAL.Backup(_SelectedUuid, EDataStatus.Temp, _UpdateTime);
								// The dictionary works as a thread-safe set of backup parent ids.
								// TryAdd ignores a duplicate id. Ids are collected only when the
								// repeat check is on, so they can be validated together after the
								// loop.
								if (EditorConfig.IgnoreRepeatCheck == 0) _ParentDic.TryAdd(_ParentUuid, 0);
                                _GridAgent.Backup(_SelectedUuid, JW_PCShortSublinks.TableName, JW_PCShortSublinks.FD_PCSLUuid, JW_PCShortSublinks.FD_PCSLFolder, _ParentUuid, _UpdateTime);
							}
							else
                          	{
                                // Without a backup, the repeat check runs per row before the
                                // update, and the dictionary collects the results for the final
                                // validation.
                                if (_NeedRepeat)
                                {
                                    // The writer is tagged with this record's id and table before
                                    // the repeat check runs on it.
                                    _DBWriter.RecordId = _SelectedUuid;
							        _DBWriter.RecordType = JW_PCShortSublinks.TableName;
                                    List<SQLiteParameter> _CDataParams = new List<SQLiteParameter>();
                                    string _CDataSqlString = "SELECT " + _RepeatCheckField + " FROM " + JW_PCShortSublinks.TableName + " WHERE " + JW_PCShortSublinks.FD_PCSLUuid + "=@UUID";
                                    _CDataParams.Add(_DBWriter.CreateParameter("UUID", _SelectedUuid, System.Data.DbType.Int64));
                                    _RepeatCheckValidate(_DBWriter, _ParentDic, new DataCheckRepeat(), _SelectedUuid, _CDataSqlString, _CDataParams);
                                }
                                // In this branch _ParentUuid stays 0. The grid entry is edited
                                // with no backup parent.
                                _LastModel.UpdateTime = _UpdateTime;
                          		_LastModel.DataStatus = EDataStatus.Normal;
                          		_LastModel.EditStatus = EEditStatus.Submitted;
								// This is the status given to the grid entry. It changes only if
								// the tree status update below returns another value.
								var _EditStatus = EEditStatus.Submitted;
                          	    _DAL.UpdateColumns(_SelectedUuid, _UpdateColumns, _LastModel);
								if (_LastModel.WorkFolder != 0 && (_LastModel.EditStatus == EEditStatus.LockByMe || _LastModel.EditStatus == EEditStatus.HandlingLock) && (_LastModel.RecMark & ERecMark.New) == 0)
								{
									_EditStatus  = _TreeStatus.UpdateStatus(_DBWriter.Conn, _LastModel.WorkFolder, JW_PCShortSublinks.FD_PCSLFolder, EEditStatus.Submitted);
								}
								_GridAgent.Edit(_SelectedUuid, JW_PCShortSublinks.TableName, JW_PCShortSublinks.Fields, (JW_PCShortSublinks)_LastModel, _ParentUuid, _UpdateTime, _EditStatus);
                          	}
						}
						// The writer goes back to the pool only after this row is fully processed.
						_DBHelper.FreeWriter(_DBWriter);
					}
				});

                if (_NeedRepeat || aData.NeedBackup)
                {
                    // The duplicate check over the backup parents runs on the shared connection
                    // before commit. An exception from it falls to the catch and rolls back every
                    // edit.
                    if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                    {
                        RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                    }
                }
                // A cancel seen here rolls back even when every row finished. The same happens
                // when any chunk set _TaskResult to false.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }
                else
                {
                    // The database is committed first. The grid index is committed only when
                    // backups were made, and the tree status is always committed after that.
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
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                // Runs on every exit, including the early cancel return, so the writers are always
                // released.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 按被勾选列进行单词替换
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool ApplyWordReplace(MPCShortSublinks aSource, Regex aRegex, WordReplaceEditModel aModel)
        {
            // Returns true if any chosen Text or Url column changed, and changes aSource in place.
            // Column names that are not listed are ignored.
            bool _Result = false;
            string _Part = aRegex.ToString();
            string _Rep = aModel.ReplaceString;
            try
            {
                foreach (string _Colum in aModel.Coloums)
                {
                    switch (_Colum)
                    {
                        case "Text1":
                            // Text columns use plain replacement. Url columns further down go
                            // through the Http variant of the helper.
                            WordEditResult _Temp1 = WordEditHelper.WordEditReplace(((JW_PCShortSublinks)(aSource)).Text1, _Rep, aRegex);
                            if (_Temp1.Result)
                            {
                                ((JW_PCShortSublinks)(aSource)).Text1 = _Temp1.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Text2":
                            WordEditResult _Temp2 = WordEditHelper.WordEditReplace(((JW_PCShortSublinks)(aSource)).Text2, _Rep, aRegex);
                            if (_Temp2.Result)
                            {
                                ((JW_PCShortSublinks)(aSource)).Text2 = _Temp2.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Text3":
                            WordEditResult _Temp3 = WordEditHelper.WordEditReplace(((JW_PCShortSublinks)(aSource)).Text3, _Rep, aRegex);
                            if (_Temp3.Result)
                            {
                                ((JW_PCShortSublinks)(aSource)).Text3 = _Temp3.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Text4":
                            WordEditResult _Temp4 = WordEditHelper.WordEditReplace(((JW_PCShortSublinks)(aSource)).Text4, _Rep, aRegex);
                            if (_Temp4.Result)
                            {
                                ((JW_PCShortSublinks)(aSource)).Text4 = _Temp4.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Text5":
                            WordEditResult _Temp5 = WordEditHelper.WordEditReplace(((JW_PCShortSublinks)(aSource)).Text5, _Rep, aRegex);
                            if (_Temp5.Result)
                            {
                                ((JW_PCShortSublinks)(aSource)).Text5 = _Temp5.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Text6":
                            WordEditResult _Temp6 = WordEditHelper.WordEditReplace(((JW_PCShortSublinks)(aSource)).Text6, _Rep, aRegex);
                            if (_Temp6.Result)
                            {
                                ((JW_PCShortSublinks)(aSource)).Text6 = _Temp6.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Text7":
                            WordEditResult _Temp7 = WordEditHelper.WordEditReplace(((JW_PCShortSublinks)(aSource)).Text7, _Rep, aRegex);
                            if (_Temp7.Result)
                            {
                                ((JW_PCShortSublinks)(aSource)).Text7 = _Temp7.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Text8":
                            WordEditResult _Temp8 = WordEditHelper.WordEditReplace(((JW_PCShortSublinks)(aSource)).Text8, _Rep, aRegex);
                            if (_Temp8.Result)
                            {
                                ((JW_PCShortSublinks)(aSource)).Text8 = _Temp8.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Text9":
                            WordEditResult _Temp9 = WordEditHelper.WordEditReplace(((JW_PCShortSublinks)(aSource)).Text9, _Rep, aRegex);
                            if (_Temp9.Result)
                            {
                                ((JW_PCShortSublinks)(aSource)).Text9 = _Temp9.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Text10":
                            WordEditResult _Temp10 = WordEditHelper.WordEditReplace(((JW_PCShortSublinks)(aSource)).Text10, _Rep, aRegex);
                            if (_Temp10.Result)
                            {
                                ((JW_PCShortSublinks)(aSource)).Text10 = _Temp10.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Url1":
                            WordEditResult _Temp21 = WordEditHelper.WordEditReplaceHttp(((JW_PCShortSublinks)(aSource)).Url1, _Rep, aRegex);
                            if (_Temp21.Result)
                            {
                                ((JW_PCShortSublinks)(aSource)).Url1 = _Temp21.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Url2":
                            WordEditResult _Temp22 = WordEditHelper.WordEditReplaceHttp(((JW_PCShortSublinks)(aSource)).Url2, _Rep, aRegex);
                            if (_Temp22.Result)
                            {
                                ((JW_PCShortSublinks)(aSource)).Url2 = _Temp22.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Url3":
                            WordEditResult _Temp23 = WordEditHelper.WordEditReplaceHttp(((JW_PCShortSublinks)(aSource)).Url3, _Rep, aRegex);
                            if (_Temp23.Result)
                            {
                                ((JW_PCShortSublinks)(aSource)).Url3 = _Temp23.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Url4":
                            WordEditResult _Temp24 = WordEditHelper.WordEditReplaceHttp(((JW_PCShortSublinks)(aSource)).Url4, _Rep, aRegex);
                            if (_Temp24.Result)
                            {
                                ((JW_PCShortSublinks)(aSource)).Url4 = _Temp24.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Url5":
                            WordEditResult _Temp25 = WordEditHelper.WordEditReplaceHttp(((JW_PCShortSublinks)(aSource)).Url5, _Rep, aRegex);
                            if (_Temp25.Result)
                            {
                                ((JW_PCShortSublinks)(aSource)).Url5 = _Temp25.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Url6":
                            WordEditResult _Temp26 = WordEditHelper.WordEditReplaceHttp(((JW_PCShortSublinks)(aSource)).Url6, _Rep, aRegex);
                            if (_Temp26.Result)
                            {
                                ((JW_PCShortSublinks)(aSource)).Url6 = _Temp26.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Url7":
                            WordEditResult _Temp27 = WordEditHelper.WordEditReplaceHttp(((JW_PCShortSublinks)(aSource)).Url7, _Rep, aRegex);
                            if (_Temp27.Result)
                            {
                                ((JW_PCShortSublinks)(aSource)).Url7 = _Temp27.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Url8":
                            WordEditResult _Temp28 = WordEditHelper.WordEditReplaceHttp(((JW_PCShortSublinks)(aSource)).Url8, _Rep, aRegex);
                            if (_Temp28.Result)
                            {
                                ((JW_PCShortSublinks)(aSource)).Url8 = _Temp28.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Url9":
                            WordEditResult _Temp29 = WordEditHelper.WordEditReplaceHttp(((JW_PCShortSublinks)(aSource)).Url9, _Rep, aRegex);
                            if (_Temp29.Result)
                            {
                                ((JW_PCShortSublinks)(aSource)).Url9 = _Temp29.NewValue;
                                _Result = true;
                            }
                            break;
                        case "Url10":
                            WordEditResult _Temp30 = WordEditHelper.WordEditReplaceHttp(((JW_PCShortSublinks)(aSource)).Url10, _Rep, aRegex);
                            if (_Temp30.Result)
                            {
                                ((JW_PCShortSublinks)(aSource)).Url10 = _Temp30.NewValue;
                                _Result = true;
                            }
                            break;
                    }
                }
            }
            catch (System.Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
            return _Result;
        }
}
}
