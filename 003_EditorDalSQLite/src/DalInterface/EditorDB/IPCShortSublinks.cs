using Editor.DalInterface.Basic;

namespace Editor.DalInterface.EditorDB
{
    /// <summary>
    /// 表 JW_PCShortSublinks 的数据访问
    /// </summary>
    public interface IPCShortSublinks : IBasic
    {
    }
}
