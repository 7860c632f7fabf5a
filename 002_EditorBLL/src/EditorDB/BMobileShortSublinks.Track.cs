using System;
using System.Collections.Generic;
using System.Data.Common;
using Editor.BLL.Factory;
using Editor.DalInterface.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 一批行加跟踪参数的结果（BMobileShortSublinks.TrackURL 汇总）：是否都成功，以及是否带回了数据库时间
    /// </summary>
    public sealed class TrackURLResult
    {
        public bool Result { get; set; }
        public bool IsCallBack { get; set; }
        public DateTime CallBackDBTime { get; set; }
    }

    /// <summary>
    /// 移动短子链表的一批跟踪参数编辑，在调用方的事务连接上进行
    /// </summary>
    public static class MobileShortSublinksTrack
    {
        /// <summary>
        /// 每行按模板给所选链接列加跟踪参数（URLTrackFun），有变化的行写回所给各列：新增的行仍为新增，其余标为修改
        /// </summary>
        public static TrackURLResult TrackURL(this IMobileShortSublinks aDal, DBHelper aDBHelper, TreeEditStatusFactory aTreeStatus, MConditionTemplate aTemplate, List<long> aUUIDs, List<string> aUpdateColumns, DateTime aUpdateTime)
        {
            TrackURLResult _Result = new TrackURLResult() { Result = true };
            try
            {
                foreach (long _UUID in aUUIDs)
                {
                    MMobileShortSublinks _Row = BMobileShortSublinks.GetByIndex(aDBHelper.Conn, _UUID);
                    if (_Row == null || !BMobileShortSublinks.URLTrackFun(_Row, aTemplate))
                    {
                        continue;
                    }
                    if (_Row.Tag != ETagType.Add)
                    {
                        _Row.Tag = ETagType.Update;
                    }
                    _Row.LastUpdateTime = aUpdateTime;
                    DbCommand _Comm = aDal.GetUpdateCommand(aDBHelper.Conn, _UUID, aUpdateColumns.ToArray());
                    aDal.SetParameter(_Comm, _Row, aUpdateColumns.ToArray());
                    if (aDal.ExecuteNonQuery(_Comm) != 1)
                    {
                        _Result.Result = false;
                    }
                    aTreeStatus.Add(EDataType.MobileShortSublinks, _Row.GroupUUID);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _Result.Result = false;
            }
            return _Result;
        }
    }
}
