using Editor.DalInterface.Basic;

namespace Editor.DalInterface.EditorDB
{
    /// <summary>
    /// 表 JW_OperationLog（操作日志数据库）的数据访问
    /// </summary>
    public interface IOperationLog : IBasic
    {
    }
}
