using Editor.Domain.Common;
using System.Collections.Generic;

namespace Editor.BLL.UpdateDB.Command
{
    /// <summary>
    /// 只升版本的命令：代码中看不出该版本改了什么，不执行语句，只由 UpdateDBHelper 存入版本
    /// </summary>
    public abstract class VersionOnlyCommand : IUpdateCommand
    {
        public List<string> GetCommand(DBKey aKey)
        {
            return new List<string>();
        }
    }
}
