using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

namespace Editor.Domain.Common
{
    /// <summary>
    /// 模型的 Copy：把一个对象的公开可写属性逐一取到另一个同类对象（表格刷新已显示的行时用）
    /// </summary>
    public static class ModelCopy
    {
        private static readonly ConcurrentDictionary<Type, PropertyInfo[]> sProperties = new ConcurrentDictionary<Type, PropertyInfo[]>();

        public static void CopyProperties<T>(T aSource, T aTarget)
        {
            PropertyInfo[] _Properties = sProperties.GetOrAdd(typeof(T), aType => aType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(aProperty => aProperty.CanRead && aProperty.CanWrite && aProperty.GetIndexParameters().Length == 0).ToArray());
            foreach (PropertyInfo _Property in _Properties)
            {
                _Property.SetValue(aTarget, _Property.GetValue(aSource));
            }
        }
    }
}
