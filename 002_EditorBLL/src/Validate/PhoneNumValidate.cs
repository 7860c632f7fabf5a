/*
 * Validates a phone number string in stages: a config switch can skip every check, then blank
 * input, trimmed length, digit count and a pattern match each return their own error code, in that
 * order; a thrown exception is logged and treated as passing.
 */
using Editor.Domain.Config;
using Editor.Domain.Error;
using Bootstrap2;
using System;
using System.Text.RegularExpressions;

namespace Editor.BLL.Validate
{
    public class PhoneNumValidate
    {
        /// <summary>
        /// An optional 2 to 4 digit prefix with an optional hyphen, fullwidth hyphen or em dash,
        /// then one of several digit forms; for example 400-1234567 matches the 400 branch.
        /// </summary>
        private static String PhonePattern = "^(\\d{2,4}[-－—]?)?(1\\d{10}|8610\\d{8}|01\\d{8,10}|400[-－—]?\\d{7}|800[-－—]?\\d{7}|\\d{10,11})$";
        private static Regex PhoneRegex = new Regex(PhonePattern, RegexOptions.IgnoreCase);
        public static ValidResult Validate(String aValue)
        {
            try
            {
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return ErrorManager.GetValidationResult();
                }

                if (aValue == null || String.IsNullOrEmpty(aValue.Trim()))
                {
                    return ErrorManager.GetValidationResult(1072);
                }

                String trimmed = aValue.Trim();
                // Length counts separators too, so 5 to 19 characters of trimmed text are allowed.
                if (trimmed.Length < 5 || trimmed.Length > 19)
                {
                    return ErrorManager.GetValidationResult(1074);
                }

                Int32 digitCount = 0;
                for (Int32 i = 0; i < trimmed.Length; i++)
                {
                    if (Char.IsDigit(trimmed[i]))
                    {
                        digitCount++;
                    }
                }

                // Only digits count here, so the string must hold 5 to 15 of them whatever its
                // separators.
                if (digitCount < 5 || digitCount > 15)
                {
                    return ErrorManager.GetValidationResult(1074);
                }

                if (!(PhoneRegex.Match(trimmed).Success))
                {
                    return ErrorManager.GetValidationResult(1073);
                }

                return ErrorManager.GetValidationResult();
            }
            catch (Exception xException)
            {
                ServiceLocator.GetLogParent().Print.Error(xException);
            }

            return ErrorManager.GetValidationResult();
        }
    }
}
