/*
 * Validates a sub-link title by its trimmed byte length under Encoding.Default. It must be at
 * least 8 bytes on every device, at most 14 bytes on PC and at most 12 bytes on any other device
 * type; each failure returns its own code.
 */
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.Error;
using Pro.Common;
using System;
using System.Text;

namespace Editor.BLL.Validate
{
    /// <summary>
    /// 子链-推广标题 验证
    /// </summary>
    public class SublinkDescValidate
    {
        /// <summary>
        /// 验证
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Domain.Error.ValidResult Validate(EDeviceType aDeviceType, string aValue)
        {
            try
            {
                if (EditorConfig.IgnoreValidate == 1) return ErrorManager.GetValidationResult();
                
                // A missing title and a title that is too short share code 53501.
                if (aValue == null || String.IsNullOrEmpty(aValue))
                    return ErrorManager.GetValidationResult(53501);

                string temp = aValue.Trim();
                // Length is measured after Trim, so a title padded with spaces to reach 8 bytes
                // still fails. Byte counts depend on Encoding.Default, which differs between .NET
                // Framework and .NET Core.
                if (Encoding.Default.GetByteCount(temp) < 8)
                    return ErrorManager.GetValidationResult(53501);

                //PC端
                if (aDeviceType == EDeviceType.PC)
                {
                    // On PC the accepted range is 8 to 14 bytes, so a 15-byte title gets 53402.
                    if (Encoding.Default.GetByteCount(temp) > 14)
                        return ErrorManager.GetValidationResult(53402);
                }
                else
                {
                    // Every device type other than PC uses the 12-byte limit, so a 13-byte title
                    // passes on PC but gets 1057 here.
                    if (Encoding.Default.GetByteCount(temp) > 12)
                        return ErrorManager.GetValidationResult(1057);
                }

                return ErrorManager.GetValidationResult();

            }
            catch (Exception ex)
            {
                // Exceptions are logged and end in the same no-argument result returned for a
                // valid title.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

            return ErrorManager.GetValidationResult();
        }
    }//end so
}
