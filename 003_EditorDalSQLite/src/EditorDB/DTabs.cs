using Editor.DalInterface.EditorDB;
using Editor.DalSQLite.Basic;

namespace Editor.DalSQLite.EditorDB
{
    /// <summary>
    /// 表 JW_Tabs 的数据访问（SQLite）
    /// </summary>
    public class DTabs : DBasic, ITabs
    {
    }
}
