/*
 * Splits lines of batch-import text into fields and turns field text into bids, pause states,
 * match types and links. Each converter caches its result for each distinct input string in its
 * own concurrent dictionary. Repeated values in a large import are therefore converted once, and
 * the caches live as long as the helper instance.
 */
using Editor.Domain.CommEnum;
using Pro.Common;
using System;
using System.Collections.Concurrent;

namespace Editor.BLL.ImportExport.Batch
{
    public class BatchWorkHelper
    {
        ConcurrentDictionary<string, EPause> _pauseMap = new ConcurrentDictionary<string, EPause>();
        ConcurrentDictionary<string, EMatchType> _matchMap = new ConcurrentDictionary<string, EMatchType>();
        ConcurrentDictionary<string, Double> _bidMap = new ConcurrentDictionary<string, Double>();
        ConcurrentDictionary<string, Double> _bidMaxMap = new ConcurrentDictionary<string, Double>();

        public string[] GetBatchLine(string aText)
        {
            // Only trailing CR and LF are removed, so a trailing separator still yields an empty
            // last field. For example, "a\tb\t\r\n" gives ["a", "b", ""].
            aText = aText.TrimEnd('\r', '\n');
            // A single tab anywhere makes the whole line tab-separated, and commas inside fields
            // are then kept. For example, "a,b\tc" gives ["a,b", "c"].
            if (aText.IndexOf('\t') != -1)
            {
                return aText.Split('\t');
            }
            else
            {
                return aText.Split(',', (char)0xFF0C);
            }
        }

        /// <summary>
        /// A converted value of 0 is replaced by 0.3 before caching, so "0" yields 0.3 while "1.5"
        /// yields 1.5. This method uses its own cache, separate from ToCachedDouble, because the
        /// same text maps to different results in the two methods.
        /// </summary>
        internal Double ToCachedDoubleOrDefault(string c)
        {
            Double d = 0.3;
            if (_bidMaxMap.ContainsKey(c))
            {
                d = _bidMaxMap[c];
            }
            else
            {
                d = MyConvert.ToDouble(c);
                if (d == 0)
                {
                    d = 0.3;
                }
                _bidMaxMap[c] = d;
            }
            return d;
        }
        /// <summary>
        /// Unlike ToCachedDoubleOrDefault, a value of 0 is kept and cached as 0.
        /// </summary>
        internal Double ToCachedDouble(string c)
        {
            Double d = 0;
            if (_bidMap.ContainsKey(c))
            {
                d = _bidMap[c];
            }
            else
            {
                d = MyConvert.ToDouble(c);
                _bidMap[c] = d;
            }
            return d;
        }

        /// <summary>
        /// Any text containing 暂停 gives pause. Everything else, including an empty string, gives
        /// enable.
        /// </summary>
        internal EPause GetPauseState(string c)
        {
            EPause d = EPause.enable;
            if (_pauseMap.ContainsKey(c))
            {
                d = _pauseMap[c];
            }
            else
            {
                if (c.Contains("暂停"))
                {
                    d = EPause.pause;
                }
                else
                {
                    d = EPause.enable;
                }
                _pauseMap[c] = d;
            }
            return d;
        }

        /// <summary>
        /// Keywords are checked in the order 精确, 短语, 智能, 广泛, so text with several of them takes the
        /// first match. Text with none falls back to exact, and that fallback is cached as well.
        /// </summary>
        internal EMatchType GetMatchType(string c)
        {
            EMatchType d = EMatchType.exact;
            if (_matchMap.ContainsKey(c))
            {
                d = _matchMap[c];
            }
            else
            {
                if (c.Contains("精确"))
                {
                    d = EMatchType.exact;
                }
                else if (c.Contains("短语"))
                {
                    d = EMatchType.phrase;
                }
                else if (c.Contains("智能"))
                {
                    d = EMatchType.phrase_intelligence;
                }
                else if (c.Contains("广泛"))
                {
                    d = EMatchType.broad;
                }
                _matchMap[c] = d;
            }
            return d;
        }

        /// <summary>
        /// Null or empty becomes "". Any other value gets a leading / unless it already starts with
        /// / or \, so "page.html" becomes "/page.html" while "\page.html" stays unchanged.
        /// </summary>
        internal string NormalizeLink(string c)
        {
            if (String.IsNullOrEmpty(c))
            {
                return "";
            }
            else
            {
                return CheckLogin(c);
            }
        }

        private string CheckLogin(string c)
        {
            if (!String.IsNullOrEmpty(c))
            {
                if (!c.StartsWith("/") && !c.StartsWith("\\"))
                {
                    c = "/" + c;
                    return c;
                }
                else
                {
                    return c;
                }
            }
            else
            {
                return c;
            }
        }

    }
}
