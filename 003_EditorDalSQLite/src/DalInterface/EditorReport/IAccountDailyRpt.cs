using Editor.DalInterface.Basic;

namespace Editor.DalInterface.EditorReport
{
    /// <summary>
    /// 表 JW_AccountDailyRpt（报告数据库）的数据访问
    /// </summary>
    public interface IAccountDailyRpt : IBasic
    {
    }
}
