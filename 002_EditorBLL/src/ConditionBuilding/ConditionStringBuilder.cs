/*
 * Turns a condition template into URL query text. First, each item's ParameterValue is filled from
 * the supplied ParameterValue: the group name, parent name or dictionary word, either raw or
 * passed through PinYinConverter. Then the items are written out as name=value pairs.
 * BuildConditions picks one of two writers by the template's URL edit option: AppendConditions
 * adds the pairs after whatever the builder already holds, starting with '?' or '&', and skips
 * SysAllotID items; RebuildConditions clears the builder and writes every item with no leading
 * separator. Both writers change the template's items in place, so the filled values stay on them
 * after the call, and both log and swallow any exception.
 */
#region

using System;
using System.Text;
using System.Web;
using Bootstrap2;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Pro.Common.Tools;

#endregion

namespace ConditionBuilding
{
    /// <summary>
    /// Holds no state of its own; every member is static, and only the caller's template and
    /// builder are touched.
    /// </summary>
    internal class ConditionStringBuilder
    {
        /// <summary>
        ///     条件模板填值
        /// </summary>
        public static void BuildConditions(MConditionTemplate template, ParameterValue value, StringBuilder builder)
        {
            // Both writers catch their own exceptions, so this catch only sees failures in reading
            // template.URLModel.URLOpt, such as a null template or URL model.
            try
            {
                // Only the Append and URL modes produce output; any other URLOpt leaves
                // the builder untouched.
                if (template.URLModel.URLOpt == EURLEditOpt.Append)
                {
                    // Append mode clears the builder first, so whatever URL text it held is
                    // replaced by the bare query text, with no leading '?'.
                    RebuildConditions(template, value, builder);
                }
                // This is not an else-if, but one URLOpt value cannot match both checks, so at
                // most one writer runs per call.
                if (template.URLModel.URLOpt == EURLEditOpt.URL)
                {
                    // URL (replace) mode keeps the existing builder text and appends the query after
                    // it.
                    AppendConditions(template, value, builder);
                }
            }
            catch (Exception ex)
            {
                // The error is logged and swallowed; the caller gets no signal, and the builder
                // keeps whatever the writer left in it.
                ServiceLocator.GetLogParent()
                    .Print.Error("【BLL-object:object-ParaCConditionTemplateERA03()】处理异常！", ex);
            }
        }


