/*
 * Checks an account budget amount, checked in order: it passes when validation is off in config or
 * the amount is zero, otherwise it must lie in 0–1000000 (21001), be a multiple of ten (21002) and
 * reach 30 (20501). For example 25 gives 21002, 20 gives 20501 and 30 passes.
 */
using System;
using Editor.Domain.Error;
using Editor.Domain.Config;
using Bootstrap2;

namespace Editor.BLL.Validate
{
	public class AccountBudgetValidate
	{
		public static ValidResult Validate(double aValue)
		{
			try
			{
				if (EditorConfig.IgnoreValidate == 1)
				{
					return ErrorManager.GetValidationResult();
				}

				if (aValue == 0)
				{
					return ErrorManager.GetValidationResult();
				}

				if (aValue < 0 || aValue > 1000000)
				{
					return ErrorManager.GetValidationResult(21001);
				}

				if (aValue % 10 != 0)
				{
					return ErrorManager.GetValidationResult(21002);
				}

				if (aValue < 30 && aValue != 0)
				{
					return ErrorManager.GetValidationResult(20501);
				}

				return ErrorManager.GetValidationResult();
			}
			catch (Exception e)
			{
				ServiceLocator.GetLogParent().Print.Error(e);
			}

			return ErrorManager.GetValidationResult();
		}
	}
}
