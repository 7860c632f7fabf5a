/*
 * Checks a navigation guide of at least three titled groups, each with at least three links. The
 * model overload converts through BGuides and hands the list to the list overload, which walks the
 * groups in order checking title uniqueness and length, link count, link text uniqueness and
 * length, URL presence, allowed PC domains and the group's combined byte length; the first failure
 * ends the walk, prefixed with the group's position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Editor.Domain;
using Editor.BLL.Factory;
using Editor.Domain.Error;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.BLL.EditorDB;
using Privonex.MainSDK.Config;
using Pro.QH360API.Model.Request.FengWuRequest;
using System.Web;
using Pro.Common;
using Pro.QH360API.Model.Request;
using Bootstrap2;

namespace Editor.BLL.Validate
{
	public class GuidesValidate
	{
		/// <summary>
		/// Null input or a null conversion result returns the same no-argument result as a passing
		/// check.
		/// </summary>
		public static ValidResult Validate(DBKey aKey, MGuides aValue)
		{
			try
			{
				if (EditorConfig.IgnoreValidate == 1)
				{
					return ErrorManager.GetValidationResult();
				}

				if (aValue == null)
				{
					return ErrorManager.GetValidationResult();
				}

				List<GuidesType> list = BGuides.ConvertToAPIModel(aValue);
				if (list == null)
				{
					return ErrorManager.GetValidationResult();
				}

				return Validate(aKey, list);
			}
			catch (Exception e)
			{
				ServiceLocator.GetLogParent().Print.Error(e);
			}

			return ErrorManager.GetValidationResult();
		}

		public static ValidResult Validate(DBKey aKey, List<GuidesType> aValues)
		{
			try
			{
				if (EditorConfig.IgnoreValidate == 1)
				{
					return ErrorManager.GetValidationResult();
				}

				if (aValues == null || aValues.Count < 3)
				{
					return ErrorManager.GetValidationResult(12005);
				}

				Dictionary<string, string> dict = new Dictionary<string, string>();

				// Fetched once per call; a null or empty list turns the domain check off.
				List<string> allowDomainList = AllowDomainFactory.GetPCAllowDomain(aKey);

				ValidResult result = new ValidResult();
				result.IsError = false;

				for (int i = 0; i < aValues.Count; i++)
				{
					// Prefix naming the group's position; only indices 0–2 get a suffix, so a
					// fourth or later group keeps just the common prefix.
					string message = "导航内容，";
					switch (i)
					{
						case 0:
							message += "第一个标题";
							break;
						case 1:
							message += "第二个标题";
							break;
						case 2:
							message += "第三个标题";
							break;
					}

					int titleGnlLength = 0;

					GuidesType temp = aValues[i];
					string title = temp.title;
					if (dict.ContainsKey(title))
					{
						result = ErrorManager.GetValidationResult(12003);
						if (result.IsError)
						{
							result.Message = message + result.Message;
							break;
						}
					}
					dict[title] = title;

					// Counted in bytes of the process's default encoding, so one character may
					// count as more than one byte; a title must come to 4–8 bytes.
					int titleLength = Encoding.Default.GetByteCount(title);

					if (titleLength > 8 || titleLength < 4)
					{
						result = ErrorManager.GetValidationResult(12001);
						if (result.IsError)
						{
							result.Message = message + result.Message;
							break;
						}
					}

					titleGnlLength += titleLength;

					if (temp.links == null || temp.links.Count < 3)
					{
						result = ErrorManager.GetValidationResult(12005);
						if (result.IsError)
						{
							result.Message = message + result.Message;
							break;
						}
					}

					Dictionary<string, string> linkDict = new Dictionary<string, string>();
					foreach (LinksType link in temp.links)
					{
						// Null link text is treated as empty, so two null texts count as
						// duplicates and an empty text fails the 3-byte minimum.
						string value = link.text ?? string.Empty;

						if (linkDict.ContainsKey(value))
						{
							result = ErrorManager.GetValidationResult(12004);
							if (result.IsError)
							{
								result.Message = message + result.Message;
								break;
							}
						}

						linkDict[value] = value;

						int linkValueInt = Encoding.Default.GetByteCount(value);
						if (linkValueInt > 16 || linkValueInt < 3)
						{
							result = ErrorManager.GetValidationResult(12002);
							if (result.IsError)
							{
								result.Message = message + result.Message;
								break;
							}
						}

						titleGnlLength += linkValueInt;

						string url = link.url;
						if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(url.Trim()))
						{
							result = ErrorManager.GetValidationResult(11003);
							if (result.IsError)
							{
								result.Message = message + result.Message;
								break;
							}
						}

						if (allowDomainList != null && allowDomainList.Count > 0 && !MyTools.ValidateDomain(allowDomainList, url, false))
						{
							result = ErrorManager.GetValidationResult(11004);
							if (result.IsError)
							{
								result.Message = message + result.Message;
								break;
							}
						}
					}

					// Inner breaks only leave the link loop, so this carries a link error out of
					// the group loop before the combined-length check.
					if (result.IsError)
					{
						break;
					}

					// Title plus all link-text bytes must total 16–59; for example a 4-byte title
					// with three 3-byte links sums to 13 and gives 12006, while four 4-byte texts
					// reach 16 and pass.
					if (titleGnlLength < 16 || titleGnlLength > 59)
					{
						result = ErrorManager.GetValidationResult(12006);
						if (result.IsError)
						{
							result.Message = message + result.Message;
							break;
						}
					}
				}

				if (result.IsError)
				{
					return result;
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
