using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Bootstrap2;
using Editor.BLL.Factory;
using Editor.DalInterface.Basic;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 单元的子数据（关键词、创意、电话、子链……十一张表）随单元删除、恢复、删除重建与粘贴。
    /// 子表的这几列同名（UUID、ID、PlanUUID、PlanID、GroupUUID、GroupID、Tag、TagBak、LastUpdateTime），各表做同样的事；
    /// 调用方持有连接与事务，这里不提交也不回滚
    /// </summary>
    internal static class GroupChildren
    {
        private const string UUID = "UUID", ID = "ID", PlanUUID = "PlanUUID", PlanID = "PlanID", GroupUUID = "GroupUUID", GroupID = "GroupID", Tag = "Tag", TagBak = "TagBak", LastUpdateTime = "LastUpdateTime";

        /// <summary>
        /// 单元下的子数据：UUID、标签、备份的标签
        /// </summary>
        private static List<Tuple<long, ETagType, ETagType>> Rows(IBasic aDal, DbConnection aConn, long aGroupUUID)
        {
            List<Tuple<long, ETagType, ETagType>> _Rows = new List<Tuple<long, ETagType, ETagType>>();
            DbCommand _Comm = aDal.GetSelectCommand(aConn, new List<SqlWhere> { aDal.GetWhereEqual(ESqlConnectionSign.And, GroupUUID, aGroupUUID) }, null, null,
                new SqlColumn { ColumnName = UUID }, new SqlColumn { ColumnName = Tag }, new SqlColumn { ColumnName = TagBak });
            using (DbDataReader _Reader = aDal.ExecuteReader(_Comm))
            {
                while (_Reader.Read())
                {
                    _Rows.Add(Tuple.Create(MyConvert.ToLong(_Reader[UUID]), (ETagType)MyConvert.ToInt(_Reader[Tag]), (ETagType)MyConvert.ToInt(_Reader[TagBak])));
                }
            }
            return _Rows;
        }

        private static void SetValues(IBasic aDal, DbConnection aConn, long aUUID, Dictionary<string, object> aValues)
        {
            DbCommand _Comm = aDal.GetUpdateCommand(aConn, new List<SqlWhere> { aDal.GetWhereEqual(ESqlConnectionSign.And, UUID, aUUID) }, aValues.Keys.ToArray());
            foreach (KeyValuePair<string, object> _Value in aValues)
            {
                aDal.SetParameter(_Comm, _Value.Key, _Value.Value);
            }
            aDal.ExecuteNonQuery(_Comm);
        }

        private static void Remove(IBasic aDal, DbConnection aConn, long aUUID)
        {
            aDal.ExecuteNonQuery(aDal.GetDeleteCommand(aConn, new List<SqlWhere> { aDal.GetWhereEqual(ESqlConnectionSign.And, UUID, aUUID) }));
        }

        /// <summary>
        /// 单元删除：新增的子数据物理删除，其它标为删除；都从表格移除
        /// </summary>
        internal static bool Delete(TaskCommand aComm, DbConnection aConn, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, IBasic aDal, EDataType aType, long aGroupUUID)
        {
            return Each(aComm, aDal, aConn, aGroupUUID, aTreeStatus, aType, _Row =>
            {
                if (_Row.Item2 == ETagType.Add)
                {
                    Remove(aDal, aConn, _Row.Item1);
                }
                else if (_Row.Item2 != ETagType.Delete)
                {
                    SetValues(aDal, aConn, _Row.Item1, new Dictionary<string, object> { { Tag, ETagType.Delete }, { LastUpdateTime, DateTime.Now } });
                }
                aGridAgent.Delete(aType, _Row.Item1);
            });
        }

        /// <summary>
        /// 单元恢复：新增的子数据物理删除并从表格移除，标为删除的恢复为备份的标签并回到表格
        /// </summary>
        internal static bool Restore(TaskCommand aComm, DbConnection aConn, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, IBasic aDal, EDataType aType, long aGroupUUID)
        {
            return Each(aComm, aDal, aConn, aGroupUUID, aTreeStatus, aType, _Row =>
            {
                if (_Row.Item2 == ETagType.Add)
                {
                    Remove(aDal, aConn, _Row.Item1);
                    aGridAgent.Delete(aType, _Row.Item1);
                }
                else if (_Row.Item2 == ETagType.Delete)
                {
                    SetValues(aDal, aConn, _Row.Item1, new Dictionary<string, object> { { Tag, _Row.Item3 }, { LastUpdateTime, DateTime.Now } });
                    aGridAgent.Add(aType, aGroupUUID, _Row.Item1);
                }
            });
        }

        /// <summary>
        /// 复制（粘贴、删除重建）：未删除的子数据复制到新单元下，作为新增（新UUID，无ID）
        /// </summary>
        internal static bool Copy(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, IBasic aDal, EDataType aType, long aOldGroupUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
        {
            return Each(aComm, aDal, aConn, aOldGroupUUID, null, aType, _Row =>
            {
                if (_Row.Item2 == ETagType.Delete)
                {
                    return;
                }
                long _NewUUID = GuidFactory.GetGuid(aKey);
                aDal.ExecuteNonQuery(aDal.GetCopyCommand(aConn, _Row.Item1, new Dictionary<string, object>
                {
                    { UUID, _NewUUID }, { ID, 0L }, { PlanUUID, aNewPlanUUID }, { PlanID, aNewPlanID }, { GroupUUID, aNewGroupUUID }, { GroupID, aNewGroupID },
                    { Tag, ETagType.Add }, { TagBak, ETagType.Add }, { LastUpdateTime, DateTime.Now }
                }));
                aGridAgent.Add(aType, aNewGroupUUID, _NewUUID);
                if (aTreeStatus != null)
                {
                    aTreeStatus.Add(aType, aNewGroupUUID);
                }
            });
        }

        /// <summary>
        /// 剪切：子数据移到新单元下，已有的行标为修改
        /// </summary>
        internal static bool Move(TaskCommand aComm, DbConnection aConn, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, IBasic aDal, EDataType aType, long aOldGroupUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
        {
            return Each(aComm, aDal, aConn, aOldGroupUUID, aTreeStatus, aType, _Row =>
            {
                SetValues(aDal, aConn, _Row.Item1, new Dictionary<string, object>
                {
                    { PlanUUID, aNewPlanUUID }, { PlanID, aNewPlanID }, { GroupUUID, aNewGroupUUID }, { GroupID, aNewGroupID },
                    { Tag, _Row.Item2 == ETagType.Add || _Row.Item2 == ETagType.Delete ? _Row.Item2 : ETagType.Update }, { LastUpdateTime, DateTime.Now }
                });
                aGridAgent.Delete(aType, _Row.Item1);
                aGridAgent.Add(aType, aNewGroupUUID, _Row.Item1);
                if (aTreeStatus != null)
                {
                    aTreeStatus.Add(aType, aNewGroupUUID);
                }
            });
        }

        /// <summary>
        /// 粘贴：复制或剪切，其它方式不做事
        /// </summary>
        internal static bool Paste(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, IBasic aDal, EDataType aType, CopyCutPasteType aEditType, long aOldGroupUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
        {
            switch (aEditType)
            {
                case CopyCutPasteType.Copy:
                    return Copy(aComm, aConn, aKey, aGridAgent, aTreeStatus, aDal, aType, aOldGroupUUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID);
                case CopyCutPasteType.Cut:
                    return Move(aComm, aConn, aGridAgent, aTreeStatus, aDal, aType, aOldGroupUUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID);
                default:
                    return true;
            }
        }

        /// <summary>
        /// 删除重建：子数据复制到新单元下，原单元的子数据随之删除
        /// </summary>
        internal static bool DeleteReAdd(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, IBasic aDal, EDataType aType, long aOldGroupUUID, long aNewPlanUUID, long aNewGroupUUID)
        {
            return Copy(aComm, aConn, aKey, aGridAgent, aTreeStatus, aDal, aType, aOldGroupUUID, aNewPlanUUID, 0, aNewGroupUUID, 0)
                && Delete(aComm, aConn, aGridAgent, aTreeStatus, aDal, aType, aOldGroupUUID);
        }

        /// <summary>
        /// 对单元下每行子数据做一件事；取消时停下，出错记日志并返回失败
        /// </summary>
        private static bool Each(TaskCommand aComm, IBasic aDal, DbConnection aConn, long aGroupUUID, TreeEditStatusFactory aTreeStatus, EDataType aType, Action<Tuple<long, ETagType, ETagType>> aAction)
        {
            try
            {
                foreach (Tuple<long, ETagType, ETagType> _Row in Rows(aDal, aConn, aGroupUUID))
                {
                    if (aComm.IsCancel)
                    {
                        return false;
                    }
                    aAction(_Row);
                    if (aTreeStatus != null)
                    {
                        aTreeStatus.Add(aType, aGroupUUID);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }
    }
}
