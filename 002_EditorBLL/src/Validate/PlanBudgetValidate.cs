/*
 * Checks a plan budget: unless validation is switched off, it must be a whole number and, if not
 * zero, lie between 30 and 10,000,000 inclusive.
 */
using Editor.Domain.Config;
using Editor.Domain.Error;
using Bootstrap2;
using System;

namespace Editor.BLL.Validate
{
    public class PlanBudgetValidate
    {
        public static ValidResult Validate(Double aPlanBudget)
        {
            try
            {
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return ErrorManager.GetValidationResult();
                }

                Int64 digitsPlanBudget = (Int64)aPlanBudget;

                // Casting to Int64 drops the fraction, so 45.5 becomes 45 and leaves 0.5, which
                // fails with 1011.
                if (aPlanBudget - digitsPlanBudget != 0)
                {
                    return ErrorManager.GetValidationResult(1011);
                }
                // Zero skips the range checks and passes.
                if (aPlanBudget != 0)
                {
                    if (aPlanBudget < 30)
                    {
                        return ErrorManager.GetValidationResult(30501);
                    }

                    if (aPlanBudget > 10000000)
                    {
                        return ErrorManager.GetValidationResult(30502);
                    }
                }

                return ErrorManager.GetValidationResult();
            }
            catch (Exception xException)
            {
                ServiceLocator.GetLogParent().Print.Error(xException);
            }

            // An exception logged above ends here with the same result as a passing value.
            return ErrorManager.GetValidationResult();
        }
    }
}
