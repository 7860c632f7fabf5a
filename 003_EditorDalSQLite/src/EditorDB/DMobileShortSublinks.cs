/*
 * Builds, but does not run, an insert command for the table named by
 * JW_MobileShortSublinks.TableName. GetInsertCommand assembles the command text entirely from
 * fragments fetched out of StringTable.SqlTextLookup by integer key. It splices the table name in
 * after the first fragment, then wraps the finished text in a new SQLiteCommand bound to the
 * caller's connection. The order of the lookups alone decides the text. The command comes back
 * with no parameters added and nothing executed, so the caller decides when and how to run it.
 */
using System.Data.Common;
using Editor.DalInterface.Basic;
using Editor.DalInterface.EditorDB;
using Editor.DalSQLite.Basic;
using Editor.Domain.EditorDB;
using System.Text;
using System.Data;
using System.Data.SQLite;
using System.Runtime.CompilerServices;

namespace Editor.DalSQLite.EditorDB
{
    /// <summary>
    /// This object represents the properties and methods of a JW_MobileShortSublinks.
    /// </summary>
    public partial class DMobileShortSublinks : DBasic, IMobileShortSublinks
    {

        /// <summary>
        /// Gets the Insert DbCommand for the JW_MobileShortSublinks table.
        /// </summary>
        /// <returns>The current insert DbCommand</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DbCommand GetInsertCommand(DbConnection aConn)
        {
            // The builder collects more than two hundred appended pieces into one buffer, so no
            // intermediate string is made at each step and the full text is produced only once, by
            // ToString when CommandText is set. The method is marked NoInlining, so the JIT keeps
            // it as a separate call and it appears as its own frame in stack traces.
            StringBuilder queryString = new StringBuilder();
            // The opening fragment is key 1152, then the table name, then key 442. The table name
            // comes from JW_MobileShortSublinks.TableName rather than from the lookup, and this is
            // the only place it enters the text, so pointing the command at another table means
            // changing that property, not the keys. The three parts are joined with + before
            // Append, which builds one temporary string without changing the result. A null
            // TableName would be treated as empty by string concatenation.
            queryString.Append(StringTable.SqlTextLookup.GetString(1152) + JW_MobileShortSublinks.TableName + StringTable.SqlTextLookup.GetString(442));
            // The first run of fragments starts here. Every keyed fragment from this line through
            // key 6156 is followed by an append of key 358, giving 57 pairs in all. The text is
            // produced strictly in append order, so moving, dropping or duplicating a line changes
            // the command text, and nothing in this method checks the result before it is handed
            // back.
            queryString.Append(StringTable.SqlTextLookup.GetString(3106));
            // Key 358 is the same key after every fragment in both runs, so whatever text it
            // yields appears 114 times in the finished command, 57 times per run.
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(1504));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(3612));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(2332));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(3632));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(2368));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(3654));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(3688));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(3716));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(3744));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(3214));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(3770));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(3786));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(3800));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(3820));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(3836));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            // The keys are neither consecutive nor evenly spaced. The run jumps from 3836 straight
            // to 27644, and the next steps are 14, 20, 12, then 52 (27644, 27658, 27678, 27690,
            // 27742). No key can be worked out from its neighbours, so copy each number exactly
            // when editing.
            queryString.Append(StringTable.SqlTextLookup.GetString(27644));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(27658));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(27678));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(27690));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(27742));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(27756));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(27776));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(27788));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(27840));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(27854));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(27874));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(27886));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(27938));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(27952));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(27972));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(27984));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28036));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28050));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28070));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28082));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28134));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28148));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28168));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28180));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28232));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28246));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28266));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28278));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28330));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28344));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28364));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28376));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28428));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28442));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28462));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28474));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28530));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28546));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28568));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28582));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            // This is the last keyed fragment of the first run. Like every earlier entry it is
            // still followed by key 358 before the closing keys, and dropping that final 358 would
            // break the uniform fragment-then-358 pairing that the second run repeats.
            queryString.Append(StringTable.SqlTextLookup.GetString(6156));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            // Keys 1180 and 1212 are appended back to back with no 358 between them. This is the
            // only such pair between the opening and the closing keys, and it separates the two
            // runs.
            queryString.Append(StringTable.SqlTextLookup.GetString(1180));
            queryString.Append(StringTable.SqlTextLookup.GetString(1212));
            // The second run of fragments starts here, again with each keyed fragment followed by
            // key 358, ending at key 8988. It also holds exactly 57 pairs, the same count as the
            // first run. Adding or removing an entry in one run without a matching change in the
            // other leaves the two runs with different lengths.
            queryString.Append(StringTable.SqlTextLookup.GetString(3242));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(1636));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(6170));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(2484));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(6192));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(2524));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(6216));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(6252));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(6282));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(6312));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(3360));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(6340));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(6358));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(6374));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(6396));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(6414));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            // As in the first run, the key pattern changes without warning. After 6414 the run
            // jumps to 28640, and from there the steps are 16, 22, 14, 58, repeating for several
            // groups (28640, 28656, 28678, 28692, 28750, 28766). The order of these lines matters
            // more than the numbers looking regular.
            queryString.Append(StringTable.SqlTextLookup.GetString(28640));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28656));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28678));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28692));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28750));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28766));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28788));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28802));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28860));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28876));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28898));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28912));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28970));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(28986));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(29008));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(29022));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(29080));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(29096));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(29118));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(29132));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(29190));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(29206));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(29228));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(29242));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(29300));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(29316));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(29338));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(29352));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(29410));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(29426));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(29448));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(29462));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(29520));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(29536));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(29558));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(29572));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            // Near the end of the run the spacing shifts again: 29572 to 29634 is 62, then 18, 24
            // and 16 (29652, 29676, 29692). This is one more reason not to generate these keys
            // from a formula.
            queryString.Append(StringTable.SqlTextLookup.GetString(29634));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(29652));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(29676));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(29692));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            queryString.Append(StringTable.SqlTextLookup.GetString(8988));
            queryString.Append(StringTable.SqlTextLookup.GetString(358));
            // The closing fragments, keys 1256, 1290 and 1074, are appended with no 358 between
            // them, after the final 358 of the second run. They end the text, so anything appended
            // after them would follow whatever these fragments produce.
            queryString.Append(StringTable.SqlTextLookup.GetString(1256));
            queryString.Append(StringTable.SqlTextLookup.GetString(1290));
            queryString.Append(StringTable.SqlTextLookup.GetString(1074));

            // A fresh SQLiteCommand is created on every call, so callers never share a command
            // object through this method. The variable is typed as DbCommand, matching the return
            // type. The command is disposable and is not disposed here: the caller owns it and
            // should dispose it once done.
            DbCommand insertCommand = new SQLiteCommand();
            // The connection is only attached, not opened or checked, so the command sees aConn in
            // whatever state it arrives. Opening the connection and setting any transaction stay
            // the caller's job before execution.
            insertCommand.Connection = aConn;
            // ToString produces the assembled text once. No parameters are added to the command's
            // Parameters collection here, so if the text refers to any, the caller has to add them
            // before running it.
            insertCommand.CommandText = queryString.ToString();
            // Nothing has been sent to the database at this point. Execution, and any error the
            // database raises for this text, happens only when the caller runs the returned
            // command.
            return insertCommand;
        }
    }
}
