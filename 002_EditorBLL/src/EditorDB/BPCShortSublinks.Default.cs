using System;
using Bootstrap2;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;

namespace Editor.BLL.EditorDB
{
    public partial class BPCShortSublinks
    {
        /// <summary>
        /// 新增行的默认值：新 UUID，未上传，状态、标记、暂停复位；文字与地址保留调用方的值
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetAddDefaultBase(DBKey aKey, MPCShortSublinks aSource)
        {
            try
            {
                if (aSource == null) { return; }
                aSource.UUID = GuidFactory.GetGuid(aKey);
                aSource.ID = 0;
                aSource.LocalStatus = string.Empty;
                aSource.OnlineStatus = EOnlineStatus.None;
                aSource.RepeatStatus = 0;
                aSource.ConflictsStatus = 0;
                aSource.Tag = ETagType.Default;
                aSource.TagBak = ETagType.Default;
                aSource.Pause = EPause.enable;
                aSource.PauseBak = EPause.enable;
                aSource.LastUpdateTime = DateTime.Now;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
