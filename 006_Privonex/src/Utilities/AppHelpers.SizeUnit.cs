namespace Utilities
{
    internal partial class AppHelpers
    {
        /// <summary>
        /// 文件大小单位
        /// </summary>
        internal enum SizeUnit
        {
            B,
            K,
            M,
            G
        }
    }
}
