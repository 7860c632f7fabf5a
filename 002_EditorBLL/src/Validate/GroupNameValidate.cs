using System;
using System.Text;
using Bootstrap2;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;

namespace Editor.BLL.Validate
{
    public class GroupNameValidate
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
                string value = aValue.Trim();
                if (System.Text.Encoding.Default.GetByteCount(value) > 32)
                {
                    return ErrorManager.GetValidationResult(40402);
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
