/*
 * Builds, without running it, a database command for the short-guides table whose text is
 * assembled from numbered pieces fetched through StringTable.SqlTextLookup. Two id arrays supply a
 * column list and a value list, each joined by one shared separator piece and framed by fixed
 * pieces around the table name.
 */
using System.Linq;
using System.Text;
using System.Data.Common;
using System.Data.SQLite;
using Editor.DalInterface.Basic;
using Editor.DalSQLite.Basic;
using Editor.Domain.EditorDB;

namespace Editor.DalSQLite.EditorDB
{
    public partial class DShortGuides : DBasic, Editor.DalInterface.EditorDB.IShortGuides, IBasic
    {
        /// <summary>
        /// Stops the JIT from inlining this method into its callers.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DbCommand GetReplaceCommand(DbConnection aConn)
        {
            // Ninety column pieces, emitted in array order, so reordering here reorders the text.
            int[] columnTextIds =
            {
                3106, 1504, 3612, 2332, 3632, 2368, 3654, 3688, 3716, 3744,
                3214, 3770, 3786, 3800, 3820, 3836, 3858, 3874, 3896, 3912,
                3934, 3948, 3968, 3984, 4006, 4020, 4040, 4056, 4078, 4092,
                4112, 4128, 4150, 4164, 4624, 4640, 4662, 4678, 4700, 4714,
                4734, 4750, 4772, 4786, 4806, 4822, 4844, 4858, 4878, 4894,
                4916, 4930, 5390, 5406, 5428, 5444, 5466, 5480, 5500, 5516,
                5538, 5552, 5572, 5588, 5610, 5624, 5644, 5660, 5682, 5696,
                33410, 33426, 40946, 40962, 40984, 40998, 41018, 41034, 41056, 41070,
                41090, 41106, 41128, 41142, 41162, 41178, 41200, 41214, 6156, 1180
            };
            // Also ninety pieces, but walked independently of columnTextIds, so nothing checks
            // that the two arrays keep the same length or order.
            int[] valueTextIds =
            {
                3242, 1636, 6170, 2484, 6192, 2524, 6216, 6252, 6282, 6312,
                3360, 6340, 6358, 6374, 6396, 6414, 6438, 6456, 6480, 6498,
                6522, 6538, 6560, 6578, 6602, 6618, 6640, 6658, 6682, 6698,
                6720, 6738, 6762, 6778, 7288, 7306, 7330, 7348, 7372, 7388,
                7410, 7428, 7452, 7468, 7490, 7508, 7532, 7548, 7570, 7588,
                7612, 7628, 8138, 8156, 8180, 8198, 8222, 8238, 8260, 8278,
                8302, 8318, 8340, 8358, 8382, 8398, 8420, 8438, 8462, 8478,
                34268, 34286, 41234, 41252, 41276, 41292, 41314, 41332, 41356, 41372,
                41394, 41412, 41436, 41452, 41474, 41492, 41516, 41532, 8988, 1256
            };

            StringBuilder v = new StringBuilder();
            // The table name comes from JW_ShortGuides rather than the lookup, placed between
            // pieces 1296 and 442.
            v.Append(StringTable.SqlTextLookup.GetText(1296) + JW_ShortGuides.TableName + StringTable.SqlTextLookup.GetText(442));
            for (int i = 0; i < columnTextIds.Length; i++)
            {
                // The separator goes before every item but the first: three items give item, sep,
                // item, sep, item, with no trailing separator.
                if (i > 0)
                    v.Append(StringTable.SqlTextLookup.GetText(358));
                v.Append(StringTable.SqlTextLookup.GetText(columnTextIds[i]));
            }
            // Piece 1212 sits between the column list and the value list.
            v.Append(StringTable.SqlTextLookup.GetText(1212));
            for (int i = 0; i < valueTextIds.Length; i++)
            {
                if (i > 0)
                    v.Append(StringTable.SqlTextLookup.GetText(358));
                v.Append(StringTable.SqlTextLookup.GetText(valueTextIds[i]));
            }
            v.Append(StringTable.SqlTextLookup.GetText(1290));
            v.Append(StringTable.SqlTextLookup.GetText(1074));
            // The command is returned unexecuted with no parameters; the connection is attached
            // but not opened here, leaving opening and disposal to the caller.
            DbCommand Result = new SQLiteCommand();
            Result.Connection = aConn;
            Result.CommandText = v.ToString();
            return Result;
        }
    }
}
