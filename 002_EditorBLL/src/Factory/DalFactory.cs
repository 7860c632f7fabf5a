using Editor.DalInterface.EditorDB;
using Editor.DalInterface.Manager;
using Editor.DalSQLite.EditorDB;
using Editor.DalSQLite.Manager;

namespace Editor.BLL.Factory
{
    /// <summary>
    /// 数据访问对象工厂：每表一个共用的 DAL，连接与锁的管理器各一个
    /// </summary>
    public static class DalFactory
    {
        /// <summary>
        /// 账户数据库的各表
        /// </summary>
        public static class EditorDB
        {
            public static readonly IAccount Account = new DAccount();
            public static readonly IPlan Plan = new DPlan();
            public static readonly IGroup Group = new DGroup();
            public static readonly IKeyword Keyword = new DKeyword();
            public static readonly IIdea Idea = new DIdea();
            public static readonly ISublink Sublink = new DSublink();
            public static readonly IPhone Phone = new DPhone();
            public static readonly IWindows Windows = new DWindows();
            public static readonly IGuides Guides = new DGuides();
            public static readonly IShortGuides ShortGuides = new DShortGuides();
            public static readonly ILists Lists = new DLists();
            public static readonly ILinks Links = new DLinks();
            public static readonly IMobileShortSublinks MobileShortSublinks = new DMobileShortSublinks();
            public static readonly IPCShortSublinks PCShortSublinks = new DPCShortSublinks();
            public static readonly IPlanRpt PlanRpt = new DPlanRpt();
            public static readonly IGroupRpt GroupRpt = new DGroupRpt();
            public static readonly IIdeaRpt IdeaRpt = new DIdeaRpt();
            public static readonly IKeywordRpt KeywordRpt = new DKeywordRpt();
            public static readonly ISublinkRpt SublinkRpt = new DSublinkRpt();
            public static readonly ILogRpt LogRpt = new DLogRpt();
            public static readonly ITabs Tabs = new DTabs();
            public static readonly IImage Image = new DImage();
        }

        /// <summary>
        /// 报告数据库中编辑器账户报告的各表
        /// </summary>
        public static class EditorReport
        {
            public static readonly Editor.DalInterface.EditorReport.IAccountDailyRpt AccountDailyRpt = new Editor.DalSQLite.EditorReport.DAccountDailyRpt();
            public static readonly Editor.DalInterface.EditorReport.IKeywordRpt KeywordRpt = new Editor.DalSQLite.EditorReport.DKeywordRpt();
            public static readonly Editor.DalInterface.EditorReport.IQuerywordRpt QuerywordRpt = new Editor.DalSQLite.EditorReport.DQuerywordRpt();
            public static readonly Editor.DalInterface.EditorReport.IRegionRpt RegionRpt = new Editor.DalSQLite.EditorReport.DRegionRpt();
        }

        /// <summary>
        /// 操作日志数据库的表
        /// </summary>
        public static class EditorLog
        {
            public static readonly IOperationLog OperationLog = new DOperationLog();
        }

        /// <summary>
        /// 编辑器用户数据库的表
        /// </summary>
        public static class EditorUser
        {
            public static readonly Editor.DalInterface.EditorUser.IUser User = new Editor.DalSQLite.EditorUser.DUser();
        }

        /// <summary>
        /// 连接与读写锁
        /// </summary>
        public static class DBManager
        {
            public static readonly IDBConnManager DBConn = new DBConnManager();
            public static readonly IDBLockManager DBLock = new DBLockManager();
        }
    }
}
