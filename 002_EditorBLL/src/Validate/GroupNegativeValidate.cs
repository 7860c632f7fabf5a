/*
 * Validates a group's negative keywords and exact negative keywords, given as lists of word ids.
 * The string overload deserializes both JSON arrays and passes them to the list overload. The list
 * overload caps each list's size, resolves each id through NegativeWordFactory, and rejects
 * missing or over-long words. It returns the code of the first failed check.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Bootstrap2;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.Common;
using Editor.BLL.Factory;

namespace Editor.BLL.Validate
{
    public class GroupNegativeValidate
    {
        public static ValidResult Validate(DBKey aKey, string aNegative, string aExactNegative)
        {
            try
            {
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return ErrorManager.GetValidationResult();
                }
                // Each argument is expected to be a JSON array of long ids.
                List<long> negative = JsonHelper.Deserialize<List<long>>(aNegative);
                List<long> exactNegative = JsonHelper.Deserialize<List<long>>(aExactNegative);
                // The list overload checks IgnoreValidate again, so the flag is honoured whichever
                // overload a caller uses.
                return Validate(aKey, negative, exactNegative);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
            // Reached only when deserialization or validation throws; the exception is logged
            // first.
            return ErrorManager.GetValidationResult();
        }

        public static ValidResult Validate(DBKey aKey, List<long> aNegative, List<long> aExactNegative)
        {
            try
            {
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return ErrorManager.GetValidationResult();
                }
                List<long> negative = aNegative;
                List<long> exactNegative = aExactNegative;
                // A null list skips its checks entirely, while an empty list passes them.
                if (negative != null)
                {
                    // Up to 200 negative ids are allowed; 201 gives 40405.
                    if (negative.Count > 200)
                    {
                        return ErrorManager.GetValidationResult(40405);
                    }
                    foreach (var item in negative)
                    {
                        // Each id is resolved to its word for this key. An id with no word gives
                        // 1021, and a word over 40 bytes in Encoding.Default gives 1025. The first
                        // failing id ends the check.
                        string value = NegativeWordFactory.GetNegativeWord(aKey, item);
                        if (string.IsNullOrEmpty(value))
                        {
                            return ErrorManager.GetValidationResult(1021);
                        }
                        if (Encoding.Default.GetByteCount(value) > 40)
                        {
                            return ErrorManager.GetValidationResult(1025);
                        }
                    }
                }
                if (exactNegative != null)
                {
                    // Exact negatives follow the same rules with a limit of 400 ids and their own
                    // codes: 40406, 1022 and 1026.
                    if (exactNegative.Count > 400)
                    {
                        return ErrorManager.GetValidationResult(40406);
                    }
                    foreach (var item in exactNegative)
                    {
                        string value = NegativeWordFactory.GetNegativeWord(aKey, item);
                        if (string.IsNullOrEmpty(value))
                        {
                            return ErrorManager.GetValidationResult(1022);
                        }
                        if (Encoding.Default.GetByteCount(value) > 40)
                        {
                            return ErrorManager.GetValidationResult(1026);
                        }
                    }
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
