/*
 * Resets a links record to its starting values: a UUID drawn by key, zero ID, default statuses and
 * tags, enabled pause flags, empty text and the current time. Null input is ignored.
 */
using System;
using Editor.Domain.EditorDB;

namespace Editor.BLL.EditorDB
{
    public partial class BLinks
    {
        /// <summary>
        /// 默认属性 要在业务模块方法 添加后 再始化默认值
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetAddDefaultBase(Editor.Domain.Common.DBKey aKey, Editor.Domain.EditorDB.MLinks aSource)
        {
            try
            {
                if (aSource == null) { return; }

                // The UUID is the only value here that depends on aKey.
                aSource.UUID = Factory.GuidFactory.GetGuid(aKey);
                aSource.ID = 0;
                aSource.ConflictsStatus = Editor.Domain.CommEnum.EConflictsStatus.Default;
                aSource.RepeatStatus = (int)Editor.Domain.CommEnum.ERepeatStatus.Normal;
                aSource.OnlineStatus = Domain.CommEnum.EOnlineStatus.None;
                aSource.LocalStatus = string.Empty;
                aSource.Tag = Domain.CommEnum.ETagType.Default;
                // Each flag and its backup get the same value, so they start out matching.
                aSource.TagBak = Domain.CommEnum.ETagType.Default;
                aSource.Pause = Domain.CommEnum.EPause.enable;
                aSource.PauseBak = Domain.CommEnum.EPause.enable;
                aSource.Cause = string.Empty;
                // DateTime.Now gives local time, not UTC.
                aSource.LastUpdateTime = DateTime.Now;

            }
            catch (Exception ex)
            {
                // The exception is logged but not rethrown, so the caller gets no signal and the
                // record may be only partly reset.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
