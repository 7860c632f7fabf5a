/*
 * Checks a promotion plan's negative-word lists, given either as JSON arrays of word IDs or as
 * lists of IDs. Each ID is resolved to its word text through NegativeWordFactory for the account
 * key. The negative list allows at most 200 entries and the exact list at most 400, and each word
 * must have non-empty text of at most 40 bytes under Encoding.Default. The first failing check
 * returns its error code, and a null list is not checked at all.
 */
using Editor.Domain.Config;
using Editor.Domain.Error;
using Pro.Common;
using System;
using System.Collections.Generic;
using System.Text;
using Editor.BLL.Factory;
using Editor.Domain.Common;

namespace Editor.BLL.Validate
{
    /// <summary>
    /// 推广计划负面词 验证
    /// </summary>
    public class PlanNegativeValidate
    {
        /// <summary>
        /// 验证
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Domain.Error.ValidResult Validate(DBKey aKey, string aNegative, string aExactNegative)
        {
            try
            {
                // The no-argument result is the one returned when validation is switched off, and
                // it is also returned after a logged exception.
                if (EditorConfig.IgnoreValidate == 1) return ErrorManager.GetValidationResult();

                var negativeList = Domain.Common.JsonHelper.Deserialize<List<long>>(aNegative);
                var exactNegativeList = Domain.Common.JsonHelper.Deserialize<List<long>>(aExactNegative);

                // The list overload checks IgnoreValidate again and applies all the rules.
                return Validate(aKey, negativeList, exactNegativeList);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

            return ErrorManager.GetValidationResult();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Domain.Error.ValidResult Validate(DBKey aKey, List<long> aNegative, List<long> aExactNegative)
        {
            try
            {
                if (EditorConfig.IgnoreValidate == 1) return ErrorManager.GetValidationResult();

                var negativeList = aNegative;
                var exactNegativeList = aExactNegative;
                // The count limit is checked before any word lookups, so 201 IDs fail with 40405
                // without any word being resolved.
                if (negativeList != null)
                {
                    //数量
                    if(negativeList.Count > 200)
                        return ErrorManager.GetValidationResult(40405);

                    // Words are resolved one by one in list order, so the first ID with no text or
                    // with too many bytes decides the error code.
                    foreach (long value in negativeList)
                    {
                        string aWordText = NegativeWordFactory.GetNegativeWord(aKey, value);
                        if(String.IsNullOrEmpty(aWordText))
                             return ErrorManager.GetValidationResult(1021);

                        // Encoding.Default is the system code page on .NET Framework and UTF-8 on
                        // .NET Core, so the same word can have a different byte count. In a
                        // single-byte encoding, a 41-character word fails with 1025.
                        if (Encoding.Default.GetByteCount(aWordText) > 40)
                            return ErrorManager.GetValidationResult(1025);
                    }
                }

                // The exact list is checked only after the negative list passes, with its own
                // codes: 40406 for too many entries, 1022 for no text and 1026 for too many bytes.
                if (exactNegativeList != null)
                {
                    //数量
                    if (exactNegativeList.Count > 400)
                        return ErrorManager.GetValidationResult(40406);

                    foreach (long value in exactNegativeList)
                    {
                        string aWordText = NegativeWordFactory.GetNegativeWord(aKey, value);
                        if (String.IsNullOrEmpty(aWordText))
                            return ErrorManager.GetValidationResult(1022);

                        if (Encoding.Default.GetByteCount(aWordText) > 40)
                            return ErrorManager.GetValidationResult(1026);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, such as a failed word lookup, are logged and end in the no-argument
                // result below.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

            return ErrorManager.GetValidationResult();
        }
    } //jclass end
}
