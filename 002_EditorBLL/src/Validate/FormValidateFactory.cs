using System;
using Editor.Domain.Error;

namespace Editor.BLL.Validate
{
    /// <summary>
    /// 表单字段的校验类型
    /// </summary>
    public enum EVlidateType
    {
        BigInt,
        Int,
        Varchar128,
        Unique,
        Date,
        DateStartTime,
        DateBeginEnd,
        PlanSchedule
    }

    /// <summary>
    /// 一次字段校验的结果（Data 为 ValidResult）
    /// </summary>
    public class FormValidateResult
    {
        public object Data;
    }

    /// <summary>
    /// 计划字段按校验类型交给各自的校验类（BPlan.ToValid 所用）。整数与日期的值是模型中已有类型的字段
    /// 转成的文本，不会格式错误；名称的重复由 RepeatValid 查，此处不查
    /// </summary>
    public class FormValidateFactory
    {
        /// <summary>
        /// 校验一个值；aArgs 为该类型所需的其余值（DateBeginEnd 的结束日期）
        /// </summary>
        public FormValidateResult ValidateValue(EVlidateType aType, string aValue, bool aRequired, params object[] aArgs)
        {
            ValidResult _Result;
            switch (aType)
            {
                case EVlidateType.Varchar128:
                    _Result = PlanNameValidate.Validate(aValue);
                    break;
                case EVlidateType.DateStartTime:
                    _Result = PlanStartDateValidate.Validate(DateTime.Parse(aValue));
                    break;
                case EVlidateType.DateBeginEnd:
                    _Result = DateChecks.EndDateValidation.Validate(DateTime.Parse((string)aArgs[0]));
                    break;
                case EVlidateType.PlanSchedule:
                    _Result = PlanScheduleValidate.Validate(aValue);
                    break;
                default:
                    _Result = ErrorManager.GetValidationResult();
                    break;
            }
            return new FormValidateResult() { Data = _Result };
        }
    }
}
