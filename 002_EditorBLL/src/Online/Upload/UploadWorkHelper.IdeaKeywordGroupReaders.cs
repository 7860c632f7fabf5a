using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using Pro.Common;

using Editor.Domain.Config;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;

namespace Editor.BLL.Online.Upload
{
    public partial class UploadWorkHelper
    {
        private sealed partial class IdeaBatchReader
        {
            internal void ReadIdeas(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    if (TaskOwner.Owner.taskCommand.IsCancel || TaskOwner.Owner.taskCommand.IsComplate)
                    {
                        return;
                    }
                    MIdea model = new MIdea();
                    BIdea.ReaderToModel(_Reader, model);

                    object oPName = null;
                    oPName = _Reader["PName"];
                    if (oPName != DBNull.Value)
                    {
                        model.PName = oPName.ToString();
                    }
                    object oGName = _Reader[global::StringTable.StringTable.GetString(18136)];
                    if (oGName != DBNull.Value)
                    {
                        model.GName = oGName.ToString();
                    }

                    if (TaskOwner.Owner.blockedUuids.ContainsKey(model.PlanUUID) || TaskOwner.Owner.blockedUuids.ContainsKey(model.GroupUUID))
                    {
                        MyTools.CountIncrement(ref TaskOwner.Owner.currentIndex);
                        TaskOwner.Owner.ReportProgress(TaskOwner._UploadDataType);
                        continue;
                    }

                    if (TaskOwner.Owner.SuccessIds.ContainsKey(model.PlanUUID))
                    {
                        model.PlanID = TaskOwner.Owner.SuccessIds[model.PlanUUID];
                    }
                    if (TaskOwner.Owner.SuccessIds.ContainsKey(model.GroupUUID))
                    {
                        model.GroupID = TaskOwner.Owner.SuccessIds[model.GroupUUID];
                    }
                    _DataList.Add(model);
                    if (_DataList.Count == OnlineConfig.Upload.IdeaAddCount)
                    {
                        List<MIdea> newList = new List<MIdea>();
                        newList.AddRange(_DataList);
                        TaskOwner.Owner.uploadQueue.AsynAddTask(TaskOwner.Owner.SaveIdeaAddResult, newList);
                        _DataList = new List<MIdea>();
                    }
                }
            }
        }

        private sealed class IdeaProcessContext
        {
            public List<MIdea> _DataList;
            public UploadWorkHelper Owner;

