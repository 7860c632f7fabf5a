/*
 * Builds, without running it, an SQLite command whose text is assembled from numbered fragments in
 * StringTable.SqlTextLookup around JW_ShortGuides.TableName. The column keys are appended first,
 * then the value keys, each in array order. The caller receives the command on the given
 * connection and owns its execution, any parameters and its disposal.
 */
using System.Linq;
using System.Text;
using System.Data.Common;
using System.Data.SQLite;
using Editor.Domain.EditorDB;
using Editor.DalInterface.EditorDB;
using Editor.DalSQLite.Basic;
using System.Runtime.CompilerServices;
namespace Editor.DalSQLite.EditorDB
{
    /// <summary>
    /// JW_ShortGuides数据层的实现
    /// </summary>
    public partial class DShortGuides : DBasic, IShortGuides
    {
        /// <summary>
        /// 获得向数据库插入指定对象的Command 
        /// </summary>
        /// <param name="aConn">SQLite的Connection</param>
        /// <returns>DbCommand</returns>
   
        [MethodImpl(MethodImplOptions.NoInlining)]
        public   DbCommand GetInsertCommand(DbConnection aConn)
        {
            // Each key is one looked-up fragment. There are 89 entries here and 89 in valueKeys,
            // so the insert lines up by position. Reordering, adding or removing a key in one
            // array without the other shifts every later column out of step with its value.
            int[] columnKeys =
            {
                3106, 1504, 3612, 2332, 3632, 2368, 3654, 3688, 3716, 3744,
                3214, 3770, 3786, 3800, 3820, 3836, 3858, 3874, 3896, 3912,
                3934, 3948, 3968, 3984, 4006, 4020, 4040, 4056, 4078, 4092,
                4112, 4128, 4150, 4164, 4624, 4640, 4662, 4678, 4700, 4714,
                4734, 4750, 4772, 4786, 4806, 4822, 4844, 4858, 4878, 4894,
                4916, 4930, 5390, 5406, 5428, 5444, 5466, 5480, 5500, 5516,
                5538, 5552, 5572, 5588, 5610, 5624, 5644, 5660, 5682, 5696,
                33410, 33426, 40946, 40962, 40984, 40998, 41018, 41034, 41056, 41070,
                41090, 41106, 41128, 41142, 41162, 41178, 41200, 41214, 6156
            };
            // Value fragments are appended in this order, matching columnKeys position by
            // position.
            int[] valueKeys =
            {
                3242, 1636, 6170, 2484, 6192, 2524, 6216, 6252, 6282, 6312,
                3360, 6340, 6358, 6374, 6396, 6414, 6438, 6456, 6480, 6498,
                6522, 6538, 6560, 6578, 6602, 6618, 6640, 6658, 6682, 6698,
                6720, 6738, 6762, 6778, 7288, 7306, 7330, 7348, 7372, 7388,
                7410, 7428, 7452, 7468, 7490, 7508, 7532, 7548, 7570, 7588,
                7612, 7628, 8138, 8156, 8180, 8198, 8222, 8238, 8260, 8278,
                8302, 8318, 8340, 8358, 8382, 8398, 8420, 8438, 8462, 8478,
                34268, 34286, 41234, 41252, 41276, 41292, 41314, 41332, 41356, 41372,
                41394, 41412, 41436, 41452, 41474, 41492, 41516, 41532, 8988
            };
            StringBuilder sb = new StringBuilder();
            // The table name comes from JW_ShortGuides rather than the table, so this text follows
            // that constant.
            sb.Append(StringTable.SqlTextLookup.GetText(1152) + JW_ShortGuides.TableName + StringTable.SqlTextLookup.GetText(442));
            foreach (int key in columnKeys)
            {
                sb.Append(StringTable.SqlTextLookup.GetText(key));
                // Fragment 358 follows every entry, including the last.
                sb.Append(StringTable.SqlTextLookup.GetText(358));
            }
            sb.Append(StringTable.SqlTextLookup.GetText(1180));
            sb.Append(StringTable.SqlTextLookup.GetText(1212));
            foreach (int key in valueKeys)
            {
                sb.Append(StringTable.SqlTextLookup.GetText(key));
                sb.Append(StringTable.SqlTextLookup.GetText(358));
            }
            sb.Append(StringTable.SqlTextLookup.GetText(1256));
            sb.Append(StringTable.SqlTextLookup.GetText(1290));
            sb.Append(StringTable.SqlTextLookup.GetText(1074));
            // No parameters are added here; only the connection and text are set.
            DbCommand cmd = new SQLiteCommand();
            cmd.Connection = aConn;
            cmd.CommandText = sb.ToString();
            return cmd;
        }

     }
}
