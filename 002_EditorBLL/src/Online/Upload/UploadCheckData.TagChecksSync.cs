using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Windows;
using System.Runtime.CompilerServices;
using Pro.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.Domain.Common;
using Editor.Domain.Common.StringCache;
using Editor.Domain.Common.Upload;
using Editor.BLL.Factory;

namespace Editor.BLL.Online.Upload
{
    public partial class UploadCheckData
    {
        #region 处理检查数据逻辑
        /// <summary>
        /// Checks tag rows for the given ids and data type. It reports duplicate or locally failed
        /// rows as errors and records the rest as correct rows. It then advances the shared
        /// progress count once per id in uuids. Any exception is logged and swallowed, so progress
        /// for the remaining ids is not advanced.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void CheckUploadTags(List<long> uuids, EDataType xDataType)
        {
            try
            {
#if UPLOAD_TAG_TABLE // 标记表（JW_Tag、BTag）与其数据类型（IdPackage、CPackage…）属另一代，本库无此表
                Boolean bcan = true;

                // These five types need no extra permission. Every other type is gated by
                // Permission_AdvancedCreative.
                if (xDataType == EDataType.Account ||
                    xDataType == EDataType.Campaign ||
                    xDataType == EDataType.Group ||
                    xDataType == EDataType.Idea ||
                    xDataType == EDataType.IdPackage)
                {
                    bcan = true;
                }
                else
                {
                    //可以操作高级创意
                    bcan = Permission_AdvancedCreative();
                }

                EUploadDataType uploadDataType = ChangeDataType(xDataType);

                List<SqlWhere> listWhere = new List<SqlWhere>();
                // Campaign tags are filtered on a different column from all other types. The ids
                // in uuids must match that column's meaning.
                if (xDataType == EDataType.Campaign)
                {
                    SqlWhere whereIn = Factory.DalFactory.EditorDB.Tag.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), uuids);
                    listWhere.Add(whereIn);
                }
                else
                {
                    SqlWhere whereIn = Factory.DalFactory.EditorDB.Tag.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(19130), uuids);
                    listWhere.Add(whereIn);
                }

                // The Type filter restricts rows to xDataType, so one call handles a single data
                // type.
                SqlWhere whereTag = Factory.DalFactory.EditorDB.Tag.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(19592), xDataType);
                listWhere.Add(whereTag);

                DBHelper dBHelper = new DBHelper(taskCommand.Key);
                List<MTag> listData = EditorDB.BTag.GetList(dBHelper.Conn, listWhere);

                #region 遍历数据

                if (listData != null && listData.Count > 0)
                {
                    // Rows are grouped by tag type so that SetCorrectRow and idNameMap can tell
                    // Name tags apart.
                    var listGroup = listData.GroupBy(d => d.Type);
                    foreach (var item in listGroup)
                    {
                        List<MTag> listTemp = item.ToList();

                        foreach (JW_Tag dataItem in listTemp)
                        {
                            // Without the advanced-creative permission, every tag row only
                            // produces a type row. No error is reported and nothing is added to
                            // checkResult for upload.
                            if (!bcan)
                            {
                                SetTypeRow(uploadDataType);
                                continue;
                            }

                            UploadCheckErrorItem checkErrorItem = new UploadCheckErrorItem();
                            checkErrorItem.DataType = stringReference.GetReference(uploadDataType.GetAttachBinderData());

                            // This relies on the declared order of EDataType. Types up to CPackage
                            // get a per-item name from GetNameByDataType. Later types reuse the
                            // type's display text as the name.
                            if (xDataType <= EDataType.CPackage)
                            {
                                checkErrorItem.Name = stringReference.GetReference(GetNameByDataType(dataItem.UUID, xDataType));
                            }
                            else
                            {
                                checkErrorItem.Name = stringReference.GetReference(uploadDataType.GetAttachBinderData());
                            }

                            // A non-zero RepeatStatus marks a duplicate. It is reported as an
                            // error and the row is never recorded as correct, even if LocalStatus
                            // also holds errors.
                            if (dataItem.RepeatStatus != 0)
                            {
                                checkErrorItem.Code = dataItem.RepeatStatus;
                                checkErrorItem.Desc = stringReference.GetReference(ErrorManager.GetValidationResult(dataItem.RepeatStatus).Message);

                                ReportErrorItem(uploadDataType, checkErrorItem);
                                // Only Name tags overwrite idNameMap. The stored value is the type
                                // text plus a fixed suffix, not the item's own name.
                                if (item.Key == ETagType.Name)
                                    idNameMap[dataItem.UUID] = uploadDataType.GetAttachBinderData() + StringTable.StringTable.GetString(790);
                            }
                            else
                            {
                                // Only the first LocalStatus entry's ErrorCode is reported. If the
                                // JSON is null or an empty list, the row falls through and is
                                // recorded as correct.
                                if (!string.IsNullOrEmpty(dataItem.LocalStatus))
                                {
                                    List<LocalStatusModel> idLocalStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(dataItem.LocalStatus);
                                    if (idLocalStatus != null && idLocalStatus.Count > 0)
                                    {
                                        checkErrorItem.Code = idLocalStatus[0].ErrorCode;
                                        checkErrorItem.Desc = stringReference.GetReference(ErrorManager.GetValidationResult(idLocalStatus[0].ErrorCode).Message);
                                        ReportErrorItem(uploadDataType, checkErrorItem);

                                        if (item.Key == ETagType.Name)
                                            idNameMap[dataItem.UUID] = uploadDataType.GetAttachBinderData() + StringTable.StringTable.GetString(790);
                                        // This skip keeps a locally failed row out of
                                        // SetCorrectRow.
                                        continue;
                                    }
                                }

                                // 计划使用
                                if (xDataType == EDataType.Campaign)
                                    SetCorrectRow(uploadDataType, item.Key, dataItem.UUID, 0, 0);
                                else if (xDataType == EDataType.Group)
                                    //推广组使用
                                    SetCorrectRow(uploadDataType, item.Key, dataItem.UUID, 0, dataItem.PlanUUID);
                                else
                                    //创意,词,包使用
                                    SetCorrectRow(uploadDataType, item.Key, dataItem.UUID, dataItem.GroupUUID, dataItem.PlanUUID);
                            }
                        }

                    }
                }
                #endregion
