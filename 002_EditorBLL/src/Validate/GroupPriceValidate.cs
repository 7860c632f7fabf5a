/*
 * Accepts a group price from 0.3 to 999.99 inclusive unless validation is switched off.
 */
using System;
using Bootstrap2;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.BLL.EditorDB;
using Editor.Domain.Common;
using Pro.Common;

namespace Editor.BLL.Validate
{
    public class GroupPriceValidate
    {
        public static ValidResult Validate(double aValue)
        {
            try
            {
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return ErrorManager.GetValidationResult();
                }
                // 0.29 gives 40501, 1000 gives 40401, and both 0.3 and 999.99 pass.
                if (aValue < 0.3)
                {
                    return ErrorManager.GetValidationResult(40501);
                }
                if (aValue > 999.99)
                {
                    return ErrorManager.GetValidationResult(40401);
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return ErrorManager.GetValidationResult();
        }
    }
}
