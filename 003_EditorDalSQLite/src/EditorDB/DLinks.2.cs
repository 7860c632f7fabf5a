/*
 * Builds the SQL text for an upsert of one row into the links table and wraps it in a SQLite
 * command bound to the caller's connection. The single method appends a fixed column list, then a
 * matching list of named placeholders in the same order, and returns the command with no
 * parameters attached. Running it is left to the caller. The caller must first add a parameter for
 * every placeholder and keep the connection open. The command is not disposed here, so its
 * lifetime belongs to the caller as well.
 */
using System.Data.Common;
using System.Data.SQLite;
using System.Runtime.CompilerServices;
using System.Text;
using Editor.DalInterface.EditorDB;
using Editor.Domain.EditorDB;

namespace Editor.DalSQLite.EditorDB
{
    public partial class DLinks : ILinks
    {
    
        /// <summary>
        /// Each call returns a new command that has not been run, with its text rebuilt from
        /// scratch. The attribute only stops the JIT from inlining the method and has no effect on
        /// the SQL produced.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DbCommand GetReplaceCommand(DbConnection aConn)
        {
            // One builder gathers the whole statement, and nothing is cached between calls.
            StringBuilder builder = new StringBuilder();
            // REPLACE INTO is SQLite's shorthand for INSERT OR REPLACE. When the new row clashes
            // with an existing one on a primary key or unique constraint, the old row is deleted
            // and the new one inserted. Any table column left out of the list below therefore goes
            // back to its default instead of keeping its old value. Only the table name comes from
            // JW_Links; every column name is a literal.
            builder.Append("REPLACE INTO " + JW_Links.TableName + "(");
            // Column names are wrapped in backticks, which SQLite accepts as identifier quotes.
            // Every name except the last is followed by ", ", so adding or removing a column means
            // keeping the separators right in both lists.
            builder.Append("`UID`");
            builder.Append(", ");
            builder.Append("`DBUUID`");
            builder.Append(", ");
            builder.Append("`VERUID`");
            builder.Append(", ");
            builder.Append("`CONSTID`");
            builder.Append(", ");
            builder.Append("`NAME`");
            builder.Append(", ");
            builder.Append("`UDATE`");
            builder.Append(", ");
            builder.Append("`LIMITEDATE`");
            builder.Append(", ");
            // From here the columns repeat in groups of four per link slot, numbered 1 through 17:
            // entity UID, entity type, LINK0Y and property UID, always in that order.
            builder.Append("`LINKENTITYUID1`");
            builder.Append(", ");
            builder.Append("`LINKENTITYTYPE1`");
            builder.Append(", ");
            builder.Append("`LINK0Y1`");
            builder.Append(", ");
            builder.Append("`PROPERTYUID1`");
            builder.Append(", ");
            builder.Append("`LINKENTITYUID2`");
            builder.Append(", ");
            builder.Append("`LINKENTITYTYPE2`");
            builder.Append(", ");
            builder.Append("`LINK0Y2`");
            builder.Append(", ");
            builder.Append("`PROPERTYUID2`");
            builder.Append(", ");
            builder.Append("`LINKENTITYUID3`");
            builder.Append(", ");
            builder.Append("`LINKENTITYTYPE3`");
            builder.Append(", ");
            builder.Append("`LINK0Y3`");
            builder.Append(", ");
            builder.Append("`PROPERTYUID3`");
            builder.Append(", ");
            builder.Append("`LINKENTITYUID4`");
            builder.Append(", ");
            builder.Append("`LINKENTITYTYPE4`");
            builder.Append(", ");
            builder.Append("`LINK0Y4`");
            builder.Append(", ");
            builder.Append("`PROPERTYUID4`");
            builder.Append(", ");
            builder.Append("`LINKENTITYUID5`");
            builder.Append(", ");
            builder.Append("`LINKENTITYTYPE5`");
            builder.Append(", ");
            builder.Append("`LINK0Y5`");
            builder.Append(", ");
            builder.Append("`PROPERTYUID5`");
            builder.Append(", ");
            builder.Append("`LINKENTITYUID6`");
            builder.Append(", ");
            builder.Append("`LINKENTITYTYPE6`");
            builder.Append(", ");
            builder.Append("`LINK0Y6`");
            builder.Append(", ");
            builder.Append("`PROPERTYUID6`");
            builder.Append(", ");
            builder.Append("`LINKENTITYUID7`");
            builder.Append(", ");
            builder.Append("`LINKENTITYTYPE7`");
            builder.Append(", ");
            builder.Append("`LINK0Y7`");
            builder.Append(", ");
            builder.Append("`PROPERTYUID7`");
            builder.Append(", ");
            builder.Append("`LINKENTITYUID8`");
            builder.Append(", ");
            builder.Append("`LINKENTITYTYPE8`");
            builder.Append(", ");
            builder.Append("`LINK0Y8`");
            builder.Append(", ");
            builder.Append("`PROPERTYUID8`");
            builder.Append(", ");
            builder.Append("`LINKENTITYUID9`");
            builder.Append(", ");
            builder.Append("`LINKENTITYTYPE9`");
            builder.Append(", ");
            builder.Append("`LINK0Y9`");
            builder.Append(", ");
            builder.Append("`PROPERTYUID9`");
            builder.Append(", ");
            builder.Append("`LINKENTITYUID10`");
            builder.Append(", ");
            builder.Append("`LINKENTITYTYPE10`");
            builder.Append(", ");
            builder.Append("`LINK0Y10`");
            builder.Append(", ");
            builder.Append("`PROPERTYUID10`");
            builder.Append(", ");
            builder.Append("`LINKENTITYUID11`");
            builder.Append(", ");
            builder.Append("`LINKENTITYTYPE11`");
            builder.Append(", ");
            builder.Append("`LINK0Y11`");
            builder.Append(", ");
            builder.Append("`PROPERTYUID11`");
            builder.Append(", ");
            builder.Append("`LINKENTITYUID12`");
            builder.Append(", ");
            builder.Append("`LINKENTITYTYPE12`");
            builder.Append(", ");
            builder.Append("`LINK0Y12`");
            builder.Append(", ");
            builder.Append("`PROPERTYUID12`");
            builder.Append(", ");
            builder.Append("`LINKENTITYUID13`");
            builder.Append(", ");
            builder.Append("`LINKENTITYTYPE13`");
            builder.Append(", ");
            builder.Append("`LINK0Y13`");
            builder.Append(", ");
            builder.Append("`PROPERTYUID13`");
            builder.Append(", ");
            builder.Append("`LINKENTITYUID14`");
            builder.Append(", ");
            builder.Append("`LINKENTITYTYPE14`");
            builder.Append(", ");
            builder.Append("`LINK0Y14`");
            builder.Append(", ");
            builder.Append("`PROPERTYUID14`");
            builder.Append(", ");
            builder.Append("`LINKENTITYUID15`");
            builder.Append(", ");
            builder.Append("`LINKENTITYTYPE15`");
            builder.Append(", ");
            builder.Append("`LINK0Y15`");
            builder.Append(", ");
            builder.Append("`PROPERTYUID15`");
            builder.Append(", ");
            builder.Append("`LINKENTITYUID16`");
            builder.Append(", ");
            builder.Append("`LINKENTITYTYPE16`");
            builder.Append(", ");
            builder.Append("`LINK0Y16`");
            builder.Append(", ");
            builder.Append("`PROPERTYUID16`");
            builder.Append(", ");
            builder.Append("`LINKENTITYUID17`");
            builder.Append(", ");
            builder.Append("`LINKENTITYTYPE17`");
            builder.Append(", ");
            builder.Append("`LINK0Y17`");
            builder.Append(", ");
            builder.Append("`PROPERTYUID17`");
            builder.Append(", ");
            // Slot 18 breaks the pattern and adds only its entity UID column, with no type, LINK0Y
            // or property column.
            builder.Append("`LINKENTITYUID18`");
            builder.Append(", ");
            // PREV_UID and NEXT_UID close the column list. Counting 7 leading columns, 17 slots of
            // 4, the single slot-18 column and these two gives 7 + 68 + 1 + 2 = 78 columns in all.
            builder.Append("`PREV_UID`");
            builder.Append(", ");
            builder.Append("`NEXT_UID`");
            // One append both closes the column list and opens the VALUES list. The placeholders
            // that follow must match the columns one to one and in the same position, because
            // SQLite pairs a column with a value by position, not by name.
            builder.Append(") VALUES (");
            // Each placeholder is the column name with a "?" prefix. For each of the 78
            // placeholders, the caller has to add a parameter under exactly that name before
            // running the command.
            builder.Append("?UID");
            builder.Append(", ");
            builder.Append("?DBUUID");
            builder.Append(", ");
            builder.Append("?VERUID");
            builder.Append(", ");
            builder.Append("?CONSTID");
            builder.Append(", ");
            builder.Append("?NAME");
            builder.Append(", ");
            builder.Append("?UDATE");
            builder.Append(", ");
            builder.Append("?LIMITEDATE");
            builder.Append(", ");
            // The placeholders follow the same four-per-slot grouping as the columns, slot by slot
            // from 1 to 17.
            builder.Append("?LINKENTITYUID1");
            builder.Append(", ");
            builder.Append("?LINKENTITYTYPE1");
            builder.Append(", ");
            builder.Append("?LINK0Y1");
            builder.Append(", ");
            builder.Append("?PROPERTYUID1");
            builder.Append(", ");
            builder.Append("?LINKENTITYUID2");
            builder.Append(", ");
            builder.Append("?LINKENTITYTYPE2");
            builder.Append(", ");
            builder.Append("?LINK0Y2");
            builder.Append(", ");
            builder.Append("?PROPERTYUID2");
            builder.Append(", ");
            builder.Append("?LINKENTITYUID3");
            builder.Append(", ");
            builder.Append("?LINKENTITYTYPE3");
            builder.Append(", ");
            builder.Append("?LINK0Y3");
            builder.Append(", ");
            builder.Append("?PROPERTYUID3");
            builder.Append(", ");
            builder.Append("?LINKENTITYUID4");
            builder.Append(", ");
            builder.Append("?LINKENTITYTYPE4");
            builder.Append(", ");
            builder.Append("?LINK0Y4");
            builder.Append(", ");
            builder.Append("?PROPERTYUID4");
            builder.Append(", ");
            builder.Append("?LINKENTITYUID5");
            builder.Append(", ");
            builder.Append("?LINKENTITYTYPE5");
            builder.Append(", ");
            builder.Append("?LINK0Y5");
            builder.Append(", ");
            builder.Append("?PROPERTYUID5");
            builder.Append(", ");
            builder.Append("?LINKENTITYUID6");
            builder.Append(", ");
            builder.Append("?LINKENTITYTYPE6");
            builder.Append(", ");
            builder.Append("?LINK0Y6");
            builder.Append(", ");
            builder.Append("?PROPERTYUID6");
            builder.Append(", ");
            builder.Append("?LINKENTITYUID7");
            builder.Append(", ");
            builder.Append("?LINKENTITYTYPE7");
            builder.Append(", ");
            builder.Append("?LINK0Y7");
            builder.Append(", ");
            builder.Append("?PROPERTYUID7");
            builder.Append(", ");
            builder.Append("?LINKENTITYUID8");
            builder.Append(", ");
            builder.Append("?LINKENTITYTYPE8");
            builder.Append(", ");
            builder.Append("?LINK0Y8");
            builder.Append(", ");
            builder.Append("?PROPERTYUID8");
            builder.Append(", ");
            builder.Append("?LINKENTITYUID9");
            builder.Append(", ");
            builder.Append("?LINKENTITYTYPE9");
            builder.Append(", ");
            builder.Append("?LINK0Y9");
            builder.Append(", ");
            builder.Append("?PROPERTYUID9");
            builder.Append(", ");
            builder.Append("?LINKENTITYUID10");
            builder.Append(", ");
            builder.Append("?LINKENTITYTYPE10");
            builder.Append(", ");
            builder.Append("?LINK0Y10");
            builder.Append(", ");
            builder.Append("?PROPERTYUID10");
            builder.Append(", ");
            builder.Append("?LINKENTITYUID11");
            builder.Append(", ");
            builder.Append("?LINKENTITYTYPE11");
            builder.Append(", ");
            builder.Append("?LINK0Y11");
            builder.Append(", ");
            builder.Append("?PROPERTYUID11");
            builder.Append(", ");
            builder.Append("?LINKENTITYUID12");
            builder.Append(", ");
            builder.Append("?LINKENTITYTYPE12");
            builder.Append(", ");
            builder.Append("?LINK0Y12");
            builder.Append(", ");
            builder.Append("?PROPERTYUID12");
            builder.Append(", ");
            builder.Append("?LINKENTITYUID13");
            builder.Append(", ");
            builder.Append("?LINKENTITYTYPE13");
            builder.Append(", ");
            builder.Append("?LINK0Y13");
            builder.Append(", ");
            builder.Append("?PROPERTYUID13");
            builder.Append(", ");
            builder.Append("?LINKENTITYUID14");
            builder.Append(", ");
            builder.Append("?LINKENTITYTYPE14");
            builder.Append(", ");
            builder.Append("?LINK0Y14");
            builder.Append(", ");
            builder.Append("?PROPERTYUID14");
            builder.Append(", ");
            builder.Append("?LINKENTITYUID15");
            builder.Append(", ");
            builder.Append("?LINKENTITYTYPE15");
            builder.Append(", ");
            builder.Append("?LINK0Y15");
            builder.Append(", ");
            builder.Append("?PROPERTYUID15");
            builder.Append(", ");
            builder.Append("?LINKENTITYUID16");
            builder.Append(", ");
            builder.Append("?LINKENTITYTYPE16");
            builder.Append(", ");
            builder.Append("?LINK0Y16");
            builder.Append(", ");
            builder.Append("?PROPERTYUID16");
            builder.Append(", ");
            builder.Append("?LINKENTITYUID17");
            builder.Append(", ");
            builder.Append("?LINKENTITYTYPE17");
            builder.Append(", ");
            builder.Append("?LINK0Y17");
            builder.Append(", ");
            builder.Append("?PROPERTYUID17");
            builder.Append(", ");
            // As in the column list, slot 18 has a single placeholder, so both lists stay at 78
            // entries.
            builder.Append("?LINKENTITYUID18");
            builder.Append(", ");
            builder.Append("?PREV_UID");
            builder.Append(", ");
            builder.Append("?NEXT_UID");
            // This parenthesis ends the VALUES list. The statement has no WHERE clause, since
            // REPLACE chooses between insert and overwrite from the table's key constraints alone.
            builder.Append(")");
            // The concrete SQLite command starts with an empty Parameters collection, and this
            // method adds nothing to it.
            SQLiteCommand comm = new SQLiteCommand();
            // The as cast yields null when aConn is null or is another DbConnection type. In that
            // case the command comes back with no connection set and has to be given one before it
            // can run.
            comm.Connection = aConn as SQLiteConnection;
            // The finished statement is assigned once. CommandType is not set, so it stays at its
            // default of CommandType.Text and the string runs as literal SQL.
            comm.CommandText = builder.ToString();
            // Upcasting to DbCommand always succeeds, so the return value is never null. Callers
            // working through the interface get the provider-neutral type while the object itself
            // is still a SQLiteCommand.
            return comm as DbCommand;
        }
    }
}
