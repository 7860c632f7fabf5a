using Editor.Domain.CommEnum;

namespace Editor.Domain.Common
{
    /// <summary>
    /// 数据库标识
    /// </summary>
    public class DBKey
    {
        /// <summary>
        /// 当前用户的目录名（各数据路径中的用户一级），未登录时为空
        /// </summary>
        public static string UserIndex { get; set; }

        /// <summary>
        /// 数据库类型
        /// </summary>
        public EDBType DBType { get; set; }

        /// <summary>
        /// 账户标识
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 获得数据库类型
        /// </summary>
        public EDBType GetDBType()
        {
            return this.DBType;
        }

        /// <summary>
        /// 获得数据库名（账户标识）
        /// </summary>
        public string GetName()
        {
            return this.Key;
        }

        /// <summary>
        /// 数据库key：类型_账户标识
        /// </summary>
        public override string ToString()
        {
            return this.DBType + "_" + this.Key;
        }
    }
}
