using System;
using Bootstrap2;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;

namespace Editor.BLL.EditorDB
{
    public partial class BMobileShortSublinks
    {
        /// <summary>
        /// 新增行的默认值：新 UUID，未上传，状态、标记、暂停复位；文字与地址保留调用方的值
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetAddDefaultBase(DBKey aKey, MMobileShortSublinks aSource)
        {
            try
            {
                if (aSource == null) { return; }
                ExtendAdRows.ResetAddDefault(aKey, aSource);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
