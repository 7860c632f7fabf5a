/*
 * Copies the current row of a DbDataReader into an MWindows model by passing each column's raw
 * object value to the model's matching SqlSet method, so any conversion, including of DBNull, is
 * done by those setters. With no column list, fifty fixed column names are read in a set order, so
 * the result set must contain every one of them. With a list, only the named columns are read, and
 * each value is routed to its setter by a switch on the name. The reader must already be
 * positioned on a row, because every value comes from its indexer.
 */
namespace Editor.BLL.EditorDB
{
	using System;
	using System.Data.Common;
	using System.Runtime.CompilerServices;
	using Editor.Domain.EditorDB;
	using Editor.Domain.SQL.Model;
	
	public partial class BWindows
	{
		/// <summary>
		/// 从Reader中获取Model的字段值，可以少调用几个非常耗时的获取方法(属性)，提高运行速度
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ReaderToModel(DbDataReader aReader, MWindows aTargetModel, params SqlColumn[] aColumns)
		{
			// Any exception from the reader or a setter is caught, logged and rethrown, so the
			// caller learns of it; the model may be left partly filled with the fields set before
			// the failure.
			try
			{
				// A null model ends the call quietly: nothing is read from the reader, nothing is
				// logged and no exception is raised. A null reader is not checked here; it fails
				// on the first indexer access and goes through the catch below.
				if (aTargetModel == null)
				{
					return;
				}
				//没有指定字段的话，就把所有的列加进去
				if (aColumns == null || aColumns.Length == 0)
				{
					// Each name is looked up in the reader one by one. If the query returns all of
					// these but LastUpdateTime, the first 49 setters run, the last lookup throws,
					// and the model keeps those 49 values.
					aTargetModel.SqlSetUUID(aReader["UUID"]);
					aTargetModel.SqlSetID(aReader["ID"]);
					aTargetModel.SqlSetPlanUUID(aReader["PlanUUID"]);
					aTargetModel.SqlSetPlanID(aReader["PlanID"]);
					aTargetModel.SqlSetGroupUUID(aReader["GroupUUID"]);
					aTargetModel.SqlSetGroupID(aReader["GroupID"]);
					aTargetModel.SqlSetConflictsStatus(aReader["ConflictsStatus"]);
					aTargetModel.SqlSetRepeatStatus(aReader["RepeatStatus"]);
					aTargetModel.SqlSetOnlineStatus(aReader["OnlineStatus"]);
					aTargetModel.SqlSetLocalStatus(aReader["LocalStatus"]);
					aTargetModel.SqlSetTag(aReader["Tag"]);
					aTargetModel.SqlSetTagBak(aReader["TagBak"]);
					aTargetModel.SqlSetPause(aReader["Pause"]);
					aTargetModel.SqlSetPauseBak(aReader["PauseBak"]);
					aTargetModel.SqlSetRepeat(aReader["Repeat"]);
					aTargetModel.SqlSetRepeatBak(aReader["RepeatBak"]);
					aTargetModel.SqlSetTitle1(aReader["Title1"]);
					aTargetModel.SqlSetTitle1Bak(aReader["Title1Bak"]);
					aTargetModel.SqlSetDescription1(aReader["Description1"]);
					aTargetModel.SqlSetDescription1Bak(aReader["Description1Bak"]);
					aTargetModel.SqlSetUrl1(aReader["Url1"]);
					aTargetModel.SqlSetUrl1Bak(aReader["Url1Bak"]);
					aTargetModel.SqlSetImage1(aReader["Image1"]);
					aTargetModel.SqlSetImage1Bak(aReader["Image1Bak"]);
					aTargetModel.SqlSetTitle2(aReader["Title2"]);
					aTargetModel.SqlSetTitle2Bak(aReader["Title2Bak"]);
					aTargetModel.SqlSetDescription2(aReader["Description2"]);
					aTargetModel.SqlSetDescription2Bak(aReader["Description2Bak"]);
					aTargetModel.SqlSetUrl2(aReader["Url2"]);
					aTargetModel.SqlSetUrl2Bak(aReader["Url2Bak"]);
					aTargetModel.SqlSetImage2(aReader["Image2"]);
					aTargetModel.SqlSetImage2Bak(aReader["Image2Bak"]);
					aTargetModel.SqlSetTitle3(aReader["Title3"]);
					aTargetModel.SqlSetTitle3Bak(aReader["Title3Bak"]);
					aTargetModel.SqlSetDescription3(aReader["Description3"]);
					aTargetModel.SqlSetDescription3Bak(aReader["Description3Bak"]);
					aTargetModel.SqlSetUrl3(aReader["Url3"]);
					aTargetModel.SqlSetUrl3Bak(aReader["Url3Bak"]);
					aTargetModel.SqlSetImage3(aReader["Image3"]);
					aTargetModel.SqlSetImage3Bak(aReader["Image3Bak"]);
					aTargetModel.SqlSetTitle4(aReader["Title4"]);
					aTargetModel.SqlSetTitle4Bak(aReader["Title4Bak"]);
					aTargetModel.SqlSetDescription4(aReader["Description4"]);
					aTargetModel.SqlSetDescription4Bak(aReader["Description4Bak"]);
					aTargetModel.SqlSetUrl4(aReader["Url4"]);
					aTargetModel.SqlSetUrl4Bak(aReader["Url4Bak"]);
					aTargetModel.SqlSetImage4(aReader["Image4"]);
					aTargetModel.SqlSetImage4Bak(aReader["Image4Bak"]);
					aTargetModel.SqlSetCause(aReader["Cause"]);
					aTargetModel.SqlSetLastUpdateTime(aReader["LastUpdateTime"]);
				}
				else
				{
					//根据设定的字段，只添加需要的属性
					foreach (SqlColumn column in aColumns)
					{
						// The value is read before the switch, so every listed name must exist in
						// the reader even when no case handles it. A name that exists but matches
						// no case is read and then dropped. A name listed twice reads the column
						// twice and sets the same field twice.
						object val = null;
						{
							val = aReader[column.ColumnName];
						}
						// C# string switches compare exactly and are case-sensitive, so a column
						// given as "uuid" matches no case and leaves the model unchanged. This
						// holds even if the reader lookup above accepted that spelling.
						switch (column.ColumnName)
						{
							// Each case pairs one column name with the same setter used in the
							// full-row branch above. A new column has to be added in both places,
							// or the two branches will fill different sets of fields.
							case "UUID":
								aTargetModel.SqlSetUUID(val);
								break;
							case "ID":
								aTargetModel.SqlSetID(val);
								break;
							case "PlanUUID":
								aTargetModel.SqlSetPlanUUID(val);
								break;
							case "PlanID":
								aTargetModel.SqlSetPlanID(val);
								break;
							case "GroupUUID":
								aTargetModel.SqlSetGroupUUID(val);
								break;
							case "GroupID":
								aTargetModel.SqlSetGroupID(val);
								break;
							case "ConflictsStatus":
								aTargetModel.SqlSetConflictsStatus(val);
								break;
							case "RepeatStatus":
								aTargetModel.SqlSetRepeatStatus(val);
								break;
							case "OnlineStatus":
								aTargetModel.SqlSetOnlineStatus(val);
								break;
							case "LocalStatus":
								aTargetModel.SqlSetLocalStatus(val);
								break;
							case "Tag":
								aTargetModel.SqlSetTag(val);
								break;
							case "TagBak":
								aTargetModel.SqlSetTagBak(val);
								break;
							case "Pause":
								aTargetModel.SqlSetPause(val);
								break;
							case "PauseBak":
								aTargetModel.SqlSetPauseBak(val);
								break;
							case "Repeat":
								aTargetModel.SqlSetRepeat(val);
								break;
							case "RepeatBak":
								aTargetModel.SqlSetRepeatBak(val);
								break;
							case "Title1":
								aTargetModel.SqlSetTitle1(val);
								break;
							case "Title1Bak":
								aTargetModel.SqlSetTitle1Bak(val);
								break;
							case "Description1":
								aTargetModel.SqlSetDescription1(val);
								break;
							case "Description1Bak":
								aTargetModel.SqlSetDescription1Bak(val);
								break;
							case "Url1":
								aTargetModel.SqlSetUrl1(val);
								break;
							case "Url1Bak":
								aTargetModel.SqlSetUrl1Bak(val);
								break;
							case "Image1":
								aTargetModel.SqlSetImage1(val);
								break;
							case "Image1Bak":
								aTargetModel.SqlSetImage1Bak(val);
								break;
							case "Title2":
								aTargetModel.SqlSetTitle2(val);
								break;
							case "Title2Bak":
								aTargetModel.SqlSetTitle2Bak(val);
								break;
							case "Description2":
								aTargetModel.SqlSetDescription2(val);
								break;
							case "Description2Bak":
								aTargetModel.SqlSetDescription2Bak(val);
								break;
							case "Url2":
								aTargetModel.SqlSetUrl2(val);
								break;
							case "Url2Bak":
								aTargetModel.SqlSetUrl2Bak(val);
								break;
							case "Image2":
								aTargetModel.SqlSetImage2(val);
								break;
							case "Image2Bak":
								aTargetModel.SqlSetImage2Bak(val);
								break;
							case "Title3":
								aTargetModel.SqlSetTitle3(val);
								break;
							case "Title3Bak":
								aTargetModel.SqlSetTitle3Bak(val);
								break;
							case "Description3":
								aTargetModel.SqlSetDescription3(val);
								break;
							case "Description3Bak":
								aTargetModel.SqlSetDescription3Bak(val);
								break;
							case "Url3":
								aTargetModel.SqlSetUrl3(val);
								break;
							case "Url3Bak":
								aTargetModel.SqlSetUrl3Bak(val);
								break;
							case "Image3":
								aTargetModel.SqlSetImage3(val);
								break;
							case "Image3Bak":
								aTargetModel.SqlSetImage3Bak(val);
								break;
							case "Title4":
								aTargetModel.SqlSetTitle4(val);
								break;
							case "Title4Bak":
								aTargetModel.SqlSetTitle4Bak(val);
								break;
							case "Description4":
								aTargetModel.SqlSetDescription4(val);
								break;
							case "Description4Bak":
								aTargetModel.SqlSetDescription4Bak(val);
								break;
							case "Url4":
								aTargetModel.SqlSetUrl4(val);
								break;
							case "Url4Bak":
								aTargetModel.SqlSetUrl4Bak(val);
								break;
							case "Image4":
								aTargetModel.SqlSetImage4(val);
								break;
							case "Image4Bak":
								aTargetModel.SqlSetImage4Bak(val);
								break;
							case "Cause":
								aTargetModel.SqlSetCause(val);
								break;
							case "LastUpdateTime":
								aTargetModel.SqlSetLastUpdateTime(val);
								break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// The failed fill is logged and rethrown to the caller.
				Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
				// The bare throw rethrows the caught exception with its original stack trace, so
				// the caller sees where the reader or setter failed, not this catch block.
				throw;
			}
		}

	}
}
