using System;
using System.Reflection;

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

    /// <summary>
    /// 取枚举成员的显示文本
    /// </summary>
    public static class AttachBinderDataExtension
    {
        /// <summary>
        /// 成员的 AttachBinderData 文本；没有时为成员名
        /// </summary>
        public static string GetAttachBinderData(this Enum aValue)
        {
            FieldInfo _Field = aValue.GetType().GetField(aValue.ToString());
            AttachBinderDataAttribute _Data = _Field == null ? null : _Field.GetCustomAttribute<AttachBinderDataAttribute>();
            return _Data == null ? aValue.ToString() : _Data.Data;
        }
    }
}
