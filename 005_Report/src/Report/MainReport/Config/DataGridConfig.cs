/*
 * Holds fixed query settings for report data grids as shared static data, with one nested class
 * per report table. Each nested class fills four public static fields in its static constructor: a
 * one-entry default sort list, the list of grid columns, an index column, and a list of plain
 * column-name strings. Sort and column entries are tagged with the TableName of a matching model
 * type from Report.Model.ReportDB, while ReportColumns entries carry no table. Column names are
 * looked up through StringTable.StringTable.GetString by numeric id, so only the ids can be
 * compared here. Nothing is computed; callers just read the fields.
 */
namespace Report.MainReport.Config
{
    using Report.Model.ReportDB;
    using Report.Model.SQL.Enum;
    using Report.Model.SQL.Model;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// The outer class is only a container with no fields of its own. All data sits in static
    /// fields of the nested classes and is read as DataGridConfig.Account.DefaultSort and the like,
    /// so an instance of this class gives access to nothing extra.
    /// </summary>
    public class DataGridConfig
    {
        /// <summary>
        /// Empty constructor with nothing to set up. The NoInlining attribute only keeps the JIT
        /// from inlining the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataGridConfig()
        {
        }

        /// <summary>
        /// Settings tagged with MAccountRpt.TableName. It is the only class whose default sort id,
        /// 0x26e8, also appears in its own ReportColumns, where it is the last entry.
        /// </summary>
        public class Account
        {
            /// <summary>
            /// C# runs this static constructor once, before the first read of any of the four
            /// fields or the first new Account(), so the fields are filled before anyone sees them.
            /// If a GetString call throws here, the runtime raises TypeInitializationException, and
            /// every later use of Account fails the same way.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            static Account()
            {
                // One SqlSort, descending, on id 0x26e8 of the account table. The list is shared,
                // so code that edits it in place changes the default sort for every later reader.
                Account.DefaultSort = new List<SqlSort>() { new SqlSort { ColumnName = StringTable.StringTable.GetString(0x26e8), Order = ESqlOrder.Desc, TableName = MAccountRpt.TableName } };
                // Five grid columns in display order. Each entry sets only ColumnName and
                // TableName, so the position in this list is the only ordering information. The
                // ids 0x8a00 and 0x304c appear only here and in SingleQueryword.
                Account.GridShowColumns = new List<SqlColumn>
                {
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x89f8), TableName = MAccountRpt.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x8a00), TableName = MAccountRpt.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x304c), TableName = MAccountRpt.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x14a6), TableName = MAccountRpt.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x14b4), TableName = MAccountRpt.TableName }
                };
                // A separate SqlColumn object built with the same id (0x89f8) and table as the
                // first grid column. Editing one object leaves the other unchanged, so keep the
                // two in step.
                Account.IndexColumn = new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x89f8), TableName = MAccountRpt.TableName };
                // Plain strings rather than SqlColumn, so no table is attached. These five ids
                // (0x2702, 0x60e8, 0x89a6, 0x897e, 0x26e8) recur unchanged in nine other classes.
                // Keyword appends to them and InvalidateReport replaces them. Each class builds
                // its own List, so editing one list does not touch the others.
                Account.ReportColumns = new List<string> { StringTable.StringTable.GetString(0x2702), StringTable.StringTable.GetString(0x60e8), StringTable.StringTable.GetString(0x89a6), StringTable.StringTable.GetString(0x897e), StringTable.StringTable.GetString(0x26e8) };
            }

            /// <summary>
            /// Instances carry no state, because every field in this class is static.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Account()
            {
            }

            /// <summary>
            /// Readers all get the same List reference. Across the twelve classes, no default sort
            /// id appears in that class's own GridShowColumns, so the sort column need not be a
            /// displayed one.
            /// </summary>
            public static List<SqlSort> DefaultSort;

            public static List<SqlColumn> GridShowColumns;

            /// <summary>
            /// Holds one column, not a list. Here it is set to the first grid column's id.
            /// </summary>
            public static SqlColumn IndexColumn;

            /// <summary>
            /// Assigned only by the static constructor above; this class never reads it itself.
            /// </summary>
            public static List<string> ReportColumns;
        }

        /// <summary>
        /// Settings tagged with MAccountRegion.TableName. The index column and ReportColumns are
        /// the same as Account's, but the grid ends with the ids 0x2b72 and 0x2b86, the same
        /// closing pair used by CityReport and InvalidateReport.
        /// </summary>
        public class AccountRegion
        {
            /// <summary>
            /// Runs independently of Account's static constructor. Touching AccountRegion does not
            /// initialize Account, because this code never references it.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            static AccountRegion()
            {
                // Descending sort on id 0x8a16, which is used by no other class.
                AccountRegion.DefaultSort = new List<SqlSort> { new SqlSort { ColumnName = StringTable.StringTable.GetString(0x8a16), Order = ESqlOrder.Desc, TableName = MAccountRegion.TableName } };
                // Five columns. The second, 0x14b4, appears in every grid here except Sublink,
                // Fengwu and the empty Queryword list. Here 0x14b4 comes before 0x2b72, while Plan
                // uses the reverse order.
                AccountRegion.GridShowColumns = new List<SqlColumn>
                {
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x89f8), TableName = MAccountRegion.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x14b4), TableName = MAccountRegion.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x8a2a), TableName = MAccountRegion.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x2b72), TableName = MAccountRegion.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x2b86), TableName = MAccountRegion.TableName }
                };
                // Matches the first grid column, 0x89f8, on the region table.
                AccountRegion.IndexColumn = new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x89f8), TableName = MAccountRegion.TableName };
                // The same five ids as Account's list, built as a fresh List owned by this class.
                AccountRegion.ReportColumns = new List<string> { StringTable.StringTable.GetString(0x2702), StringTable.StringTable.GetString(0x60e8), StringTable.StringTable.GetString(0x89a6), StringTable.StringTable.GetString(0x897e), StringTable.StringTable.GetString(0x26e8) };
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public AccountRegion()
            {
            }

            public static List<SqlSort> DefaultSort;

            public static List<SqlColumn> GridShowColumns;

            public static SqlColumn IndexColumn;

            public static List<string> ReportColumns;
        }

        /// <summary>
        /// Settings tagged with MCityReport.TableName. With seven columns, its grid is the widest
        /// after SingleQueryword.
        /// </summary>
        public class CityReport
        {
            /// <summary>
            /// Same once-only initialization as the classes above. Each GetString call runs once
            /// per class, at first access.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            static CityReport()
            {
                // Descending sort on id 0x8a42, which is used by no other class.
                CityReport.DefaultSort = new List<SqlSort> { new SqlSort { ColumnName = StringTable.StringTable.GetString(0x8a42), Order = ESqlOrder.Desc, TableName = MCityReport.TableName } };
                // Seven columns in this order: 0x89f8, then 0x14a6 before 0x14b4 (the same order
                // as in Account), then 0x8a52 and 0x8a66, then the closing pair 0x2b72 and 0x2b86.
                CityReport.GridShowColumns = new List<SqlColumn>
                {
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x89f8), TableName = MCityReport.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x14a6), TableName = MCityReport.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x14b4), TableName = MCityReport.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x8a52), TableName = MCityReport.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x8a66), TableName = MCityReport.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x2b72), TableName = MCityReport.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x2b86), TableName = MCityReport.TableName }
                };
                CityReport.IndexColumn = new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x89f8), TableName = MCityReport.TableName };
                // The same five shared ids as Account and AccountRegion.
                CityReport.ReportColumns = new List<string> { StringTable.StringTable.GetString(0x2702), StringTable.StringTable.GetString(0x60e8), StringTable.StringTable.GetString(0x89a6), StringTable.StringTable.GetString(0x897e), StringTable.StringTable.GetString(0x26e8) };
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public CityReport()
            {
            }

            public static List<SqlSort> DefaultSort;

            public static List<SqlColumn> GridShowColumns;

            public static SqlColumn IndexColumn;

            public static List<string> ReportColumns;
        }

        /// <summary>
        /// Settings tagged with MInvalidClick.TableName; the class name and the model name differ.
        /// It is the only class whose ReportColumns share no id with the standard five.
        /// </summary>
        public class InvalidateReport
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            static InvalidateReport()
            {
                // Descending sort on 0x2b12, the same id Plan sorts on, here applied to the
                // invalid-click table.
                InvalidateReport.DefaultSort = new List<SqlSort> { new SqlSort { ColumnName = StringTable.StringTable.GetString(0x2b12), Order = ESqlOrder.Desc, TableName = MInvalidClick.TableName } };
                // Four columns: the usual first id 0x89f8, then 0x14b4, then the closing pair
                // 0x2b72 and 0x2b86.
                InvalidateReport.GridShowColumns = new List<SqlColumn>
                {
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x89f8), TableName = MInvalidClick.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x14b4), TableName = MInvalidClick.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x2b72), TableName = MInvalidClick.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x2b86), TableName = MInvalidClick.TableName }
                };
                InvalidateReport.IndexColumn = new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x89f8), TableName = MInvalidClick.TableName };
                // Four ids: 0x7610, 0x7620, 0x7658 and 0x8a82. Most classes have five entries here
                // and Keyword has seven, so code that walks these lists by position cannot assume
                // a fixed length or fixed meaning per slot.
                InvalidateReport.ReportColumns = new List<string> { StringTable.StringTable.GetString(0x7610), StringTable.StringTable.GetString(0x7620), StringTable.StringTable.GetString(0x7658), StringTable.StringTable.GetString(0x8a82) };
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public InvalidateReport()
            {
            }

            public static List<SqlSort> DefaultSort;

            public static List<SqlColumn> GridShowColumns;

            public static SqlColumn IndexColumn;

            public static List<string> ReportColumns;
        }

        /// <summary>
        /// Settings tagged with MPlan.TableName. With three columns, its grid is tied with Fengwu's
        /// as the smallest non-empty one.
        /// </summary>
        public class Plan
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            static Plan()
            {
                // Descending sort on id 0x2b12, which is not one of this grid's three columns.
                Plan.DefaultSort = new List<SqlSort> { new SqlSort { ColumnName = StringTable.StringTable.GetString(0x2b12), Order = ESqlOrder.Desc, TableName = MPlan.TableName } };
                // The columns are 0x89f8, 0x2b72, then 0x14b4.
                Plan.GridShowColumns = new List<SqlColumn>
                {
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x89f8), TableName = MPlan.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x2b72), TableName = MPlan.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x14b4), TableName = MPlan.TableName }
                };
                Plan.IndexColumn = new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x89f8), TableName = MPlan.TableName };
                // The standard five ids, as a List owned by Plan.
                Plan.ReportColumns = new List<string> { StringTable.StringTable.GetString(0x2702), StringTable.StringTable.GetString(0x60e8), StringTable.StringTable.GetString(0x89a6), StringTable.StringTable.GetString(0x897e), StringTable.StringTable.GetString(0x26e8) };
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Plan()
            {
            }

            public static List<SqlSort> DefaultSort;

            public static List<SqlColumn> GridShowColumns;

            public static SqlColumn IndexColumn;

            public static List<string> ReportColumns;
        }

        /// <summary>
        /// Settings tagged with MGroup.TableName. From this class to the end of the file, every
        /// default sort uses id 0x2b72, descending.
        /// </summary>
        public class Group
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            static Group()
            {
                Group.DefaultSort = new List<SqlSort> { new SqlSort { ColumnName = StringTable.StringTable.GetString(0x2b72), Order = ESqlOrder.Desc, TableName = MGroup.TableName } };
                // Starts with the prefix 0x89f8, 0x2b12, 0x2b22, which Creative, Keyword, Sublink
                // and Fengwu also use, then ends with 0x14b4.
                Group.GridShowColumns = new List<SqlColumn>
                {
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x89f8), TableName = MGroup.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x2b12), TableName = MGroup.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x2b22), TableName = MGroup.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x14b4), TableName = MGroup.TableName }
                };
                // Same as the first grid column, 0x89f8, on the group table.
                Group.IndexColumn = new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x89f8), TableName = MGroup.TableName };
                Group.ReportColumns = new List<string> { StringTable.StringTable.GetString(0x2702), StringTable.StringTable.GetString(0x60e8), StringTable.StringTable.GetString(0x89a6), StringTable.StringTable.GetString(0x897e), StringTable.StringTable.GetString(0x26e8) };
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Group()
            {
            }

            public static List<SqlSort> DefaultSort;

            public static List<SqlColumn> GridShowColumns;

            public static SqlColumn IndexColumn;

            public static List<string> ReportColumns;
        }

        /// <summary>
        /// Settings tagged with MIdeaRpt.TableName; the class name and the model name differ.
        /// </summary>
        public class Creative
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            static Creative()
            {
                Creative.DefaultSort = new List<SqlSort> { new SqlSort { ColumnName = StringTable.StringTable.GetString(0x2b72), Order = ESqlOrder.Desc, TableName = MIdeaRpt.TableName } };
                // The shared three-id prefix, then 0x8a9a (which SingleQueryword also lists), then
                // 0x14b4.
                Creative.GridShowColumns = new List<SqlColumn>
                {
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x89f8), TableName = MIdeaRpt.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x2b12), TableName = MIdeaRpt.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x2b22), TableName = MIdeaRpt.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x8a9a), TableName = MIdeaRpt.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x14b4), TableName = MIdeaRpt.TableName }
                };
                Creative.IndexColumn = new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x89f8), TableName = MIdeaRpt.TableName };
                // The standard five ids.
                Creative.ReportColumns = new List<string> { StringTable.StringTable.GetString(0x2702), StringTable.StringTable.GetString(0x60e8), StringTable.StringTable.GetString(0x89a6), StringTable.StringTable.GetString(0x897e), StringTable.StringTable.GetString(0x26e8) };
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Creative()
            {
            }

            public static List<SqlSort> DefaultSort;

            public static List<SqlColumn> GridShowColumns;

            public static SqlColumn IndexColumn;

            public static List<string> ReportColumns;
        }

        /// <summary>
        /// Settings tagged with MKeyword.TableName. It is the only class with seven ReportColumns.
        /// </summary>
        public class Keyword
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            static Keyword()
            {
                Keyword.DefaultSort = new List<SqlSort> { new SqlSort { ColumnName = StringTable.StringTable.GetString(0x2b72), Order = ESqlOrder.Desc, TableName = MKeyword.TableName } };
                // The shared prefix, then 0x8aaa, which no other class uses, then 0x14b4.
                Keyword.GridShowColumns = new List<SqlColumn>
                {
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x89f8), TableName = MKeyword.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x2b12), TableName = MKeyword.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x2b22), TableName = MKeyword.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x8aaa), TableName = MKeyword.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x14b4), TableName = MKeyword.TableName }
                };
                Keyword.IndexColumn = new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x89f8), TableName = MKeyword.TableName };
                // The standard five ids come first, in the same order, and 0x8ac0 and 0x8adc are
                // appended. Positions 0 to 4 therefore line up with the other classes, and only
                // the two extra slots are specific to Keyword.
                Keyword.ReportColumns = new List<string> { StringTable.StringTable.GetString(0x2702), StringTable.StringTable.GetString(0x60e8), StringTable.StringTable.GetString(0x89a6), StringTable.StringTable.GetString(0x897e), StringTable.StringTable.GetString(0x26e8), StringTable.StringTable.GetString(0x8ac0), StringTable.StringTable.GetString(0x8adc) };
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Keyword()
            {
            }

            public static List<SqlSort> DefaultSort;

            public static List<SqlColumn> GridShowColumns;

            public static SqlColumn IndexColumn;

            public static List<string> ReportColumns;
        }

        /// <summary>
        /// Settings tagged with MSublinkRpt.TableName. Its grid has no 0x14b4 column.
        /// </summary>
        public class Sublink
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            static Sublink()
            {
                Sublink.DefaultSort = new List<SqlSort> { new SqlSort { ColumnName = StringTable.StringTable.GetString(0x2b72), Order = ESqlOrder.Desc, TableName = MSublinkRpt.TableName } };
                // Four columns: the shared prefix, then 0x8afa, which is used only here.
                Sublink.GridShowColumns = new List<SqlColumn>
                {
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x89f8), TableName = MSublinkRpt.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x2b12), TableName = MSublinkRpt.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x2b22), TableName = MSublinkRpt.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x8afa), TableName = MSublinkRpt.TableName }
                };
                Sublink.IndexColumn = new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x89f8), TableName = MSublinkRpt.TableName };
                Sublink.ReportColumns = new List<string> { StringTable.StringTable.GetString(0x2702), StringTable.StringTable.GetString(0x60e8), StringTable.StringTable.GetString(0x89a6), StringTable.StringTable.GetString(0x897e), StringTable.StringTable.GetString(0x26e8) };
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Sublink()
            {
            }

            public static List<SqlSort> DefaultSort;

            public static List<SqlColumn> GridShowColumns;

            public static SqlColumn IndexColumn;

            public static List<string> ReportColumns;
        }

        /// <summary>
        /// Settings tagged with MQueryword.TableName. It has no grid columns, and its index column
        /// uses id 0x8b10 instead of the 0x89f8 that most classes use.
        /// </summary>
        public class Queryword
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            static Queryword()
            {
                Queryword.DefaultSort = new List<SqlSort> { new SqlSort { ColumnName = StringTable.StringTable.GetString(0x2b72), Order = ESqlOrder.Desc, TableName = MQueryword.TableName } };
                // The list is empty but not null, so code that loops over it sees zero columns
                // instead of hitting a NullReferenceException.
                Queryword.GridShowColumns = new List<SqlColumn>();
                // Uses the same id, 0x8b10, as SingleQueryword's index, but tagged with this
                // class's own table. No grid column exists here for it to match.
                Queryword.IndexColumn = new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x8b10), TableName = MQueryword.TableName };
                Queryword.ReportColumns = new List<string> { StringTable.StringTable.GetString(0x2702), StringTable.StringTable.GetString(0x60e8), StringTable.StringTable.GetString(0x89a6), StringTable.StringTable.GetString(0x897e), StringTable.StringTable.GetString(0x26e8) };
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Queryword()
            {
            }

            public static List<SqlSort> DefaultSort;

            public static List<SqlColumn> GridShowColumns;

            public static SqlColumn IndexColumn;

            public static List<string> ReportColumns;
        }

        /// <summary>
        /// Settings tagged with MSingleQueryword.TableName. At eight columns it has the widest
        /// grid, and its first column, 0x8b10, is also its index.
        /// </summary>
        public class SingleQueryword
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            static SingleQueryword()
            {
                SingleQueryword.DefaultSort = new List<SqlSort> { new SqlSort { ColumnName = StringTable.StringTable.GetString(0x2b72), Order = ESqlOrder.Desc, TableName = MSingleQueryword.TableName } };
                // Combines ids seen elsewhere: 0x8b10 first, then 0x8b18, which is used only here.
                // Then come 0x8a00 and 0x304c (as in Account), 0x2b12, 0x2b22 and 0x8a9a (as in
                // Creative), and finally 0x14b4.
                SingleQueryword.GridShowColumns = new List<SqlColumn>
                {
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x8b10), TableName = MSingleQueryword.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x8b18), TableName = MSingleQueryword.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x8a00), TableName = MSingleQueryword.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x304c), TableName = MSingleQueryword.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x2b12), TableName = MSingleQueryword.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x2b22), TableName = MSingleQueryword.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x8a9a), TableName = MSingleQueryword.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x14b4), TableName = MSingleQueryword.TableName }
                };
                // A second SqlColumn with the same id and table as the first grid entry. Keep it
                // in step if that column changes.
                SingleQueryword.IndexColumn = new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x8b10), TableName = MSingleQueryword.TableName };
                SingleQueryword.ReportColumns = new List<string> { StringTable.StringTable.GetString(0x2702), StringTable.StringTable.GetString(0x60e8), StringTable.StringTable.GetString(0x89a6), StringTable.StringTable.GetString(0x897e), StringTable.StringTable.GetString(0x26e8) };
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public SingleQueryword()
            {
            }

            public static List<SqlSort> DefaultSort;

            public static List<SqlColumn> GridShowColumns;

            public static SqlColumn IndexColumn;

            public static List<string> ReportColumns;
        }

        /// <summary>
        /// Settings tagged with MFengwuRpt.TableName.
        /// </summary>
        public class Fengwu
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            static Fengwu()
            {
                Fengwu.DefaultSort = new List<SqlSort> { new SqlSort { ColumnName = StringTable.StringTable.GetString(0x2b72), Order = ESqlOrder.Desc, TableName = MFengwuRpt.TableName } };
                // Only the shared prefix 0x89f8, 0x2b12, 0x2b22, with nothing after it.
                Fengwu.GridShowColumns = new List<SqlColumn>
                {
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x89f8), TableName = MFengwuRpt.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x2b12), TableName = MFengwuRpt.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x2b22), TableName = MFengwuRpt.TableName }
                };
                Fengwu.IndexColumn = new SqlColumn { ColumnName = StringTable.StringTable.GetString(0x89f8), TableName = MFengwuRpt.TableName };
                // The standard five ids, as a List owned by Fengwu. Like every list here, it is
                // filled once and then shared by all readers.
                Fengwu.ReportColumns = new List<string> { StringTable.StringTable.GetString(0x2702), StringTable.StringTable.GetString(0x60e8), StringTable.StringTable.GetString(0x89a6), StringTable.StringTable.GetString(0x897e), StringTable.StringTable.GetString(0x26e8) };
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Fengwu()
            {
            }

            public static List<SqlSort> DefaultSort;

            public static List<SqlColumn> GridShowColumns;

            public static SqlColumn IndexColumn;

            public static List<string> ReportColumns;
        }
    }
}