        /// <summary>
        ///     无响应条件
        /// </summary>
        public static void AppendConditions(MConditionTemplate template, ParameterValue value, StringBuilder builder)
        {
            try
            {
                // Read once; when true, the names and values of ordinary items are URL-encoded as
                // UTF-8, while DynamicRandom items are never encoded.
                bool transCode = template.IsTransCode;

                // This first pass writes into the template's own items. An item keeps the value it
                // already had when its spell type is not FullSpell, InitialLetters or
                // OriginalValue, or when its column name is none of the three below, for example a
                // stored DynamicRandom value.
                foreach (MConditionItem item in template.Conditionitems)
                {
                    switch (item.ParameterType.SpellType)
                    {
                        case ETrackSpellType.FullSpell:
                            // The column name picks the source: @GroupName takes value.GName,
                            // @ParentName takes value.PName and @DictionaryName takes value.Word;
                            // the match is exact and case-sensitive.
                            if (item.ParameterType.ColumnName == "@GroupName")
                            {
                                item.ParameterValue = PinYinConverter.Get(value.GName);
                            }
                            else if (item.ParameterType.ColumnName == "@ParentName")
                            {
                                item.ParameterValue = PinYinConverter.Get(value.PName);
                            }
                            else if (item.ParameterType.ColumnName == "@DictionaryName")
                            {
                                item.ParameterValue = PinYinConverter.Get(value.Word);
                            }
                            break;
                        // InitialLetters runs PinYinConverter.GetFirst on the same three sources.
                        case ETrackSpellType.InitialLetters:
                            if (item.ParameterType.ColumnName == "@GroupName")
                            {
                                item.ParameterValue = PinYinConverter.GetFirst(value.GName);
                            }
                            else if (item.ParameterType.ColumnName == "@ParentName")
                            {
                                item.ParameterValue = PinYinConverter.GetFirst(value.PName);
                            }
                            else if (item.ParameterType.ColumnName == "@DictionaryName")
                            {
                                item.ParameterValue = PinYinConverter.GetFirst(value.Word);
                            }
                            break;
                        // OriginalValue copies the source text unchanged; any encoding happens
                        // only when the pair is written.
                        case ETrackSpellType.OriginalValue:
                            if (item.ParameterType.ColumnName == "@GroupName")
                            {
                                item.ParameterValue = value.GName;
                            }
                            else if (item.ParameterType.ColumnName == "@ParentName")
                            {
                                item.ParameterValue = value.PName;
                            }
                            else if (item.ParameterType.ColumnName == "@DictionaryName")
                            {
                                item.ParameterValue = value.Word;
                            }
                            break;
                    }
                }

                #region 生成URL参数内容

                if (!builder.ToString().Contains("?"))
                {
                    builder.Append("?");
                }
                else
                {
                    builder.Append("&");
                }

                // index counts only written items, so '&' goes before every written item after the
                // first and skipped SysAllotID items leave no empty separators.
                int index = 0;
                foreach (MConditionItem p in template.Conditionitems)
                {
                    // This writer leaves SysAllotID items out of the query, whereas
                    // RebuildConditions writes them. If the list is empty or every item is
                    // skipped, the builder ends with the bare '?' or '&' added above.
                    if (p.ParameterType.SpellType != ETrackSpellType.SysAllotID)
                    {
                        if (index != 0)
                        {
                            builder.Append("&");
                        }
                        index++;
                        // DynamicRandom items are written as name:value[] instead of name=value
                        // and are never encoded; for example, name r with value 5 gives r:5[].
                        if (p.ParameterType.SpellType == ETrackSpellType.DynamicRandom)
                        {
                            builder.Append(p.ParameterName);
                            builder.Append(":");
                            builder.Append(p.ParameterValue);
                            builder.Append("[]");
                        }
                        else
                        {
                            // HttpUtility.UrlEncode with UTF-8 turns a space into '+' and each
                            // non-ASCII character into its UTF-8 bytes as %XX escapes, so a
                            // Chinese name becomes several escapes per character.
                            if (transCode)
                            {
                                //防止需转码代码，输出築造成URL中出现中文
                                string tencoding = p.ParameterName;
                                tencoding = HttpUtility.UrlEncode(tencoding, Encoding.GetEncoding("UTF-8"));
                                builder.Append(tencoding);
                            }
                            else
                            {
                                builder.Append(p.ParameterName);
                            }

                            builder.Append("=");

                            if (transCode)
                            {
                                //防止需转码代码，输出築造成URL中出现中文
                                string tencoding = p.ParameterValue;
                                tencoding = HttpUtility.UrlEncode(tencoding, Encoding.GetEncoding("UTF-8"));
                                builder.Append(tencoding);
                            }
                            else
                            {
                                builder.Append(p.ParameterValue);
                            }
                        }
                    }
                }

                #endregion
            }
            catch (Exception ex)
            {
                // The error is logged and swallowed; the builder may already hold the separator
                // and any pairs written before the failure.
                ServiceLocator.GetLogParent()
                    .Print.Error("【BLL--object:object-ParaCConditionTemplateERA03()】处理异常！", ex);
            }
        }