#endif

                // Progress counts input ids, not tag rows. With 3 ids and 5 tag rows,
                // processedCount rises by 3. It only rises when the selected type matches
                // xDataType, and an empty uuids list advances nothing.
                foreach (Int64 id in uuids)
                {
                    if (selectResult.DataType == xDataType)
                    {
                        //统计已完成数
                        Pro.Common.MyTools.CountIncrement(ref processedCount);
                        taskCommand.ReportValue(processedCount, totalCount);
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("检测转换异常", ex);
            }
        }

        /// <summary>
        /// This follows the same rules as CheckUploadTags. Campaigns are skipped before any query,
        /// and the ids are matched on one column for Group and on another column for every other
        /// type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void CheckUploadTagsExceptGroup(List<long> uuids, EDataType xDataType)
        {
            try
            {
#if UPLOAD_TAG_TABLE // 标记表（JW_Tag、BTag）与其数据类型（IdPackage、CPackage…）属另一代，本库无此表
                Boolean bcan = true;

                if (xDataType == EDataType.Account ||
                    xDataType == EDataType.Campaign ||
                    xDataType == EDataType.Group ||
                    xDataType == EDataType.Idea ||
                    xDataType == EDataType.IdPackage)
                {
                    bcan = true;
                }
                else
                {
                    //可以操作高级创意
                    bcan = Permission_AdvancedCreative();
                }

                EUploadDataType uploadDataType = ChangeDataType(xDataType);

                // Campaigns return here with no rows reported and no progress added for their ids.
                if (uploadDataType == EUploadDataType.Campaign)
                {
                    return;
                }

                List<SqlWhere> listWhere = new List<SqlWhere>();
                if (xDataType == EDataType.Group)
                {
                    SqlWhere whereIn = Factory.DalFactory.EditorDB.Tag.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), uuids);
                    listWhere.Add(whereIn);
                }
                else
                {
                    SqlWhere whereIn = Factory.DalFactory.EditorDB.Tag.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(19108), uuids);
                    listWhere.Add(whereIn);
                }

                SqlWhere whereTag = Factory.DalFactory.EditorDB.Tag.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(19592), xDataType);
                listWhere.Add(whereTag);

                DBHelper dBHelper = new DBHelper(taskCommand.Key);
                List<MTag> listData = EditorDB.BTag.GetList(dBHelper.Conn, listWhere);

                #region 遍历数据

                if (listData != null && listData.Count > 0)
                {
                    var listGroup = listData.GroupBy(d => d.Type);
                    foreach (var item in listGroup)
                    {
                        List<MTag> listTemp = item.ToList();

                        foreach (JW_Tag dataItem in listTemp)
                        {
                            // Without permission, rows only produce a type row, as in
                            // CheckUploadTags.
                            if (!bcan)
                            {
                                SetTypeRow(uploadDataType);
                                continue;
                            }

                            UploadCheckErrorItem checkErrorItem = new UploadCheckErrorItem();
                            checkErrorItem.DataType = stringReference.GetReference(uploadDataType.GetAttachBinderData());

                            // This depends on EDataType order: only types up to CPackage get
                            // per-item names.
                            if (xDataType <= EDataType.CPackage)
                            {
                                checkErrorItem.Name = stringReference.GetReference(GetNameByDataType(dataItem.UUID, xDataType));
                            }
                            else
                            {
                                checkErrorItem.Name = stringReference.GetReference(uploadDataType.GetAttachBinderData());
                            }

                            if (dataItem.RepeatStatus != 0)
                            {
                                checkErrorItem.Code = dataItem.RepeatStatus;
                                checkErrorItem.Desc = stringReference.GetReference(ErrorManager.GetValidationResult(dataItem.RepeatStatus).Message);

                                ReportErrorItem(uploadDataType, checkErrorItem);

                                if (item.Key == ETagType.Name)
                                    idNameMap[dataItem.UUID] = uploadDataType.GetAttachBinderData() + StringTable.StringTable.GetString(790);
                            }
                            else
                            {
                                // Only the first LocalStatus entry counts. A null or empty list
                                // lets the row through as correct.
                                if (!string.IsNullOrEmpty(dataItem.LocalStatus))
                                {
                                    List<LocalStatusModel> idLocalStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(dataItem.LocalStatus);
                                    if (idLocalStatus != null && idLocalStatus.Count > 0)
                                    {
                                        checkErrorItem.Code = idLocalStatus[0].ErrorCode;
                                        checkErrorItem.Desc = stringReference.GetReference(ErrorManager.GetValidationResult(idLocalStatus[0].ErrorCode).Message);
                                        ReportErrorItem(uploadDataType, checkErrorItem);
                                        if (item.Key == ETagType.Name)
                                            idNameMap[dataItem.UUID] = uploadDataType.GetAttachBinderData() + StringTable.StringTable.GetString(790);
                                        continue;
                                    }
                                }

                                if (xDataType == EDataType.Campaign)
                                    SetCorrectRow(uploadDataType, item.Key, dataItem.UUID, 0, 0);
                                else if (xDataType == EDataType.Group)
                                    //推广组使用
                                    SetCorrectRow(uploadDataType, item.Key, dataItem.UUID, 0, dataItem.PlanUUID);
                                else
                                    //创意,词,包使用
                                    SetCorrectRow(uploadDataType, item.Key, dataItem.UUID, dataItem.GroupUUID, dataItem.PlanUUID);
                            }
                        }
                    }
                }
                #endregion
