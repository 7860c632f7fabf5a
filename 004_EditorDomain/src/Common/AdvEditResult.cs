namespace Editor.Domain.Common
{
    /// <summary>
    /// 高级编辑（文字、URL、价格等批量编辑）的结果
    /// </summary>
    public class AdvEditResult
    {
        /// <summary>
        /// 编辑是否完成（事务已提交）
        /// </summary>
        public bool Result;

        /// <summary>
        /// 成功编辑的行数（并行任务中以 MyTools.CountIncrement(ref SuccessCount) 累加，故为字段）
        /// </summary>
        public int SuccessCount;

        /// <summary>
        /// 未编辑的行数
        /// </summary>
        public int FailCount;

        /// <summary>
        /// 结果的文字：成功与未编辑的行数
        /// </summary>
        public string GetResult()
        {
            return "成功 " + this.SuccessCount + " 条，未编辑 " + this.FailCount + " 条";
        }

        /// <summary>
        /// 清零计数
        /// </summary>
        public void Clear()
        {
            this.Result = false;
            this.SuccessCount = 0;
            this.FailCount = 0;
        }

        /// <summary>
        /// 标为完成
        /// </summary>
        public AdvEditResult SetSucceed()
        {
            this.Result = true;
            return this;
        }

        /// <summary>
        /// 标为失败（异常已由分批处理记入日志，附带数据）
        /// </summary>
        public AdvEditResult SetErr(System.Exception aExp, object aData)
        {
            this.Result = false;
            return this;
        }
    }
}
