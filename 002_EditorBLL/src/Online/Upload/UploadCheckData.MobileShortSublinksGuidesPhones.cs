using Editor.BLL.EditorDB;
using Editor.Domain;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.Common.Upload;
using Editor.Domain.SQL.Model;
using Pro.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;


namespace Editor.BLL.Online.Upload
{
    public partial class UploadCheckData
    {
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private  void LoadMobileSublinks(List<SqlWhere> where)
        {
            try
            {
				var _HasPermission = Permission_AdvancedCreative();
                var _DataType = EUploadDataType.MobileShortSublinks;
				var _SqlColumn = new SqlColumn[] {
										new SqlColumn { ColumnName = JW_MobileShortSublinks.PlanUUID },
										new SqlColumn { ColumnName = JW_MobileShortSublinks.GroupUUID },
										new SqlColumn { ColumnName = JW_MobileShortSublinks.UUID },
#if UPLOAD_STAT_TABLE // 统计表一代的账户列，本库的子表无此列
										new SqlColumn { ColumnName = _MAccount.UserID },
										new SqlColumn { ColumnName = _MAccount.UserName },
										new SqlColumn { ColumnName = _MAccount.ConnectMode },
										new SqlColumn { ColumnName = _MAccount.AccessModel }
#endif
									};
                // Each row is validated as it streams from the reader. An exception stops the
                // remaining rows, but errors already reported stay
                // reported (ReportErrorItem).
                BMobileShortSublinks.GetDataReader(taskCommand.Key, where, null, null, reader =>
                {
                    while (reader.Read())
                    {
                        var item = new MMobileShortSublinks();
                        BMobileShortSublinks.ReaderToModel(reader, item, _SqlColumn);
                        var checkResult = ValidateMobileSublink(_DataType, item, out var errortemp);
                        // Only failed rows are recorded. On the exception path errorItem may still
                        // be null or only partly filled, and it is added as it stands.
                        if (!checkResult)
                        {
                            ReportErrorItem(_DataType, errortemp);
                        }
                    }
                    // Failures
                    // are reported only through ReportErrorItem.
                }, _SqlColumn);
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private bool ValidateMobileSublink(EUploadDataType dataType, MMobileShortSublinks item, out UploadCheckErrorItem errorItem)
        {
            errorItem = null;
            try
            {
                // When validation is ignored, every row passes and errorItem stays null.
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return true;
                }

                var exitFlag = false;

                #region 冲突错误

                // The item is created before any check runs, so a passing row also leaves a
                // non-null errorItem. Callers must decide by the return value, not by whether
                // errorItem is null.
                errorItem = new UploadCheckErrorItem();
                errorItem.DataType = stringReference.GetReference(dataType.GetAttachBinderData());
                // For sublinks the name is the fixed data-type text, not a value from the row.
                // This differs from phones.
                errorItem.Name = stringReference.GetReference(EUploadDataType.MobileShortSublinks.GetAttachBinderData());

				// exitFlag is still false at this point; the test keeps the same shape as the
				// later checks, where it does matter.
				if (!exitFlag && item.ConflictsStatus != EConflictsStatus.Default)
                {
                    errorItem.Code = (long)item.ConflictsStatus;
                    errorItem.Desc = stringReference.GetReference(ErrorManager.GetValidationResult((long)item.ConflictsStatus).Message);
                    exitFlag = true;
                }

                #endregion

                #region 重复错误

                if (!exitFlag && item.RepeatStatus != 0)
                {
                    errorItem.Code = item.RepeatStatus;
                    errorItem.Desc = stringReference.GetReference(ErrorManager.GetValidationResult(item.RepeatStatus).Message);
                    exitFlag = true;
                }

                #endregion

				#region 本地错误

				// LocalStatus holds a serialized list. A null or empty string, or a list that
				// deserializes to null or empty, counts as no local error.
				if (!exitFlag && !string.IsNullOrEmpty(item.LocalStatus))
				{
                    var _ErrorModelList = Editor.Domain.Common.JsonHelper.Deserialize<List<LocalStatusModel>>(item.LocalStatus);
                    if (_ErrorModelList != null && _ErrorModelList.Count > 0)
                    {
                        // Only the first entry's code is reported. Any further local errors on the
                        // row are dropped.
                        errorItem.Code = _ErrorModelList[0].ErrorCode;
                        errorItem.Desc = stringReference.GetReference(ErrorManager.GetValidationResult(_ErrorModelList[0].ErrorCode).Message);
                        exitFlag = true;
                    }
				}

                #endregion

                if (exitFlag)
                {
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                // A validation exception counts as a failure, so the row is reported rather than
                // passing silently.
                return false;
            }
        }
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private  void CheckIdsInBatches(List<long> shortGuidsIds)
        {
            try
            {
                CollectSublinkParentKeys(shortGuidsIds);
                var taskSplit = TaskSplitHelper<long>.SplitCollectionsByPer(shortGuidsIds, EditorConfig.TaskCount);

                // Batches run concurrently. If one throws, Parallel.ForEach stops starting new
                // batches and rethrows an AggregateException, which is logged below. Any remaining
                // batches are then not checked.
                Parallel.ForEach(taskSplit,(collection)=>
				{
					_SendData_MobileShortSublink(collection);
				});
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private  void CollectSublinkParentKeys(List<long> shortGuidIds)
        {
            try
            {
                // ConcurrentDictionary serves as a thread-safe set, because the reader callbacks
                // of several batches add to it at the same time. The values are unused.
                var _DicParentGroup = new ConcurrentDictionary<long, long>();
                var _DicParentPlan = new ConcurrentDictionary<long, long>();


                var taskSplit = TaskSplitHelper<long>.SplitCollectionsByPer(shortGuidIds, EditorConfig.TaskCount);
                // The order of these columns fixes the ordinal reads below: 0 is keyword, 1 is
                // plan, 2 is group. Reordering this array without changing the reads would swap
                // IDs.
                var _SqlColumn = new SqlColumn[]
                {
                        new SqlColumn{ColumnName=JW_MobileShortSublinks.UUID},
                        new SqlColumn{ColumnName=JW_MobileShortSublinks.PlanUUID},
                        new SqlColumn{ColumnName=JW_MobileShortSublinks.GroupUUID}
                };


                Parallel.ForEach(taskSplit, (collection) =>
                {
                    var _SqlWhere = new List<SqlWhere> { Factory.DalFactory.EditorDB.MobileShortSublinks.GetWhereContain(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, JW_MobileShortSublinks.UUID, collection) };


                    BMobileShortSublinks.GetDataReader(taskCommand.Key, _SqlWhere, null, null, reader =>
                                                    {
                                                        while (reader.Read())
                                                        {
                                                            // A NULL column is read as 0, so 0 can end up in the
                                                            // key sets and be passed to the audits.
                                                            var keywordId = reader.IsDBNull(0) ? 0 : reader.GetInt64(0);
                                                            var planId = reader.IsDBNull(1) ? 0 : reader.GetInt64(1);
                                                            var groupId = reader.IsDBNull(2) ? 0 : reader.GetInt64(2);

                                                            // Two threads can both pass ContainsKey. TryAdd then
                                                            // simply returns false for the loser, so no
                                                            // duplicate key is stored.
                                                            if (!_DicParentGroup.ContainsKey(groupId)) _DicParentGroup.TryAdd(groupId, 0);
                                                            if (!_DicParentPlan.ContainsKey(planId)) _DicParentPlan.TryAdd(planId, 0);
                                                        }
                                                    }, _SqlColumn);
                });

                // This runs only after every batch has finished, so each audit receives the
                // complete distinct set. An empty set skips the call.
                if (_DicParentPlan != null && _DicParentPlan.Count > 0) ProcessPlanBatches(_DicParentPlan.Keys.ToList(), EDataType.Plan);
                if (_DicParentGroup != null && _DicParentGroup.Count > 0) ProcessGroupBatches(_DicParentGroup.Keys.ToList(), EDataType.Group);

            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private  void ProcessPlanBatches(List<long> mobileShortGuidsIds)
        {
            try
            {
                var taskSplit = TaskSplitHelper<long>.SplitCollectionsByPer(mobileShortGuidsIds, EditorConfig.TaskCount);

                Parallel.ForEach(taskSplit, (collection) =>
                {
                    _SendData_MobileShortSublink2(collection);
                });
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private  void ProcessGroupBatches(List<long> linkIds)
        {
            try
            {
                var taskSplit = TaskSplitHelper<long>.SplitCollectionsByPer(linkIds, EditorConfig.TaskCount);

                Parallel.ForEach(taskSplit, (collection) =>
                {
                    _SendData_MobileShortSublink3(collection);
                });
                
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }
	
	[MethodImplAttribute(MethodImplOptions.NoInlining)]
	private  void LoadShortGuides(List<SqlWhere> where)
        {
            try
            {
				var _HasPermission = Permission_AdvancedCreative();
                var _DataType = EUploadDataType.ShortGuides;
				var _SqlColumn = new SqlColumn[] {
										new SqlColumn { ColumnName = JW_ShortGuides.PlanUUID },
										new SqlColumn { ColumnName = JW_ShortGuides.GroupUUID },
										new SqlColumn { ColumnName = JW_ShortGuides.UUID },
#if UPLOAD_STAT_TABLE // 统计表一代的账户列，本库的子表无此列
										new SqlColumn { ColumnName = _MAccount.UserID },
										new SqlColumn { ColumnName = _MAccount.UserName },
										new SqlColumn { ColumnName = _MAccount.ConnectMode },
										new SqlColumn { ColumnName = _MAccount.AccessModel }
#endif
									};
                // Same streaming pattern as the sublink loader. Failures are
                // reported through ReportErrorItem.
                BShortGuides.GetDataReader(taskCommand.Key, where, null, null, reader =>
                {
                    while (reader.Read())
                    {
                        var item = new MShortGuides();
                        BShortGuides.ReaderToModel(reader, item, _SqlColumn);
                        var checkResult = ValidateShortGuide(_DataType, item, out var errortemp);
                        if (!checkResult)
                        {
                            ReportErrorItem(_DataType, errortemp);
                        }
                    }
                }, _SqlColumn);
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private bool ValidateShortGuide(EUploadDataType dataType, MShortGuides item, out UploadCheckErrorItem errorItem)
        {
            errorItem = null;
            try
            {
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return true;
                }

                var exitFlag = false;

                #region 冲突错误

                errorItem = new UploadCheckErrorItem();
                errorItem.DataType = stringReference.GetReference(dataType.GetAttachBinderData());
                errorItem.Name = stringReference.GetReference(EUploadDataType.ShortGuides.GetAttachBinderData());

				if (!exitFlag && item.ConflictsStatus != EConflictsStatus.Default)
                {
                    errorItem.Code = (long)item.ConflictsStatus;
                    errorItem.Desc = stringReference.GetReference(ErrorManager.GetValidationResult((long)item.ConflictsStatus).Message);
                    exitFlag = true;
                }

                #endregion

                #region 重复错误

                if (!exitFlag && item.RepeatStatus != 0)
                {
                    errorItem.Code = item.RepeatStatus;
                    errorItem.Desc = stringReference.GetReference(ErrorManager.GetValidationResult(item.RepeatStatus).Message);
                    exitFlag = true;
                }

                #endregion

				#region 本地错误

				if (!exitFlag && !string.IsNullOrEmpty(item.LocalStatus))
				{
                    var _ErrorModelList = Editor.Domain.Common.JsonHelper.Deserialize<List<LocalStatusModel>>(item.LocalStatus);
                    if (_ErrorModelList != null && _ErrorModelList.Count > 0)
                    {
                        errorItem.Code = _ErrorModelList[0].ErrorCode;
                        errorItem.Desc = stringReference.GetReference(ErrorManager.GetValidationResult(_ErrorModelList[0].ErrorCode).Message);
                        exitFlag = true;
                    }
				}

                #endregion

                if (exitFlag)
                {
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
        }
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private  void CheckGuideParentBatches(List<long> shortGuidsIds)
        {
            try
            {
                CollectGuideParentKeys(shortGuidsIds);
                var taskSplit = TaskSplitHelper<long>.SplitCollectionsByPer(shortGuidsIds, EditorConfig.TaskCount);

                Parallel.ForEach(taskSplit,(collection)=>
				{
					_SendData_ShortGuide(collection);
				});
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private  void CollectGuideParentKeys(List<long> shortGuidIds)
        {
            try
            {
                var _DicParentGroup = new ConcurrentDictionary<long, long>();
                var _DicParentPlan = new ConcurrentDictionary<long, long>();


                var taskSplit = TaskSplitHelper<long>.SplitCollectionsByPer(shortGuidIds, EditorConfig.TaskCount);
                var _SqlColumn = new SqlColumn[]
                {
                        new SqlColumn{ColumnName=JW_ShortGuides.UUID},
                        new SqlColumn{ColumnName=JW_ShortGuides.PlanUUID},
                        new SqlColumn{ColumnName=JW_ShortGuides.GroupUUID}
                };


                Parallel.ForEach(taskSplit, (collection) =>
                {
                    var _SqlWhere = new List<SqlWhere> { Factory.DalFactory.EditorDB.ShortGuides.GetWhereContain(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, JW_ShortGuides.UUID, collection) };


                    // Column ordinals 0, 1 and 2 follow the _SqlColumn order above.
                    BShortGuides.GetDataReader(taskCommand.Key, _SqlWhere, null, null, reader =>
                                                    {
                                                        while (reader.Read())
                                                        {
                                                            var keywordId = reader.IsDBNull(0) ? 0 : reader.GetInt64(0);
                                                            var planId = reader.IsDBNull(1) ? 0 : reader.GetInt64(1);
                                                            var groupId = reader.IsDBNull(2) ? 0 : reader.GetInt64(2);

                                                            // The ContainsKey and TryAdd race between batches is
                                                            // harmless, because TryAdd keeps the first entry.
                                                            if (!_DicParentGroup.ContainsKey(groupId)) _DicParentGroup.TryAdd(groupId, 0);
                                                            if (!_DicParentPlan.ContainsKey(planId)) _DicParentPlan.TryAdd(planId, 0);
                                                        }
                                                    }, _SqlColumn);
                });

                // Audits run once, after all batches finish, on the distinct IDs. 0 is included
                // when any column was NULL.
                if (_DicParentPlan != null && _DicParentPlan.Count > 0) ProcessPlanBatches(_DicParentPlan.Keys.ToList(), EDataType.Plan);
                if (_DicParentGroup != null && _DicParentGroup.Count > 0) ProcessGroupBatches(_DicParentGroup.Keys.ToList(), EDataType.Group);

            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private  void ProcessGuideLinkBatches(List<long> mobileShortGuidsIds)
        {
            try
            {
                var taskSplit = TaskSplitHelper<long>.SplitCollectionsByPer(mobileShortGuidsIds, EditorConfig.TaskCount);

                Parallel.ForEach(taskSplit, (collection) =>
                {
                    _SendData_ShortGuide2(collection);
                });
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private  void ProcessGuideStatusBatches(List<long> linkIds)
        {
            try
            {
                var taskSplit = TaskSplitHelper<long>.SplitCollectionsByPer(linkIds, EditorConfig.TaskCount);

                Parallel.ForEach(taskSplit, (collection) =>
                {
                    _SendData_ShortGuide3(collection);
                });
                
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private  void LoadPhones(List<SqlWhere> where)
        {
            try
            {
                var _DataType = EUploadDataType.Phone;
				// Phones also read IsMobile. The column list is passed with the query, so the
				// phone row model is built from this set.
				var _SqlColumn = new SqlColumn[] {
										new SqlColumn { ColumnName = JW_Phone.PlanUUID },
										new SqlColumn { ColumnName = JW_Phone.GroupUUID },
										new SqlColumn { ColumnName = JW_Phone.UUID },
#if UPLOAD_STAT_TABLE // 统计表一代的账户列，本库的子表无此列
										new SqlColumn { ColumnName = _MAccount.UserID },
										new SqlColumn { ColumnName = _MPhone.IsMobile },
										new SqlColumn { ColumnName = _MAccount.UserName },
										new SqlColumn { ColumnName = _MAccount.ConnectMode },
										new SqlColumn { ColumnName = _MAccount.AccessModel }
#endif
									};
                BPhone.GetDataReader(taskCommand.Key, where, null, null, reader =>
                {
                    while (reader.Read())
                    {
                        var item = new MPhone();
                        BPhone.ReaderToModel(reader, item, _SqlColumn);
                        // Failed phones go to ReportErrorItem. An exception while reading stops the
                        // remaining rows.
                        var checkResult = ValidatePhone(_DataType, item, out var errortemp);
                        if (!checkResult)
                        {
                            ReportErrorItem(_DataType, errortemp);
                        }
                    }
                }, _SqlColumn);
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private bool ValidatePhone(EUploadDataType dataType, MPhone item, out UploadCheckErrorItem errorItem)
        {
            errorItem = null;
            try
            {
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return true;
                }

                var exitFlag = false;

                #region 冲突错误

                errorItem = new UploadCheckErrorItem();
                errorItem.DataType = stringReference.GetReference(dataType.GetAttachBinderData());
                // item.Num is used as the display name, so a null number yields whatever
                // GetReference returns for null.
                errorItem.Name = stringReference.GetReference(item.Num);

				if (!exitFlag && item.ConflictsStatus != EConflictsStatus.Default)
                {
                    errorItem.Code = (long)item.ConflictsStatus;
                    errorItem.Desc = stringReference.GetReference(ErrorManager.GetValidationResult((long)item.ConflictsStatus).Message);
                    exitFlag = true;
                }

                #endregion

                #region 重复错误

                if (!exitFlag && item.RepeatStatus != 0)
                {
                    errorItem.Code = item.RepeatStatus;
                    errorItem.Desc = stringReference.GetReference(ErrorManager.GetValidationResult(item.RepeatStatus).Message);
                    exitFlag = true;
                }

                #endregion

				#region 本地错误

				if (!exitFlag && !string.IsNullOrEmpty(item.LocalStatus))
				{
                    var _ErrorModelList = Editor.Domain.Common.JsonHelper.Deserialize<List<LocalStatusModel>>(item.LocalStatus);
                    if (_ErrorModelList != null && _ErrorModelList.Count > 0)
                    {
                        errorItem.Code = _ErrorModelList[0].ErrorCode;
                        errorItem.Desc = stringReference.GetReference(ErrorManager.GetValidationResult(_ErrorModelList[0].ErrorCode).Message);
                        exitFlag = true;
                    }
				}

                #endregion

                if (exitFlag)
                {
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
        }
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private  void CheckSublinkParentBatches(List<long> phoneId)
        {
            try
            {
                CollectSublinkGroupKeys(phoneId);
                var taskSplit = TaskSplitHelper<long>.SplitCollectionsByPer(phoneId, EditorConfig.TaskCount);

                Parallel.ForEach(taskSplit, (collection) =>
                {
                    _SendData_Phone(collection);
                });
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private  void CollectSublinkGroupKeys(List<long> phoneId)
        {
            try
            {
                var _DicParentGroup = new ConcurrentDictionary<long, long>();
                var _DicParentPlan = new ConcurrentDictionary<long, long>();


                var taskSplit = TaskSplitHelper<long>.SplitCollectionsByPer(phoneId, EditorConfig.TaskCount);
                var _SqlColumn = new SqlColumn[]
                {
                        new SqlColumn{ColumnName=JW_Phone.UUID},
                        new SqlColumn{ColumnName=JW_Phone.PlanUUID},
                        new SqlColumn{ColumnName=JW_Phone.GroupUUID}
                };


                Parallel.ForEach(taskSplit, (collection) =>
                {
                    var _SqlWhere = new List<SqlWhere> { Factory.DalFactory.EditorDB.Phone.GetWhereContain(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, JW_Phone.UUID, collection) };


                    // Each batch issues its own query. The results are merged only through the
                    // concurrent sets.
                    BPhone.GetDataReader(taskCommand.Key, _SqlWhere, null, null, reader =>
                                                    {
                                                        while (reader.Read())
                                                        {
                                                            var keywordId = reader.IsDBNull(0) ? 0 : reader.GetInt64(0);
                                                            var planId = reader.IsDBNull(1) ? 0 : reader.GetInt64(1);
                                                            var groupId = reader.IsDBNull(2) ? 0 : reader.GetInt64(2);

                                                            if (!_DicParentGroup.ContainsKey(groupId)) _DicParentGroup.TryAdd(groupId, 0);
                                                            if (!_DicParentPlan.ContainsKey(planId)) _DicParentPlan.TryAdd(planId, 0);
                                                        }
                                                    }, _SqlColumn);
                });

                // Audits receive the complete distinct sets after all batches finish. Empty sets
                // skip the call.
                if (_DicParentPlan != null && _DicParentPlan.Count > 0) ProcessPlanBatches(_DicParentPlan.Keys.ToList(), EDataType.Plan);
                if (_DicParentGroup != null && _DicParentGroup.Count > 0) ProcessGroupBatches(_DicParentGroup.Keys.ToList(), EDataType.Group);

            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private  void ProcessPhoneBatches(List<long> phoneId)
        {
            try
            {
                var taskSplit = TaskSplitHelper<long>.SplitCollectionsByPer(phoneId, EditorConfig.TaskCount);

                Parallel.ForEach(taskSplit, (collection) =>
                {
                    _SendData_Phone2(collection);
                });
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private  void ProcessPhoneStatusBatches(List<long> phoneId)
        {
            try
            {
                var taskSplit = TaskSplitHelper<long>.SplitCollectionsByPer(phoneId, EditorConfig.TaskCount);

                Parallel.ForEach(taskSplit, (collection) =>
                {
                    _SendData_Phone3(collection);
                });
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }
	}
}
