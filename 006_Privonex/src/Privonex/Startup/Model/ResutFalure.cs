namespace Privonex.Startup.Model
{
    /// <summary>
    /// 失败项
    /// </summary>
    public class ResutFalure
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ResutFalure()
        {
        }

        /// <summary>
        /// 错误代码
        /// </summary>
        public long Code
        {
            // A 64-bit code, unlike the int counters on the header.
            get;
            set;
        }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string Mess
        {
            get;
            set;
        }

        /// <summary>
        /// 错误位置说明等位置信息
        /// </summary>
        public string Positon
        {
            // The spelling Positon is the member name; renaming it changes the serialized name.
            get;
            set;
        }
    }
}
