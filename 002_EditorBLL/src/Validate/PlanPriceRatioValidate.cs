/*
 * Accepts a plan price ratio only from 10 to 990 inclusive and only in steps of 10, returning 1013
 * for a value out of range and 1012 for a value off the step, unless validation is switched off.
 */
using Editor.Domain.Config;
using Editor.Domain.Error;
using Pro.Common;
using System;

namespace Editor.BLL.Validate
{
   /// <summary>
   /// 推广计划 出价比例限制
    /// </summary>
    public class PlanPriceRatioValidate
    {
        /// <summary>
        /// 验证
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Domain.Error.ValidResult Validate(double aValue)
        {
            try
            {
                if (EditorConfig.IgnoreValidate == 1) return ErrorManager.GetValidationResult();
                
                // The range is checked first, so 5 gets 1013 even though it is also off the step.
                // 15 is in range but gets 1012 because 15 % 10 is 5, and 990 passes.
                if (aValue < 10 || aValue > 990)
                    return ErrorManager.GetValidationResult(1013);

                if ((aValue % 10) != 0)
                    return ErrorManager.GetValidationResult(1012);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

            return ErrorManager.GetValidationResult();
        }
    } //jclass end
}
