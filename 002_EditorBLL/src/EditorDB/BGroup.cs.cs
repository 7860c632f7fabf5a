using Editor.Domain.EditorDB;
using System;
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace Editor.BLL.EditorDB
{
	public partial class BGroup
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ReaderToModel(DbDataReader aReader, MGroup aTargetModel, params Editor.Domain.SQL.Model.SqlColumn[] aColumns)
		{
			try
			{
				// A null model returns without logging anything. A null reader throws on first use
				// and is logged below.
				if (aTargetModel == null) { return; }
				// A null or empty column list reads every known column. Each one must then exist
				// in the reader, or the lookup throws at the first missing name and the fields
				// after it keep their old values.
				if ((aColumns == null) || (aColumns.Length == 0)) // 如果列数组为空,则按照旧的方式读取全部列
				{
					aTargetModel.SqlSetUUID(aReader[JW_Group.CONFIG.UUID]);
					aTargetModel.SqlSetID(aReader[JW_Group.CONFIG.ID]);
					aTargetModel.SqlSetPlanUUID(aReader[JW_Group.CONFIG.PlanUUID]);
					aTargetModel.SqlSetPlanID(aReader[JW_Group.CONFIG.PlanID]);
					aTargetModel.SqlSetLocalStatus(aReader[JW_Group.CONFIG.LocalStatus]);
					aTargetModel.SqlSetOnlineStatus(aReader[JW_Group.CONFIG.OnlineStatus]);
					aTargetModel.SqlSetRepeatStatus(aReader[JW_Group.CONFIG.RepeatStatus]);
					aTargetModel.SqlSetConflictsStatus(aReader[JW_Group.CONFIG.ConflictsStatus]);
					aTargetModel.SqlSetChildStatus(aReader[JW_Group.CONFIG.ChildStatus]);
					aTargetModel.SqlSetTag(aReader[JW_Group.CONFIG.Tag]);
					aTargetModel.SqlSetTagBak(aReader[JW_Group.CONFIG.TagBak]);
					aTargetModel.SqlSetPause(aReader[JW_Group.CONFIG.Pause]);
					aTargetModel.SqlSetPauseBak(aReader[JW_Group.CONFIG.PauseBak]);
					aTargetModel.SqlSetRepeat(aReader[JW_Group.CONFIG.Repeat]);
					aTargetModel.SqlSetRepeatBak(aReader[JW_Group.CONFIG.RepeatBak]);
					aTargetModel.SqlSetName(aReader[JW_Group.CONFIG.Name]);
					aTargetModel.SqlSetNameBak(aReader[JW_Group.CONFIG.NameBak]);
					aTargetModel.SqlSetPinYin(aReader[JW_Group.CONFIG.PinYin]);
					aTargetModel.SqlSetPinYinBak(aReader[JW_Group.CONFIG.PinYinBak]);
					aTargetModel.SqlSetPrice(aReader[JW_Group.CONFIG.Price]);
					aTargetModel.SqlSetPriceBak(aReader[JW_Group.CONFIG.PriceBak]);
					aTargetModel.SqlSetNegative(aReader[JW_Group.CONFIG.Negative]);
					aTargetModel.SqlSetNegativeBak(aReader[JW_Group.CONFIG.NegativeBak]);
					aTargetModel.SqlSetExactNegative(aReader[JW_Group.CONFIG.ExactNegative]);
					aTargetModel.SqlSetExactNegativeBak(aReader[JW_Group.CONFIG.ExactNegativeBak]);
					aTargetModel.SqlSetNegativeCount(aReader[JW_Group.CONFIG.NegativeCount]);
					aTargetModel.SqlSetExactNegativeCount(aReader[JW_Group.CONFIG.ExactNegativeCount]);
					aTargetModel.SqlSetImageIDs(aReader[JW_Group.CONFIG.ImageIDs]);
					aTargetModel.SqlSetImageCounts(aReader[JW_Group.CONFIG.ImageCounts]);
					aTargetModel.SqlSetImagePCCount(aReader[JW_Group.CONFIG.ImagePCCount]);
					aTargetModel.SqlSetImageMobileCount(aReader[JW_Group.CONFIG.ImageMobileCount]);
					aTargetModel.SqlSetLastUpdateTime(aReader[JW_Group.CONFIG.LastUpdateTime]);
				}
				else
				{
					foreach (var tmpColumn in aColumns)
					{
						object tmpValue = null;
						// The lookup runs before the switch, so a name the switch ignores must
						// still exist in the reader, or the whole call stops here.
						tmpValue = aReader[tmpColumn.ColumnName];

						// Names match exactly and are case-sensitive. Unknown names fall to
						// default and are skipped. A repeated column just sets the same field
						// again, and column order does not matter.
						switch (tmpColumn.ColumnName)
						{
							case JW_Group.CONFIG.UUID:
								aTargetModel.SqlSetUUID(tmpValue);
								break;
							case JW_Group.CONFIG.ID:
								aTargetModel.SqlSetID(tmpValue);
								break;
							case JW_Group.CONFIG.PlanUUID:
								aTargetModel.SqlSetPlanUUID(tmpValue);
								break;
							case JW_Group.CONFIG.PlanID:
								aTargetModel.SqlSetPlanID(tmpValue);
								break;
							case JW_Group.CONFIG.LocalStatus:
								aTargetModel.SqlSetLocalStatus(tmpValue);
								break;
							case JW_Group.CONFIG.OnlineStatus:
								aTargetModel.SqlSetOnlineStatus(tmpValue);
								break;
							case JW_Group.CONFIG.RepeatStatus:
								aTargetModel.SqlSetRepeatStatus(tmpValue);
								break;
							case JW_Group.CONFIG.ConflictsStatus:
								aTargetModel.SqlSetConflictsStatus(tmpValue);
								break;
							case JW_Group.CONFIG.ChildStatus:
								aTargetModel.SqlSetChildStatus(tmpValue);
								break;
							case JW_Group.CONFIG.Tag:
								aTargetModel.SqlSetTag(tmpValue);
								break;
							case JW_Group.CONFIG.TagBak:
								aTargetModel.SqlSetTagBak(tmpValue);
								break;
							case JW_Group.CONFIG.Pause:
								aTargetModel.SqlSetPause(tmpValue);
								break;
							case JW_Group.CONFIG.PauseBak:
								aTargetModel.SqlSetPauseBak(tmpValue);
								break;
							case JW_Group.CONFIG.Repeat:
								aTargetModel.SqlSetRepeat(tmpValue);
								break;
							case JW_Group.CONFIG.RepeatBak:
								aTargetModel.SqlSetRepeatBak(tmpValue);
								break;
							case JW_Group.CONFIG.Name:
								aTargetModel.SqlSetName(tmpValue);
								break;
							case JW_Group.CONFIG.NameBak:
								aTargetModel.SqlSetNameBak(tmpValue);
								break;
							case JW_Group.CONFIG.PinYin:
								aTargetModel.SqlSetPinYin(tmpValue);
								break;
							case JW_Group.CONFIG.PinYinBak:
								aTargetModel.SqlSetPinYinBak(tmpValue);
								break;
							case JW_Group.CONFIG.Price:
								aTargetModel.SqlSetPrice(tmpValue);
								break;
							case JW_Group.CONFIG.PriceBak:
								aTargetModel.SqlSetPriceBak(tmpValue);
								break;
							case JW_Group.CONFIG.Negative:
								aTargetModel.SqlSetNegative(tmpValue);
								break;
							case JW_Group.CONFIG.NegativeBak:
								aTargetModel.SqlSetNegativeBak(tmpValue);
								break;
							case JW_Group.CONFIG.ExactNegative:
								aTargetModel.SqlSetExactNegative(tmpValue);
								break;
							case JW_Group.CONFIG.ExactNegativeBak:
								aTargetModel.SqlSetExactNegativeBak(tmpValue);
								break;
							case JW_Group.CONFIG.NegativeCount:
								aTargetModel.SqlSetNegativeCount(tmpValue);
								break;
							case JW_Group.CONFIG.ExactNegativeCount:
								aTargetModel.SqlSetExactNegativeCount(tmpValue);
								break;
							case JW_Group.CONFIG.ImageIDs:
								aTargetModel.SqlSetImageIDs(tmpValue);
								break;
							case JW_Group.CONFIG.ImageCounts:
								aTargetModel.SqlSetImageCounts(tmpValue);
								break;
							case JW_Group.CONFIG.ImagePCCount:
								aTargetModel.SqlSetImagePCCount(tmpValue);
								break;
							case JW_Group.CONFIG.ImageMobileCount:
								aTargetModel.SqlSetImageMobileCount(tmpValue);
								break;
							case JW_Group.CONFIG.LastUpdateTime:
								aTargetModel.SqlSetLastUpdateTime(tmpValue);
								break;
							default:
								break;
						}
					}
				}
			}
			catch (Exception exp)
			{
				// Errors are logged and never rethrown, so callers cannot tell a failed read from
				// a full one, and the model may be partly filled.
				Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exp);
			}
		}

		/// <summary>
		/// Resets identity, status, tag, pause, image and time fields for a newly added group.
		/// Name, price, negatives and their backup fields keep whatever the caller set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetAddDefaultBase(Editor.Domain.Common.DBKey aKey, MGroup aSource)
		{
			try
			{
				// A null source is skipped without logging.
				if (aSource == null) { return; }
				
				// A new UUID is generated from the key, and ID 0 marks the group as not yet
				// assigned one.
				aSource.UUID = Editor.BLL.Factory.GuidFactory.GetGuid(aKey);
				aSource.ID = 0;
				aSource.LocalStatus = string.Empty;
				aSource.OnlineStatus = Editor.Domain.CommEnum.EOnlineStatus.Empty;
				aSource.RepeatStatus = 0;
				aSource.ConflictsStatus = 0;
				aSource.ChildStatus = Editor.Domain.CommEnum.EChildStatus.None;
				aSource.Tag = Editor.Domain.CommEnum.ETagType.None;
				aSource.TagBak = Editor.Domain.CommEnum.ETagType.None;
				// Tag, TagBak, Pause and PauseBak are set to the same values so that they start
				// out matching.
				aSource.Pause = Editor.Domain.CommEnum.EPause.StartUp;
				aSource.PauseBak = Editor.Domain.CommEnum.EPause.StartUp;

				aSource.ImageIDs = string.Empty;
				aSource.ImageCounts = 0;
				aSource.ImagePCCount = 0;
				aSource.ImageMobileCount = 0;

				// This is local time, not UTC.
				aSource.LastUpdateTime = DateTime.Now;
			}
			catch (Exception exp)
			{
				Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exp);
			}
		}

	}
}
