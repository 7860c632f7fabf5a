using Editor.Domain.Common;
using System.Collections.Generic;

namespace Editor.BLL.UpdateDB.Command.EditorDB
{
    /// <summary>
    /// 升到 30.10.09.701.20180921.0：代码中看不出该版本改了什么，不执行语句，只由 UpdateDBHelper 存入版本
    /// </summary>
    public class EditorDB_20180921 : IUpdateCommand
    {
        public List<string> GetCommand(DBKey aKey)
        {
            return new List<string>();
        }
    }
}
