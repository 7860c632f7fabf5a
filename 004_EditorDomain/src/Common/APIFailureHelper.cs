/*
 * Builds FailureItem error records and turns them back into codes and display text. The
 * Get…Failure(s) methods build either one item or a one-element list, with a fixed desc string and
 * either the given code or code 3. GetFailureCode and GetFailureMessage read items back: codes
 * come from the single item or the list's first element, and messages join ErrorManager lookups
 * with each item's own text. Every method catches any exception, logs it through
 * PrintManager.Print.Error, and returns the default it built before the try (an empty item, an
 * empty list, "" or 0), so callers never receive null from a failed build.
 */
using Pro.QH360API.Common;
using System;
using System.Collections.Generic;

namespace Editor.Domain.Common
{
    public class APIFailureHelper
    {
        public static FailureItem GetCustomFailure(int code, string aMessage = "")
        {
            // Built before the try so that a throwing initializer still returns an empty item
            // instead of null.
            FailureItem aFailureItem = new FailureItem();

            try
            {
                aFailureItem = new FailureItem() { code = code, desc = "taoqi", message = aMessage };
            }
            catch (Exception ex)
            {
                PrintManager.Print.Error(ex);
            }

            return aFailureItem;
        }

        /// <summary>
        /// Same as GetCustomFailure, except the item is wrapped in a list holding exactly one
        /// element.
        /// </summary>
        public static List<FailureItem> GetcustomFailures(int code, string aMessage = "")
        {
            List<FailureItem> aFails = new List<FailureItem>();

            try
            {
                aFails = new List<FailureItem >() { new FailureItem() { code = code, desc = "taoqi", message = aMessage } };
            }
            catch (Exception ex)
            {
                PrintManager.Print.Error(ex);
            }

            return aFails;
        }

        public static string GetFailureMessage(Pro.QH360API.Common.FailureItem aFail)
        {
            string message = "";

            try
            {
                // A null item yields "", the same result as an item with an unknown code and an
                // empty message.
                if (aFail != null)
                {
                    if (Editor.Domain.Error.ErrorManager.ExistErrorCode(aFail.code))
                    {
                        string msg = Editor.Domain.Error.ErrorManager.GetErrorMessage(aFail.code);
                        // Only "(" is added before the looked-up text, so code text "E" with
                        // message "m" yields "(E，消息：m"; the desc field is ignored here, unlike in
                        // the list overload.
                        message += "(" + msg;
                    }

                    if (!string.IsNullOrEmpty(aFail.message))
                    {
                        message += "，消息：" + aFail.message + "";
                    }
                }
            }
            catch (Exception ex)
            {
                PrintManager.Print.Error(ex);
            }

            return message;
        }

        public static long GetFailureCode(Pro.QH360API.Common.FailureItem aFail)
        {
            try
            {
                if (aFail != null)
                {
                    // Returns 0 for a null item, so callers cannot tell a null item from one whose
                    // code is 0.
                    return aFail.code;
                }
            }
            catch (Exception ex)
            {
                PrintManager.Print.Error(ex);
            }

            return 0;
        }

        public static long GetFailureCode(List<Pro.QH360API.Common.FailureItem> aFails)
        {
            try
            {
                // Only the first element counts; a null or empty list, or a null first element,
                // gives 0 even if later items carry codes.
                if (aFails != null && aFails.Count > 0 && aFails[0] != null)
                {
                    return aFails[0].code;
                }
            }
            catch (Exception ex)
            {
                PrintManager.Print.Error(ex);
            }

            return 0;
        }

        public static string GetFailureMessage(List<Pro.QH360API.Common.FailureItem> aFails)
        {
            string message = "";

            try
            {
                // Items are concatenated in order. For example, a known code "E" with message "m",
                // followed by an unknown code with an empty message and desc "d", gives
                // "(E，消息：m;，消息：d;".
                if (aFails != null && aFails.Count > 0)
                {
                    foreach (Pro.QH360API.Common.FailureItem df in aFails)
                    {
                        // Null entries are skipped entirely and add no ";" separator.
                        if (df != null)
                        {
                            if (Editor.Domain.Error.ErrorManager.ExistErrorCode(df.code))
                            {
                                string msg = Editor.Domain.Error.ErrorManager.GetErrorMessage(df.code);
                                message += "(" + msg;
                            }

                            if (!string.IsNullOrEmpty(df.message))
                            {
                                message += "，消息：" + df.message + "";
                            }
                            else if (!string.IsNullOrEmpty(df.desc))
                            {
                                message += "，消息：" + df.desc + "";
                            }

                            message += ";";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PrintManager.Print.Error(ex);
            }

            return message;
        }

        public static FailureItem GetSysFailure(string aMessage = "系统错误")
        {
            FailureItem aFailureItem = new FailureItem();

            try
            {
                // Code 3 is the fixed system-failure code shared with GetSysFailures; the default
                // message applies only when no argument is given.
                aFailureItem = new FailureItem() { code = 3, desc = "taoqi", message = aMessage };
            }
            catch (Exception ex)
            {
                PrintManager.Print.Error(ex);
            }

            return aFailureItem;
        }

        public static List<FailureItem> GetSysFailures(string aMessage = "")
        {
            List<FailureItem> aFails = new List<FailureItem>();

            try
            {
                // Unlike GetSysFailure, the default message here is empty, so the message overload
                // would fall back to desc for these items.
                aFails = new List<FailureItem >() { new FailureItem() { code = 3, desc = "taoqi", message = aMessage } };
            }
            catch (Exception ex)
            {
                PrintManager.Print.Error(ex);
            }

            return aFails;
        }
    }
}
