using System;
using Bootstrap2;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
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
                aSource.UUID = GuidFactory.GetGuid(aKey);
                aSource.ID = 0;
                aSource.ConflictsStatus = EConflictsStatus.Default;
                aSource.RepeatStatus = 0;
                aSource.OnlineStatus = EOnlineStatus.None;
                aSource.LocalStatus = string.Empty;
                aSource.Tag = ETagType.Default;
                aSource.TagBak = ETagType.Default;
                aSource.Pause = EPause.enable;
                aSource.PauseBak = EPause.enable;
                aSource.Cause = string.Empty;
                aSource.LastUpdateTime = DateTime.Now;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
