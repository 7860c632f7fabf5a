using Editor.DalInterface.EditorDB;
using Editor.DalSQLite.Basic;

namespace Editor.DalSQLite.EditorDB
{
    /// <summary>
    /// 表 JW_Windows 的数据访问（SQLite）
    /// </summary>
    public class DWindows : DBasic, IWindows
    {
    }
}
