/*
 * Provides static helpers for the rest of the program: paging of lists, time conversions between
 * DateTime and epoch counts (some against UTC, some against a 1970-01-01 08:00 base), text
 * clean-up and quoting, URL and host reduction, rounding, size formatting, encoding detection,
 * hashing and Base64. The three URL reducers strip the first matching entry of a suffix table from
 * the host and keep one label in front of it. MatchesAnyDomain and MatchesDomainList build on
 * IsSameDomain, which builds on GetDomainName. The static constructor fills the three shared
 * fields before any member runs. Most fixed text comes from StringTable.EncodedStrings entries, so
 * the exact patterns and separators live in that table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Privonex.Startup.Common;
using Privonex.Startup.Log;

namespace Utilities
{
/// <summary>
/// 通用函数类
/// 使用方法：类名，方法名
/// </summary>
internal partial class AppHelpers
	{
		/// <summary>
		/// Denominator for GetUsagePercent; the static constructor sets it to 100,000,000, so a
		/// byte count is reported as a share of that total.
		/// </summary>
		internal static int TotalBytes;

		/// <summary>
		/// Lock object for NewGuidString; the static constructor assigns it a string from the
		/// string table.
		/// </summary>
		private static object guidLock;

		/// <summary>
		/// Substrings that make MatchesAnyDomain and MatchesDomainList return true before any
		/// domain is compared; the static constructor fills it with five table entries.
		/// </summary>
		private static List<string> alwaysMatchTokens;

		/// <summary>
		/// 释放内存
		/// </summary>
		[DllImport("psapi.dll")]
		internal static extern bool EmptyWorkingSet(IntPtr processHandle);

		/// <summary>
		/// Called by TrimWorkingSet with -1 for both sizes, which asks Windows to trim the process
		/// working set before EmptyWorkingSet runs.
		/// </summary>
		[DllImport("kernel32.dll")]
		internal static extern bool SetProcessWorkingSetSize(IntPtr processHandle, int minimumSize, int maximumSize);

		/// <summary>
		/// 获取list集合的总分页数
		/// </summary>
		/// <param name="list">数据集合</param>
		/// <param name="pageSize">每页条数</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int CountPages<T>(List<T> list, int pageSize)
		{
			int pageCount;
			// A null or empty list has no pages, whatever the page size.
			if (list != null && list.Count != 0)
			{
				// A zero or negative page size also yields 0, which keeps the division and modulo
				// below from dividing by zero.
				if (pageSize > 0)
				{
					int pages = 0;
					int count = list.Count;
					// Ceiling division: 25 items at 10 per page gives 25 / 10 = 2 with remainder
					// 5, so the count is raised to 3.
					pages = count / pageSize;
					if (count % pageSize != 0)
					{
						pages++;
					}
					pageCount = pages;
					return pageCount;
				}
				pageCount = 0;
				return pageCount;
			}
			pageCount = 0;
			return pageCount;
		}

		/// <summary>
		/// 获取总分页数
		/// </summary>
		/// <param name="totalCount">数据总条数</param>
		/// <param name="pageSize">每页条数</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int CountPagesOf(int totalCount, int pageSize)
		{
			int pageCount;
			// The same ceiling division as CountPages, for when only a total is known; a page size
			// of zero or less returns 0 rather than dividing.
			if (pageSize <= 0)
			{
				pageCount = 0;
				return pageCount;
			}

			int pages = 0;
			int count = totalCount;
			pages = count / pageSize;
			if (count % pageSize != 0)
			{
				pages++;
			}
			pageCount = pages;
			return pageCount;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string ReadFileBase64(string path)
		{
			string result;
			try
			{
				string base64String;
				// Reads the whole file into memory before encoding, so memory use grows with file
				// size.
				base64String = Convert.ToBase64String(File.ReadAllBytes(path));
				result = base64String;
				return result;
			}

			catch (Exception e)
			{
				// Any read failure is logged with the path and turned into an empty string, so
				// callers cannot tell a failed read from an empty file.
				MyLog.Log(path + StringTable.EncodedStrings.Get(3194), e);
				result = string.Empty;
				return result;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static List<T> GetPage<T>(List<T> list, int pageIndex, int pageSize)
		{
			List<T> result;
			// A null or empty list returns null, not an empty list.
			if (list != null)
			{
				if (list.Count != 0)
				{
					int index = pageIndex;
					// Zero-based page: for 25 items, page size 10 and page index 2, start is 20
					// and end is 29.
					int start = index * pageSize;
					int end = (pageIndex + 1) * pageSize - 1;
					int length = pageSize;
					// The last page is shorter: end 29 exceeds the last index 24, so length
					// becomes 25 - 20 = 5 and items 20 to 24 are returned.
					if (end > list.Count - 1)
					{
						length = list.Count - start;
					}
					// GetRange throws when start lies beyond the list, so callers keep the page
					// index below the count from CountPages.
					result = list.GetRange(start, length);
					return result;
				}
			}

			result = null;
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string JoinWithSeparator(string separator, List<long> values)
		{
			string result;
			if (values != null)
			{
				if (values.Count != 0)
				{
					StringBuilder stringBuilder = new StringBuilder();
					// The first value goes in without a separator and each later one is prefixed
					// with it, so [1, 2, 3] with "," becomes "1,2,3"; null or empty input gives an
					// empty string.
					stringBuilder.Append(values[0]);
					for (int i = 1; i < values.Count; i++)
					{
						stringBuilder.Append(separator + values[i]);
					}
					result = stringBuilder.ToString();
					return result;
				}
			}

			result = string.Empty;
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static long ToUnixMilliseconds(DateTime time)
		{
			// DateTime subtraction uses raw ticks and ignores Kind, so a local time is measured as
			// if its wall clock were UTC.
			return (long)(time - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static long UtcNowUnixMilliseconds()
		{
			DateTime now = DateTime.UtcNow;
			// Counts from the Unix epoch using the UTC clock; the cast to long drops any
			// fractional millisecond.
			TimeSpan ts = now - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			return (long)ts.TotalMilliseconds;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static double GetUsagePercent(long bytes)
		{
			double result;
			long value = bytes;
			// Zero bytes is the only input reported as exactly 0 percent.
			if (value == 0L)
			{
				result = 0.0;
			}
			else
			{
				// Example: 5,000,000 bytes against the total of 100,000,000 gives 5.0 percent.
				double percent = value / (double)TotalBytes * 100.0;
				// Any small nonzero value, including a negative byte count, is raised to 0.01, so
				// used space never shows as 0.
				if (percent < 0.01)
				{
					result = 0.01;
				}
				else
				{
					// Formats with the table's format string and parses the text back to a double,
					// so the result carries only what that format keeps; values above 100 are then
					// capped.
					percent = Convert.ToDouble(percent.ToString(StringTable.EncodedStrings.Get(3208)));
					if (percent > 100.0)
					{
						percent = 100.0;
					}
					result = percent;
				}
			}

			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsAllDigits(string text)
		{
			int i;
			// char.IsNumber accepts any Unicode numeric character, not only ASCII 0-9. An empty
			// string returns true, and null throws.
			for (i = 0; i < text.Length; i++)
			{
				if (!char.IsNumber(text, i))
				{
					return false;
				}
			}

			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ContainsChinese(string text)
		{
			try
			{
				bool result;
				if (string.IsNullOrEmpty(text))
				{
					result = false;
				}
				else
				{
					// Checks only the range U+4E00 to U+9FBB of the CJK Unified Ideographs block;
					// ideographs outside it, or in surrogate pairs, are not counted. Null or empty
					// input gives false.
					char[] array = text.ToCharArray();
					for (int i = 0; i < array.Length; i++)
					{
						char c = array[i];
						if (c >= '一' && c <= '\u9fbb')
						{
							result = true;
							return result;
						}
					}

					result = false;
				}

				return result;
			}

			catch (Exception e)
			{
				MyLog.Log(StringTable.EncodedStrings.Get(3216), e);
				bool result = false;
				return result;
			}
		}

		/// <summary>
		/// 全角转半角
		/// </summary>
		/// <param name="text"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string ToHalfWidth(string text)
		{
			char[] array = text.ToCharArray();
			for (int i = 0; i < array.Length; i++)
			{
				char c = array[i];
				// The ideographic space U+3000 becomes an ASCII space.
				if (c == '　')
				{
					array[i] = ' ';
				}
				else
				{
					// Curly double quotes become the ASCII double quote; they lie outside the
					// range below, so the later check leaves them alone.
					if (c == '“' || c == '”')
					{
						array[i] = '"';
					}
					// Full-width forms U+FF01 to U+FF5E move down by 0xFEE0 (65248): full-width
					// 'Ａ' (U+FF21) becomes 'A' (U+0041). Null input throws at ToCharArray.
					if (c > '\uff00' && c < '\uff5f')
					{
						array[i] = (char)(c - 65248);
					}
				}
			}

			return new string(array);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static long NewGuidLong()
		{
			long result;
			try
			{
				Guid value = Guid.NewGuid();
				// Keeps only the first 8 of the GUID's 16 bytes as an Int64, so values are random
				// but not guaranteed distinct; on failure the error is logged and 0 returned.
				result = BitConverter.ToInt64(value.ToByteArray(), 0);
				return result;
			}

			catch (Exception e)
			{
				MyLog.Log(e);
				result = 0L;
				return result;
			}
		}

		/// <summary>
		/// 生成任务UUID
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string NewGuidString()
		{
			string result;
			// Generation is serialized through the shared lock object set up in the static
			// constructor.
			lock (guidLock)
			{
				Guid value = Guid.NewGuid();
				// The default GUID text is the 36-character form; every occurrence of a table
				// entry is removed from it.
				result = value.ToString().Replace(StringTable.EncodedStrings.Get(3188), "");
			}

			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static long ComputeHash64(params string[] tags)
		{
			long hash = 0L;
			string text = "";
			long result;
			try
			{
				// Null or an empty array hashes to 0.
				if (tags == null || tags.Length == 0)
				{
					result = 0L;
					return result;
				}

				foreach (string str in tags)
				{
					// Tags are joined with no separator, so ("ab", "c") and ("a", "bc") produce
					// the same hash; null tags add nothing.
					text += str;
				}

				// If all tags are null or empty the concatenation is empty and the hash stays 0.
				if (!string.IsNullOrEmpty(text))
				{
					// Hashes the UTF-16 little-endian bytes of the text with SHA-256.
					byte[] bytes = Encoding.Unicode.GetBytes(text);
					SHA256Managed sha256Managed = new SHA256Managed();
					byte[] digest = sha256Managed.ComputeHash(bytes);
					// The 32-byte digest is read as three Int64 values at offsets 0, 8 and 24, and
					// these are XORed into the result.
					long part1 = BitConverter.ToInt64(digest, 0);
					long part2 = BitConverter.ToInt64(digest, 8);
					long part3 = BitConverter.ToInt64(digest, 24);
					hash = (part1 ^ part2 ^ part3);
				}
				result = hash;
				return result;
			}

			catch (Exception e)
			{
				MyLog.Log(StringTable.EncodedStrings.Get(3258) + text + StringTable.EncodedStrings.Get(3268), e);
				// If hashing throws, the error is logged and the string's own GetHashCode, widened
				// to long, is returned instead.
				result = text.GetHashCode();
				return result;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static long ToEpochMillisecondsUtc8(DateTime time)
		{
			// The base 1970-01-01 08:00 has no Kind, so the input is read as UTC+8 wall time:
			// 1970-01-01 08:00:01 gives 1000.
			TimeSpan ts = new TimeSpan(time.Ticks - new DateTime(1970, 1, 1, 8, 0, 0).Ticks);
			return (long)ts.TotalMilliseconds;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string FormatTimeSpan(TimeSpan span)
		{
			string text = "";
			// Each of days, hours, minutes and seconds is added only when above zero, each through
			// its own table format, so a span of 1 day and 5 minutes yields only the day and
			// minute parts.
			if (span.Days > 0)
			{
				text = string.Format(StringTable.EncodedStrings.Get(3298), span.Days);
			}
			if (span.Hours > 0)
			{
				text += string.Format(StringTable.EncodedStrings.Get(3310), span.Hours);
			}
			if (span.Minutes > 0)
			{
				text += string.Format(StringTable.EncodedStrings.Get(3324), span.Minutes);
			}
			if (span.Seconds > 0)
			{
				text += string.Format(StringTable.EncodedStrings.Get(3336), span.Seconds);
			}
			// Spans under one second, or negative spans, leave the text empty, and the fallback
			// table entry is returned.
			if (text.Equals(string.Empty))
			{
				text = StringTable.EncodedStrings.Get(3348);
			}
			return text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DateTime DateFromEpochMilliseconds(long milliseconds)
		{
			// Inverse of ToEpochMillisecondsUtc8: 1000 gives 1970-01-01 08:00:01 with Kind
			// Unspecified. Each millisecond is 10,000 ticks, so very large inputs overflow the
			// multiplication.
			DateTime dateTime = new DateTime(1970, 1, 1, 8, 0, 0);
			TimeSpan value = new TimeSpan(milliseconds * 10000L);
			dateTime = dateTime.Add(value);
			return dateTime;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static long MillisecondsBetween(DateTime start, DateTime end)
		{
			// The absolute value makes argument order irrelevant; integer division of ticks by
			// 10,000 drops partial milliseconds.
			return Math.Abs((end - start).Ticks / 10000L);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static long MillisecondsSince(DateTime start)
		{
			// Measured against local DateTime.Now, so start is expected to be a local time.
			return Math.Abs((DateTime.Now - start).Ticks / 10000L);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string UrlEncodeText(string text)
		{
			// HttpUtility.UrlEncode encodes as UTF-8 and turns spaces into '+'.
			return HttpUtility.UrlEncode(text);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string UrlEncodeWithEncoding(string text, Encoding encoding)
		{
			return HttpUtility.UrlEncode(text, encoding);
		}

		/// <summary>
		/// html20的Unicode编码规则0000-ffff
		/// </summary>
		/// <param name="text"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string DecodeHexEscapes(string text)
		{
			string result;
			if (string.IsNullOrEmpty(text))
			{
				result = string.Empty;
			}
			else
			{
				string decoded = text;
				// The escape pattern comes from the string table and is matched without regard to
				// case.
				Regex regex = new Regex(StringTable.EncodedStrings.Get(3356), RegexOptions.IgnoreCase);
				foreach (Match match in regex.Matches(text))
				{
					// Each match is replaced everywhere it occurs in the text, so a repeated
					// escape is decoded on its first match and the later identical matches find
					// nothing left to replace.
					decoded = decoded.Replace(match.Value, AppHelpers.ParseHexChar(match.Value).ToString());
				}

				result = decoded;
			}

			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static char ParseHexChar(string escape)
		{
			// Drops the first two characters of the match and parses the rest as hexadecimal: a
			// six-character match ending in 4E2D becomes U+4E2D. The cast to char keeps only the
			// low 16 bits.
			return (char)int.Parse(escape.Remove(0, 2), System.Globalization.NumberStyles.HexNumber);
		}

		/// <summary>
		/// 比较两数组的值是否相同
		/// </summary>
		/// <param name="first">数组a</param>
		/// <param name="second">数组b</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ArraysEqual(Array first, Array second)
		{
			bool result;
			// Two null arrays fall through to true; exactly one null gives false.
			if (first == null)
			{
				if (second != null)
				{
					result = false;
					return result;
				}
			}
			else
			{
				if (second == null)
				{
					result = false;
					return result;
				}
				if (first.Length != second.Length)
				{
					result = false;
					return result;
				}
				for (int i = 0; i < first.Length; i++)
				{
					// Elements are compared by position with object.Equals on their boxed values,
					// so order matters and a null element in the first array throws.
					if (!first.GetValue(i).Equals(second.GetValue(i)))
					{
						result = false;
						return result;
					}
				}
			}

			result = true;
			return result;
		}

		/// <summary>
		/// 判断当前国家id是否在目标国家id数组中
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool JsonArraysOverlap(string country_id, string country_ids)
		{
			// A table entry that stands for "no value" is turned into an empty string on either
			// side before deserialization.
			if (country_id == StringTable.EncodedStrings.Get(2988))
			{
				country_id = "";
			}
			if (country_ids == StringTable.EncodedStrings.Get(2988))
			{
				country_ids = "";
			}
			// Both inputs are JSON arrays of strings; the comparison below works on what MyJson
			// returns for each.
			string[] ids = MyJson.Deserialize<string[]>(country_id);
			string[] targetIds = MyJson.Deserialize<string[]>(country_ids);
			bool result;
			// Two absent arrays count as a match; exactly one absent array does not.
			if (ids == null && targetIds == null)
			{
				result = true;
			}
			else
			{
				if (ids == null && targetIds == null)
				{
					result = true;
				}
				else
				{
					if (ids == null && targetIds != null)
					{
						result = false;
					}
					else
					{
						if (targetIds == null && ids != null)
						{
							result = false;
						}
						else
						{
							// Arrays of different lengths never match.
							if (ids.Length != targetIds.Length)
							{
								result = false;
							}
							else
							{
								if (ids == null || targetIds == null)
								{
									result = false;
								}
								else
								{
									// Returns true only when each element of the first array
									// appears somewhere in the second. Duplicates are not counted,
									// so ["a","a"] against ["a","b"] returns true.
									for (int i = 0; i < ids.Length; i++)
									{
										bool found = false;
										for (int j = 0; j < targetIds.Length; j++)
										{
											if (ids[i] == targetIds[j])
											{
												found = true;
												break;
											}
										}
										if (!found)
										{
											result = false;
											return result;
										}
									}

									result = true;
								}
							}
						}
					}
				}
			}

			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string StripKnownToken(string text)
		{
			// Removes every occurrence of a table entry; null text throws.
			return text.Replace(StringTable.EncodedStrings.Get(3408), "");
		}

		/// <summary>
		/// 过滤整形符串集中的{普通文本}
		/// </summary>
		/// <param name="text"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string RemoveBracedText(string text)
		{
			string result;
			if (string.IsNullOrEmpty(text))
			{
				result = text;
			}
			else
			{
				// The brace scan runs only when the text contains the table entry; otherwise the
				// text is returned unchanged.
				if (!text.Contains(StringTable.EncodedStrings.Get(3414)))
				{
					result = text;
				}
				else
				{
					int index = 0;
					while (index < text.Length)
					{
						char c = text[index];
						// For each '{' the first '}' after it is found; both braces are removed
						// and the inner text stays. The index is not advanced, so the character
						// now in the brace's place is examined next.
						if (c.Equals('{'))
						{
							int close = index + 1;
							while (close < text.Length)
							{
								c = text[close];
								if (c.Equals('}'))
								{
									break;
								}
								close++;
							}
							// Example: "a{b}c" becomes "abc", and "{a{b}}" becomes "ab" over two
							// passes. A '{' with no later '}' is kept and skipped, and a lone '}'
							// is never touched.
							if (close < text.Length)
							{
								text = text.Remove(close, 1);
								text = text.Remove(index, 1);
							}
							else
							{
								index++;
							}
						}
						else
						{
							index++;
						}
					}
					result = text;
				}
			}

			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string RemoveFixedText(string text)
		{
			// Removes every occurrence of a second table entry; null text throws.
			return text.Replace(StringTable.EncodedStrings.Get(3420), "");
		}

		/// <summary>
		/// 删除网址httpurl中的indexof处参数
		/// </summary>
		/// <param name="url">网址httpurl</param>
		/// <param name="name">网址参数（url后？处参数=）</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string RemoveQueryParameter(string url, string name)
		{
			string result;
			// An empty parameter name returns the URL unchanged.
			if (string.IsNullOrEmpty(name))
			{
				result = url;
			}
			else
			{
				int queryIndex = -1;
				// If the first table entry appears, the ASCII '?' position is used; otherwise, if
				// the second entry appears, the full-width '？' position is used.
				if (url.Contains(StringTable.EncodedStrings.Get(3444)))
				{
					queryIndex = url.IndexOf('?');
				}
				else
				{
					if (url.Contains(StringTable.EncodedStrings.Get(3450)))
					{
						queryIndex = url.IndexOf('？');
					}
				}

				// No query separator, or one at the very end, leaves the URL as it is.
				if (queryIndex == -1 || queryIndex == url.Length - 1)
				{
					result = url;
				}
				else
				{
					string baseUrl = url.Substring(0, queryIndex);
					// The query is split on '&' into its parameters.
					List<string> parameters = url.Substring(queryIndex + 1).Split(new char[]
					{
						'&'
					}).ToList<string>();
					for (int i = 0; i < parameters.Count; i++)
					{
						string[] pair = parameters[i].Split(new char[]
						{
							'='
						});
						// Only a part with exactly one '=' whose name matches exactly, case
						// included, is removed; "a=b=c" and a bare flag "a" always stay.
						if (pair.Length == 2 && pair[0].Equals(name))
						{
							parameters.RemoveAt(i);
							// Steps back after RemoveAt so the element that moved into slot i is
							// also checked, which removes every repeat of the name.
							i--;
						}
					}
					// When every parameter is removed the base URL is returned with no separator.
					if (parameters.Count == 0)
					{
						result = baseUrl;
					}
					else
					{
						string query = "";
						foreach (string str in parameters)
						{
							// Parameters are rejoined with a table entry and any trailing '&' is
							// trimmed. For "p?a=1&b=2&a=3" with name "a", only "b=2" remains after
							// the base.
							query = query + str + StringTable.EncodedStrings.Get(3456);
						}
						query = query.TrimEnd(new char[]
						{
							'&'
						});
						// The rebuilt URL always uses the first table separator, even when the
						// input used the full-width one.
						result = baseUrl + StringTable.EncodedStrings.Get(3444) + query;
					}
				}
			}

			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string GetDomainName(string url)
		{
			// Prepends a table entry unless the lowercased URL already starts with another, so
			// that Uri can parse bare host names.
			if (url.ToLower().IndexOf(StringTable.EncodedStrings.Get(3462)) != 0)
			{
				url = StringTable.EncodedStrings.Get(3474) + url;
			}
			string host;
			Uri uri;
			try
			{
				uri = new Uri(url);
				host = uri.Host;
			}

			catch
			{
				// Any URL that Uri cannot parse gives an empty domain.
				return string.Empty;
			}
			// Suffix table: the first entry, in array order, that ends the host wins, so order
			// decides which suffix is stripped.
			string[] suffixes = new string[]
			{
				StringTable.EncodedStrings.Get(3492),
				StringTable.EncodedStrings.Get(3510),
				StringTable.EncodedStrings.Get(3528),
				StringTable.EncodedStrings.Get(3546),
				StringTable.EncodedStrings.Get(3564),
				StringTable.EncodedStrings.Get(3580),
				StringTable.EncodedStrings.Get(3598),
				StringTable.EncodedStrings.Get(3614),
				StringTable.EncodedStrings.Get(3630),
				StringTable.EncodedStrings.Get(3642),
				StringTable.EncodedStrings.Get(3652),
				StringTable.EncodedStrings.Get(3666),
				StringTable.EncodedStrings.Get(3676),
				StringTable.EncodedStrings.Get(3686),
				StringTable.EncodedStrings.Get(3696),
				StringTable.EncodedStrings.Get(3706),
				StringTable.EncodedStrings.Get(3716),
				StringTable.EncodedStrings.Get(3728),
				StringTable.EncodedStrings.Get(3738),
				StringTable.EncodedStrings.Get(3748),
				StringTable.EncodedStrings.Get(3758),
				StringTable.EncodedStrings.Get(3770),
				StringTable.EncodedStrings.Get(3780),
				StringTable.EncodedStrings.Get(3790),
				StringTable.EncodedStrings.Get(3800),
				StringTable.EncodedStrings.Get(3810),
				StringTable.EncodedStrings.Get(3820),
				StringTable.EncodedStrings.Get(3830),
				StringTable.EncodedStrings.Get(3652),
				StringTable.EncodedStrings.Get(3840),
				StringTable.EncodedStrings.Get(3850),
				StringTable.EncodedStrings.Get(3860),
				StringTable.EncodedStrings.Get(3870),
				StringTable.EncodedStrings.Get(3880),
				StringTable.EncodedStrings.Get(3890),
				StringTable.EncodedStrings.Get(3900),
				StringTable.EncodedStrings.Get(3914),
				StringTable.EncodedStrings.Get(3926),
				StringTable.EncodedStrings.Get(3936),
				StringTable.EncodedStrings.Get(3946),
				StringTable.EncodedStrings.Get(3958),
				StringTable.EncodedStrings.Get(3968),
				StringTable.EncodedStrings.Get(3978),
				StringTable.EncodedStrings.Get(3988),
				StringTable.EncodedStrings.Get(3998),
				StringTable.EncodedStrings.Get(4008),
				StringTable.EncodedStrings.Get(4018),
				StringTable.EncodedStrings.Get(4028),
				StringTable.EncodedStrings.Get(3642),
				StringTable.EncodedStrings.Get(4038),
				StringTable.EncodedStrings.Get(4048),
				StringTable.EncodedStrings.Get(4058),
				StringTable.EncodedStrings.Get(4068),
				StringTable.EncodedStrings.Get(4078),
				StringTable.EncodedStrings.Get(4088),
				StringTable.EncodedStrings.Get(4098),
				StringTable.EncodedStrings.Get(4108),
				StringTable.EncodedStrings.Get(4118),
				StringTable.EncodedStrings.Get(4128)
			};
			for (int i = 0; i < suffixes.Length; i++)
			{
				// A null entry is treated as empty; EndsWith ignores case under the current
				// culture.
				string suffix = suffixes[i] ?? "";
				if (host.EndsWith(suffix, true, null))
				{
					host = host.Substring(0, host.Length - suffix.Length);
					break;
				}
			}

			// Finds the last separator in the shortened host. If there is none, -1 plus 1 makes
			// the next line return the whole host.
			int dotIndex = host.LastIndexOf(StringTable.EncodedStrings.Get(4138));
			// The index is taken from the shortened host but applied to the full host, which
			// begins with it, so the result is the last label before the suffix plus the suffix
			// itself.
			host = uri.Host.Substring(dotIndex + 1);
			return host;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsSameDomain(string domain, string url, bool strict = false)
		{
			bool result;
			// An empty reference domain never matches.
			if (string.IsNullOrEmpty(domain))
			{
				result = false;
			}
			else
			{
				// Both sides are reduced to the same label-plus-suffix key by GetDomainName.
				string domainName = AppHelpers.GetDomainName(domain);
				string urlDomainName = AppHelpers.GetDomainName(url);
				// When the reference domain cannot be reduced the result is false; an unparsable
				// URL reduces to an empty string and so fails the comparison.
				if (string.IsNullOrEmpty(domainName))
				{
					result = false;
				}
				else
				{
					if (!strict)
					{
						// Non-strict mode compares only the reduced keys, case-insensitively, so
						// any subdomain of the same key matches.
						result = (domainName.ToLower() == urlDomainName.ToLower());
					}
					else
					{
						string lowerDomainName = domainName.ToLower();
						// Strict mode also needs the lowercased URL to end with the key, so a URL
						// with a path or query after its host fails.
						result = (lowerDomainName == urlDomainName.ToLower() && url.ToLower().EndsWith(lowerDomainName));
					}
				}
			}

			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool MatchesAnyDomain(string[] domains, string url, bool strict = false)
		{
			bool result;
			// A null or empty domain list matches nothing.
			if (domains != null && domains.Length != 0)
			{
				// An empty URL matches any non-empty list.
				if (string.IsNullOrEmpty(url))
				{
					result = true;
				}
				else
				{
					// A URL containing any always-match token is accepted without checking
					// domains.
					foreach (string value in AppHelpers.alwaysMatchTokens)
					{
						if (url.Contains(value))
						{
							result = true;
							return result;
						}
					}
					result = false;
					// Stops at the first domain that IsSameDomain accepts, passing the strict flag
					// through.
					for (int i = 0; i < domains.Length; i++)
					{
						string domain = domains[i];
						result = AppHelpers.IsSameDomain(domain, url, strict);
						if (result)
						{
							break;
						}
					}
				}
			}

			else
			{
				result = false;
			}

			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool MatchesDomainList(List<string> domains, string url, bool strict = false)
		{
			bool result;
			// Same rules as MatchesAnyDomain, for a List instead of an array.
			if (domains != null && domains.Count > 0)
			{
				if (string.IsNullOrEmpty(url))
				{
					result = true;
				}
				else
				{
					foreach (string value in AppHelpers.alwaysMatchTokens)
					{
						if (url.Contains(value))
						{
							result = true;
							return result;
						}
					}
					result = false;
					foreach (string domain in domains)
					{
						result = AppHelpers.IsSameDomain(domain, url, strict);
						if (result)
						{
							break;
						}
					}
				}
			}

			else
			{
				result = false;
			}

			return result;
		}

		/// <summary>
		/// 根据小数位数对小数进行四舍五入
		/// </summary>
		/// <param name="value">原始数值</param>
		/// <param name="digits">小数位数</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static decimal RoundHalfUp(decimal value, int digits)
		{
			decimal rounded = value;
			// Rounding is done on the decimal's text, using a table entry as the separator between
			// whole and fractional digits.
			string valueText = value.ToString();
			decimal result;
			// Without a separator, the separator and digits zeros are appended and parsed, so the
			// decimal keeps a scale of exactly digits places.
			if (!valueText.Contains(StringTable.EncodedStrings.Get(4138)))
			{
				rounded = System.Convert.ToDecimal(valueText + StringTable.EncodedStrings.Get(4138) + PadZeros(digits));
				result = rounded;
			}
			else
			{
				// Counts the characters after the separator; if there are no more than digits,
				// zeros are padded up to digits places and nothing is rounded.
				if (valueText.Length - valueText.IndexOf(StringTable.EncodedStrings.Get(4138)) - 1 <= digits)
				{
					rounded = System.Convert.ToDecimal(valueText + AppHelpers.PadZeros(digits - (valueText.Length - valueText.IndexOf(StringTable.EncodedStrings.Get(4138)) - 1)));
					result = rounded;
				}
				else
				{
					string increment = string.Empty;
					// Otherwise the text is cut after digits fractional characters, and the next
					// character decides the rounding.
					decimal truncated = System.Convert.ToDecimal(valueText.Substring(0, valueText.IndexOf(StringTable.EncodedStrings.Get(4138)) + digits + 1));
					int nextDigit = int.Parse(valueText.Substring(valueText.IndexOf(StringTable.EncodedStrings.Get(4138)) + digits + 1, 1));
					// A next digit of 5 or more adds one unit in the last kept place, built from
					// table entries around digits - 1 zeros; lower digits just truncate.
					if (nextDigit >= 5)
					{
						increment = StringTable.EncodedStrings.Get(4144) + PadZeros(digits - 1) + StringTable.EncodedStrings.Get(4152);
						rounded = truncated + System.Convert.ToDecimal(increment);
					}
					else
					{
						rounded = truncated;
					}
					result = rounded;
				}
			}

			return result;
		}

		/// <summary>
		/// 对float/double数据进行进位处理
		/// </summary>
		/// <param name="value">数据值</param>
		/// <param name="digits">小数点后保留位数</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static double RoundDigits(double value, int digits)
		{
			// Only 0 to 15 places are accepted, matching the precision of a double; anything else
			// throws.
			if (digits < 0 || digits > 15)
			{
				throw new ArgumentOutOfRangeException(StringTable.EncodedStrings.Get(4158));
			}
			string format = StringTable.EncodedStrings.Get(4180) + digits;
			// Formats with a table format code followed by the place count and parses back under
			// the current culture.
			return double.Parse(value.ToString(format));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string PadZeros(int count)
		{
			string text = string.Empty;
			string result;
			// Zero, and through the loop also any negative count, gives an empty string; otherwise
			// the table entry is repeated count times.
			if (count == 0)
			{
				text = "";
				result = text;
			}
			else
			{
				for (int i = 0; i < count; i++)
				{
					text += StringTable.EncodedStrings.Get(4186);
				}

				result = text;
			}

			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string FormatDateQuoted(DateTime time)
		{
			// Formats the date with a table format and wraps it in a table delimiter on both
			// sides.
			return StringTable.EncodedStrings.Get(4192) + time.ToString(StringTable.EncodedStrings.Get(4198)) + StringTable.EncodedStrings.Get(4192);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string DoubleToText(double value)
		{
			return value.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string ReplaceDelimiter(string text)
		{
			string result;
			if (!string.IsNullOrEmpty(text))
			{
				// Replaces each delimiter entry with the escape entry; null or empty gives an
				// empty string.
				result = text.Replace(StringTable.EncodedStrings.Get(4192), StringTable.EncodedStrings.Get(4248));
			}
			else
			{
				result = "";
			}

			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string LongToText(long value)
		{
			return value.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int ToIntOrZero(object value)
		{
			int result;
			if (value != null)
			{
				// Convert.ToInt32 throws for values it cannot convert, including DBNull, and
				// rounds fractional numbers to the nearest even integer.
				result = System.Convert.ToInt32(value);
			}
			else
			{
				result = 0;
			}

			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string ToStringOrNull(object value)
		{
			string result;
			if (value != null)
			{
				result = value.ToString();
			}
			else
			{
				result = null;
			}

			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string EscapeAndQuote(string text)
		{
			string result;
			if (!string.IsNullOrEmpty(text))
			{
				// Inner delimiters are escaped before the value is wrapped; an empty or null
				// string becomes the escape entry alone.
				result = StringTable.EncodedStrings.Get(4192) + text.Replace(StringTable.EncodedStrings.Get(4192), StringTable.EncodedStrings.Get(4248)) + StringTable.EncodedStrings.Get(4192);
			}
			else
			{
				result = StringTable.EncodedStrings.Get(4248);
			}

			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string EscapeAndQuoteObject(object value)
		{
			string result;
			// Works like EscapeAndQuote on the object's ToString, which is called twice; null or
			// empty text gives the escape entry.
			if (value != null && !string.IsNullOrEmpty(value.ToString()))
			{
				result = StringTable.EncodedStrings.Get(4192) + value.ToString().Replace(StringTable.EncodedStrings.Get(4192), StringTable.EncodedStrings.Get(4248)) + StringTable.EncodedStrings.Get(4192);
			}
			else
			{
				result = StringTable.EncodedStrings.Get(4248);
			}

			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string JoinQuotedValues(string[] values)
		{
			string result;
			if (values == null || values.Length == 0)
			{
				result = StringTable.EncodedStrings.Get(4248);
			}
			else
			{
				StringBuilder stringBuilder = new StringBuilder(1024);
				for (int i = 0; i < values.Length; i++)
				{
					string str = values[i];
					// Each value is quoted as EscapeAndQuote would do it, and a separator entry is
					// appended after it.
					stringBuilder.Append(string.IsNullOrEmpty(str) ? StringTable.EncodedStrings.Get(4248) : StringTable.EncodedStrings.Get(4192) + str.Replace(StringTable.EncodedStrings.Get(4192), StringTable.EncodedStrings.Get(4248)) + StringTable.EncodedStrings.Get(4192));
					stringBuilder.Append(StringTable.EncodedStrings.Get(4256));
				}

				// Drops the last character, which removes the separator after the final value when
				// that separator is one character long.
				result = stringBuilder.Remove(stringBuilder.Length - 1, 1).ToString();
			}

			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DateTime GetNow()
		{
			// Local time, not UTC.
			return DateTime.Now;
		}

		/// <summary>
		/// 文件大小单位转换
		/// </summary>
		/// <param name="bytes">大小</param>
		/// <param name="unit">转换后单位</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static double ConvertBytes(long bytes, AppHelpers.SizeUnit unit)
		{
			double result;
			try
			{
				// Units are binary multiples of 1024: 3,145,728 bytes in M gives 3.0.
				double size = Convert.ToDouble(bytes);
				switch (unit)
				{
				case AppHelpers.SizeUnit.B:
					// B, and any unknown unit, returns the byte count unchanged.
					result = bytes;
					return result;
				case AppHelpers.SizeUnit.K:
					result = size / 1024.0;
					return result;
				case AppHelpers.SizeUnit.M:
					result = size / 1024.0 / 1024.0;
					return result;
				case AppHelpers.SizeUnit.G:
					result = size / 1024.0 / 1024.0 / 1024.0;
					return result;
				default:
					result = bytes;
					return result;
				}
			}

			catch (Exception ex)
			{
				MyLog.Log(StringTable.EncodedStrings.Get(4262) + ex.ToString(), null);
				result = 0.0;
			}

			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string FormatByteSize(long bytes)
		{
			string result;
			try
			{
				double size = Convert.ToDouble(bytes);
				// Under 1 MiB the size is shown in kilobytes, so even 512 bytes appears as 0.5 of
				// that unit.
				if (bytes < 1048576L)
				{
					double converted = size / 1024.0;
					result = converted.ToString(StringTable.EncodedStrings.Get(4180)) + StringTable.EncodedStrings.Get(4284);
				}
				else
				{
					// From 1 MiB up to just under 1 GiB the size is shown in megabytes: 1,572,864
					// bytes gives 1.5.
					if (bytes < 1073741824L)
					{
						double converted = size / 1024.0 / 1024.0;
						result = converted.ToString(StringTable.EncodedStrings.Get(4180)) + StringTable.EncodedStrings.Get(4292);
					}
					else
					{
						// At 1 GiB (1,073,741,824) and above, bytes already exceed 1,073,741,823,
						// so the size is shown in gigabytes.
						if (bytes > 1073741823L)
						{
							double converted = size / 1024.0 / 1024.0 / 1024.0;
							result = converted.ToString(StringTable.EncodedStrings.Get(4180)) + StringTable.EncodedStrings.Get(4300);
						}
						else
						{
							result = bytes + StringTable.EncodedStrings.Get(4308);
						}
					}
				}
				return result;
			}

			catch (Exception ex)
			{
				MyLog.Log(StringTable.EncodedStrings.Get(4262) + ex.ToString(), null);
				result = string.Empty;
				return result;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string ToSafeString(object value)
		{
			string result;
			// Null and database nulls both become an empty string.
			if (value == null || value == DBNull.Value)
			{
				result = string.Empty;
			}
			else
			{
				result = Convert.ToString(value);
			}

			return result;
		}

		/// <summary>
		/// 去除字符串中所有的空格制表符等空白符
		/// </summary>
		/// <param name="text"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string CleanText(string text)
		{
			string result;
			if (string.IsNullOrEmpty(text))
			{
				result = string.Empty;
			}
			else
			{
				// Removes two table entries everywhere, then Trim strips any remaining Unicode
				// whitespace from both ends.
				result = text.Replace(StringTable.EncodedStrings.Get(4320), string.Empty).Replace(StringTable.EncodedStrings.Get(4326), string.Empty).Trim();
			}

			return result;
		}

		/// <summary>
		/// 获取子串集合
		/// </summary>
		/// <param name="source">原字符串</param>
		/// <param name="start">子串开始标志</param>
		/// <param name="end">子串结束标志</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static List<string> FindBetween(string source, string start, string end)
		{
			List<string> list = new List<string>();
			// start and end go into the pattern as raw regex text, so any metacharacters in them
			// keep their regex meaning.
			string pattern = StringTable.EncodedStrings.Get(4332) + start + StringTable.EncodedStrings.Get(4338) + end + StringTable.EncodedStrings.Get(4360);
			// Collects the full text of every successive match, case-insensitively; null source
			// throws.
			for (Match match = Regex.Match(source, pattern, RegexOptions.IgnoreCase); match.Success; match = match.NextMatch())
			{
				list.Add(match.Value);
			}

			return list;
		}

		/// <summary>
		/// 过滤字符串xxx--xxx
		/// </summary>
		/// <param name="text"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string TrimDashes(string text)
		{
			string result;
			if (!string.IsNullOrEmpty(text))
			{
				// Only leading and trailing dashes are trimmed: "--a-b--" becomes "a-b".
				result = text.Trim(new char[]
				{
					'-'
				});
			}
			else
			{
				result = string.Empty;
			}

			return result;
		}

		/// <summary>
		/// 获取文件编码方式
		/// </summary>
		/// <param name="path">待检测文件路径</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Encoding DetectFileEncoding(string path)
		{
			Encoding result;
			try
			{
				Encoding encoding;
				// Opens the file read-only and passes the stream on; any failure is logged and
				// Encoding.Default returned.
				using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
				{
					encoding = AppHelpers.DetectStreamEncoding(fileStream);
				}
				result = encoding;
				return result;
			}

			catch (Exception e)
			{
				MyLog.Log(StringTable.EncodedStrings.Get(4408), e);
				result = Encoding.Default;
				return result;
			}
		}

		/// <summary>
		/// 获取流编码方式
		/// </summary>
		/// <param name="stream">待检测流</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Encoding DetectStreamEncoding(FileStream stream)
		{
			Encoding result;
			try
			{
				// Disposing the BinaryReader also closes the stream it wraps, so the caller's
				// stream cannot be used afterwards.
				using (BinaryReader binaryReader = new BinaryReader(stream, Encoding.Default))
				{
					// Reads up to three bytes from the stream's current position, so it is meant
					// to be called at the start of the stream.
					byte[] header = binaryReader.ReadBytes(3);
					// Fewer than three bytes gives Encoding.Default, even for a two-byte FF FE
					// file.
					if (header.Length >= 3)
					{
						// Byte-order marks: EF BB BF is UTF-8, FE FF is big-endian UTF-16, FF FE
						// is little-endian UTF-16. A first byte below 0xEF, or anything else,
						// gives Encoding.Default.
						result = ((header[0] >= 239) ? ((header[0] == 239 && header[1] == 187 && header[2] == 191) ? Encoding.UTF8 : ((header[0] == 254 && header[1] == 255) ? Encoding.BigEndianUnicode : ((header[0] == 255 && header[1] == 254) ? Encoding.Unicode : Encoding.Default))) : Encoding.Default);
					}

					else
					{
						result = Encoding.Default;
					}
				}
				return result;
			}

			catch (Exception e)
			{
				MyLog.Log(StringTable.EncodedStrings.Get(4408), e);
				result = Encoding.Default;
				return result;
			}
		}

		/// <summary>
		/// 释放进程内存
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void TrimWorkingSet()
		{
			// Windows-only: a size of -1 for both bounds trims the working set, and
			// EmptyWorkingSet then removes as many pages as it can.
			AppHelpers.SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
			AppHelpers.EmptyWorkingSet(System.Diagnostics.Process.GetCurrentProcess().Handle);
		}

		/// <summary>
		/// 根据正则表达式获取子串
		/// </summary>
		/// <param name="source"></param>
		/// <param name="key"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string FindMatch(string source, string key)
		{
			// key goes into the pattern as raw regex text, between two table entries.
			string pattern = StringTable.EncodedStrings.Get(4434) + key + StringTable.EncodedStrings.Get(4450);
			// A table entry is appended to the source before matching; the first match is
			// returned, or an empty string if there is none.
			Match match = Regex.Match(source + StringTable.EncodedStrings.Get(3456), pattern, RegexOptions.IgnoreCase);
			string result;
			if (match.Success)
			{
				result = match.Value;
			}
			else
			{
				result = string.Empty;
			}

			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool MatchesPattern(string text)
		{
			bool result;
			try
			{
				string pattern = StringTable.EncodedStrings.Get(4474);
				Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
				// Any exception, such as null text, yields false.
				result = regex.IsMatch(text);
			}

			catch (Exception)
			{
				result = false;
			}

			return result;
		}

		/// <summary>
		/// 获取次级域名
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string ExtractDomainKey(string url)
		{
			string result = url;
			string tail;
			string host;
			string prefix;
			int dotIndex;
			int hostDotIndex;
			try
			{
				// Null or empty input gives an empty string; result already holds the original
				// url, and that is what the catch at the end returns if something fails early.
				if (string.IsNullOrEmpty(url))
				{
					result = string.Empty;
				}
				else
				{
					// When the URL starts with the table entry, only its first character is
					// removed.
					if (url.StartsWith(StringTable.EncodedStrings.Get(4774)))
					{
						url = url.Remove(0, 1);
					}
					url = url.ToLower();
					host = string.Empty;
					// The scheme entry is prepended only when neither scheme entry appears
					// anywhere in the lowercased text.
					if (!url.Contains(StringTable.EncodedStrings.Get(3474)) && !url.Contains(StringTable.EncodedStrings.Get(4780)))
					{
						url = StringTable.EncodedStrings.Get(3474) + url;
					}
					Uri uri;
					try
					{
						uri = new Uri(url);
						host = uri.Host;
					}

					catch (Exception ex)
					{
						MyLog.Log(StringTable.EncodedStrings.Get(4800), ex);
						result = string.Empty;
						return result;
					}
					// The same suffixes as GetDomainName, but in a different order, so a different
					// entry can be chosen first for the same host.
					string[] suffixes = new string[]
					{
						StringTable.EncodedStrings.Get(3492),
						StringTable.EncodedStrings.Get(3758),
						StringTable.EncodedStrings.Get(3510),
						StringTable.EncodedStrings.Get(3528),
						StringTable.EncodedStrings.Get(3914),
						StringTable.EncodedStrings.Get(3546),
						StringTable.EncodedStrings.Get(3564),
						StringTable.EncodedStrings.Get(3580),
						StringTable.EncodedStrings.Get(3598),
						StringTable.EncodedStrings.Get(3614),
						StringTable.EncodedStrings.Get(3630),
						StringTable.EncodedStrings.Get(3642),
						StringTable.EncodedStrings.Get(3652),
						StringTable.EncodedStrings.Get(3666),
						StringTable.EncodedStrings.Get(3676),
						StringTable.EncodedStrings.Get(3686),
						StringTable.EncodedStrings.Get(3696),
						StringTable.EncodedStrings.Get(3706),
						StringTable.EncodedStrings.Get(3716),
						StringTable.EncodedStrings.Get(3728),
						StringTable.EncodedStrings.Get(3738),
						StringTable.EncodedStrings.Get(3748),
						StringTable.EncodedStrings.Get(3758),
						StringTable.EncodedStrings.Get(3770),
						StringTable.EncodedStrings.Get(3780),
						StringTable.EncodedStrings.Get(3790),
						StringTable.EncodedStrings.Get(3800),
						StringTable.EncodedStrings.Get(3810),
						StringTable.EncodedStrings.Get(3820),
						StringTable.EncodedStrings.Get(3830),
						StringTable.EncodedStrings.Get(3652),
						StringTable.EncodedStrings.Get(3840),
						StringTable.EncodedStrings.Get(3850),
						StringTable.EncodedStrings.Get(3860),
						StringTable.EncodedStrings.Get(3870),
						StringTable.EncodedStrings.Get(3880),
						StringTable.EncodedStrings.Get(3890),
						StringTable.EncodedStrings.Get(3900),
						StringTable.EncodedStrings.Get(3926),
						StringTable.EncodedStrings.Get(3936),
						StringTable.EncodedStrings.Get(3946),
						StringTable.EncodedStrings.Get(3958),
						StringTable.EncodedStrings.Get(3968),
						StringTable.EncodedStrings.Get(3978),
						StringTable.EncodedStrings.Get(3988),
						StringTable.EncodedStrings.Get(3998),
						StringTable.EncodedStrings.Get(4008),
						StringTable.EncodedStrings.Get(4018),
						StringTable.EncodedStrings.Get(4028),
						StringTable.EncodedStrings.Get(3642),
						StringTable.EncodedStrings.Get(4038),
						StringTable.EncodedStrings.Get(4048),
						StringTable.EncodedStrings.Get(4058),
						StringTable.EncodedStrings.Get(4068),
						StringTable.EncodedStrings.Get(4078),
						StringTable.EncodedStrings.Get(4088),
						StringTable.EncodedStrings.Get(4098),
						StringTable.EncodedStrings.Get(4108),
						StringTable.EncodedStrings.Get(4118),
						StringTable.EncodedStrings.Get(4128)
					};
					foreach (string suffix in suffixes)
					{
						if (host.EndsWith(suffix, true, null))
						{
							host = host.Substring(0, host.Length - suffix.Length);
							break;
						}
					}

					// The same last-label-plus-suffix step as GetDomainName; this key is stored in
					// result first, so a later failure still returns it.
					hostDotIndex = host.LastIndexOf(StringTable.EncodedStrings.Get(4138));
					host = uri.Host.Substring(hostDotIndex + 1);
					result = host;
					// prefix is the URL text before the first occurrence of the key: the scheme
					// and any labels ahead of it.
					prefix = url.Substring(0, url.IndexOf(host));
					tail = prefix;
					// If the text from the last '.' to the end of prefix equals the separator
					// entry, that '.' is removed so the next search finds the label before it.
					dotIndex = prefix.LastIndexOf('.');
					if (dotIndex >= 0)
					{
						tail = tail.Substring(dotIndex);
						if (tail == StringTable.EncodedStrings.Get(4138))
						{
							prefix = prefix.Remove(dotIndex, 1);
						}
					}
					dotIndex = prefix.LastIndexOf('.');
					// Keeps the label after the last remaining '.': for host w.x.y plus a listed
					// suffix, the key is y plus the suffix and prefix becomes "x".
					if (dotIndex >= 0 && dotIndex + 1 < prefix.Length)
					{
						prefix = prefix.Substring(dotIndex + 1);
					}
					else
					{
						// With no earlier label, any leading scheme entry is removed, so a host
						// with no subdomain leaves an empty prefix and the result starts with the
						// separator.
						if (prefix.IndexOf(StringTable.EncodedStrings.Get(3474)) == 0)
						{
							prefix = prefix.Replace(StringTable.EncodedStrings.Get(3474), "");
						}
						if (prefix.IndexOf(StringTable.EncodedStrings.Get(4780)) == 0)
						{
							prefix = prefix.Replace(StringTable.EncodedStrings.Get(4780), "");
						}
					}
					// Joins the kept label and the key with the separator entry.
					result = prefix + StringTable.EncodedStrings.Get(4138) + host;
				}

				return result;
			}

			catch (Exception e)
			{
				// Errors are logged and result is returned as it stood: the original url, or the
				// key if it had already been found.
				MyLog.Log(StringTable.EncodedStrings.Get(4838), e);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string GetHostName(string url)
		{
			string result;
			try
			{
				if (string.IsNullOrEmpty(url))
				{
					result = string.Empty;
				}
				else
				{
					string host = string.Empty;
					// Lowercases and prepends the scheme entry under the same rules as
					// ExtractDomainKey, then stops at the label-plus-suffix key without the extra
					// label.
					url = url.ToLower();
					if (!url.Contains(StringTable.EncodedStrings.Get(3474)) && !url.Contains(StringTable.EncodedStrings.Get(4780)))
					{
						url = StringTable.EncodedStrings.Get(3474) + url;
					}
					Uri uri;
					try
					{
						uri = new Uri(url);
						host = uri.Host;
					}
					catch (Exception ex)
					{
						MyLog.Log(StringTable.EncodedStrings.Get(4868) + url, ex);
						result = string.Empty;
						return result;
					}
					string[] suffixes = new string[]
					{
						StringTable.EncodedStrings.Get(3492),
						StringTable.EncodedStrings.Get(3758),
						StringTable.EncodedStrings.Get(3510),
						StringTable.EncodedStrings.Get(3528),
						StringTable.EncodedStrings.Get(3914),
						StringTable.EncodedStrings.Get(3546),
						StringTable.EncodedStrings.Get(3564),
						StringTable.EncodedStrings.Get(3580),
						StringTable.EncodedStrings.Get(3598),
						StringTable.EncodedStrings.Get(3614),
						StringTable.EncodedStrings.Get(3630),
						StringTable.EncodedStrings.Get(3642),
						StringTable.EncodedStrings.Get(3652),
						StringTable.EncodedStrings.Get(3666),
						StringTable.EncodedStrings.Get(3676),
						StringTable.EncodedStrings.Get(3686),
						StringTable.EncodedStrings.Get(3696),
						StringTable.EncodedStrings.Get(3706),
						StringTable.EncodedStrings.Get(3716),
						StringTable.EncodedStrings.Get(3728),
						StringTable.EncodedStrings.Get(3738),
						StringTable.EncodedStrings.Get(3748),
						StringTable.EncodedStrings.Get(3758),
						StringTable.EncodedStrings.Get(3770),
						StringTable.EncodedStrings.Get(3780),
						StringTable.EncodedStrings.Get(3790),
						StringTable.EncodedStrings.Get(3800),
						StringTable.EncodedStrings.Get(3810),
						StringTable.EncodedStrings.Get(3820),
						StringTable.EncodedStrings.Get(3830),
						StringTable.EncodedStrings.Get(3652),
						StringTable.EncodedStrings.Get(3840),
						StringTable.EncodedStrings.Get(3850),
						StringTable.EncodedStrings.Get(3860),
						StringTable.EncodedStrings.Get(3870),
						StringTable.EncodedStrings.Get(3880),
						StringTable.EncodedStrings.Get(3890),
						StringTable.EncodedStrings.Get(3900),
						StringTable.EncodedStrings.Get(3926),
						StringTable.EncodedStrings.Get(3936),
						StringTable.EncodedStrings.Get(3946),
						StringTable.EncodedStrings.Get(3958),
						StringTable.EncodedStrings.Get(3968),
						StringTable.EncodedStrings.Get(3978),
						StringTable.EncodedStrings.Get(3988),
						StringTable.EncodedStrings.Get(3998),
						StringTable.EncodedStrings.Get(4008),
						StringTable.EncodedStrings.Get(4018),
						StringTable.EncodedStrings.Get(4028),
						StringTable.EncodedStrings.Get(3642),
						StringTable.EncodedStrings.Get(4038),
						StringTable.EncodedStrings.Get(4048),
						StringTable.EncodedStrings.Get(4058),
						StringTable.EncodedStrings.Get(4068),
						StringTable.EncodedStrings.Get(4078),
						StringTable.EncodedStrings.Get(4088),
						StringTable.EncodedStrings.Get(4098),
						StringTable.EncodedStrings.Get(4108),
						StringTable.EncodedStrings.Get(4118),
						StringTable.EncodedStrings.Get(4128)
					};
					foreach (string suffix in suffixes)
					{
						if (host.EndsWith(suffix, true, null))
						{
							host = host.Substring(0, host.Length - suffix.Length);
							break;
						}
					}

					// An ordinal search for the separator; if there is none, the full host is
					// returned.
					int dotIndex = host.LastIndexOf(StringTable.EncodedStrings.Get(4138), StringComparison.Ordinal);
					host = uri.Host.Substring(dotIndex + 1);
					result = host;
				}

				return result;
			}

			catch (Exception ex)
			{
				MyLog.Log(StringTable.EncodedStrings.Get(4906) + url, ex);
				result = string.Empty;
			}

			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool MatchesSinglelinePattern(string text)
		{
			// Singleline lets '.' in the table pattern match newlines; there is no catch, so null
			// text throws.
			Regex regex = new Regex(StringTable.EncodedStrings.Get(4946), RegexOptions.IgnoreCase | RegexOptions.Singleline);
			return regex.IsMatch(text);
		}

		/// <summary>
		/// 判断字符串是否为网址
		/// </summary>
		/// <param name="url"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsAbsoluteUrl(string url)
		{
			bool result;
			// A case-sensitive check against two table prefixes only; null throws.
			if (url.StartsWith(StringTable.EncodedStrings.Get(3474)) || url.StartsWith(StringTable.EncodedStrings.Get(4780)))
			{
				result = true;
			}
			else
			{
				result = false;
			}

			return result;
		}

		/// <summary>
		/// 默认最大值时间
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		internal static DateTime FarFutureDate()
		{
			// A fixed far-future sentinel with Kind Unspecified.
			return new DateTime(3000, 1, 1);
		}

		/// <summary>
		/// 当天0点时间
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		internal static DateTime TodayDate()
		{
			// Local midnight of the current day, with Kind Unspecified.
			return new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
		}

		/// <summary>
		/// 默认最小值时间
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		internal static DateTime EarliestDate()
		{
			// A fixed early sentinel with Kind Unspecified.
			return new DateTime(1800, 1, 1);
		}

		/// <summary>
		/// 毫秒转[utc+8]时间
		/// </summary>
		/// <param name="milliseconds"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DateTime DateFromEpochMs(long milliseconds)
		{
			// Same result as DateFromEpochMilliseconds: 1000 gives 1970-01-01 08:00:01.
			DateTime dateTime = new DateTime(1970, 1, 1, 8, 0, 0);
			TimeSpan value = new TimeSpan(milliseconds * 10000L);
			dateTime = dateTime.Add(value);
			return dateTime;
		}

		/// <summary>
		/// 秒转[utc+8]时间
		/// </summary>
		/// <param name="seconds"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DateTime DateFromEpochSeconds(long seconds)
		{
			DateTime dateTime = new DateTime(1970, 1, 1, 8, 0, 0);
			// Each second is 10,000,000 ticks: 60 gives 1970-01-01 08:01:00.
			TimeSpan value = new TimeSpan(seconds * 10000000L);
			dateTime = dateTime.Add(value);
			return dateTime;
		}

		/// <summary>
		/// 获取当前UTC时间的1970秒数
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static long UtcNowUnixSeconds()
		{
			// Convert.ToInt64 rounds half-seconds to the nearest even value rather than
			// truncating.
			long result = System.Convert.ToInt64((DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds);
			return result;
		}

		/// <summary>
		/// 日期转[utc+8]1970毫秒
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static long ElapsedMillisecondsSinceEpoch(DateTime time)
		{
			// Same result as ToEpochMillisecondsUtc8, with the input read as UTC+8 wall time.
			TimeSpan ts = new TimeSpan(time.Ticks - new DateTime(1970, 1, 1, 8, 0, 0).Ticks);
			return (long)ts.TotalMilliseconds;
		}

		/// <summary>
		/// 日期转10位[utc+8]1970秒
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static long ToEpochSecondsUtc8(DateTime time)
		{
			TimeSpan ts = new TimeSpan(time.Ticks - new DateTime(1970, 1, 1, 8, 0, 0).Ticks);
			// The cast truncates toward zero, so 1970-01-01 08:00:01.9 gives 1.
			return (long)ts.TotalSeconds;
		}

		/// <summary>
		/// 获取日期相差天数
		/// </summary>
		/// <param name="dt1"></param>
		/// <param name="dt2"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int DaysBetween(System.DateTime dt1, System.DateTime dt2)
		{
			// Positive when dt1 is later; partial days are truncated toward zero, so a 36-hour gap
			// gives 1.
			return (int)(dt1 - dt2).TotalDays;
		}

		/// <summary>
		/// 获取日期相差小时数
		/// </summary>
		/// <param name="dt1"></param>
		/// <param name="dt2"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int HoursBetween(System.DateTime dt1, System.DateTime dt2)
		{
			// Truncated toward zero, so 90 minutes gives 1.
			return (int)(dt1 - dt2).TotalHours;
		}

		/// <summary>
		/// 获取日期相差分钟数
		/// </summary>
		/// <param name="dt1"></param>
		/// <param name="dt2"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int MinutesBetween(System.DateTime dt1, System.DateTime dt2)
		{
			// Truncated toward zero, so 90 seconds gives 1.
			return (int)(dt1 - dt2).TotalMinutes;
		}

		/// <summary>
		/// 获取日期相差秒数
		/// </summary>
		/// <param name="dt1"></param>
		/// <param name="dt2"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int SecondsBetween(System.DateTime dt1, System.DateTime dt2)
		{
			// An int holds about 68 years of seconds; larger gaps do not fit the result.
			return (int)(dt1 - dt2).TotalSeconds;
		}

		/// <summary>
		/// 减一
		/// </summary>
		/// <param name="value"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DecrementInt32(ref int value)
		{
			// Atomic on the referenced variable, so concurrent callers never lose an update;
			// int.MinValue wraps to int.MaxValue.
			System.Threading.Interlocked.Decrement(ref value);
		}

		/// <summary>
		/// 减一
		/// </summary>
		/// <param name="value"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DecrementInt64(ref long value)
		{
			// The 64-bit form of the atomic decrement.
			System.Threading.Interlocked.Decrement(ref value);
		}

		/// <summary>
		/// 加一
		/// </summary>
		/// <param name="value"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void IncrementInt32(ref int value)
		{
			// Atomic increment; int.MaxValue wraps to int.MinValue.
			System.Threading.Interlocked.Increment(ref value);
		}

		/// <summary>
		/// 加一
		/// </summary>
		/// <param name="value"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void IncrementInt64(ref long value)
		{
			// The 64-bit form of the atomic increment.
			System.Threading.Interlocked.Increment(ref value);
		}

		/// <summary>
		/// 取得文件的MD5码
		/// </summary>
		/// <param name="fileName">指定文件的完整路径和名称,如:c:\movie\bigbug.rmvb</param>
		/// <returns>指定文件的MD5码</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string GetFileMd5(string fileName)
		{
			// A missing file throws with a table message instead of returning a value.
			if (!File.Exists(fileName))
			{
				throw new Exception(StringTable.EncodedStrings.Get(5222));
			}
			string result;
			try
			{
				// FileMode.Open with no access given opens for read and write, so a read-only file
				// or one locked for writing fails.
				FileStream fileStream = new FileStream(fileName, FileMode.Open);
				System.Security.Cryptography.MD5CryptoServiceProvider md5Provider = new System.Security.Cryptography.MD5CryptoServiceProvider();
				byte[] hash = md5Provider.ComputeHash(fileStream);
				fileStream.Close();
				StringBuilder stringBuilder = new StringBuilder();
				for (int i = 0; i < hash.Length; i++)
				{
					// Each of the 16 MD5 bytes is formatted with a table format and appended in
					// order.
					stringBuilder.Append(hash[i].ToString(StringTable.EncodedStrings.Get(5320)));
				}
				result = stringBuilder.ToString();
				return result;
			}

			catch (Exception ex)
			{
				// Failures are thrown again as a new exception carrying only the original message.
				throw new Exception(StringTable.EncodedStrings.Get(5328) + ex.Message);
			}
		}

		/// <summary>
		/// 字符串加密成BASE64
		/// </summary>
		/// <param name="text"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string EncodeBase64Utf8(string text)
		{
			try
			{
				string result;
				// Null or empty input gives an empty string; otherwise the UTF-8 bytes are Base64
				// encoded.
				if (text == null || text == "")
				{
					result = "";
					return result;
				}
				byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
				result = System.Convert.ToBase64String(bytes);
				return result;
			}

			catch (Exception e)
			{
				MyLog.Log(StringTable.EncodedStrings.Get(5394), e);
				string result = "";
				return result;
			}
		}

		/// <summary>
		/// 将BASE64解密成字符串
		/// </summary>
		/// <param name="text"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string DecodeBase64Utf8(string text)
		{
			try
			{
				string result;
				if (text == null || text == "")
				{
					result = "";
					return result;
				}
				// Input that is not valid Base64 throws here; the catch logs it and returns an
				// empty string.
				byte[] bytes = System.Convert.FromBase64String(text);
				result = System.Text.Encoding.UTF8.GetString(bytes);
				return result;
			}

			catch (Exception e)
			{
				MyLog.Log(StringTable.EncodedStrings.Get(5426), e);
				string result = "";
				return result;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static AppHelpers()
		{
			// Sets the usage total, the GUID lock and the always-match tokens before any other
			// member can read them.
			AppHelpers.TotalBytes = 100000000;
			AppHelpers.guidLock = StringTable.EncodedStrings.Get(5458);
			AppHelpers.alwaysMatchTokens = new List<string>
			{
				StringTable.EncodedStrings.Get(5508),
				StringTable.EncodedStrings.Get(5546),
				StringTable.EncodedStrings.Get(5580),
				StringTable.EncodedStrings.Get(5608),
				StringTable.EncodedStrings.Get(5632)
			};
		}
	}
}
