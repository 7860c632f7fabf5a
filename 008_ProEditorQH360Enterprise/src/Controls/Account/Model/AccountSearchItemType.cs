namespace Pro.EditorQH360Enterprise.Controls.Account.Model
{
    //账户搜索枚举
    public enum AccountSearchItemType
    {
        /// <summary>
        /// 所有
        /// </summary>
        All=0,

        /// <summary>
        /// 自定义账户
        /// </summary>
        Custom=1,

        /// <summary>
        /// 代理账户
        /// </summary>
        Agent=2,
    }
}
