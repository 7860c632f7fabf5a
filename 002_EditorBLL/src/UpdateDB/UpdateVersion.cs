/*
 * Holds the version-keyed upgrade command tables for the two database types, which
 * UpdateDBHelper.GetUpdateCommands looks up by type. Each key is a dotted numeric version. A
 * database whose stored app_version is lower than a key gets that key's command, and afterwards
 * the highest such key becomes its stored version. An entry whose key is not above a database's
 * stored version is skipped for that database, so a step meant for existing databases needs a key
 * higher than the versions they already hold.
 */
using Editor.BLL.UpdateDB.Command;
using System.Collections.Generic;

namespace Editor.BLL.UpdateDB
{
    /// <summary>
    /// The tables are static and shared, and the parallel per-key upgrades read them concurrently.
    /// </summary>
    public class UpdateVersion
    {
        /// <summary>
        /// EditorDB
        /// </summary>
        public static Dictionary<string, IUpdateCommand> Version_EditorDB = new Dictionary<string, IUpdateCommand>()
        {
            {"30.10.09.701.20170831.0",new BLL.UpdateDB.Command.EditorDB.EditorDB_20170923()},
            {"30.10.09.701.20180309.0",new BLL.UpdateDB.Command.EditorDB.EditorDB_20180309()},
            {"30.10.09.701.20180413.0",new UpdateDB.Command.EditorDB.EditorDB_20180413()},
            {"30.10.09.701.20180419.0",new BLL.UpdateDB.Command.EditorDB.EditorDB_20180419()},
            {"30.10.09.701.20180425.0",new UpdateDB.Command.EditorDB.EditorDB_20180425()},
            {"30.10.09.701.20180514.0",new UpdateDB.Command.EditorDB.EditorDB_20180514()},
            {"30.10.09.701.20180906.0",new UpdateDB.Command.EditorDB.EditorDB_20180906()},
            {"30.10.09.701.20180919.0",new UpdateDB.Command.EditorDB.EditorDB_20180919()},
            {"30.10.09.701.20180921.0",new UpdateDB.Command.EditorDB.EditorDB_20180921()},
            {"30.10.09.701.20181121.0",new global::UpdateDb.Batch2.SecondBatchUpdateCommand()},
            {"30.10.09.701.20181123.0",new global::UpdateDb.Batch1.FirstBatchUpdateCommand()},
            {"",new global::UpdateCommandSetC.SchemaUpdateCommand()},
        };
        /// <summary>
        /// EditorReport
        /// </summary>
        public static Dictionary<string, IUpdateCommand> Version_EditorReport = new Dictionary<string, IUpdateCommand>()
        {
            {"30.10.09.701.20170831.0",new BLL.UpdateDB.Command.EditorReport.EditorReport_20170923()},
        };
    }
}
