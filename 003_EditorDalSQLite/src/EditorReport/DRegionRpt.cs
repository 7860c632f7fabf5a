using Editor.DalInterface.EditorReport;
using Editor.DalSQLite.Basic;

namespace Editor.DalSQLite.EditorReport
{
    /// <summary>
    /// 表 JW_RegionRpt（报告数据库）的数据访问（SQLite）
    /// </summary>
    public class DRegionRpt : DBasic, IRegionRpt
    {
    }
}