        /// <summary>
        ///     有响应条件
        /// </summary>
        public static void RebuildConditions(MConditionTemplate template, ParameterValue value, StringBuilder builder)
        {
            try
            {
                // This is the same encoding switch as in AppendConditions.
                bool transCode = template.IsTransCode;
                // Clearing first means the result holds only the query pairs, with no URL and no
                // '?' in front; the caller's earlier builder text is lost.
                builder.Clear();

                // This fill is the same as the one in AppendConditions but written out a second
                // time, so a change to the source mapping affects only one mode unless it is made
                // in both.
                foreach (MConditionItem item in template.Conditionitems)
                {
                    switch (item.ParameterType.SpellType)
                    {
                        case ETrackSpellType.FullSpell:
                            if (item.ParameterType.ColumnName == "@GroupName")
                            {
                                item.ParameterValue = PinYinConverter.Get(value.GName);
                            }
                            else if (item.ParameterType.ColumnName == "@ParentName")
                            {
                                item.ParameterValue = PinYinConverter.Get(value.PName);
                            }
                            else if (item.ParameterType.ColumnName == "@DictionaryName")
                            {
                                item.ParameterValue = PinYinConverter.Get(value.Word);
                            }
                            break;
                        case ETrackSpellType.InitialLetters:
                            if (item.ParameterType.ColumnName == "@GroupName")
                            {
                                item.ParameterValue = PinYinConverter.GetFirst(value.GName);
                            }
                            else if (item.ParameterType.ColumnName == "@ParentName")
                            {
                                item.ParameterValue = PinYinConverter.GetFirst(value.PName);
                            }
                            else if (item.ParameterType.ColumnName == "@DictionaryName")
                            {
                                item.ParameterValue = PinYinConverter.GetFirst(value.Word);
                            }
                            break;
                        case ETrackSpellType.OriginalValue:
                            if (item.ParameterType.ColumnName == "@GroupName")
                            {
                                item.ParameterValue = value.GName;
                            }
                            else if (item.ParameterType.ColumnName == "@ParentName")
                            {
                                item.ParameterValue = value.PName;
                            }
                            else if (item.ParameterType.ColumnName == "@DictionaryName")
                            {
                                item.ParameterValue = value.Word;
                            }
                            break;
                    }
                }

                #region 生成URL参数内容

                // Unlike AppendConditions, there is no SysAllotID filter: every item is written,
                // so index follows the item position and '&' precedes every item but the first.
                int index = 0;
                foreach (MConditionItem p in template.Conditionitems)
                {
                    if (index != 0)
                    {
                        builder.Append("&");
                    }
                    index++;
                    if (p.ParameterType.SpellType == ETrackSpellType.DynamicRandom)
                    {
                        builder.Append(p.ParameterName);
                        builder.Append(":");
                        builder.Append(p.ParameterValue);
                        builder.Append("[]");
                    }
                    else
                    {
                        if (transCode)
                        {
                            //防止需转码代码，输出築造成URL中出现中文
                            string tencoding = p.ParameterName;
                            tencoding = HttpUtility.UrlEncode(tencoding, Encoding.GetEncoding("UTF-8"));
                            builder.Append(tencoding);
                        }
                        else
                        {
                            builder.Append(p.ParameterName);
                        }

                        // Example: items g (OriginalValue, @GroupName, GName "a") and s
                        // (SysAllotID, stored value 7), transCode false; the builder ends as
                        // "g=a&s=7", whatever it held before.
                        builder.Append("=");

                        if (transCode)
                        {
                            //防止需转码代码，输出築造成URL中出现中文
                            string tencoding = p.ParameterValue;
                            tencoding = HttpUtility.UrlEncode(tencoding, Encoding.GetEncoding("UTF-8"));
                            builder.Append(tencoding);
                        }
                        else
                        {
                            builder.Append(p.ParameterValue);
                        }
                    }
                }

                #endregion
            }
            catch (Exception ex)
            {
                // On failure the builder is left cleared or partly written, and the error goes
                // only to the log.
                ServiceLocator.GetLogParent()
                    .Print.Error("【BLL--object:object-ParaCConditionTemplateRFZw()】处理异常！", ex);
            }
        }
    }
}
