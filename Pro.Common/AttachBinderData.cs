using System;

namespace Pro.Common
{
    /// <summary>
    /// 枚举成员的显示文本
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class AttachBinderDataAttribute : Attribute
    {
        public AttachBinderDataAttribute(string aData)
        {
            this.Data = aData;
        }

        /// <summary>
        /// 显示文本
        /// </summary>
        public string Data { get; }
    }
}
