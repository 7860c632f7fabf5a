using Editor.DalInterface.Basic;

namespace Editor.DalInterface.EditorDB
{
    /// <summary>
    /// 表 JW_Image 的数据访问
    /// </summary>
    public interface IImage : IBasic
    {
    }
}
