/*
 * Copies one row of a data reader into an MPlan by calling the model's SqlSet methods, and
 * separately resets a plan's key, status and timestamp fields to the values used for a newly added
 * record. ReaderToModel has two modes: with no column list it reads a fixed set of 44 columns by
 * name; with a list it reads and assigns only the listed ones. The reader must already be on a
 * row, because every read goes through the DbDataReader name indexer. SetAddDefaultBase touches
 * only identity, status, tag, pause and time fields and leaves every other field as the caller set
 * it. The two methods share no state.
 */
using System;
using System.Runtime.CompilerServices;
using System.Data.Common;
using Editor.Domain.SQL;

using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.BLL.EditorDB;
using Editor.Domain.SQL.Model;

using Editor.Domain.CommEnum;
namespace Editor.BLL.EditorDB
{
    public partial class BPlan
    {
        #region  扩展方法

        /// <summary>
        /// Fills aTargetModel from the reader's current row. Each value is passed to its setter as
        /// an object, so a SQL NULL arrives as DBNull.Value and what happens to it is left to the
        /// setter. With columns given, a partial SELECT can fill just those fields, for example
        /// passing the Name and Budget columns sets only Name and Budget.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReaderToModel(DbDataReader aReader, MPlan aTargetModel, params SqlColumn[] aColumns)
        {
            // Any exception in the reads or setters is logged and rethrown, and the model may be
            // only partly filled. With all columns, a missing column
            // name leaves every field before it set and every field after it untouched.
            try
            {
                // A null model returns before the reader is touched, so a null or unpositioned
                // reader goes unnoticed in this case.
                if (aTargetModel == null)
                {
                    return;
                }


                // Calling with no column arguments gives an empty params array, and passing null
                // explicitly gives null; both select the full fixed read below.
                if (aColumns == null || aColumns.Length == 0)
                {
                    // In this mode every one of these column names must exist in the result set,
                    // or the indexer throws on the first missing one.
                    aTargetModel.SqlSetUUID(aReader["UUID"]);
                    aTargetModel.SqlSetID(aReader["ID"]);
                    aTargetModel.SqlSetLocalStatus(aReader["LocalStatus"]);
                    aTargetModel.SqlSetOnlineStatus(aReader["OnlineStatus"]);
                    aTargetModel.SqlSetRepeatStatus(aReader["RepeatStatus"]);
                    aTargetModel.SqlSetConflictsStatus(aReader["ConflictsStatus"]);
                    aTargetModel.SqlSetChildStatus(aReader["ChildStatus"]);
                    aTargetModel.SqlSetTag(aReader["Tag"]);
                    aTargetModel.SqlSetTagBak(aReader["TagBak"]);
                    aTargetModel.SqlSetPause(aReader["Pause"]);
                    aTargetModel.SqlSetPauseBak(aReader["PauseBak"]);
                    aTargetModel.SqlSetRepeat(aReader["Repeat"]);
                    aTargetModel.SqlSetRepeatBak(aReader["RepeatBak"]);
                    aTargetModel.SqlSetName(aReader["Name"]);
                    aTargetModel.SqlSetNameBak(aReader["NameBak"]);
                    aTargetModel.SqlSetPinYin(aReader["PinYin"]);
                    aTargetModel.SqlSetPinYinBak(aReader["PinYinBak"]);
                    aTargetModel.SqlSetBudget(aReader["Budget"]);
                    aTargetModel.SqlSetBudgetBak(aReader["BudgetBak"]);
                    aTargetModel.SqlSetRegions(aReader["Regions"]);
                    aTargetModel.SqlSetRegionsBak(aReader["RegionsBak"]);
                    aTargetModel.SqlSetSearchIntention(aReader["SearchIntention"]);
                    aTargetModel.SqlSetSearchIntentionBak(aReader["SearchIntentionBak"]);
                    aTargetModel.SqlSetPrecise(aReader["Precise"]);
                    aTargetModel.SqlSetPreciseBak(aReader["PreciseBak"]);
                    aTargetModel.SqlSetSchedule(aReader["Schedule"]);
                    aTargetModel.SqlSetScheduleBak(aReader["ScheduleBak"]);
                    aTargetModel.SqlSetStartDate(aReader["StartDate"]);
                    aTargetModel.SqlSetStartDateBak(aReader["StartDateBak"]);
                    aTargetModel.SqlSetEndDate(aReader["EndDate"]);
                    aTargetModel.SqlSetEndDateBak(aReader["EndDateBak"]);
                    aTargetModel.SqlSetExtendAdType(aReader["ExtendAdType"]);
                    aTargetModel.SqlSetExtendAdTypeBak(aReader["ExtendAdTypeBak"]);
                    aTargetModel.SqlSetPriceRatio(aReader["PriceRatio"]);
                    aTargetModel.SqlSetPriceRatioBak(aReader["PriceRatioBak"]);
                    aTargetModel.SqlSetNegative(aReader["Negative"]);
                    aTargetModel.SqlSetNegativeBak(aReader["NegativeBak"]);
                    aTargetModel.SqlSetExactNegative(aReader["ExactNegative"]);
                    aTargetModel.SqlSetExactNegativeBak(aReader["ExactNegativeBak"]);
                    // The two count columns, like the status columns, UUID, ID and LastUpdateTime,
                    // have no Bak partner, unlike the other plan fields.
                    aTargetModel.SqlSetNegativeCount(aReader["NegativeCount"]);
                    aTargetModel.SqlSetExactNegativeCount(aReader["ExactNegativeCount"]);
                    aTargetModel.SqlSetDeviceType(aReader["DeviceType"]);
                    aTargetModel.SqlSetDeviceTypeBak(aReader["DeviceTypeBak"]);
                    aTargetModel.SqlSetLastUpdateTime(aReader["LastUpdateTime"]);
                }
                else
                {
                    // Columns are handled in the order given. A name listed twice is read and set
                    // twice, and the later read wins.
                    foreach (SqlColumn aItem in aColumns)
                    {
                        // The value is read before the switch, so a listed column absent from the
                        // reader throws even if its name has no case below.
                        var aValue = aReader[aItem.ColumnName];
                        // A C# string switch matches exactly and case-sensitively. A name such as
                        // "uuid", or any name not listed below, is read and then silently ignored,
                        // leaving that field unchanged.
                        switch (aItem.ColumnName)
                        {
                            case "UUID":
                                aTargetModel.SqlSetUUID(aValue);
                                break;
                            case "ID":
                                aTargetModel.SqlSetID(aValue);
                                break;
                            case "LocalStatus":
                                aTargetModel.SqlSetLocalStatus(aValue);
                                break;
                            case "OnlineStatus":
                                aTargetModel.SqlSetOnlineStatus(aValue);
                                break;
                            case "RepeatStatus":
                                aTargetModel.SqlSetRepeatStatus(aValue);
                                break;
                            case "ConflictsStatus":
                                aTargetModel.SqlSetConflictsStatus(aValue);
                                break;
                            case "ChildStatus":
                                aTargetModel.SqlSetChildStatus(aValue);
                                break;
                            case "Tag":
                                aTargetModel.SqlSetTag(aValue);
                                break;
                            case "TagBak":
                                aTargetModel.SqlSetTagBak(aValue);
                                break;
                            case "Pause":
                                aTargetModel.SqlSetPause(aValue);
                                break;
                            case "PauseBak":
                                aTargetModel.SqlSetPauseBak(aValue);
                                break;
                            case "Repeat":
                                aTargetModel.SqlSetRepeat(aValue);
                                break;
                            case "RepeatBak":
                                aTargetModel.SqlSetRepeatBak(aValue);
                                break;
                            case "Name":
                                aTargetModel.SqlSetName(aValue);
                                break;
                            case "NameBak":
                                aTargetModel.SqlSetNameBak(aValue);
                                break;
                            case "PinYin":
                                aTargetModel.SqlSetPinYin(aValue);
                                break;
                            case "PinYinBak":
                                aTargetModel.SqlSetPinYinBak(aValue);
                                break;
                            case "Budget":
                                aTargetModel.SqlSetBudget(aValue);
                                break;
                            case "BudgetBak":
                                aTargetModel.SqlSetBudgetBak(aValue);
                                break;
                            case "Regions":
                                aTargetModel.SqlSetRegions(aValue);
                                break;
                            case "RegionsBak":
                                aTargetModel.SqlSetRegionsBak(aValue);
                                break;
                            case "SearchIntention":
                                aTargetModel.SqlSetSearchIntention(aValue);
                                break;
                            case "SearchIntentionBak":
                                aTargetModel.SqlSetSearchIntentionBak(aValue);
                                break;
                            case "Precise":
                                aTargetModel.SqlSetPrecise(aValue);
                                break;
                            case "PreciseBak":
                                aTargetModel.SqlSetPreciseBak(aValue);
                                break;
                            case "Schedule":
                                aTargetModel.SqlSetSchedule(aValue);
                                break;
                            case "ScheduleBak":
                                aTargetModel.SqlSetScheduleBak(aValue);
                                break;
                            case "StartDate":
                                aTargetModel.SqlSetStartDate(aValue);
                                break;
                            case "StartDateBak":
                                aTargetModel.SqlSetStartDateBak(aValue);
                                break;
                            case "EndDate":
                                aTargetModel.SqlSetEndDate(aValue);
                                break;
                            case "EndDateBak":
                                aTargetModel.SqlSetEndDateBak(aValue);
                                break;
                            case "ExtendAdType":
                                aTargetModel.SqlSetExtendAdType(aValue);
                                break;
                            case "ExtendAdTypeBak":
                                aTargetModel.SqlSetExtendAdTypeBak(aValue);
                                break;
                            case "PriceRatio":
                                aTargetModel.SqlSetPriceRatio(aValue);
                                break;
                            case "PriceRatioBak":
                                aTargetModel.SqlSetPriceRatioBak(aValue);
                                break;
                            case "Negative":
                                aTargetModel.SqlSetNegative(aValue);
                                break;
                            case "NegativeBak":
                                aTargetModel.SqlSetNegativeBak(aValue);
                                break;
                            case "ExactNegative":
                                aTargetModel.SqlSetExactNegative(aValue);
                                break;
                            case "ExactNegativeBak":
                                aTargetModel.SqlSetExactNegativeBak(aValue);
                                break;
                            case "NegativeCount":
                                aTargetModel.SqlSetNegativeCount(aValue);
                                break;
                            case "ExactNegativeCount":
                                aTargetModel.SqlSetExactNegativeCount(aValue);
                                break;
                            case "DeviceType":
                                aTargetModel.SqlSetDeviceType(aValue);
                                break;
                            case "DeviceTypeBak":
                                aTargetModel.SqlSetDeviceTypeBak(aValue);
                                break;
                            case "LastUpdateTime":
                                aTargetModel.SqlSetLastUpdateTime(aValue);
                                break;
                        }
                    }
                }
            }
            catch (Exception aExp)
            {
                // Logged and rethrown, so the caller can tell a failed copy from a full one.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(aExp);
                // A bare throw rethrows the same exception with its original stack trace, after
                // the log call has run.
                throw;
            }
        }

