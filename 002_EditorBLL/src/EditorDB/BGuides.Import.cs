using System;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// CSV 导入所用的读写（CsvImportQH360）
    /// </summary>
    public partial class BGuides
    {
        /// <summary>
        /// 按重复值取单元中的一行（所给列）；没有时为 null
        /// </summary>
        public static MGuides GetByRepeat(DBKey aKey, long aPlanUuid, long aGroupUuid, string aRepeat, params string[] aColumns)
        {
            try
            {
                return ExtendAdRows.GetByRepeat<MGuides>(guidesDal, aKey, JW_Guides.TableName, aPlanUuid, aGroupUuid, aRepeat, aColumns);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
    }
}
