using System;
using Editor.Domain.CommEnum;

namespace Editor.Domain.Common
{
    /// <summary>
    /// URL 批量编辑一个值：整体替换、追加、设置参数（URL 中的 name=value）或删除
    /// </summary>
    public static class URLEditHelper
    {
        /// <summary>
        /// 编辑显示 URL 等不带协议头的值
        /// </summary>
        public static URLEditResult URLEdit(string aUrl, URLEditModel aModel)
        {
            string _Url = aUrl ?? "";
            string _Text = aModel.URL ?? "";
            string _New;
            switch (aModel.URLOpt)
            {
                case EURLEditOpt.URL:
                    _New = _Text;
                    break;
                case EURLEditOpt.Append:
                    _New = _Url + _Text;
                    break;
                case EURLEditOpt.Parameter:
                    _New = SetParameter(_Url, _Text);
                    break;
                default:
                    _New = "";
                    break;
            }
            return new URLEditResult { Result = _New != _Url, NewValue = _New };
        }

        /// <summary>
        /// 编辑访问 URL：整体替换时新值不带协议头则沿用原值的协议头；追加的参数以 ? 或 &amp; 接上
        /// </summary>
        public static URLEditResult URLEditHttp(string aUrl, URLEditModel aModel)
        {
            string _Url = aUrl ?? "";
            string _Text = aModel.URL ?? "";
            if (aModel.URLOpt == EURLEditOpt.URL)
            {
                string _New = WordEditHelper.KeepScheme(_Url, _Text);
                return new URLEditResult { Result = _New != _Url, NewValue = _New };
            }
            if (aModel.URLOpt == EURLEditOpt.Append && _Text.Length > 0 && "?&".IndexOf(_Text[0]) >= 0)
            {
                string _New = SetParameterText(_Url, _Url.IndexOf('?'), _Text.Substring(1));
                return new URLEditResult { Result = _New != _Url, NewValue = _New };
            }
            return URLEdit(aUrl, aModel);
        }

        /// <summary>
        /// 应用追踪 URL 模板：模板的 URLModel.URLString 为本行所建：URL 方式为整条链接（目标地址连同参数），替换原值（不带协议头时沿用原值的）；
        /// Append 方式只有参数，接在原有查询串之后。空 URL 不变
        /// </summary>
        public static URLEditResult URLEditHttp(string aUrl, MConditionTemplate aTemplate)
        {
            string _Url = aUrl ?? "";
            string _Query = aTemplate.URLModel.URLString ?? "";
            if (_Url.Length == 0)
            {
                return new URLEditResult { Result = false, NewValue = aUrl };
            }
            int _Mark = _Url.IndexOf('?');
            string _New;
            if (aTemplate.URLModel.URLOpt == EURLEditOpt.URL)
            {
                _New = WordEditHelper.KeepScheme(_Url, _Query);
            }
            else if (_Query.Length == 0)
            {
                _New = _Url;
            }
            else
            {
                _New = SetParameterText(_Url, _Mark, _Query);
            }
            return new URLEditResult { Result = _New != _Url, NewValue = _New };
        }

        /// <summary>
        /// 把参数文本接到 URL 的查询串之后（没有查询串时以 ? 开始）
        /// </summary>
        private static string SetParameterText(string aUrl, int aMark, string aText)
        {
            if (aMark < 0)
            {
                return aUrl + "?" + aText;
            }
            return aUrl.EndsWith("?") || aUrl.EndsWith("&") ? aUrl + aText : aUrl + "&" + aText;
        }

        /// <summary>
        /// 设置查询参数 name=value：已有同名参数则替换其值，否则追加
        /// </summary>
        private static string SetParameter(string aUrl, string aParameter)
        {
            int _Eq = aParameter.IndexOf('=');
            if (_Eq <= 0)
            {
                return aUrl;
            }
            string _Name = aParameter.Substring(0, _Eq);
            int _Query = aUrl.IndexOf('?');
            if (_Query >= 0)
            {
                string[] _Pairs = aUrl.Substring(_Query + 1).Split('&');
                for (int i = 0; i < _Pairs.Length; i++)
                {
                    if (_Pairs[i] == _Name || _Pairs[i].StartsWith(_Name + "=", StringComparison.Ordinal))
                    {
                        _Pairs[i] = aParameter;
                        return aUrl.Substring(0, _Query + 1) + string.Join("&", _Pairs);
                    }
                }
            }
            return SetParameterText(aUrl, _Query, aParameter);
        }
    }
}
