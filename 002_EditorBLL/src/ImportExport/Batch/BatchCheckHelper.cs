/*
 * Provides the per-value conversions and checks used while reading batch-edit text lines:
 * splitting a line into cells, fetching a cell by index, and mapping raw cell text to normalized
 * price, pause and match-type codes. Each of the three mappings memoizes its results per instance
 * in a concurrent dictionary keyed by the raw text, so repeated values across many lines are
 * converted once. The remaining helpers adjust a value in place (default note, URL scheme) or
 * build BatchEditCheckItem records describing each checked line. Failures inside the helpers are
 * logged and answered with a default rather than thrown, except in GetBatchLine.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Bootstrap2;
using Editor.Domain.Common;
using Editor.Domain.Common.Batch;
using Editor.Domain.Common.Import;
using Editor.Domain.Common.StringCache;
using Editor.Domain.CommEnum;
using Pro.Common;

namespace Editor.BLL.ImportExport.Batch
{
    public class BatchCheckHelper
    {
        private readonly StringReference sTip_NoKeywordInGroup = new StringReference();
        /// <summary>
        /// Per-instance caches from raw cell text to its converted code; nothing shown ever clears
        /// them, so they grow with the number of distinct inputs.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> PauseKeys;
        private readonly ConcurrentDictionary<string, string> MatchTypeKeys;
        private readonly ConcurrentDictionary<string, string> PriceKeys;

        public BatchCheckHelper()
        {
            PauseKeys = new ConcurrentDictionary<string, string>();
            MatchTypeKeys = new ConcurrentDictionary<string, string>();
            PriceKeys = new ConcurrentDictionary<string, string>();
        }

        /// <summary>
        /// A non-zero price is formatted with two decimals (a parsed 3.5 gives "3.50") and zero
        /// gives "0"; aDefaultValue comes back only when an exception is caught, for example a null
        /// aValue making ContainsKey throw, and in that case nothing is cached.
        /// </summary>
        public string GetPrice(string aValue, string aDefaultValue)
        {
            string strPrice = aDefaultValue;
            try
            {
                if (PriceKeys.ContainsKey(aValue))
                {
                    strPrice = PriceKeys[aValue];
                }
                else
                {
                    double p = MyConvert.ToDouble(aValue);
                    if (p != 0)
                    {
                        strPrice = p.ToString("0.00");
                    }
                    else
                    {
                        strPrice = "0";
                    }
                    PriceKeys[aValue] = strPrice;
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error("GetPrice", ex);
            }
            return strPrice;
        }

        public string GetPause(string aValue)
        {
            string result = "1";
            try
            {
                // Checking and then storing is not one atomic step, but concurrent callers compute
                // the same string for the same key, so a race only repeats work.
                if (PauseKeys.ContainsKey(aValue))
                {
                    result = PauseKeys[aValue];
                }
                else
                {
                    // Any occurrence of the character '0' counts, so "10" maps to "0"; every other
                    // value, including empty text, maps to "1".
                    if (aValue.Contains("0"))
                    {
                        result = "0";
                    }
                    else
                    {
                        result = "1";
                    }
                    PauseKeys[aValue] = result;
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error("GetPause", ex);
            }
            return result;
        }

        public string GetMatchType(string aValue)
        {
            string result = "1";
            try
            {
                if (MatchTypeKeys.ContainsKey(aValue))
                {
                    result = MatchTypeKeys[aValue];
                }
                else
                {
                    // Keywords are tested in this order and the first hit wins, so text containing
                    // both the first and second keyword gives "1"; text matching none also keeps
                    // "1", and that is cached too.
                    if (aValue.Contains("精确"))
                    {
                        result = "1";
                    }
                    else if (aValue.Contains("短语"))
                    {
                        result = "2";
                    }
                    else if (aValue.Contains("广泛"))
                    {
                        result = "3";
                    }
                    else if (aValue.Contains("智能"))
                    {
                        result = "4";
                    }
                    MatchTypeKeys[aValue] = result;
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error("GetMatchType", ex);
            }
            return result;
        }

        public string GetText(string[] aTexts, int aIndex)
        {
            try
            {
                // An index past the end gives ""; a negative index throws, which the catch logs
                // before also returning "".
                if (aTexts == null || aTexts.Length <= aIndex)
                {
                    return "";
                }
                return aTexts[aIndex];
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error("GetText", ex);
                return "";
            }
        }

        /// <summary>
        /// true为跳过,自动更新备注
        /// </summary>
        public bool UpdateIgnoreCheck(ref string aValue)
        {
            try
            {
                // Only null or empty text is replaced, with a fixed note, and true is returned;
                // any existing text is left as it is and gives false.
                if (string.IsNullOrEmpty(aValue))
                {
                    aValue = "由于影响广启用，系统自动添加。";
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error("UpdateIgnoreCheck", ex);
                return true;
            }
        }

        public void HttpCheck(ref string aUrl)
        {
            try
            {
                if (!string.IsNullOrEmpty(aUrl))
                {
                    if (!aUrl.StartsWith("http://") && !aUrl.StartsWith("https://"))
                    {
                        aUrl = "http://" + aUrl;
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error("HttpCheck", ex);
            }
        }

        public string[] GetBatchLine(string aText)
        {
            // A tab anywhere in the line makes tabs the only separator, so "a\tb,c" yields
            // ["a","b,c"]; otherwise both the ASCII comma and the full-width comma split the line.
            aText = aText.TrimEnd('\r', '\n');
            if (aText.IndexOf('\t') != -1)
            {
                return aText.Split('\t');
            }
            else
            {
                return aText.Split(',', '，');
            }
        }

        public BatchEditCheckItem GetProgressItem_RequiredError(int aLine, BatchColumnItem aColumnItem)
        {
            BatchEditCheckItem result = new BatchEditCheckItem();
            // Marked Ignore so the line is reported but skipped; the message is built from the
            // column title.
            result.DataType = EBatchDataType.Ignore;
            result.Line = aLine;
            result.Message = sTip_NoKeywordInGroup.GetReference(aColumnItem.Title + "不能为空");
            return result;
        }

        public BatchEditCheckItem GetProgressItem(int aLine, EBatchDataType aBatchDataType, long aItemIndex, long aParentPlanUuid, long aParentGroupUuid)
        {
            BatchEditCheckItem result = new BatchEditCheckItem();
            result.DataType = aBatchDataType;
            result.Line = aLine;
            result.ItemIndex = aItemIndex;
            result.PlanUuid = aParentPlanUuid;
            result.GroupUuid = aParentGroupUuid;
            return result;
        }

    }
}
