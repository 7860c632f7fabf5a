using Editor.DalInterface.Basic;

namespace Editor.DalInterface.EditorUser
{
    /// <summary>
    /// 表 JW_User（编辑器用户数据库）的数据访问
    /// </summary>
    public interface IUser : IBasic
    {
    }
}
