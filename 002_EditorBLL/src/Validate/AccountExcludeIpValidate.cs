/*
 * Checks an excluded-IP list sent as a JSON array of strings. Empty input, or a null or empty
 * parsed list, passes; more than 200 entries gives 20102, and the first entry the configured IP
 * pattern fails to match gives 1001.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Editor.Domain.Error;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Bootstrap2;

namespace Editor.BLL.Validate
{
	public class AccountExcludeIpValidate
	{
		private static string pattern = EditorConfig.IPRegex;
		/// <summary>
		/// Built once from the config pattern when the type initialises, matches
		/// case-insensitively, and is shared by all calls.
		/// </summary>
		private static Regex reg = new Regex(pattern, RegexOptions.IgnoreCase);
		public static ValidResult Validate(string aValue)
		{
			try
			{
				if (EditorConfig.IgnoreValidate == 1)
				{
					return ErrorManager.GetValidationResult();
				}

				if (string.IsNullOrEmpty(aValue))
				{
					return ErrorManager.GetValidationResult();
				}

				List<string> list = JsonHelper.Deserialize<List<string>>(aValue);
				if (list != null && list.Count > 0)
				{
					if (list.Count > 200)
					{
						return ErrorManager.GetValidationResult(20102);
					}

					foreach (string ip in list)
					{
						if (!reg.Match(ip).Success)
						{
							return ErrorManager.GetValidationResult(1001);
						}
					}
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