#endif

                // This adds one step per id, and only for the selected type.
                foreach (Int64 id in uuids)
                {
                    if (selectResult.DataType == xDataType)
                    {
                        //统计已完成数
                        Pro.Common.MyTools.CountIncrement(ref processedCount);
                        taskCommand.ReportValue(processedCount, totalCount);
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("检测转换异常", ex);
            }
        }

        /// <summary>
        /// Handles only types declared after Group, which relies on EDataType order. Account,
        /// Campaign and Group return with no progress reported. Ids are always matched on the same
        /// column used for campaign ids in CheckUploadTags.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void CheckUploadTagsFromType(List<long> uuids, EDataType xDataType)
        {
            try
            {
#if UPLOAD_TAG_TABLE // 标记表（JW_Tag、BTag）与其数据类型（IdPackage、CPackage…）属另一代，本库无此表
                Boolean bcan = true;

                if (xDataType == EDataType.Account ||
                    xDataType == EDataType.Campaign ||
                    xDataType == EDataType.Group ||
                    xDataType == EDataType.Idea ||
                    xDataType == EDataType.IdPackage)
                {
                    bcan = true;
                }
                else
                {
                    //可以操作高级创意
                    bcan = Permission_AdvancedCreative();
                }

                EUploadDataType uploadDataType = ChangeDataType(xDataType);

                List<SqlWhere> listWhere = new List<SqlWhere>();
                // An early return here means those types never query tags or advance
                // processedCount.
                if (xDataType <= EDataType.Group)
                {
                    return;
                }

                SqlWhere whereIn = Factory.DalFactory.EditorDB.Tag.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), uuids);
                listWhere.Add(whereIn);

                SqlWhere whereTag = Factory.DalFactory.EditorDB.Tag.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(19592), xDataType);
                listWhere.Add(whereTag);

                DBHelper dBHelper = new DBHelper(taskCommand.Key);
                List<MTag> listData = EditorDB.BTag.GetList(dBHelper.Conn, listWhere);

                #region 遍历数据

                if (listData != null && listData.Count > 0)
                {
                    var listGroup = listData.GroupBy(d => d.Type);
                    foreach (var item in listGroup)
                    {
                        List<MTag> listTemp = item.ToList();

                        foreach (JW_Tag dataItem in listTemp)
                        {
                            if (!bcan)
                            {
                                SetTypeRow(uploadDataType);
                                continue;
                            }

                            UploadCheckErrorItem checkErrorItem = new UploadCheckErrorItem();
                            checkErrorItem.DataType = stringReference.GetReference(uploadDataType.GetAttachBinderData());

                            // Per-item names are used only for types up to CPackage in enum order.
                            if (xDataType <= EDataType.CPackage)
                            {
                                checkErrorItem.Name = stringReference.GetReference(GetNameByDataType(dataItem.UUID, xDataType));
                            }
                            else
                            {
                                checkErrorItem.Name = stringReference.GetReference(uploadDataType.GetAttachBinderData());
                            }

                            if (dataItem.RepeatStatus != 0)
                            {
                                checkErrorItem.Code = dataItem.RepeatStatus;
                                checkErrorItem.Desc = stringReference.GetReference(ErrorManager.GetValidationResult(dataItem.RepeatStatus).Message);

                                ReportErrorItem(uploadDataType, checkErrorItem);

                                if (item.Key == ETagType.Name)
                                    idNameMap[dataItem.UUID] = uploadDataType.GetAttachBinderData() + StringTable.StringTable.GetString(790);
                            }
                            else
                            {
                                // Only the first decoded status entry is reported. A null or empty
                                // list is treated as no local error.
                                if (!string.IsNullOrEmpty(dataItem.LocalStatus))
                                {
                                    List<LocalStatusModel> idLocalStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(dataItem.LocalStatus);
                                    if (idLocalStatus != null && idLocalStatus.Count > 0)
                                    {
                                        checkErrorItem.Code = idLocalStatus[0].ErrorCode;
                                        checkErrorItem.Desc = stringReference.GetReference(ErrorManager.GetValidationResult(idLocalStatus[0].ErrorCode).Message);
                                        ReportErrorItem(uploadDataType, checkErrorItem);

                                        if (item.Key == ETagType.Name)
                                            idNameMap[dataItem.UUID] = uploadDataType.GetAttachBinderData() + StringTable.StringTable.GetString(790);
                                        continue;
                                    }
                                }

                                // 计划使用
                                if (xDataType == EDataType.Campaign)
                                    SetCorrectRow(uploadDataType, item.Key, dataItem.UUID, 0, 0);
                                else if (xDataType == EDataType.Group)
                                    //推广组使用
                                    SetCorrectRow(uploadDataType, item.Key, dataItem.UUID, 0, dataItem.PlanUUID);
                                else
                                    //创意,词,包使用
                                    SetCorrectRow(uploadDataType, item.Key, dataItem.UUID, dataItem.GroupUUID, dataItem.PlanUUID);
                            }
                        }

                    }
                }
                #endregion
