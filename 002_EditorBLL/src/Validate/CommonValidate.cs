/*
 * Checks an ad title's wildcard syntax: the counts of '{' and '}' must be equal (1306), and the
 * title must not match the configured phrase pattern (1304). The messages and the regex are
 * prepared once when the type initialises.
 */
using System;
using System.Linq;
using Editor.Domain;
using Editor.BLL.Factory;
using System.Text.RegularExpressions;
using Editor.Domain.Error;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.BLL.EditorDB;
using Privonex.MainSDK.Config;
using Pro.QH360API.Model.Request.FengWuRequest;
using System.Web;
using Pro.Common;
using Pro.QH360API.Model.Request;

namespace Editor.BLL.Validate
{
	public class CommonValidate
	{
		/// <summary>
		/// Returns null, not a ValidResult, when the title passes, so callers must test for null;
		/// the brace check runs first, so a title failing both reports 1306.
		/// </summary>
		public static ValidResult TitleWildValid(string title)
		{
			if (!string.IsNullOrEmpty(WildValid(title)))
			{
				return ErrorManager.GetValidationResult(1306);
			}

			if (!string.IsNullOrEmpty(SplitValid(title)))
			{
				return ErrorManager.GetValidationResult(1304);
			}

			return null;
		}

		private static string WildMsg = ErrorManager.GetErrorMessage(1306);

		private static string SplitMsg = ErrorManager.GetErrorMessage(1304);
		
		private static string PhraseRegex = EditorConfig.PhraseRegex;

		private static Regex PhraseReg = new Regex(PhraseRegex);

		private static string WildValid(string title)
		{
			if (title.Count((char c) => c == '{') != title.Count((char c) => c == '}'))
			{
				return WildMsg;
			}

			return "";
		}

		private static string SplitValid(string title)
		{
			if (PhraseReg.IsMatch(title))
			{
				return SplitMsg; ;
			}

			return "";
		}
	}
}
