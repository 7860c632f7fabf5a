using System;
using Bootstrap2;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;

namespace Editor.BLL.EditorDB
{
    public partial class BWindows
    {
        /// <summary>
        /// 新增行的默认值（与 BLinks.SetAddDefaultBase 相同）：新 UUID，未上传，状态、标记、暂停复位；文字、地址与图片保留调用方的值
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetAddDefaultBase(DBKey aKey, MWindows aSource)
        {
            try
            {
                if (aSource == null) { return; }
                ExtendAdRows.ResetAddDefault(aKey, aSource);
                aSource.Cause = string.Empty;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
