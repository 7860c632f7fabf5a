/*
 * Returns ErrorManager's no-argument validation result for an end date on every path, whether or
 * not EditorConfig.IgnoreValidate is 1; an exception while reading the flag is logged first.
 */
using System;
using Bootstrap2;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.Error;

namespace DateChecks
{
    class EndDateValidation
    {

        public static ValidResult Validate(DateTime aDate)
        {

            try
            {
                if (Editor.Domain.Config.EditorConfig.IgnoreValidate == 1) { return ErrorManager.GetValidationResult(); }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }

            return ErrorManager.GetValidationResult();
        }
    }
}
