/*
 * Builds the text of one SQLite command and hands it back, ready to run but not yet run, to
 * whoever asks for it. GetInsertCommand puts the text together from three kinds of pieces: one
 * fixed lookup before and after JW_Links.TableName, then two equal runs of lookups from
 * StringTable.SqlTextLookup, then a few closing lookups. The finished text goes into a new
 * SQLiteCommand bound to the caller's connection. Nothing is cached or shared between calls, so
 * each call builds the text again from scratch. The caller opens the connection, runs the command
 * and disposes of it.
 */
namespace Editor.DalSQLite.EditorDB
{
    using Editor.DalInterface.EditorDB;
    using Editor.DalSQLite.Basic;
    using Editor.Domain.EditorDB;
    using System.Data;
    using System.Data.Common;
    using System.Runtime.CompilerServices;
    using System.Text;

    /// <summary>
    /// Derives from DBasic and implements ILinks, and declares no fields of its own.
    /// GetInsertCommand depends only on its argument and on the static lookups it calls, so one
    /// instance can serve any number of calls in any order.
    /// </summary>
    public class DLinks : DBasic, ILinks
    {
        /// <summary>
        /// NoInlining stops the JIT from inlining this method into its callers, so it always runs
        /// as its own call and shows as its own frame in stack traces. The attribute has no effect
        /// on the text or the command the method returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DbCommand GetInsertCommand(DbConnection aConn)
        {
            // A fresh builder per call means no text carries over between calls. Each call makes
            // all 315 GetString lookups again: two on the next line and one on each of the 313
            // Append lines after it. A change to what a lookup returns shows up on the very next
            // call.
            StringBuilder builder = new StringBuilder();
            // The opening piece is the only part of the text that does not come purely from
            // lookups. It wraps JW_Links.TableName between two lookups, and the three are joined
            // with + before one Append. If TableName were null, C# string concatenation would
            // treat it as empty, and the two lookups would end up side by side.
            // StringBuilder.Append also adds nothing for a null string, so a lookup that returns
            // null leaves no trace in the text.
            builder.Append(StringTable.SqlTextLookup.GetString(0x480) + JW_Links.TableName + StringTable.SqlTextLookup.GetString(0x1ba));
            builder.Append(StringTable.SqlTextLookup.GetString(0xc22));
            // Key 0x166 is appended 154 times in all, once after every entry of both runs.
            // Changing what it returns changes every one of those gaps at once, and adding an
            // entry to a run without one breaks the pattern the rest of the run keeps.
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x5e0));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0xe1c));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x91c));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0xe30));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x940));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0xe46));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0xe68));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0xe84));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0xea0));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0xc8e));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0xeba));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0xeca));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0xed8));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0xeec));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0xefc));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            // From entry 17 of the first run the keys move into a higher range that lasts through
            // entry 76, while entries 1 to 16 and 77 use lower keys. The keys are not in ascending
            // order in either run. The order of the finished text comes only from the order of the
            // Append lines, so reordering the text means moving lines, not renumbering keys.
            builder.Append(StringTable.SqlTextLookup.GetString(0x6bda));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6be8));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6bfc));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6c0a));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6c1e));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6c2a));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6c3c));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6c4a));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6c5e));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6c6c));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6c80));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6c8c));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6c9e));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6cac));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6cc0));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6cce));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6ce2));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6cee));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6d00));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6d0e));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6d22));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6d30));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6d44));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6d50));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6d62));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6d70));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6d84));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6d92));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6da6));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6db2));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6dc4));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6dd2));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6de6));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6df4));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6e08));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6e14));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6e26));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6e34));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6e48));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6e56));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6e6a));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6e76));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6e88));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6e96));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6eaa));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6eb8));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6ecc));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6ed8));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6eea));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6ef8));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6f0c));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6f1a));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6f2e));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6f3a));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6f4c));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6f5c));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6f72));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6f82));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6f98));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6fa6));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            // Last entry of the first run. Like every earlier entry it is still followed by the
            // separator lookup on the next line, so the lookup at 173 comes right after a
            // separator.
            builder.Append(StringTable.SqlTextLookup.GetString(0x180c));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            // 0x49c and 0x4bc are appended back to back with no separator between or after them.
            // They are the only pieces between the end of the first run and the start of the
            // second.
            builder.Append(StringTable.SqlTextLookup.GetString(0x49c));
            builder.Append(StringTable.SqlTextLookup.GetString(0x4bc));
            builder.Append(StringTable.SqlTextLookup.GetString(0xcaa));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x664));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x181a));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x9b4));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x1830));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x9dc));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x1848));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x186c));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x188a));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x18a8));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0xd20));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x18c4));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x18d6));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x18e6));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x18fc));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x190e));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6fba));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6fca));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6fe0));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x6ff0));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x7006));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x7014));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x7028));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x7038));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x704e));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x705e));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x7074));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x7082));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x7096));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x70a6));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x70bc));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x70cc));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x70e2));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x70f0));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x7104));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x7114));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x712a));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x713a));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x7150));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x715e));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x7172));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x7182));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x7198));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x71a8));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x71be));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x71cc));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x71e0));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x71f0));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x7206));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x7216));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x722c));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x723a));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x724e));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x725e));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x7274));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x7284));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x729a));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x72a8));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x72bc));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x72cc));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x72e2));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x72f2));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x7308));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x7316));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x732a));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x733a));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x7350));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x7360));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x7376));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x7384));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x7398));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x73aa));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x73c2));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x73d4));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x73ec));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            builder.Append(StringTable.SqlTextLookup.GetString(0x73fc));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            // Last entry of the second run. Like entry 77 of the first run at 171, it uses a lower
            // key and is followed by the separator on the next line.
            builder.Append(StringTable.SqlTextLookup.GetString(0x231c));
            builder.Append(StringTable.SqlTextLookup.GetString(0x166));
            // The text ends with three lookups, 0x4e8, 0x50a and 0x432, appended with no
            // separators. Nothing is appended after 0x432, so whatever it returns is the last
            // thing in the command text.
            builder.Append(StringTable.SqlTextLookup.GetString(0x4e8));
            builder.Append(StringTable.SqlTextLookup.GetString(0x50a));
            builder.Append(StringTable.SqlTextLookup.GetString(0x432));
            // The concrete type is always System.Data.SQLite's SQLiteCommand, even though the
            // declared and returned type is the provider-neutral DbCommand. Callers therefore
            // always get a SQLite command, whatever the static type of aConn.
            System.Data.Common.DbCommand command = new System.Data.SQLite.SQLiteCommand();
            // Binding the connection does not open it or change its state. Running the command
            // needs aConn to be open, and that is left to the caller.
            command.Connection = aConn;
            // ToString turns the builder into one string that the command keeps. The builder is
            // not used again and goes out of scope when the method returns. This method adds
            // nothing to command.Parameters, so the collection is empty when it returns.
            command.CommandText = builder.ToString();
            // The command goes back unexecuted and unprepared, and the caller owns it from here
            // on. DbCommand is IDisposable, so the caller is the one who must dispose of it once
            // it has been run.
            return command;
        }
    }
}
