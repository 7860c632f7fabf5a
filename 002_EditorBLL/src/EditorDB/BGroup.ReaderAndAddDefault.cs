/*
 * Fills an MGroup from the current row of a data reader and resets an MGroup to default values
 * before it is added. ReaderToModel either reads every group column by name in a fixed order or
 * only the columns the caller lists, and hands each raw reader value to the model's matching
 * SqlSet method. SetAddDefaultBase gives the model a fresh UUID from the supplied key and clears
 * its status, tag, pause and image fields. The two methods share no state and both return at once
 * when the model is null.
 */
using Editor.Domain.EditorDB;
using System;
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace Editor.BLL.EditorDB
{
	public partial class BGroup
	{
		/// <summary>
		/// The list in aColumns picks which fields are filled: each listed column is read from the
		/// reader by name, and only fields named in the switch reach the model, so the rest of the
		/// model keeps whatever values it already had.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ReaderToModel(DbDataReader aReader, MGroup aTargetModel, params Editor.Domain.SQL.Model.SqlColumn[] aColumns)
		{
			try
			{
				if (aTargetModel == null) { return; }
				if ((aColumns == null) || (aColumns.Length == 0)) // 如果列数组为空,则按照旧的方式读取全部列
				{
					// In this branch the reader must expose every group column, since each one is
					// read by name; a query that selects only UUID and Name would fail at the ID
					// read, and the exception is logged and rethrown.
					aTargetModel.SqlSetUUID(aReader[JW_Group.UUID]);
					// Each value is passed on exactly as the reader returns it, possibly DBNull,
					// so any conversion is left to the SqlSet methods.
					aTargetModel.SqlSetID(aReader[JW_Group.ID]);
					aTargetModel.SqlSetPlanUUID(aReader[JW_Group.PlanUUID]);
					aTargetModel.SqlSetPlanID(aReader[JW_Group.PlanID]);
					aTargetModel.SqlSetLocalStatus(aReader[JW_Group.LocalStatus]);
					aTargetModel.SqlSetOnlineStatus(aReader[JW_Group.OnlineStatus]);
					aTargetModel.SqlSetRepeatStatus(aReader[JW_Group.RepeatStatus]);
					aTargetModel.SqlSetConflictsStatus(aReader[JW_Group.ConflictsStatus]);
					aTargetModel.SqlSetChildStatus(aReader[JW_Group.ChildStatus]);
					aTargetModel.SqlSetTag(aReader[JW_Group.Tag]);
					aTargetModel.SqlSetTagBak(aReader[JW_Group.TagBak]);
					aTargetModel.SqlSetPause(aReader[JW_Group.Pause]);
					aTargetModel.SqlSetPauseBak(aReader[JW_Group.PauseBak]);
					aTargetModel.SqlSetRepeat(aReader[JW_Group.Repeat]);
					aTargetModel.SqlSetRepeatBak(aReader[JW_Group.RepeatBak]);
					aTargetModel.SqlSetName(aReader[JW_Group.Name]);
					aTargetModel.SqlSetNameBak(aReader[JW_Group.NameBak]);
					aTargetModel.SqlSetPinYin(aReader[JW_Group.PinYin]);
					aTargetModel.SqlSetPinYinBak(aReader[JW_Group.PinYinBak]);
					aTargetModel.SqlSetPrice(aReader[JW_Group.Price]);
					aTargetModel.SqlSetPriceBak(aReader[JW_Group.PriceBak]);
					aTargetModel.SqlSetNegative(aReader[JW_Group.Negative]);
					aTargetModel.SqlSetNegativeBak(aReader[JW_Group.NegativeBak]);
					aTargetModel.SqlSetExactNegative(aReader[JW_Group.ExactNegative]);
					aTargetModel.SqlSetExactNegativeBak(aReader[JW_Group.ExactNegativeBak]);
					aTargetModel.SqlSetNegativeCount(aReader[JW_Group.NegativeCount]);
					aTargetModel.SqlSetExactNegativeCount(aReader[JW_Group.ExactNegativeCount]);
					aTargetModel.SqlSetImageIDs(aReader[JW_Group.ImageIDs]);
					aTargetModel.SqlSetImageCounts(aReader[JW_Group.ImageCounts]);
					aTargetModel.SqlSetImagePCCount(aReader[JW_Group.ImagePCCount]);
					aTargetModel.SqlSetImageMobileCount(aReader[JW_Group.ImageMobileCount]);
					aTargetModel.SqlSetLastUpdateTime(aReader[JW_Group.LastUpdateTime]);
				}
				else
				{
					// For example, columns Name and Price set only Name and Price; UUID, ID and
					// every other field stay as they were before the call.
					foreach (var tmpColumn in aColumns)
					{
						object tmpValue = null;
						// The value is read before the switch, so a listed column must exist in
						// the result set even when its name matches no case below.
						tmpValue = aReader[tmpColumn.ColumnName];

						switch (tmpColumn.ColumnName)
						{
							case JW_Group.UUID:
								aTargetModel.SqlSetUUID(tmpValue);
								break;
							case JW_Group.ID:
								aTargetModel.SqlSetID(tmpValue);
								break;
							case JW_Group.PlanUUID:
								aTargetModel.SqlSetPlanUUID(tmpValue);
								break;
							case JW_Group.PlanID:
								aTargetModel.SqlSetPlanID(tmpValue);
								break;
							case JW_Group.LocalStatus:
								aTargetModel.SqlSetLocalStatus(tmpValue);
								break;
							case JW_Group.OnlineStatus:
								aTargetModel.SqlSetOnlineStatus(tmpValue);
								break;
							case JW_Group.RepeatStatus:
								aTargetModel.SqlSetRepeatStatus(tmpValue);
								break;
							case JW_Group.ConflictsStatus:
								aTargetModel.SqlSetConflictsStatus(tmpValue);
								break;
							case JW_Group.ChildStatus:
								aTargetModel.SqlSetChildStatus(tmpValue);
								break;
							case JW_Group.Tag:
								aTargetModel.SqlSetTag(tmpValue);
								break;
							case JW_Group.TagBak:
								aTargetModel.SqlSetTagBak(tmpValue);
								break;
							case JW_Group.Pause:
								aTargetModel.SqlSetPause(tmpValue);
								break;
							case JW_Group.PauseBak:
								aTargetModel.SqlSetPauseBak(tmpValue);
								break;
							case JW_Group.Repeat:
								aTargetModel.SqlSetRepeat(tmpValue);
								break;
							case JW_Group.RepeatBak:
								aTargetModel.SqlSetRepeatBak(tmpValue);
								break;
							case JW_Group.Name:
								aTargetModel.SqlSetName(tmpValue);
								break;
							case JW_Group.NameBak:
								aTargetModel.SqlSetNameBak(tmpValue);
								break;
							case JW_Group.PinYin:
								aTargetModel.SqlSetPinYin(tmpValue);
								break;
							case JW_Group.PinYinBak:
								aTargetModel.SqlSetPinYinBak(tmpValue);
								break;
							case JW_Group.Price:
								aTargetModel.SqlSetPrice(tmpValue);
								break;
							case JW_Group.PriceBak:
								aTargetModel.SqlSetPriceBak(tmpValue);
								break;
							case JW_Group.Negative:
								aTargetModel.SqlSetNegative(tmpValue);
								break;
							case JW_Group.NegativeBak:
								aTargetModel.SqlSetNegativeBak(tmpValue);
								break;
							case JW_Group.ExactNegative:
								aTargetModel.SqlSetExactNegative(tmpValue);
								break;
							case JW_Group.ExactNegativeBak:
								aTargetModel.SqlSetExactNegativeBak(tmpValue);
								break;
							case JW_Group.NegativeCount:
								aTargetModel.SqlSetNegativeCount(tmpValue);
								break;
							case JW_Group.ExactNegativeCount:
								aTargetModel.SqlSetExactNegativeCount(tmpValue);
								break;
							case JW_Group.ImageIDs:
								aTargetModel.SqlSetImageIDs(tmpValue);
								break;
							case JW_Group.ImageCounts:
								aTargetModel.SqlSetImageCounts(tmpValue);
								break;
							case JW_Group.ImagePCCount:
								aTargetModel.SqlSetImagePCCount(tmpValue);
								break;
							case JW_Group.ImageMobileCount:
								aTargetModel.SqlSetImageMobileCount(tmpValue);
								break;
							case JW_Group.LastUpdateTime:
								aTargetModel.SqlSetLastUpdateTime(tmpValue);
								break;
							// A column name with no matching case is read but has no effect on the
							// model.
							default:
								break;
						}
					}
				}
			}
			catch (Exception exp)
			{
				// Errors are logged and rethrown, so callers can tell a failed read from a full
				// one; the model may be partly filled.
				Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exp);
				throw;
			}
		}

		/// <summary>
		/// Unlike ReaderToModel, errors here are only logged and not rethrown, so after a failure
		/// the caller gets no signal and the model may be only partly reset.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetAddDefaultBase(Editor.Domain.Common.DBKey aKey, MGroup aSource)
		{
			try
			{
				if (aSource == null) { return; }
				
				// The UUID comes from the factory for the given key, while ID is set to 0; plan,
				// name, pinyin, price and negative fields are not touched and keep the caller's
				// values.
				aSource.UUID = Editor.BLL.Factory.GuidFactory.GetGuid(aKey);
				aSource.ID = 0;
				aSource.LocalStatus = string.Empty;
				aSource.OnlineStatus = Editor.Domain.CommEnum.EOnlineStatus.None;
				// RepeatStatus is set to a plain 0 rather than an enum member, unlike the status
				// fields after it.
				aSource.RepeatStatus = 0;
				aSource.ConflictsStatus = Editor.Domain.CommEnum.EConflictsStatus.Default;
				aSource.ChildStatus = Editor.Domain.CommEnum.EChildStatus.Default;
				// Each field that has a Bak copy (Tag, Pause) gets the same default in both, so
				// the current and Bak values match on a new row.
				aSource.Tag = Editor.Domain.CommEnum.ETagType.Default;
				aSource.TagBak = Editor.Domain.CommEnum.ETagType.Default;
				aSource.Pause = Editor.Domain.CommEnum.EPause.enable;
				aSource.PauseBak = Editor.Domain.CommEnum.EPause.enable;

				// The image fields start empty: no image IDs and all three counts at 0.
				aSource.ImageIDs = string.Empty;
				aSource.ImageCounts = 0;
				aSource.ImagePCCount = 0;
				aSource.ImageMobileCount = 0;

				// DateTime.Now gives local machine time, not UTC.
				aSource.LastUpdateTime = DateTime.Now;
			}
			catch (Exception exp)
			{
				Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exp);
			}
		}

	}
}
