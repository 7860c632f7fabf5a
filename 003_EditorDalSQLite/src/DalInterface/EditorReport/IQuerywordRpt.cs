using Editor.DalInterface.Basic;

namespace Editor.DalInterface.EditorReport
{
    /// <summary>
    /// 表 JW_QuerywordRpt（报告数据库）的数据访问
    /// </summary>
    public interface IQuerywordRpt : IBasic
    {
    }
}
