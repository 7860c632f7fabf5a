using System;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// CSV 导入所用的读写（CsvImportQH360）
    /// </summary>
    public partial class BLists
    {
        /// <summary>
        /// 按重复值取单元中的一行（所给列）；没有时为 null
        /// </summary>
        public static MLists GetByRepeat(DBKey aKey, long aPlanUuid, long aGroupUuid, string aRepeat, params string[] aColumns)
        {
            try
            {
                return ExtendAdRows.GetByRepeat<MLists>(listDataAccess, aKey, JW_Lists.TableName, aPlanUuid, aGroupUuid, aRepeat, aColumns);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 新增的默认值：新UUID、无ID、各状态清空、标为新增
        /// </summary>
        public static void SetAddDefault(DBKey aKey, MLists aSource)
        {
            ExtendAdRows.SetAddDefault(aKey, aSource);
        }

        /// <summary>
        /// 重复值：与橱窗相同，凤舞对象不算重复值
        /// </summary>
        public static void UpdateRepeat(MLists aSource)
        {
        }

        /// <summary>
        /// 各列写入其备份列
        /// </summary>
        public static void UpdateBak(MLists aSource)
        {
            ExtendAdRows.UpdateBak(aSource);
        }
    }
}
