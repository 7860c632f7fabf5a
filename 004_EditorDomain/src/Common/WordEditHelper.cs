using System;
using System.Text.RegularExpressions;
using Editor.Domain.CommEnum;

namespace Editor.Domain.Common
{
    /// <summary>
    /// 文字编辑（替换、插入、统一设置）一个值；Http 版本用于 URL 列，协议头（http://、https://）不参与编辑
    /// </summary>
    public static class WordEditHelper
    {
        private static readonly Regex sSchemeRegex = new Regex(@"^https?://", RegexOptions.IgnoreCase);

        /// <summary>
        /// 用正则替换
        /// </summary>
        public static WordEditResult WordEditReplace(string aSource, string aReplace, Regex aRegex)
        {
            if (string.IsNullOrEmpty(aSource))
            {
                return Changed(aSource, aSource);
            }
            return Changed(aSource, aRegex.Replace(aSource, aReplace ?? ""));
        }

        /// <summary>
        /// 在开头、结尾或两端插入
        /// </summary>
        public static WordEditResult WordEditInsert(string aSource, string aInsert, EWordInsertPost aPost)
        {
            string _Source = aSource ?? "";
            string _Insert = aInsert ?? "";
            switch (aPost)
            {
                case EWordInsertPost.Start:
                    return Changed(aSource, _Insert + _Source);
                case EWordInsertPost.End:
                    return Changed(aSource, _Source + _Insert);
                default:
                    return Changed(aSource, _Insert + _Source + _Insert);
            }
        }

        /// <summary>
        /// 统一设置成同一文字
        /// </summary>
        public static WordEditResult WordEditCommon(string aSource, string aCommon)
        {
            return Changed(aSource, aCommon ?? "");
        }

        /// <summary>
        /// URL 的正则替换：只替换协议头之后的部分
        /// </summary>
        public static WordEditResult WordEditReplaceHttp(string aSource, string aReplace, Regex aRegex)
        {
            string _Scheme = GetScheme(aSource);
            var _Result = WordEditReplace(aSource == null ? null : aSource.Substring(_Scheme.Length), aReplace, aRegex);
            return Changed(aSource, _Scheme + _Result.NewValue);
        }

        /// <summary>
        /// URL 的插入：开头指协议头之后
        /// </summary>
        public static WordEditResult WordEditInsertHttp(string aSource, string aInsert, EWordInsertPost aPost)
        {
            string _Scheme = GetScheme(aSource);
            var _Result = WordEditInsert(aSource == null ? null : aSource.Substring(_Scheme.Length), aInsert, aPost);
            return Changed(aSource, _Scheme + _Result.NewValue);
        }

        /// <summary>
        /// URL 的统一设置：新值不带协议头时沿用原值的协议头
        /// </summary>
        public static WordEditResult WordEditCommonHttp(string aSource, string aCommon)
        {
            return Changed(aSource, KeepScheme(aSource, aCommon ?? ""));
        }

        /// <summary>
        /// 值的协议头（http:// 或 https://），没有为空
        /// </summary>
        internal static string GetScheme(string aValue)
        {
            if (string.IsNullOrEmpty(aValue))
            {
                return "";
            }
            return sSchemeRegex.Match(aValue).Value;
        }

        /// <summary>
        /// 非空新值不带协议头时，加上原值的协议头
        /// </summary>
        internal static string KeepScheme(string aSource, string aNewValue)
        {
            if (aNewValue.Length == 0 || GetScheme(aNewValue).Length > 0)
            {
                return aNewValue;
            }
            return GetScheme(aSource) + aNewValue;
        }

        private static WordEditResult Changed(string aSource, string aNewValue)
        {
            return new WordEditResult { Result = !string.Equals(aSource ?? "", aNewValue ?? ""), NewValue = aNewValue };
        }
    }
}
