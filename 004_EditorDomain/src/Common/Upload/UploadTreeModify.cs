using System.Collections.Concurrent;
using Editor.Domain.CommEnum;

namespace Editor.Domain.Common.Upload
{
    /// <summary>
    /// 上传后树节点的修改记录：哪些计划、推广组被修改或删除，哪些推广组下的哪类子数据被修改
    /// </summary>
    public class UploadTreeModify
    {
        /// <summary>
        /// 修改的计划 UUID
        /// </summary>
        public ConcurrentDictionary<long, long> PlanModify { get; } = new ConcurrentDictionary<long, long>();

        /// <summary>
        /// 删除的计划 UUID
        /// </summary>
        public ConcurrentDictionary<long, long> PlanDelete { get; } = new ConcurrentDictionary<long, long>();

        /// <summary>
        /// 修改的推广组 UUID 与所属计划 UUID
        /// </summary>
        public ConcurrentDictionary<long, long> GroupModify { get; } = new ConcurrentDictionary<long, long>();

        /// <summary>
        /// 删除的推广组 UUID 与所属计划 UUID
        /// </summary>
        public ConcurrentDictionary<long, long> GroupDelete { get; } = new ConcurrentDictionary<long, long>();

        /// <summary>
        /// 子数据被修改的推广组 UUID，按子数据类型
        /// </summary>
        public ConcurrentDictionary<EDataType, ConcurrentDictionary<long, long>> ChildModify { get; } = new ConcurrentDictionary<EDataType, ConcurrentDictionary<long, long>>();

        public void SetPlanModify(long aPlanUUID)
        {
            PlanModify[aPlanUUID] = aPlanUUID;
        }

        public void SetPlanDelete(long aPlanUUID)
        {
            PlanDelete[aPlanUUID] = aPlanUUID;
        }

        public void SetGroupModify(long aGroupUUID, long aPlanUUID)
        {
            GroupModify[aGroupUUID] = aPlanUUID;
        }

        public void SetGroupDelete(long aGroupUUID, long aPlanUUID)
        {
            GroupDelete[aGroupUUID] = aPlanUUID;
        }

        public void SetChildModify(EDataType aDataType, long aGroupUUID)
        {
            ChildModify.GetOrAdd(aDataType, _ => new ConcurrentDictionary<long, long>())[aGroupUUID] = aGroupUUID;
        }
    }
}
