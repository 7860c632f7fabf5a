using System.Data.Common;
using System.Linq;
using Report.Bll.ReportDB;
using Report.Model.Common;
using Report.Model.ReportDB;
using EditorKey = Editor.Domain.Common.DBKey;

namespace Report.Bll.BLLManager
{
    /// <summary>
    /// 报告数据库各表的数据访问，以及连接与读写锁（报告数据库即编辑器的 EditorReport 数据库，每账户一个文件）
    /// </summary>
    public static class BLLFactory
    {
        public static readonly DReport<MAccountRpt> AccountRpt = new DReport<MAccountRpt>(MAccountRpt.TableName);
        public static readonly DReport<MPlan> Plan = new DReport<MPlan>(MPlan.TableName);
        public static readonly DReport<MGroup> Group = new DReport<MGroup>(MGroup.TableName);
        public static readonly DReport<MIdeaRpt> IdeaRpt = new DReport<MIdeaRpt>(MIdeaRpt.TableName);
        public static readonly DReport<MKeyword> Keyword = new DReport<MKeyword>(MKeyword.TableName);
        public static readonly DReport<MQueryword> Queryword = new DReport<MQueryword>(MQueryword.TableName);
        public static readonly DReport<MSingleQueryword> SingleQueryword = new DReport<MSingleQueryword>(MSingleQueryword.TableName);
        public static readonly DReport<MAccountRegion> AccountRegion = new DReport<MAccountRegion>(MAccountRegion.TableName);
        public static readonly DReport<MCityReport> CityReport = new DReport<MCityReport>(MCityReport.TableName);
        public static readonly DReport<MSublinkRpt> SublinkRpt = new DReport<MSublinkRpt>(MSublinkRpt.TableName);
        public static readonly DReport<MInvalidClick> InvalidClick = new DReport<MInvalidClick>(MInvalidClick.TableName);
        public static readonly DReport<MReportDay> ReportDay = new DReport<MReportDay>(MReportDay.TableName);
        public static readonly DReport<Report.Model.MReportClient.MReportTask> ReportTask = new DReport<Report.Model.MReportClient.MReportTask>(Report.Model.MReportClient.MReportTask.TableName);
        public static readonly DReport<Report.Model.MReportClient.MReportFile> ReportFile = new DReport<Report.Model.MReportClient.MReportFile>(Report.Model.MReportClient.MReportFile.TableName);

        /// <summary>
        /// 实体对应的表
        /// </summary>
        internal static DReport<T> Table<T>() where T : new()
        {
            return typeof(BLLFactory).GetFields().Select(aField => aField.GetValue(null)).OfType<DReport<T>>().First();
        }

        /// <summary>
        /// 连接与读写锁：报告数据库的 key 换成编辑器 EditorReport 数据库的 key
        /// </summary>
        public static class DBManager
        {
            public static class DbCon
            {
                public static DbConnection GetConn(DBKey aKey)
                {
                    return Editor.BLL.Factory.DalFactory.DBManager.DBConn.GetConn(ToEditorKey(aKey));
                }
            }

            public static class DBLock
            {
                public static void AcquireWriter(DBKey aKey)
                {
                    Editor.BLL.Factory.DalFactory.DBManager.DBLock.AcquireWriter(ToEditorKey(aKey));
                }

                public static void ReleaseWriter(DBKey aKey)
                {
                    Editor.BLL.Factory.DalFactory.DBManager.DBLock.ReleaseWriter(ToEditorKey(aKey));
                }
            }

            private static EditorKey ToEditorKey(DBKey aKey)
            {
                return new EditorKey() { DBType = Editor.Domain.CommEnum.EDBType.EditorReport, Key = aKey.Key };
            }
        }
    }
}
