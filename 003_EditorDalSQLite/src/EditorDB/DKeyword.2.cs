/*
 * Builds, without running, SQLite commands against the keyword table, assembling the SQL text from
 * fragments fetched by number from a shared lookup table and joined with the table name. Each
 * method returns a fresh command bound to the caller's connection with its parameters attached.
 * The caller owns the command and runs and disposes it. The connection passed in must be a
 * SQLiteConnection, or the cast throws InvalidCastException.
 */
namespace Editor.DalSQLite.EditorDB
{
    using Editor.DalInterface.EditorDB;
    using Editor.DalSQLite.Basic;
    using Editor.Domain.EditorDB;
    using Pro.Common;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Data.SQLite;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text;

    public class DKeyword : DBasic, IKeyword
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DbCommand GetDeleteReAddCommand(DbConnection aConn, long aSUUID, long aPlanUUID, long aPlanID, long aGroupUUID, long aGroupID, long aUUID)
        {
            StringBuilder builder = new StringBuilder();
            List<SQLiteParameter> list = new List<SQLiteParameter>();
            // Each entry names a looked-up fragment written into the first list. Both arrays hold
            // 44 entries, so entry i here lines up with entry i of sourceIds in the finished text.
            int[] targetIds = {
                3106, 1504, 3612, 2332, 3632, 2368, 3654, 3688, 3716, 22700, 3744,
                3214, 3770, 3786, 3800, 3820, 3836, 2408, 25294, 25312, 25336, 20318,
                20334, 20356, 20370, 22912, 22932, 25366, 25388, 22842, 22874, 25416,
                25434, 25464, 25494, 25532, 1180, 25566, 25590, 25606, 25642, 25668,
                25688, 25712
            };
            // Some ids repeat (3786, 3820, 2408 and others), so one source fragment can fill two
            // neighbouring target positions. Where an id equals its target partner, that position
            // reuses the same fragment on both sides.
            int[] sourceIds = {
                3242, 1636, 6170, 2484, 6192, 2524, 3654, 3688, 3716, 22700, 3744,
                3360, 6340, 3786, 3786, 3820, 3820, 2408, 2408, 25312, 25312, 20318,
                20318, 20356, 20356, 22912, 22912, 25366, 25366, 22842, 22842, 25416,
                25434, 25464, 25494, 25532, 1256, 25566, 25590, 25606, 25642, 25668,
                25688, 25712
            };
            builder.Append(StringTable.SqlTextLookup.Get(1152) + JW_Keyword.TableName + StringTable.SqlTextLookup.Get(442));
            for (int i = 0; i < targetIds.Length; i++)
            {
                // Fragment 358 goes only between items and never before the first. Three ids give
                // first, 358, second, 358, third.
                if (i > 0)
                {
                    builder.Append(StringTable.SqlTextLookup.Get(358));
                }
                builder.Append(StringTable.SqlTextLookup.Get(targetIds[i]));
            }
            builder.Append(StringTable.SqlTextLookup.Get(1848));
            for (int i = 0; i < sourceIds.Length; i++)
            {
                if (i > 0)
                {
                    builder.Append(StringTable.SqlTextLookup.Get(358));
                }
                builder.Append(StringTable.SqlTextLookup.Get(sourceIds[i]));
            }
            // aSUUID is written into the text as its decimal digits. Every other input travels as
            // a parameter.
            builder.Append(StringTable.SqlTextLookup.Get(1870) + JW_Keyword.TableName + StringTable.SqlTextLookup.Get(1890) + JW_Keyword.TableName + StringTable.SqlTextLookup.Get(3392) + aSUUID);
            builder.Append(StringTable.SqlTextLookup.Get(1074));
            // Parameter names reuse fragments from targetIds (3106, 1504, 3612, 2332, 3632, 2368,
            // 3214, 3770, 1180), so these nine target positions take bound values. Every other
            // position takes whatever fragment the source list gives it.
            list.Add(new SQLiteParameter(StringTable.SqlTextLookup.Get(3106), aUUID));
            list.Add(new SQLiteParameter(StringTable.SqlTextLookup.Get(1504), 0L));
            list.Add(new SQLiteParameter(StringTable.SqlTextLookup.Get(3612), aPlanUUID));
            list.Add(new SQLiteParameter(StringTable.SqlTextLookup.Get(2332), aPlanID));
            list.Add(new SQLiteParameter(StringTable.SqlTextLookup.Get(3632), aGroupUUID));
            list.Add(new SQLiteParameter(StringTable.SqlTextLookup.Get(2368), aGroupID));
            list.Add(new SQLiteParameter(StringTable.SqlTextLookup.Get(3214), 1));
            list.Add(new SQLiteParameter(StringTable.SqlTextLookup.Get(3770), 1));
            // The timestamp is read once, here, so every row the command touches gets the same
            // value.
            list.Add(new SQLiteParameter(StringTable.SqlTextLookup.Get(1180), MyTools.CurrentDateTime()));
            DbCommand command = new SQLiteCommand {
                Connection = (SQLiteConnection)aConn,
                CommandText = builder.ToString()
            };
            command.Parameters.AddRange(list.ToArray());
            return command;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DbCommand GetDefaultTagCommand(DbConnection aConn, List<long> aIndexs)
        {
            StringBuilder builder = new StringBuilder();
            List<SQLiteParameter> list = new List<SQLiteParameter>();
            // The literals 0 and 2 are spliced into the text as the digits "0" and "2".
            builder.Append(StringTable.SqlTextLookup.Get(1370) + JW_Keyword.TableName + StringTable.SqlTextLookup.Get(3414) + 0 + StringTable.SqlTextLookup.Get(0));
            builder.Append(StringTable.SqlTextLookup.Get(3442) + 2 + StringTable.SqlTextLookup.Get(3458));
            builder.Append(StringTable.SqlTextLookup.Get(11588));
            builder.Append(StringTable.SqlTextLookup.Get(26318));
            builder.Append(StringTable.SqlTextLookup.Get(26360));
            builder.Append(StringTable.SqlTextLookup.Get(21498));
            builder.Append(StringTable.SqlTextLookup.Get(21548));
            builder.Append(StringTable.SqlTextLookup.Get(24116));
            builder.Append(StringTable.SqlTextLookup.Get(26426));
            builder.Append(StringTable.SqlTextLookup.Get(24034));
            builder.Append(StringTable.SqlTextLookup.Get(3472));
            builder.Append(StringTable.SqlTextLookup.Get(1074));
            // The whole list binds as a single string parameter, joined by fragment 358. [4, 7]
            // gives "4", separator, "7". An empty list gives an empty string. A null list makes
            // string.Join throw ArgumentNullException.
            list.Add(new SQLiteParameter(StringTable.SqlTextLookup.Get(3106), string.Join(StringTable.SqlTextLookup.Get(358), aIndexs)));
            // The connection is cast as in GetDeleteReAddCommand. The command comes back
            // unexecuted for the caller to run.
            DbCommand command = new SQLiteCommand {
                Connection = (SQLiteConnection)aConn,
                CommandText = builder.ToString()
            };
            command.Parameters.AddRange(list.ToArray());
            return command;
        }
    }
}
