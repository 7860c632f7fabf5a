using Editor.DalInterface.EditorReport;
using Editor.DalSQLite.Basic;

namespace Editor.DalSQLite.EditorReport
{
    /// <summary>
    /// 表 JW_AccountDailyRpt（报告数据库）的数据访问（SQLite）
    /// </summary>
    public class DAccountDailyRpt : DBasic, IAccountDailyRpt
    {
    }
}
