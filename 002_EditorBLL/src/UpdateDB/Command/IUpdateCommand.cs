using System.Collections.Generic;
using Editor.Domain.Common;

namespace Editor.BLL.UpdateDB.Command
{
    /// <summary>
    /// 数据库升级命令：把库升到 UpdateVersion 中该命令所在版本要执行的 SQL 语句
    /// </summary>
    public interface IUpdateCommand
    {
        List<string> GetCommand(DBKey aKey);
    }
}
