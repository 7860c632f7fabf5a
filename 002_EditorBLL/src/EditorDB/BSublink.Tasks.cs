using System.Collections.Generic;
using Editor.Domain.EditorDB;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 子链批量任务（BSublink.ValidDescPauseWorkers、BSublink.AddRestoreDeleteWorkers、BSublink.BatchUpdates、BSublink.TemplateTrackByRow 中按任务拆出的嵌套类）的另一半：片段里没有
    /// </summary>
    public partial class BSublink
    {
        /// <summary>
        /// 按格线位置排序：各UUID在表格中的位置
        /// </summary>
        private sealed partial class SublinkOrderComparer
        {
            public Dictionary<long, int> dicpost = new Dictionary<long, int>();
        }

        /// <summary>
        /// 复制到单元：所属的删除任务（参数、结果与进度）与目标单元
        /// </summary>
        private sealed partial class GroupCopier
        {
            public DeleteTask DeleteState;
            public MGroup _ParentGroup;
        }
    }

    /// <summary>
    /// 电话批量任务（BPhone.EditRestoreWorkers、BPhone.DeleteReplaceWorkers、BPhone.InsertDeleteCommonWorkers 中按任务拆出的嵌套类）的另一半：片段里没有
    /// </summary>
    public partial class BPhone
    {
        /// <summary>
        /// 按格线位置排序：各UUID在表格中的位置
        /// </summary>
        private sealed partial class PhoneOrderComparer
        {
            public Dictionary<long, int> dicpost = new Dictionary<long, int>();
        }
    }
}