        #endregion

        #region  批量合集

        /// <summary>
        /// 赋值添加的默认值
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetAddDefaultBase(DBKey aKey, Editor.Domain.EditorDB.MPlan aSource)
        {
            // Unlike ReaderToModel, failures here are only logged and not rethrown, so the caller
            // gets no signal that the reset did not finish.
            try
            {
                // A null plan is a no-op, with no exception and nothing logged.
                if (aSource != null)
                {
                    // Each call asks GuidFactory for a new UUID tied to aKey. If that call throws,
                    // nothing on aSource has been changed yet. ID is set to 0 so the record
                    // carries no numeric id before it is saved.
                    aSource.UUID = Editor.BLL.Factory.GuidFactory.GetGuid(aKey);
                    aSource.ID = 0;

                    // Only the fields assigned from here to LastUpdateTime are reset. Name,
                    // Budget, Regions, dates and the other data fields, with their Bak copies,
                    // keep whatever values the caller already set.
                    aSource.LocalStatus = String.Empty;
                    aSource.OnlineStatus = EOnlineStatus.None;
                    aSource.RepeatStatus = 0;
                    aSource.ConflictsStatus = EConflictsStatus.Default;
                    aSource.ChildStatus = EChildStatus.Default;
                    // Tag and its backup are both set to Add, so the current and backup values
                    // agree from the start, for example Tag equals TagBak equals ETagType.Add.
                    aSource.Tag = ETagType.Add;
                    aSource.TagBak = ETagType.Add;
                    // Pause and PauseBak both start as enable, so comparing them shows no pending
                    // change.
                    aSource.Pause = EPause.enable;
                    aSource.PauseBak = EPause.enable;
                    // DateTime.Now is local machine time, not UTC, so this timestamp follows the
                    // time zone of the machine running the code.
                    aSource.LastUpdateTime = DateTime.Now;
                }
            }
            catch (Exception aExp)
            {
                // Errors are logged and swallowed. The plan may be left with a new UUID and some
                // but not all of the defaults applied.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(aExp);
            }
        }

        #endregion

    }
}
