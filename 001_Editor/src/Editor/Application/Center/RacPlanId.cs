using Editor.Application.CustomControls;

namespace Editor.Application.Center
{
    /// <summary>
    /// 计划ID列
    /// </summary>
    public class RacPlanId : GridTextCell
    {
        public RacPlanId() : base("ID") { }
    }
}