#endif

                // Progress counts input ids, not the tag rows found.
                foreach (Int64 id in uuids)
                {
                    if (selectResult.DataType == xDataType)
                    {
                        //统计已完成数
                        Pro.Common.MyTools.CountIncrement(ref processedCount);
                        taskCommand.ReportValue(processedCount, totalCount);
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("检测转换异常", ex);
            }
        }
        #endregion

        #region 逻辑内部函数
        /// <summary>
        /// 翻译数据类型
        /// </summary>
        /// <param name="inputVaue"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        EUploadDataType ChangeDataType(EDataType inputVaue)
        {
            try
            {
                switch (inputVaue)
                {
                    case EDataType.Plan:
                        return EUploadDataType.Plan;
                    case EDataType.Group:
                        return EUploadDataType.Group;
                    case EDataType.Idea:
                        return EUploadDataType.Idea;

#if UPLOAD_TAG_TABLE
                    case EDataType.IdPackage:
                        return EUploadDataType.IdPackage;

                    case EDataType.CPackage:
                        return EUploadDataType.CPackage;

                    case EDataType.Area:
                        return EUploadDataType.Area;
#endif
                    case EDataType.Keyword:
                        return EUploadDataType.Keyword;
#if UPLOAD_TAG_TABLE

                    case EDataType.IdLink:
                        return EUploadDataType.IdLink;

                    case EDataType.CLink:
                        return EUploadDataType.CLink;

                    case EDataType.Time:
                        return EUploadDataType.Time;
                    case EDataType.IP:
                        return EUploadDataType.IP;

                    case EDataType.TimeType:
                        return EUploadDataType.TimeType;

                    case EDataType.TerminalType:
                        return EUploadDataType.TerminalType;
#endif

                    default:
                        return EUploadDataType.Account;
                }

            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("数据类型转换异常", e);
                return EUploadDataType.Account;
            }
        }

        #region 同步 封装同步操作

        #region 正确数据同步
        //正确数据
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetCorrectRow(EUploadDataType datatype, ETagType type, Int64 uuid, Int64 groupid, Int64 planid)
        {
            try
            {
                UploadCheckProgressItem row = new UploadCheckProgressItem();
                row.DataType = datatype;
                row.isError = false;

                taskCommand.ReportValue(processedCount, totalCount, row);

                AddCheckItem(datatype, type, uuid, groupid, planid);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        void ReportErrorByValues(EUploadDataType datatype,
            String destName, int code, String description)
        {
            try
            {
                UploadCheckProgressItem row = new UploadCheckProgressItem();
                row.DataType = datatype;
                row.isError = true;
                row.ErrorData = new UploadCheckErrorItem();
                row.ErrorData.Name = stringReference.GetReference(destName);
                row.ErrorData.Code = code;
                row.ErrorData.Desc = stringReference.GetReference(description);

                taskCommand.ReportValue(processedCount, totalCount, row);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        void ReportErrorItem(EUploadDataType datatype, UploadCheckErrorItem row)
        {
            try
            {
                UploadCheckProgressItem showRow = new UploadCheckProgressItem();
                showRow.DataType = datatype;
                showRow.isError = true;
                showRow.ErrorData = row;

                taskCommand.ReportValue(processedCount, totalCount, showRow);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ReportEmptyProgress(EUploadDataType datatype)
        {
            try
            {
                UploadCheckProgressItem showRow = new UploadCheckProgressItem();
                showRow.DataType = datatype;
                showRow.isError = null;
                showRow.ErrorData = null;
                taskCommand.ReportValue(processedCount, totalCount, showRow);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        #endregion
        #region 结果同步
        [MethodImpl(MethodImplOptions.NoInlining)]
        void AddCheckItem(EUploadDataType uploadType, ETagType tagType, Int64 uuid, Int64 gid, Int64 pid)
        {
            try
            {
                lock (checkResult)
                {
                    if (!checkResult.Result.ContainsKey(uploadType))
                    {
                        checkResult.Result[uploadType] =
                            new ConcurrentDictionary<ETagType, List<UploadCheckItem>>();
                    }

                    if (!checkResult.Result[uploadType].ContainsKey(tagType))
                    {
                        checkResult.Result[uploadType][tagType] = new List<UploadCheckItem>();
                    }

                    checkResult.Result[uploadType][tagType].Add(new UploadCheckItem()
                    {
                        Uuid = uuid,
                        GroupUuid = gid,
                        PlanUuid = pid
                    });
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        #endregion
        #endregion
        #endregion
    }
}
