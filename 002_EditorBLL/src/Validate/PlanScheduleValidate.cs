/*
 * Requires a non-blank plan schedule: unless validation is off in config, null, empty or
 * whitespace-only input yields 30603, and anything else, or a logged exception, yields the
 * no-argument result.
 */
using System;
using Editor.Domain;
using Editor.BLL.Factory;
using Editor.Domain.Error;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.BLL.EditorDB;
using Privonex.MainSDK.Config;
using Pro.QH360API.Model.Request.FengWuRequest;
using System.Web;
using Pro.Common;
using Bootstrap2;

namespace Editor.BLL.Validate
{
	public class PlanScheduleValidate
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
					return ErrorManager.GetValidationResult(30603);
				}
			}
			catch (Exception e)
			{
				ServiceLocator.GetLogParent().Print.Error(e);
			}

			return ErrorManager.GetValidationResult();
		}
	}
}
