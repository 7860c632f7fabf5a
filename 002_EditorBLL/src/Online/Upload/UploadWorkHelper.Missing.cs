using System;
using System.Collections.Generic;
using System.Data.Common;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;

namespace Editor.BLL.Online.Upload
{
    /// <summary>
    /// 上传操作类中被调用而各部分都未声明的成员
    /// </summary>
    public partial class UploadWorkHelper
    {
        /// <summary>
        /// 短引导新增：按UUID读出本地行，换上本次上传得到的计划、推广组线上ID，交给上传队列
        /// </summary>
        private sealed class ShortGuideQueryContext
        {
            public EUploadDataType _UploadDataType;
            public UploadWorkHelper Helper;

            internal void QueryShortGuides(List<long> aUUIDs)
            {
                try
                {
                    if (Helper.taskCommand.IsCancel || Helper.taskCommand.IsComplate)
                    {
                        return;
                    }
                    DBHelper _DBHelper = new DBHelper(Helper.taskCommand.Key);
                    List<SqlWhere> _Wheres = new List<SqlWhere>() { DalFactory.EditorDB.ShortGuides.GetWhereContain(ESqlConnectionSign.And, JW_ShortGuides.UUID, aUUIDs) };
                    List<MShortGuides> _DataList = new List<MShortGuides>();
                    using (DbCommand _Comm = DalFactory.EditorDB.ShortGuides.GetSelectCommand(_DBHelper.Conn, _Wheres, null, null))
                    using (DbDataReader _Reader = DalFactory.EditorDB.ShortGuides.ExecuteReader(_Comm))
                    {
                        while (_Reader.Read())
                        {
                            MShortGuides _Model = new MShortGuides();
                            BShortGuides.ReaderToModel(_Reader, _Model);
                            if (Helper.blockedUuids.ContainsKey(_Model.PlanUUID) || Helper.blockedUuids.ContainsKey(_Model.GroupUUID))
                            {
                                MyTools.CountIncrement(ref Helper.currentIndex);
                                Helper.ReportProgressChanged(_UploadDataType);
                                continue;
                            }
                            if (Helper.SuccessIds.ContainsKey(_Model.PlanUUID))
                            {
                                _Model.PlanID = Helper.SuccessIds[_Model.PlanUUID];
                            }
                            if (Helper.SuccessIds.ContainsKey(_Model.GroupUUID))
                            {
                                _Model.GroupID = Helper.SuccessIds[_Model.GroupUUID];
                            }
                            _DataList.Add(_Model);
                        }
                    }
                    if (_DataList.Count > 0)
                    {
                        Helper.uploadQueue.AsynAddTask(Helper.ApplyGuideAddResult, _DataList);
                    }
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }
        }
    }
}
