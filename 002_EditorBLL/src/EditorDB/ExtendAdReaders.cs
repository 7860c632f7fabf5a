using System;
using System.Data.Common;
using Bootstrap2;
using Editor.DalInterface.Basic;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 按调用方给出的查询命令读取（导出用）：凤舞的指南、短指南、列表，同其他对象的 GetDataReader(DbCommand, …)
    /// </summary>
    internal static class ExtendAdReaders
    {
        internal static void Read(IBasic aDal, DbCommand aComm, IDbDataReaderCallBack aCallback)
        {
            try
            {
                using (DbDataReader _Reader = aDal.ExecuteReader(aComm))
                {
                    if (_Reader != null)
                    {
                        aCallback(_Reader);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }

    public partial class BGuides
    {
        public static void GetDataReader(DbCommand aComm, IDbDataReaderCallBack aCallback)
        {
            ExtendAdReaders.Read(Factory.DalFactory.EditorDB.Guides, aComm, aCallback);
        }
    }

    public partial class BShortGuides
    {
        public static void GetDataReader(DbCommand aComm, IDbDataReaderCallBack aCallback)
        {
            ExtendAdReaders.Read(Factory.DalFactory.EditorDB.ShortGuides, aComm, aCallback);
        }
    }

    public partial class BLists
    {
        public static void GetDataReader(DbCommand aComm, IDbDataReaderCallBack aCallback)
        {
            ExtendAdReaders.Read(Factory.DalFactory.EditorDB.Lists, aComm, aCallback);
        }
    }
}
