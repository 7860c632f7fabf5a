/*
 * Copies the current row of a DbDataReader into an MPCShortSublinks model by handing each raw
 * column value to the model's matching SqlSet method, which does any conversion. With no column
 * list it reads a fixed set of 58 named columns. With a list it reads only the listed columns, in
 * the order given, so a caller can fill a model from a narrower SELECT. The reader is only read
 * from, never advanced, so the caller must already have moved it onto a row. The model is filled
 * in place and nothing is returned.
 */
using System;
using System.Data.Common;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Security.Principal;
using Editor.Domain.SQL.Model;
using Editor.Domain.EditorDB;

namespace Editor.BLL.EditorDB
{
	public partial class BPCShortSublinks{
	#region NMethods
		
		/// <summary>
		/// The method is kept out of JIT inlining, so it stays a separate frame in stack traces,
		/// including the one logged in the catch block below.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ReaderToModel( DbDataReader aReader , MPCShortSublinks aTargetModel , params SqlColumn[] aColumns ){
			// Any failure inside, such as a column missing from the reader or a value a setter
			// cannot take, is caught below, logged and rethrown. Setters that ran before the
			// failure keep their values, so the model can be left partly filled.
			try{
				// A null model ends the call at once: the reader is not touched, nothing is logged
				// and no exception is raised, so a caller cannot tell this case from a successful
				// copy.
				if( aTargetModel == null ){
					return ;
				}
				
				// A null or empty column list selects the full mapping. In that branch every one
				// of the 58 names must be present in the reader's result set, because looking up
				// an absent name through the DbDataReader string indexer throws and aborts the
				// rest of the copy.
				if( aColumns == null || aColumns.Length == 0 ){
					// Values are passed as plain objects exactly as the reader returns them, so a
					// database NULL reaches the setter as DBNull.Value. How NULL and type
					// mismatches are handled is decided inside each SqlSet method.
					aTargetModel.SqlSetUUID( aReader[ "UUID" ] ) ;
					aTargetModel.SqlSetID( aReader[ "ID" ] ) ;
					aTargetModel.SqlSetPlanUUID( aReader[ "PlanUUID" ] ) ;
					aTargetModel.SqlSetPlanID( aReader[ "PlanID" ] ) ;
					aTargetModel.SqlSetGroupUUID( aReader[ "GroupUUID" ] ) ;
					aTargetModel.SqlSetGroupID( aReader[ "GroupID" ] ) ;
					aTargetModel.SqlSetConflictsStatus( aReader[ "ConflictsStatus" ] ) ;
					aTargetModel.SqlSetRepeatStatus( aReader[ "RepeatStatus" ] ) ;
					aTargetModel.SqlSetOnlineStatus( aReader[ "OnlineStatus" ] ) ;
					aTargetModel.SqlSetLocalStatus( aReader[ "LocalStatus" ] ) ;
					aTargetModel.SqlSetTag( aReader[ "Tag" ] ) ;
					aTargetModel.SqlSetTagBak( aReader[ "TagBak" ] ) ;
					aTargetModel.SqlSetPause( aReader[ "Pause" ] ) ;
					aTargetModel.SqlSetPauseBak( aReader[ "PauseBak" ] ) ;
					aTargetModel.SqlSetRepeat( aReader[ "Repeat" ] ) ;
					aTargetModel.SqlSetRepeatBak( aReader[ "RepeatBak" ] ) ;
					// Each of the ten Text and Url slots has its own Bak column, read right after
					// it, so the full mapping takes four columns per slot, or 40 of the 58.
					aTargetModel.SqlSetText1( aReader[ "Text1" ] ) ;
					aTargetModel.SqlSetText1Bak( aReader[ "Text1Bak" ] ) ;
					aTargetModel.SqlSetUrl1( aReader[ "Url1" ] ) ;
					aTargetModel.SqlSetUrl1Bak( aReader[ "Url1Bak" ] ) ;
					aTargetModel.SqlSetText2( aReader[ "Text2" ] ) ;
					aTargetModel.SqlSetText2Bak( aReader[ "Text2Bak" ] ) ;
					aTargetModel.SqlSetUrl2( aReader[ "Url2" ] ) ;
					aTargetModel.SqlSetUrl2Bak( aReader[ "Url2Bak" ] ) ;
					aTargetModel.SqlSetText3( aReader[ "Text3" ] ) ;
					aTargetModel.SqlSetText3Bak( aReader[ "Text3Bak" ] ) ;
					aTargetModel.SqlSetUrl3( aReader[ "Url3" ] ) ;
					aTargetModel.SqlSetUrl3Bak( aReader[ "Url3Bak" ] ) ;
					aTargetModel.SqlSetText4( aReader[ "Text4" ] ) ;
					aTargetModel.SqlSetText4Bak( aReader[ "Text4Bak" ] ) ;
					aTargetModel.SqlSetUrl4( aReader[ "Url4" ] ) ;
					aTargetModel.SqlSetUrl4Bak( aReader[ "Url4Bak" ] ) ;
					aTargetModel.SqlSetText5( aReader[ "Text5" ] ) ;
					aTargetModel.SqlSetText5Bak( aReader[ "Text5Bak" ] ) ;
					aTargetModel.SqlSetUrl5( aReader[ "Url5" ] ) ;
					aTargetModel.SqlSetUrl5Bak( aReader[ "Url5Bak" ] ) ;
					aTargetModel.SqlSetText6( aReader[ "Text6" ] ) ;
					aTargetModel.SqlSetText6Bak( aReader[ "Text6Bak" ] ) ;
					aTargetModel.SqlSetUrl6( aReader[ "Url6" ] ) ;
					aTargetModel.SqlSetUrl6Bak( aReader[ "Url6Bak" ] ) ;
					aTargetModel.SqlSetText7( aReader[ "Text7" ] ) ;
					aTargetModel.SqlSetText7Bak( aReader[ "Text7Bak" ] ) ;
					aTargetModel.SqlSetUrl7( aReader[ "Url7" ] ) ;
					aTargetModel.SqlSetUrl7Bak( aReader[ "Url7Bak" ] ) ;
					aTargetModel.SqlSetText8( aReader[ "Text8" ] ) ;
					aTargetModel.SqlSetText8Bak( aReader[ "Text8Bak" ] ) ;
					aTargetModel.SqlSetUrl8( aReader[ "Url8" ] ) ;
					aTargetModel.SqlSetUrl8Bak( aReader[ "Url8Bak" ] ) ;
					aTargetModel.SqlSetText9( aReader[ "Text9" ] ) ;
					aTargetModel.SqlSetText9Bak( aReader[ "Text9Bak" ] ) ;
					aTargetModel.SqlSetUrl9( aReader[ "Url9" ] ) ;
					aTargetModel.SqlSetUrl9Bak( aReader[ "Url9Bak" ] ) ;
					aTargetModel.SqlSetText10( aReader[ "Text10" ] ) ;
					aTargetModel.SqlSetText10Bak( aReader[ "Text10Bak" ] ) ;
					aTargetModel.SqlSetUrl10( aReader[ "Url10" ] ) ;
					aTargetModel.SqlSetUrl10Bak( aReader[ "Url10Bak" ] ) ;
					aTargetModel.SqlSetCause( aReader[ "Cause" ] ) ;
					// LastUpdateTime is the last column read, so if any earlier lookup or setter
					// fails it stays unset along with every field after the failure point.
					aTargetModel.SqlSetLastUpdateTime( aReader[ "LastUpdateTime" ] ) ;
				}
				else{
					// Setters run in the order of aColumns. A duplicate name reads the same row
					// value twice and calls the same setter twice, which leaves the same result.
					// For example, columns {ID, Tag} cause two reads and two setter calls, and all
					// other fields of the model keep whatever values they had before.
					foreach( SqlColumn tColumn in aColumns ){
						System.Object tTargetValue = null ;
						
						// The value is fetched before the switch, so a name missing from the
						// reader throws even when no case would use it. A name the reader has but
						// the switch lacks is read and then dropped without any error.
						tTargetValue = aReader[ tColumn.ColumnName ] ;
						// Only ColumnName is used from each SqlColumn. Matching here is exact and
						// case-sensitive, so a name such as "uuid" matches no case and is skipped,
						// even if the reader's own lookup accepted it.
						switch( tColumn.ColumnName ){
							case "UUID" :
								aTargetModel.SqlSetUUID( tTargetValue ) ;
							break ; 
							
							case "ID" :
								aTargetModel.SqlSetID( tTargetValue ) ;
							break ; 
							
							case "PlanUUID" :
								aTargetModel.SqlSetPlanUUID( tTargetValue ) ;
							break ; 
							
							case "PlanID" :
								aTargetModel.SqlSetPlanID( tTargetValue ) ;
							break ; 
							
							case "GroupUUID" :
								aTargetModel.SqlSetGroupUUID( tTargetValue ) ;
							break ; 
							
							case "GroupID" :
								aTargetModel.SqlSetGroupID( tTargetValue ) ;
							break ; 
							
							case "ConflictsStatus" :
								aTargetModel.SqlSetConflictsStatus( tTargetValue ) ;
							break ; 
							
							case "RepeatStatus" :
								aTargetModel.SqlSetRepeatStatus( tTargetValue ) ;
							break ; 
							
							case "OnlineStatus" :
								aTargetModel.SqlSetOnlineStatus( tTargetValue ) ;
							break ; 
							
							case "LocalStatus" :
								aTargetModel.SqlSetLocalStatus( tTargetValue ) ;
							break ; 
							
							case "Tag" :
								aTargetModel.SqlSetTag( tTargetValue ) ;
							break ; 
							
							case "TagBak" :
								aTargetModel.SqlSetTagBak( tTargetValue ) ;
							break ; 
							
							case "Pause" :
								aTargetModel.SqlSetPause( tTargetValue ) ;
							break ; 
							
							case "PauseBak" :
								aTargetModel.SqlSetPauseBak( tTargetValue ) ;
							break ; 
							
							case "Repeat" :
								aTargetModel.SqlSetRepeat( tTargetValue ) ;
							break ; 
							
							case "RepeatBak" :
								aTargetModel.SqlSetRepeatBak( tTargetValue ) ;
							break ; 
							
							case "Text1" :
								aTargetModel.SqlSetText1( tTargetValue ) ;
							break ; 
							
							case "Text1Bak" :
								aTargetModel.SqlSetText1Bak( tTargetValue ) ;
							break ; 
							
							case "Url1" :
								aTargetModel.SqlSetUrl1( tTargetValue ) ;
							break ; 
							
							case "Url1Bak" :
								aTargetModel.SqlSetUrl1Bak( tTargetValue ) ;
							break ; 
							
							case "Text2" :
								aTargetModel.SqlSetText2( tTargetValue ) ;
							break ; 
							
							case "Text2Bak" :
								aTargetModel.SqlSetText2Bak( tTargetValue ) ;
							break ; 
							
							case "Url2" :
								aTargetModel.SqlSetUrl2( tTargetValue ) ;
							break ; 
							
							case "Url2Bak" :
								aTargetModel.SqlSetUrl2Bak( tTargetValue ) ;
							break ; 
							
							case "Text3" :
								aTargetModel.SqlSetText3( tTargetValue ) ;
							break ; 
							
							case "Text3Bak" :
								aTargetModel.SqlSetText3Bak( tTargetValue ) ;
							break ; 
							
							case "Url3" :
								aTargetModel.SqlSetUrl3( tTargetValue ) ;
							break ; 
							
							case "Url3Bak" :
								aTargetModel.SqlSetUrl3Bak( tTargetValue ) ;
							break ; 
							
							case "Text4" :
								aTargetModel.SqlSetText4( tTargetValue ) ;
							break ; 
							
							case "Text4Bak" :
								aTargetModel.SqlSetText4Bak( tTargetValue ) ;
							break ; 
							
							case "Url4" :
								aTargetModel.SqlSetUrl4( tTargetValue ) ;
							break ; 
							
							case "Url4Bak" :
								aTargetModel.SqlSetUrl4Bak( tTargetValue ) ;
							break ; 
							
							case "Text5" :
								aTargetModel.SqlSetText5( tTargetValue ) ;
							break ; 
							
							case "Text5Bak" :
								aTargetModel.SqlSetText5Bak( tTargetValue ) ;
							break ; 
							
							case "Url5" :
								aTargetModel.SqlSetUrl5( tTargetValue ) ;
							break ; 
							
							case "Url5Bak" :
								aTargetModel.SqlSetUrl5Bak( tTargetValue ) ;
							break ; 
							
							case "Text6" :
								aTargetModel.SqlSetText6( tTargetValue ) ;
							break ; 
							
							case "Text6Bak" :
								aTargetModel.SqlSetText6Bak( tTargetValue ) ;
							break ; 
							
							case "Url6" :
								aTargetModel.SqlSetUrl6( tTargetValue ) ;
							break ; 
							
							case "Url6Bak" :
								aTargetModel.SqlSetUrl6Bak( tTargetValue ) ;
							break ; 
							
							case "Text7" :
								aTargetModel.SqlSetText7( tTargetValue ) ;
							break ; 
							
							case "Text7Bak" :
								aTargetModel.SqlSetText7Bak( tTargetValue ) ;
							break ; 
							
							case "Url7" :
								aTargetModel.SqlSetUrl7( tTargetValue ) ;
							break ; 
							
							case "Url7Bak" :
								aTargetModel.SqlSetUrl7Bak( tTargetValue ) ;
							break ; 
							
							case "Text8" :
								aTargetModel.SqlSetText8( tTargetValue ) ;
							break ; 
							
							case "Text8Bak" :
								aTargetModel.SqlSetText8Bak( tTargetValue ) ;
							break ; 
							
							case "Url8" :
								aTargetModel.SqlSetUrl8( tTargetValue ) ;
							break ; 
							
							case "Url8Bak" :
								aTargetModel.SqlSetUrl8Bak( tTargetValue ) ;
							break ; 
							
							case "Text9" :
								aTargetModel.SqlSetText9( tTargetValue ) ;
							break ; 
							
							case "Text9Bak" :
								aTargetModel.SqlSetText9Bak( tTargetValue ) ;
							break ; 
							
							case "Url9" :
								aTargetModel.SqlSetUrl9( tTargetValue ) ;
							break ; 
							
							case "Url9Bak" :
								aTargetModel.SqlSetUrl9Bak( tTargetValue ) ;
							break ; 
							
							case "Text10" :
								aTargetModel.SqlSetText10( tTargetValue ) ;
							break ; 
							
							case "Text10Bak" :
								aTargetModel.SqlSetText10Bak( tTargetValue ) ;
							break ; 
							
							case "Url10" :
								aTargetModel.SqlSetUrl10( tTargetValue ) ;
							break ; 
							
							case "Url10Bak" :
								aTargetModel.SqlSetUrl10Bak( tTargetValue ) ;
							break ; 
							
							case "Cause" :
								aTargetModel.SqlSetCause( tTargetValue ) ;
							break ; 
							
							// A list that names none of these cases still reads every listed
							// column from the reader but leaves the model unchanged.
							case "LastUpdateTime" :
								aTargetModel.SqlSetLastUpdateTime( tTargetValue ) ;
							break ; 
						}
					}
				}
			}
			catch( System.Exception ex ){
				// The exception is logged and rethrown, so callers can tell a failed or partial
				// copy from a complete one.
				Bootstrap2.ServiceLocator.GetLogParent().Print.Error( ex ) ;
				// A bare throw rethrows the same exception with its original stack trace, so the
				// logged entry and the caller's exception point to the same failing lookup or
				// setter.
				throw ;
			}
		}
	#endregion
	}
}
