using Editor.BLL.UpdateDB.Command;
using Editor.Domain.Common;
using System.Collections.Generic;

namespace UpdateCommandSetC
{
    /// <summary>
    /// UpdateVersion 中版本为空的命令（空版本从不比库的版本新，所以从不执行）；代码中看不出它改什么，不执行语句
    /// </summary>
    internal class SchemaUpdateCommand : IUpdateCommand
    {
        public List<string> GetCommand(DBKey aKey)
        {
            return new List<string>();
        }
    }
}
