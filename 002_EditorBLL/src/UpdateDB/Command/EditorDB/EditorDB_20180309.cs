using Editor.Domain.Common;
using System.Collections.Generic;

namespace Editor.BLL.UpdateDB.Command.EditorDB
{
    /// <summary>
    /// 升到 30.10.09.701.20180309.0：建创意、关键词、单元的描述表（其后的 20180413 清空它们，20180419 重置 status）；
    /// 表已有时不变
    /// </summary>
    public class EditorDB_20180309 : IUpdateCommand
    {
        public List<string> GetCommand(DBKey aKey)
        {
            List<string> commands = new List<string>();
            foreach (string table in new string[] { "t_basic_ideaDesc", "t_basic_wordDesc", "t_basic_unitDesc" })
            {
                commands.Add("CREATE TABLE IF NOT EXISTS " + table + " (\"key\" TEXT PRIMARY KEY, \"content\" TEXT, \"status\" INTEGER)");
            }
            return commands;
        }
    }
}
