using System;
using Bootstrap2;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;

namespace Editor.BLL.EditorDB
{
    public partial class BKeyword
    {
        /// <summary>
        /// 新增行的默认值：新 UUID，未上传，状态、标记、暂停复位；关键词、出价与地址保留调用方的值
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetAddDefaultBase(DBKey aKey, MKeyword aSource)
        {
            try
            {
                if (aSource == null) { return; }
                ExtendAdRows.ResetAddDefault(aKey, aSource);
                aSource.MobileOnlineStatus = EOnlineStatus.None;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
