/*
 * Copies one row of a DbDataReader into an MKeyword by handing raw column values to the model's
 * SqlSet methods. Column names are never written out; each one comes from
 * StringTable.StringTable.GetString with a numeric id, and both paths use the same 44 ids. With no
 * column list, all 44 mapped columns are read in a fixed order. With a list, only the listed
 * columns are read, and each is routed by name through an if-else chain. The reader must already
 * be on a row, because the method never calls Read; any exception is logged and swallowed.
 */
using System;
using System.Data.Common;
using System.Runtime.CompilerServices;
using Editor.Domain.EditorDB;
using Bootstrap2;
using Editor.Domain.SQL.Model;
using Editor.Domain;

namespace Editor.BLL.EditorDB
{
    public partial class BKeyword
    {
        /// <summary>
        /// NoInlining tells the JIT to keep this method as its own call rather than inlining it
        /// into callers, so it keeps its own stack frame. It is static, returns nothing and reports
        /// failure only through the log in the catch block below, so callers cannot tell a fully
        /// filled model from a partly filled one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReaderToModel(DbDataReader aReader, MKeyword aTargetModel, params SqlColumn[] aColumns)
        {
            // The whole body sits in one try block, so a failure at any step stops all later
            // steps. Setters that already ran keep their values. For example, if the lookup for
            // the tenth column throws, the first nine setters have run and the other thirty-five
            // have not.
            try
            {
                // A null target model ends the call quietly before the reader is touched, so no
                // column is read and nothing is logged.
                if (aTargetModel == null)
                {
                    return;
                }
                // A null or empty params array both mean "read every mapped column". Calling
                // ReaderToModel(reader, model) with no columns therefore takes this branch.
                if (null == aColumns || aColumns.Length == 0)
                {
                    // The raw object from the reader indexer goes straight to each setter. This
                    // method does no type conversion and no DBNull check. In this path every one
                    // of the 44 names must exist in the reader's result set; the first failing
                    // lookup or setter jumps to the catch block and skips the rest.
                    aTargetModel.SqlSetUUID(aReader[StringTable.StringTable.GetString(12488)]);
                    aTargetModel.SqlSetID(aReader[StringTable.StringTable.GetString(21694)]);
                    aTargetModel.SqlSetPlanUUID(aReader[StringTable.StringTable.GetString(19130)]);
                    aTargetModel.SqlSetPlanID(aReader[StringTable.StringTable.GetString(21660)]);
                    aTargetModel.SqlSetGroupUUID(aReader[StringTable.StringTable.GetString(19108)]);
                    aTargetModel.SqlSetGroupID(aReader[StringTable.StringTable.GetString(21676)]);
                    aTargetModel.SqlSetConflictsStatus(aReader[StringTable.StringTable.GetString(19214)]);
                    aTargetModel.SqlSetRepeatStatus(aReader[StringTable.StringTable.GetString(19186)]);
                    aTargetModel.SqlSetOnlineStatus(aReader[StringTable.StringTable.GetString(22598)]);
                    aTargetModel.SqlSetMobileOnlineStatus(aReader[StringTable.StringTable.GetString(22758)]);
                    aTargetModel.SqlSetLocalStatus(aReader[StringTable.StringTable.GetString(19160)]);
                    // Several fields come in pairs, each with a plain setter and a Bak setter that
                    // read two different columns. Both columns must be present in the result set
                    // for this full path to finish.
                    aTargetModel.SqlSetTag(aReader[StringTable.StringTable.GetString(19150)]);
                    aTargetModel.SqlSetTagBak(aReader[StringTable.StringTable.GetString(42976)]);
                    aTargetModel.SqlSetPause(aReader[StringTable.StringTable.GetString(23806)]);
                    aTargetModel.SqlSetPauseBak(aReader[StringTable.StringTable.GetString(102696)]);
                    aTargetModel.SqlSetRepeat(aReader[StringTable.StringTable.GetString(102716)]);
                    aTargetModel.SqlSetRepeatBak(aReader[StringTable.StringTable.GetString(102732)]);
                    aTargetModel.SqlSetWord(aReader[StringTable.StringTable.GetString(18164)]);
                    aTargetModel.SqlSetWordBak(aReader[StringTable.StringTable.GetString(107104)]);
                    aTargetModel.SqlSetWordLength(aReader[StringTable.StringTable.GetString(107122)]);
                    aTargetModel.SqlSetWordLengthBak(aReader[StringTable.StringTable.GetString(107146)]);
                    aTargetModel.SqlSetPinYin(aReader[StringTable.StringTable.GetString(102772)]);
                    aTargetModel.SqlSetPinYinBak(aReader[StringTable.StringTable.GetString(102788)]);
                    aTargetModel.SqlSetPrice(aReader[StringTable.StringTable.GetString(24220)]);
                    aTargetModel.SqlSetPriceBak(aReader[StringTable.StringTable.GetString(102810)]);
                    aTargetModel.SqlSetVisitUrl(aReader[StringTable.StringTable.GetString(24484)]);
                    aTargetModel.SqlSetVisitUrlBak(aReader[StringTable.StringTable.GetString(106094)]);
                    aTargetModel.SqlSetMatchType(aReader[StringTable.StringTable.GetString(24316)]);
                    aTargetModel.SqlSetMatchTypeBak(aReader[StringTable.StringTable.GetString(107176)]);
                    aTargetModel.SqlSetMobileVisitUrl(aReader[StringTable.StringTable.GetString(24374)]);
                    aTargetModel.SqlSetMobileVisitUrlBak(aReader[StringTable.StringTable.GetString(106056)]);
                    aTargetModel.SqlSetQuality(aReader[StringTable.StringTable.GetString(22660)]);
                    aTargetModel.SqlSetMobileQuality(aReader[StringTable.StringTable.GetString(22692)]);
                    aTargetModel.SqlSetPCLowestPrice(aReader[StringTable.StringTable.GetString(24442)]);
                    aTargetModel.SqlSetMobileLowestPrice(aReader[StringTable.StringTable.GetString(107204)]);
                    aTargetModel.SqlSetLeftLowestPrice(aReader[StringTable.StringTable.GetString(107242)]);
                    // Each setter here is called exactly once, in the order written. If a setter
                    // depends on a field set earlier, that field must stay above it in this list.
                    aTargetModel.SqlSetLastUpdateTime(aReader[StringTable.StringTable.GetString(27668)]);
                    aTargetModel.SqlSetRankMobile(aReader[StringTable.StringTable.GetString(40380)]);
                    aTargetModel.SqlSetRankPC(aReader[StringTable.StringTable.GetString(40404)]);
                    aTargetModel.SqlSetPCLeftThreePrice(aReader[StringTable.StringTable.GetString(107276)]);
                    aTargetModel.SqlSetPCLeftPrice(aReader[StringTable.StringTable.GetString(107312)]);
                    aTargetModel.SqlSetRankTime(aReader[StringTable.StringTable.GetString(40444)]);
                    aTargetModel.SqlSetRankRegion(aReader[StringTable.StringTable.GetString(40420)]);
                    // This list and the else-if chain below hold the same 44 id-to-setter pairs. A
                    // new column has to be added to both, or the full read and the selective read
                    // will fill different fields.
                    aTargetModel.SqlSetTab(aReader[StringTable.StringTable.GetString(107338)]);
                }
                else
                {
                    // Columns are handled in the order the caller lists them. If a column appears
                    // twice, its setter runs twice with the same reader value.
                    foreach (SqlColumn column in aColumns)
                    {
                        // The null set here is always replaced on the next line, since the reader
                        // indexer either returns a value or throws.
                        object value = null;
                        // The value is read before the name is matched. A listed column that is
                        // missing from the reader therefore raises an exception even if no branch
                        // below would use it, and the loop ends at that column. A null element in
                        // aColumns fails here too, on the ColumnName access.
                        value = aReader[column.ColumnName];
                        // Names are compared with the string == operator, which is ordinal and
                        // case-sensitive. A column whose name differs from the table string only
                        // in letter case matches no branch and is dropped without any message.
                        string columnName = column.ColumnName;
                        // For each column, the chain calls GetString again for every branch it
                        // tests until one matches. A name that matches nothing costs 44 lookups,
                        // while a name matching the first branch costs one.
                        if (columnName == StringTable.StringTable.GetString(12488))
                        {
                            // In each branch the setter gets the value already read above, so the
                            // reader indexer is used once per listed column, whichever branch
                            // matches.
                            aTargetModel.SqlSetUUID(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(21694))
                        {
                            aTargetModel.SqlSetID(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(19130))
                        {
                            aTargetModel.SqlSetPlanUUID(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(21660))
                        {
                            aTargetModel.SqlSetPlanID(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(19108))
                        {
                            aTargetModel.SqlSetGroupUUID(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(21676))
                        {
                            aTargetModel.SqlSetGroupID(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(19214))
                        {
                            aTargetModel.SqlSetConflictsStatus(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(19186))
                        {
                            aTargetModel.SqlSetRepeatStatus(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(22598))
                        {
                            aTargetModel.SqlSetOnlineStatus(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(22758))
                        {
                            aTargetModel.SqlSetMobileOnlineStatus(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(19160))
                        {
                            aTargetModel.SqlSetLocalStatus(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(19150))
                        {
                            aTargetModel.SqlSetTag(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(42976))
                        {
                            aTargetModel.SqlSetTagBak(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(23806))
                        {
                            aTargetModel.SqlSetPause(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(102696))
                        {
                            aTargetModel.SqlSetPauseBak(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(102716))
                        {
                            aTargetModel.SqlSetRepeat(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(102732))
                        {
                            aTargetModel.SqlSetRepeatBak(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(18164))
                        {
                            aTargetModel.SqlSetWord(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(107104))
                        {
                            aTargetModel.SqlSetWordBak(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(107122))
                        {
                            aTargetModel.SqlSetWordLength(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(107146))
                        {
                            aTargetModel.SqlSetWordLengthBak(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(102772))
                        {
                            aTargetModel.SqlSetPinYin(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(102788))
                        {
                            aTargetModel.SqlSetPinYinBak(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(24220))
                        {
                            aTargetModel.SqlSetPrice(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(102810))
                        {
                            aTargetModel.SqlSetPriceBak(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(24484))
                        {
                            aTargetModel.SqlSetVisitUrl(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(106094))
                        {
                            aTargetModel.SqlSetVisitUrlBak(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(24316))
                        {
                            aTargetModel.SqlSetMatchType(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(107176))
                        {
                            aTargetModel.SqlSetMatchTypeBak(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(24374))
                        {
                            aTargetModel.SqlSetMobileVisitUrl(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(106056))
                        {
                            aTargetModel.SqlSetMobileVisitUrlBak(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(22660))
                        {
                            aTargetModel.SqlSetQuality(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(22692))
                        {
                            aTargetModel.SqlSetMobileQuality(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(24442))
                        {
                            aTargetModel.SqlSetPCLowestPrice(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(107204))
                        {
                            aTargetModel.SqlSetMobileLowestPrice(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(107242))
                        {
                            aTargetModel.SqlSetLeftLowestPrice(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(27668))
                        {
                            aTargetModel.SqlSetLastUpdateTime(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(40380))
                        {
                            aTargetModel.SqlSetRankMobile(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(40404))
                        {
                            aTargetModel.SqlSetRankPC(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(107276))
                        {
                            aTargetModel.SqlSetPCLeftThreePrice(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(107312))
                        {
                            aTargetModel.SqlSetPCLeftPrice(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(40444))
                        {
                            aTargetModel.SqlSetRankTime(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(40420))
                        {
                            aTargetModel.SqlSetRankRegion(value);
                        }
                        else if (columnName == StringTable.StringTable.GetString(107338))
                        {
                            // A column name that matches none of the 44 ids falls out of the chain
                            // with no effect. Extra columns in the list are read from the reader
                            // but never stored.
                            aTargetModel.SqlSetTab(value);
                        }
                    }
                }
            }
            catch(System.Exception ex)
            {
                // The exception is only logged through the service locator's log parent and is not
                // rethrown. After a failure, the caller receives the same model object with
                // whatever setters ran before the fault. A null reader also ends up here, since
                // the first reader index throws inside the try block.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
