/*
 * Turns an editor record with four groups into a list of API short-guide objects. Each group has a
 * title and four text/url link pairs. While it converts, the method also adds a before/after entry
 * to the record's Modfs list for every field whose current value differs from its Bak copy. Groups
 * one and two are added whenever conversion succeeds. Groups three and four are added together,
 * and only when at least one of their sixteen link fields is non-empty. Each group's link list
 * loses its trailing empty pairs. On any exception the method logs it and returns null, but Modfs
 * keeps whatever entries were already added.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Editor.Domain.EditorDB;

using Pro.QH360API.Model.Request.FengWuRequest;

namespace Editor.BLL.EditorDB
{
    public partial class BShortGuides
    {
        /// <summary>
        /// The result is built in place and aValue is changed as a side effect, because change
        /// entries are added to aValue.Modfs. A null aValue or a null Modfs throws inside the try,
        /// so the caller gets null instead of an exception.
        /// </summary>
        public static List<ShortGuidesType> ConvertToAPIModel(MShortGuides aValue)
        {
            // The try covers both the conversion and the change logging, so a failure partway
            // through leaves Modfs partly filled.
            try
            {
                // The output carries no group number. A group's position in this list (first,
                // second, then optionally third and fourth) is the only thing that identifies it.
                var shortGuides = new List<ShortGuidesType>();

                //第一个短语
                var shortGuide = new ShortGuidesType
                {
                    title = aValue.Title1,
                    links = new List<LinksType>
                    {
                        new LinksType
                        {
                            // All four pairs are created even when their fields are empty. The
                            // loop below removes the empty ones at the end, so list length
                            // reflects the last filled slot.
                            text = aValue.Text11,
                            url = aValue.Url11,
                        },
                        new LinksType
                        {
                            text = aValue.Text12,
                            url = aValue.Url12,
                        },
                        new LinksType
                        {
                            text = aValue.Text13,
                            url = aValue.Url13,
                        },
                        new LinksType
                        {
                            text = aValue.Text14,
                            url = aValue.Url14,
                        },
                    },
                };

                // Walks backwards and stops at the first non-empty pair, so only trailing empties
                // are removed. Empty pairs between filled ones stay. Example: (a,u),
                // (empty,empty), (b,empty), (empty,empty). At i=3 the pair is removed; at i=2 the
                // text "b" stops the loop, leaving three entries with an empty pair in the middle.
                // If all four pairs are empty, links ends up an empty list, not null.
                for (var i = shortGuide.links.Count - 1; i >= 0; i--)
                {
                    // A pair counts as filled when either its text or its url is non-empty. Null
                    // and "" are treated alike here.
                    if (!string.IsNullOrEmpty(shortGuide.links[i].text) || !string.IsNullOrEmpty(shortGuide.links[i].url))
                    {
                        break;
                    }
                    // Iterating from the end keeps the remaining indices valid after each
                    // RemoveAt.
                    shortGuide.links.RemoveAt(i);
                }

                // String != compares contents, not references. A field that moved between null and
                // "" still produces an entry here, even though the trimming above treats both
                // values as empty.
                if (aValue.Title1 != aValue.Title1Bak)
                {
                    // The column key is the current method's name, ConvertToAPIModel, plus "_"
                    // plus the JW_ShortGuides column name. Renaming this method changes every recorded
                    // key.
                    aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Title1Bak, ColumnAfter = aValue.Title1, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Title1 });
                }
                // Entries are added in field order: the title first, then text and url for each
                // pair in slot order. Anything reading Modfs sees them in that sequence.
                if (aValue.Text11 != aValue.Text11Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Text11Bak, ColumnAfter = aValue.Text11, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Text11 });
                }
                if (aValue.Url11 != aValue.Url11Bak)
                {
                    // Urls are compared on their own, so editing only the link target of a pair
                    // still records a change.
                    aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Url11Bak, ColumnAfter = aValue.Url11, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Url11 });
                }
                if (aValue.Text12 != aValue.Text12Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Text12Bak, ColumnAfter = aValue.Text12, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Text12 });
                }
                if (aValue.Url12 != aValue.Url12Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Url12Bak, ColumnAfter = aValue.Url12, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Url12 });
                }
                if (aValue.Text13 != aValue.Text13Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Text13Bak, ColumnAfter = aValue.Text13, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Text13 });
                }
                if (aValue.Url13 != aValue.Url13Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Url13Bak, ColumnAfter = aValue.Url13, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Url13 });
                }
                if (aValue.Text14 != aValue.Text14Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Text14Bak, ColumnAfter = aValue.Text14, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Text14 });
                }
                if (aValue.Url14 != aValue.Url14Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Url14Bak, ColumnAfter = aValue.Url14, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Url14 });
                }
                // Group one is added whatever its contents, so a group with no title and no links
                // still appears as the first element.
                shortGuides.Add(shortGuide);


                //第二个短语
                var shortGuide2 = new ShortGuidesType
                {
                    title = aValue.Title2,
                    links = new List<LinksType>
                    {
                        new LinksType
                        {
                            // Group two maps the *2x fields into the same shape as group one.
                            text = aValue.Text21,
                            url = aValue.Url21,
                        },
                        new LinksType
                        {
                            text = aValue.Text22,
                            url = aValue.Url22,
                        },
                        new LinksType
                        {
                            text = aValue.Text23,
                            url = aValue.Url23,
                        },
                        new LinksType
                        {
                            text = aValue.Text24,
                            url = aValue.Url24,
                        },
                    },
                };

                // Same trailing-empty trimming as group one, applied to group two's links.
                for (var i = shortGuide2.links.Count - 1; i >= 0; i--)
                {
                    if (!string.IsNullOrEmpty(shortGuide2.links[i].text) || !string.IsNullOrEmpty(shortGuide2.links[i].url))
                    {
                        break;
                    }
                    shortGuide2.links.RemoveAt(i);
                }

                // Change logging for group two follows the same comparison and key format, using
                // the group-two column names.
                if (aValue.Title2 != aValue.Title2Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Title2Bak, ColumnAfter = aValue.Title2, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Title2 });
                }
                if (aValue.Text21 != aValue.Text21Bak)
                {
                    // Each changed field adds its own entry, so one edit to both text and url of a
                    // pair yields two entries.
                    aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Text21Bak, ColumnAfter = aValue.Text21, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Text21 });
                }
                if (aValue.Url21 != aValue.Url21Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Url21Bak, ColumnAfter = aValue.Url21, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Url21 });
                }
                if (aValue.Text22 != aValue.Text22Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Text22Bak, ColumnAfter = aValue.Text22, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Text22 });
                }
                if (aValue.Url22 != aValue.Url22Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Url22Bak, ColumnAfter = aValue.Url22, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Url22 });
                }
                if (aValue.Text23 != aValue.Text23Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Text23Bak, ColumnAfter = aValue.Text23, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Text23 });
                }
                if (aValue.Url23 != aValue.Url23Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Url23Bak, ColumnAfter = aValue.Url23, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Url23 });
                }
                if (aValue.Text24 != aValue.Text24Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Text24Bak, ColumnAfter = aValue.Text24, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Text24 });
                }
                if (aValue.Url24 != aValue.Url24Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Url24Bak, ColumnAfter = aValue.Url24, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Url24 });
                }
                // Group two is also added without any condition, so a successful call returns at
                // least two elements.
                shortGuides.Add(shortGuide2);

                //第三个短语
                if (!string.IsNullOrEmpty(aValue.Text31) || !string.IsNullOrEmpty(aValue.Text32) || !string.IsNullOrEmpty(aValue.Text33) || !string.IsNullOrEmpty(aValue.Text34) ||
                    !string.IsNullOrEmpty(aValue.Url31) || !string.IsNullOrEmpty(aValue.Url32) || !string.IsNullOrEmpty(aValue.Url33) || !string.IsNullOrEmpty(aValue.Url34) ||
                    !string.IsNullOrEmpty(aValue.Text41) || !string.IsNullOrEmpty(aValue.Text42) || !string.IsNullOrEmpty(aValue.Text43) || !string.IsNullOrEmpty(aValue.Text44) ||
                    !string.IsNullOrEmpty(aValue.Url41) || !string.IsNullOrEmpty(aValue.Url42) || !string.IsNullOrEmpty(aValue.Url43) || !string.IsNullOrEmpty(aValue.Url44))
                {
                    // Reached only when one of the 3x or 4x link fields is non-empty. Title3 and
                    // Title4 are not part of that test. A title typed with no links is therefore
                    // dropped, and its change is not recorded in Modfs. Example: only Url42 is
                    // set, so both groups are built and group three ends with an empty links list.
                    var shortGuide3 = new ShortGuidesType
                    {
                        title = aValue.Title3,
                        links = new List<LinksType>
                        {
                            new LinksType
                            {
                                text = aValue.Text31,
                                url = aValue.Url31,
                            },
                            new LinksType
                            {
                                text = aValue.Text32,
                                url = aValue.Url32,
                            },
                            new LinksType
                            {
                                text = aValue.Text33,
                                url = aValue.Url33,
                            },
                            new LinksType
                            {
                                text = aValue.Text34,
                                url = aValue.Url34,
                            },
                        },
                    };

                    // When the gate was passed only because of group-four fields, this loop
                    // removes all four of group three's pairs.
                    for (var i = shortGuide3.links.Count - 1; i >= 0; i--)
                    {
                        if (!string.IsNullOrEmpty(shortGuide3.links[i].text) || !string.IsNullOrEmpty(shortGuide3.links[i].url))
                        {
                            break;
                        }
                        shortGuide3.links.RemoveAt(i);
                    }
                    // Changes to any 3x or 4x field are detected only inside this branch. If all
                    // their link fields are empty, their edits never reach Modfs, even when the
                    // Bak values differ.
                    if (aValue.Title3 != aValue.Title3Bak)
                    {
                        aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Title3Bak, ColumnAfter = aValue.Title3, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Title3 });
                    }
                    if (aValue.Text31 != aValue.Text31Bak)
                    {
                        aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Text31Bak, ColumnAfter = aValue.Text31, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Text31 });
                    }
                    if (aValue.Url31 != aValue.Url31Bak)
                    {
                        aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Url31Bak, ColumnAfter = aValue.Url31, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Url31 });
                    }
                    if (aValue.Text32 != aValue.Text32Bak)
                    {
                        aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Text32Bak, ColumnAfter = aValue.Text32, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Text32 });
                    }
                    if (aValue.Url32 != aValue.Url32Bak)
                    {
                        aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Url32Bak, ColumnAfter = aValue.Url32, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Url32 });
                    }
                    if (aValue.Text33 != aValue.Text33Bak)
                    {
                        aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Text33Bak, ColumnAfter = aValue.Text33, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Text33 });
                    }
                    if (aValue.Url33 != aValue.Url33Bak)
                    {
                        aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Url33Bak, ColumnAfter = aValue.Url33, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Url33 });
                    }
                    if (aValue.Text34 != aValue.Text34Bak)
                    {
                        aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Text34Bak, ColumnAfter = aValue.Text34, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Text34 });
                    }
                    if (aValue.Url34 != aValue.Url34Bak)
                    {
                        aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Url34Bak, ColumnAfter = aValue.Url34, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Url34 });
                    }
                    // Group three is added before group four is built, which keeps the output
                    // order fixed.
                    shortGuides.Add(shortGuide3);

                    //第四个短语
                    var shortGuide4 = new ShortGuidesType
                    {
                        title = aValue.Title4,
                        links = new List<LinksType>
                        {
                            new LinksType
                            {
                                // Group four is built whenever group three is, even if all of its
                                // own fields are empty.
                                text = aValue.Text41,
                                url = aValue.Url41,
                            },
                            new LinksType
                            {
                                text = aValue.Text42,
                                url = aValue.Url42,
                            },
                            new LinksType
                            {
                                text = aValue.Text43,
                                url = aValue.Url43,
                            },
                            new LinksType
                            {
                                text = aValue.Text44,
                                url = aValue.Url44,
                            },
                        },
                    };

                    // Trims group four's trailing empty pairs the same way as the other groups.
                    for (var i = shortGuide4.links.Count - 1; i >= 0; i--)
                    {
                        if (!string.IsNullOrEmpty(shortGuide4.links[i].text) || !string.IsNullOrEmpty(shortGuide4.links[i].url))
                        {
                            break;
                        }
                        shortGuide4.links.RemoveAt(i);
                    }

                    // Same Bak comparison and key format as the other groups, with the group
                    // number carried only in the JW_ShortGuides column name.
                    if (aValue.Title4 != aValue.Title4Bak)
                    {
                        aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Title4Bak, ColumnAfter = aValue.Title4, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Title4 });
                    }
                    if (aValue.Text41 != aValue.Text41Bak)
                    {
                        aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Text41Bak, ColumnAfter = aValue.Text41, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Text41 });
                    }
                    if (aValue.Url41 != aValue.Url41Bak)
                    {
                        aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Url41Bak, ColumnAfter = aValue.Url41, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Url41 });
                    }
                    if (aValue.Text42 != aValue.Text42Bak)
                    {
                        aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Text42Bak, ColumnAfter = aValue.Text42, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Text42 });
                    }
                    if (aValue.Url42 != aValue.Url42Bak)
                    {
                        aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Url42Bak, ColumnAfter = aValue.Url42, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Url42 });
                    }
                    if (aValue.Text43 != aValue.Text43Bak)
                    {
                        aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Text43Bak, ColumnAfter = aValue.Text43, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Text43 });
                    }
                    if (aValue.Url43 != aValue.Url43Bak)
                    {
                        aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Url43Bak, ColumnAfter = aValue.Url43, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Url43 });
                    }
                    if (aValue.Text44 != aValue.Text44Bak)
                    {
                        aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Text44Bak, ColumnAfter = aValue.Text44, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Text44 });
                    }
                    if (aValue.Url44 != aValue.Url44Bak)
                    {
                        aValue.Modfs.Add(new Domain.Common.ModfColumn { ColumnBefore = aValue.Url44Bak, ColumnAfter = aValue.Url44, Column = MethodInfo.GetCurrentMethod().Name + @"_" + JW_ShortGuides.Url44 });
                    }

                    // Because groups three and four are added together, a successful call returns
                    // either two or four elements, never three.
                    shortGuides.Add(shortGuide4);
                }

                // The returned list shares its string values with aValue's fields; only the list
                // and wrapper objects are new.
                return shortGuides;
            }
            catch (Exception e)
            {
                // The exception is passed to the logger obtained from the service locator, and the
                // error is not rethrown.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("模型转换出现异常!", e);
            }
            // This null is returned only from the catch path, so a null result always means the
            // conversion threw and was logged.
            return null;
        }

    }
}
