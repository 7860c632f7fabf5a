using Editor.BLL.UpdateDB.Command;

namespace UpdateCommandSetC
{
    /// <summary>
    /// UpdateVersion 中版本为空的命令：空版本从不比库的版本新，所以从不执行
    /// </summary>
    internal class SchemaUpdateCommand : VersionOnlyCommand
    {
    }
}
