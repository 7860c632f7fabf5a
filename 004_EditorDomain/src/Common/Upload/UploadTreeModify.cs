using System.Collections.Concurrent;
using Editor.Domain.CommEnum;

namespace Editor.Domain.Common.Upload
{
    /// <summary>
    /// 上传后推广树要刷新的节点：改过或删掉的计划、组，以及某类子数据改过的组
    /// </summary>
    public class UploadTreeModify
    {
        public ConcurrentDictionary<long, long> ModifyPlans { get; } = new ConcurrentDictionary<long, long>();
        public ConcurrentDictionary<long, long> DeletePlans { get; } = new ConcurrentDictionary<long, long>();
        /// <summary>组UUID → 计划UUID</summary>
        public ConcurrentDictionary<long, long> ModifyGroups { get; } = new ConcurrentDictionary<long, long>();
        /// <summary>组UUID → 计划UUID</summary>
        public ConcurrentDictionary<long, long> DeleteGroups { get; } = new ConcurrentDictionary<long, long>();
        /// <summary>子数据类型 → 改过的组UUID</summary>
        public ConcurrentDictionary<EDataType, ConcurrentDictionary<long, long>> ChildModify { get; } = new ConcurrentDictionary<EDataType, ConcurrentDictionary<long, long>>();

        public void SetPlanModify(long aPlanUuid)
        {
            this.ModifyPlans[aPlanUuid] = aPlanUuid;
        }

        public void SetPlanDelete(long aPlanUuid)
        {
            this.DeletePlans[aPlanUuid] = aPlanUuid;
        }

        public void SetGroupModify(long aGroupUuid, long aPlanUuid)
        {
            this.ModifyGroups[aGroupUuid] = aPlanUuid;
        }

        public void SetGroupDelete(long aGroupUuid, long aPlanUuid)
        {
            this.DeleteGroups[aGroupUuid] = aPlanUuid;
        }

        public void SetChildModify(EDataType aDataType, long aGroupUuid)
        {
            this.ChildModify.GetOrAdd(aDataType, t => new ConcurrentDictionary<long, long>())[aGroupUuid] = aGroupUuid;
        }
    }
}