            internal void ReadIdeas(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    if (Owner.taskCommand.IsCancel || Owner.taskCommand.IsComplate)
                    {
                        return;
                    }
                    MIdea model = new MIdea();
                    BIdea.ReaderToModel(_Reader, model);

                    object oPName = null;
                    oPName = _Reader["PName"];
                    if (oPName != DBNull.Value)
                    {
                        model.PName = oPName.ToString();
                    }
                    object oGName = _Reader[global::StringTable.StringTable.GetString(18136)];
                    if (oGName != DBNull.Value)
                    {
                        model.GName = oGName.ToString();
                    }

                    _DataList.Add(model);
                    if (_DataList.Count == OnlineConfig.Upload.IdeaDeleteCount)
                    {
                        List<MIdea> newList = new List<MIdea>();
                        newList.AddRange(_DataList);
                        Owner.SaveIdeaDeleteResult(newList);
                        _DataList = new List<MIdea>();
                    }
                }
            }
        }

        private sealed class IdeaQueueContext
        {
            public List<MIdea> _DataList;
            public UploadWorkHelper Owner;

            internal void ReadIdeas(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    if (Owner.taskCommand.IsCancel || Owner.taskCommand.IsComplate)
                    {
                        return;
                    }
                    MIdea model = new MIdea();
                    BIdea.ReaderToModel(_Reader, model);

                    object oPName = null;
                    oPName = _Reader["PName"];
                    if (oPName != DBNull.Value)
                    {
                        model.PName = oPName.ToString();
                    }
                    object oGName = _Reader[global::StringTable.StringTable.GetString(18136)];
                    if (oGName != DBNull.Value)
                    {
                        model.GName = oGName.ToString();
                    }

                    _DataList.Add(model);
                    if (_DataList.Count == OnlineConfig.Upload.IdeaUpdateCount)
                    {
                        List<MIdea> newList = new List<MIdea>();
                        newList.AddRange(_DataList);
                        Owner.uploadQueue.AsynAddTask(Owner.SaveIdeaUpdateResult, newList);
                        _DataList = new List<MIdea>();
                    }
                }
            }
        }

        private sealed class KeywordLoadContext
        {
            public EUploadDataType _UploadDataType;
            public UploadWorkHelper Owner;

            internal void LoadKeywords(List<long> taskUuid)
            {
                try
                {
                    KeywordReadContext readContext = new KeywordReadContext();
                    readContext.Owner = this;
                    if (Owner.taskCommand.IsCancel || Owner.taskCommand.IsComplate)
                    {
                        return;
                    }
                    List<SqlWhere> AllKeywordWheres = new List<SqlWhere>();
                    SqlWhere sw6 = DalFactory.EditorDB.Keyword.GetWhereContain(ESqlConnectionSign.And, global::StringTable.StringTable.GetString(12488), taskUuid);
                    AllKeywordWheres.Add(sw6);

                    readContext._DataList = new List<MKeyword>();
                    BKeyword.GetDataReaderUnion(Owner.taskCommand.Key, AllKeywordWheres, null, null, readContext.ReadKeywords);
                    if (readContext._DataList != null && readContext._DataList.Count > 0)
                    {
                        Owner.uploadQueue.AsynAddTask(Owner.TreesItem_UploadKeyword_NewSaveAsync, readContext._DataList);
                    }
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }
        }

        private sealed class KeywordReadContext
        {
            public List<MKeyword> _DataList;
            public KeywordLoadContext Owner;

            internal void ReadKeywords(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    if (Owner.Owner.taskCommand.IsCancel || Owner.Owner.taskCommand.IsComplate)
                    {
                        return;
                    }
                    MKeyword model = new MKeyword();
                    BKeyword.ReaderToModel(_Reader, model);

                    object oPName = null;
                    oPName = _Reader["PName"];
                    if (oPName != DBNull.Value)
                    {
                        model.PName = oPName.ToString();
                    }
                    object oGName = _Reader[global::StringTable.StringTable.GetString(18136)];
                    if (oGName != DBNull.Value)
                    {
                        model.GName = oGName.ToString();
                    }

                    if (Owner.Owner.blockedUuids.ContainsKey(model.PlanUUID) || Owner.Owner.blockedUuids.ContainsKey(model.GroupUUID))
                    {
                        MyTools.CountIncrement(ref Owner.Owner.currentIndex);
                        Owner.Owner.ReportProgress(Owner._UploadDataType);
                        continue;
                    }

                    if (Owner.Owner.SuccessIds.ContainsKey(model.PlanUUID))
                    {
                        model.PlanID = Owner.Owner.SuccessIds[model.PlanUUID];
                    }
                    if (Owner.Owner.SuccessIds.ContainsKey(model.GroupUUID))
                    {
                        model.GroupID = Owner.Owner.SuccessIds[model.GroupUUID];
                    }
                    _DataList.Add(model);
                    if (_DataList.Count == OnlineConfig.Upload.KeywordAddCount)
                    {
                        List<MKeyword> newList = new List<MKeyword>();
                        newList.AddRange(_DataList);
                        Owner.Owner.uploadQueue.AsynAddTask(Owner.Owner.TreesItem_UploadKeyword_NewSaveAsync, newList);
                        _DataList = new List<MKeyword>();
                    }
                }
            }
        }

        private sealed class KeywordProcessContext
        {
            public List<MKeyword> _DataList;
            public UploadWorkHelper Owner;

            internal void ReadKeywords(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    if (Owner.taskCommand.IsCancel || Owner.taskCommand.IsComplate)
                    {
                        return;
                    }
                    MKeyword model = new MKeyword();
                    BKeyword.ReaderToModel(_Reader, model);

                    object oPName = null;
                    oPName = _Reader["PName"];
                    if (oPName != DBNull.Value)
                    {
                        model.PName = oPName.ToString();
                    }
                    object oGName = _Reader[global::StringTable.StringTable.GetString(18136)];
                    if (oGName != DBNull.Value)
                    {
                        model.GName = oGName.ToString();
                    }

                    _DataList.Add(model);
                    if (_DataList.Count == OnlineConfig.Upload.KeywordDeleteCount)
                    {
                        List<MKeyword> newList = new List<MKeyword>();
                        newList.AddRange(_DataList);
                        Owner.TreesItem_UploadKeyword_DeleteAsync(newList);
                        _DataList = new List<MKeyword>();
                    }
                }
            }
        }

        private sealed class KeywordQueueContext
        {
            public List<MKeyword> _DataList;
            public UploadWorkHelper Owner;

            internal void ReadKeywords(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    if (Owner.taskCommand.IsCancel || Owner.taskCommand.IsComplate)
                    {
                        return;
                    }
                    MKeyword model = new MKeyword();
                    BKeyword.ReaderToModel(_Reader, model);

                    object oPName = null;
                    oPName = _Reader["PName"];
                    if (oPName != DBNull.Value)
                    {
                        model.PName = oPName.ToString();
                    }
                    object oGName = _Reader[global::StringTable.StringTable.GetString(18136)];
                    if (oGName != DBNull.Value)
                    {
                        model.GName = oGName.ToString();
                    }

                    _DataList.Add(model);
                    if (_DataList.Count == OnlineConfig.Upload.KeywordUpdateCount)
                    {
                        List<MKeyword> newList = new List<MKeyword>();
                        newList.AddRange(_DataList);
                        Owner.uploadQueue.AsynAddTask(Owner.UploadKeywordUpdates, newList);
                        _DataList = new List<MKeyword>();
                    }
                }
            }
        }

        private sealed class GroupAddContext
        {
            public EUploadDataType _UploadDataType;
            public UploadWorkHelper Owner;
            public IDbDataReaderCallBack ReaderCallback;

            internal void LoadGroups(List<long> taskUuid)
            {
                try
                {
                    if (Owner.taskCommand.IsCancel || Owner.taskCommand.IsComplate)
                    {
                        return;
                    }
                    List<SqlWhere> AllGroupWheres = new List<SqlWhere>();
                    SqlWhere sw6 = DalFactory.EditorDB.Group.GetWhereContain(ESqlConnectionSign.And, global::StringTable.StringTable.GetString(12488), taskUuid);
                    AllGroupWheres.Add(sw6);
                    BGroup.GetDataReaderUnion(Owner.taskCommand.Key, AllGroupWheres, null, null, ReaderCallback ?? (ReaderCallback = new IDbDataReaderCallBack(ReadGroups)));
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }

            internal void ReadGroups(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    if (Owner.taskCommand.IsCancel || Owner.taskCommand.IsComplate)
                    {
                        return;
                    }
                    MGroup model = new MGroup();
                    BGroup.ReaderToModel(_Reader, model);

                    object oPName = null;
                    oPName = _Reader["PName"];
                    if (oPName != DBNull.Value)
                    {
                        model.PName = oPName.ToString();
                    }

                    if (Owner.blockedUuids.ContainsKey(model.PlanUUID))
                    {
                        MyTools.CountIncrement(ref Owner.currentIndex);
                        Owner.ReportProgress(_UploadDataType);
                        Owner.blockedUuids[model.UUID] = model.ID;
                        continue;
                    }

                    if (Owner.SuccessIds.ContainsKey(model.PlanUUID))
                    {
                        model.PlanID = Owner.SuccessIds[model.PlanUUID];
                    }
                    Owner.uploadQueue.AddTask(Owner.UploadGroupAdd, model);
                }
            }
        }

        private sealed class GroupAddBatchContext
        {
            public EUploadDataType _UploadDataType;
            public UploadWorkHelper Owner;

            internal void LoadGroups(List<long> taskUuid)
            {
                try
                {
                    GroupAddReadContext readContext = new GroupAddReadContext();
                    readContext.Owner = this;
                    if (Owner.taskCommand.IsCancel || Owner.taskCommand.IsComplate)
                    {
                        return;
                    }
                    List<SqlWhere> AllGroupWheres = new List<SqlWhere>();
                    SqlWhere sw6 = DalFactory.EditorDB.Group.GetWhereContain(ESqlConnectionSign.And, global::StringTable.StringTable.GetString(12488), taskUuid);
                    AllGroupWheres.Add(sw6);

                    readContext._DataList = new List<MGroup>();
                    BGroup.GetDataReaderUnion(Owner.taskCommand.Key, AllGroupWheres, null, null, readContext.ReadGroups);
                    if (readContext._DataList != null && readContext._DataList.Count > 0)
                    {
                        Owner.uploadQueue.AddTask(Owner.UploadGroupAddBatch, readContext._DataList);
                    }
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }
        }

        private sealed class GroupAddReadContext
        {
            public List<MGroup> _DataList;
            public GroupAddBatchContext Owner;

            internal void ReadGroups(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    if (Owner.Owner.taskCommand.IsCancel || Owner.Owner.taskCommand.IsComplate)
                    {
                        return;
                    }
                    MGroup model = new MGroup();
                    BGroup.ReaderToModel(_Reader, model);

                    object oPName = null;
                    oPName = _Reader["PName"];
                    if (oPName != DBNull.Value)
                    {
                        model.PName = oPName.ToString();
                    }

                    if (Owner.Owner.blockedUuids.ContainsKey(model.PlanUUID))
                    {
                        MyTools.CountIncrement(ref Owner.Owner.currentIndex);
                        Owner.Owner.ReportProgress(Owner._UploadDataType);
                        Owner.Owner.blockedUuids[model.UUID] = model.ID;
                        continue;
                    }

                    if (Owner.Owner.SuccessIds.ContainsKey(model.PlanUUID))
                    {
                        model.PlanID = Owner.Owner.SuccessIds[model.PlanUUID];
                    }
                    _DataList.Add(model);
                    if (_DataList.Count == OnlineConfig.Upload.GroupAddCount)
                    {
                        List<MGroup> newList = new List<MGroup>();
                        newList.AddRange(_DataList);
                        Owner.Owner.uploadQueue.AddTask(Owner.Owner.UploadGroupAddBatch, newList);
                        _DataList = new List<MGroup>();
                    }
                }
            }
        }

        private sealed class GroupQueueContext
        {
            public List<MGroup> _DataList;
            public UploadWorkHelper Owner;

            internal void ReadGroups(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    if (Owner.taskCommand.IsCancel || Owner.taskCommand.IsComplate)
                    {
                        return;
                    }
                    MGroup model = new MGroup();
                    BGroup.ReaderToModel(_Reader, model);

                    object oPName = null;
                    oPName = _Reader["PName"];
                    if (oPName != DBNull.Value)
                    {
                        model.PName = oPName.ToString();
                    }

                    _DataList.Add(model);
                    if (_DataList.Count == OnlineConfig.Upload.GroupAddCount)
                    {
                        List<MGroup> newList = new List<MGroup>();
                        newList.AddRange(_DataList);
                        Owner.uploadQueue.AddTask(Owner.UploadGroupUpdates, newList);
                        _DataList = new List<MGroup>();
                    }
                }
            }
        }

        private sealed class DeleteContext
        {
            public UploadWorkHelper Owner;
            public DbConnection aConn;
        }

#if GROUP_POI_RESET
        private sealed partial class GroupBatchClosure
        {
            public List<long> _GroupIDs;
            public DeleteContext Context;

            internal void RunStep1()
            {
                Context.Owner.RunBatchStepTwo(Context.aConn, _GroupIDs);
            }

            internal void RunStep2()
            {
                Context.Owner.RunUpdateChildBatches(Context.aConn, _GroupIDs);
            }

            internal void RunStep3()
            {
                Context.Owner.RunBatchStepFour(Context.aConn, _GroupIDs);
            }

            internal void RunStep4()
            {
                Context.Owner.RunBatchStepThree(Context.aConn, _GroupIDs);
            }

            internal void RunStep5()
            {
                Context.Owner.Update_GroupLHValue(Context.aConn, _GroupIDs);
            }

            internal void RunStep6()
            {
                Context.Owner.Update_GroupConditionValue(Context.aConn, _GroupIDs);
            }

            internal void RunStep7()
            {
                Context.Owner.RunBatchStepSeven(Context.aConn, _GroupIDs);
            }

            internal void RunStep8()
            {
                Context.Owner.Update_GroupBusinessValue(Context.aConn, _GroupIDs);
            }
        }
#endif
    }
}
