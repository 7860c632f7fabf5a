using System;
using System.Collections.Generic;
using System.Text;
using Bootstrap2;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.Error;
using Pro.Common;

namespace Editor.BLL.Validate
{
    /// <summary>
    /// 创意标题：不能为空，通配符写法（CommonValidate.TitleWildValid）
    /// </summary>
    public class IdeaTitleValidate
    {
        public static ValidResult Validate(string aValue)
        {
            try
            {
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return ErrorManager.GetValidationResult();
                }
                if (string.IsNullOrEmpty(aValue) || string.IsNullOrEmpty(aValue.Trim()))
                {
                    return ErrorManager.GetValidationResult(1020);
                }
                return CommonValidate.TitleWildValid(aValue.Trim()) ?? ErrorManager.GetValidationResult();
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return ErrorManager.GetValidationResult();
        }
    }

    /// <summary>
    /// 创意描述1：与标题相同的规则
    /// </summary>
    public class IdeaDesc1Validate
    {
        public static ValidResult Validate(string aValue)
        {
            return IdeaTitleValidate.Validate(aValue);
        }
    }

    /// <summary>
    /// 创意描述2：与标题相同的规则
    /// </summary>
    public class IdeaDesc2Validate
    {
        public static ValidResult Validate(string aValue)
        {
            return IdeaTitleValidate.Validate(aValue);
        }
    }

    /// <summary>
    /// 创意访问链接：不能为空，长度、账户允许的域名与链接格式（与移动访问链接相同的错误码）
    /// </summary>
    public class IdeaVisitURLValidate
    {
        public static ValidResult Validate(DBKey aKey, string aValue)
        {
            try
            {
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return ErrorManager.GetValidationResult();
                }
                string value = aValue == null ? "" : aValue.Trim();
                if (value.Length == 0)
                {
                    return ErrorManager.GetValidationResult(1020);
                }
                if (Encoding.Default.GetByteCount(value) > 1024)
                {
                    return ErrorManager.GetValidationResult(1047);
                }
                List<string> allowDomains = AllowDomainFactory.GetPCAllowDomain(aKey);
                if (allowDomains != null && allowDomains.Count > 0 && !MyTools.ValidateDomain(allowDomains, value))
                {
                    return ErrorManager.GetValidationResult(10410);
                }
                if (!MyTools.IsValidUrl(value))
                {
                    return ErrorManager.GetValidationResult(1003);
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return ErrorManager.GetValidationResult();
        }
    }

    /// <summary>
    /// 创意显示链接：与访问链接相同的规则
    /// </summary>
    public class IdeaShowURLValidate
    {
        public static ValidResult Validate(DBKey aKey, string aValue)
        {
            return IdeaVisitURLValidate.Validate(aKey, aValue);
        }
    }

    /// <summary>
    /// 创意移动显示链接：与移动访问链接相同的规则
    /// </summary>
    public class IdeaMobileShowUrlValidate
    {
        public static ValidResult Validate(DBKey aKey, string aValue)
        {
            return IdeaMobileVisitUrlValidate.Validate(aKey, aValue);
        }
    }

    /// <summary>
    /// 创意均衡：访问链接带通配符时为 100001（由通配符个数再定），没有显示链接时为 100002
    /// </summary>
    public class IdeaBalanceValidate
    {
        public static List<ValidResult> Validate(string aVisitUrl, string aShowUrl)
        {
            List<ValidResult> _List = new List<ValidResult>();
            if ((aVisitUrl ?? "").Contains("{"))
            {
                _List.Add(ErrorManager.GetValidationResult((long)EValidError.Balance100001));
            }
            else if (string.IsNullOrEmpty(aShowUrl))
            {
                _List.Add(ErrorManager.GetValidationResult((long)EValidError.Balance100002));
            }
            return _List;
        }
    }

    /// <summary>
    /// 创意均衡：标题不带通配符时为 100003
    /// </summary>
    public class IdeaBalanceTitleValidate
    {
        public static List<ValidResult> Validate(string aValue)
        {
            return IdeaBalanceDesc1Validate.WithoutWild(aValue, EValidError.Balance100003);
        }
    }

    /// <summary>
    /// 创意均衡：描述1不带通配符时为 100004
    /// </summary>
    public class IdeaBalanceDesc1Validate
    {
        public static List<ValidResult> Validate(string aValue)
        {
            return WithoutWild(aValue, EValidError.Balance100004);
        }

        /// <summary>
        /// 文字不带通配符时给出该错误码
        /// </summary>
        internal static List<ValidResult> WithoutWild(string aValue, EValidError aError)
        {
            List<ValidResult> _List = new List<ValidResult>();
            if (!(aValue ?? "").Contains("{"))
            {
                _List.Add(ErrorManager.GetValidationResult((long)aError));
            }
            return _List;
        }
    }

    /// <summary>
    /// 创意均衡：描述2不带通配符时为 100004
    /// </summary>
    public class IdeaBalanceDesc2Validate
    {
        public static List<ValidResult> Validate(string aValue)
        {
            return IdeaBalanceDesc1Validate.WithoutWild(aValue, EValidError.Balance100004);
        }
    }
}
