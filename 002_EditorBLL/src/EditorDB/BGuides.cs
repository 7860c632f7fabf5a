/*
 * Turns an edited guide record into three API guide blocks and records which link fields changed.
 * Each block is a title plus ten text/url link slots. ConvertToAPIModel handles the blocks in
 * order 1, 2, 3. For each block it builds the link list in slot order, cuts empty slots off the
 * end, and appends the block to the result. It then compares each of that block's twenty text and
 * url fields with its Bak counterpart and adds a ModfColumn to aValue.Modfs for every difference.
 * Titles are not compared. The input object is mutated, and any exception is logged and turned
 * into a null result.
 */
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Pro.QH360API.Model.Request.FengWuRequest;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;


namespace Editor.BLL.EditorDB
{
    public partial class BGuides
    {
        #region 转换
        /// <summary>
        /// Stops the JIT from inlining this method, so it keeps its own frame in stack traces, such
        /// as the one the catch block passes to the logger.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<GuidesType> ConvertToAPIModel(MGuides aValue)
        {
            // Everything below is guarded by this try. If aValue or aValue.Modfs is null, the
            // resulting NullReferenceException is caught, logged and turned into a null return. A
            // failure part way through leaves in Modfs whatever change entries were added before
            // it.
            try
            {
                // On success the list holds exactly three GuidesType entries, in block order 1, 2,
                // 3. A block is still added when its title is null and all its slots are empty; it
                // then has an empty, non-null links list.
                List<GuidesType> aGuides = new List<GuidesType>();
                //Block1
                GuidesType Guides1 = new GuidesType();
                // The title is copied as is, so a null or empty title stays null or empty in the
                // output.
                Guides1.title = aValue.Title1;
                // Each block gets a new list, so trimming one block's links never touches another
                // block's links.
                Guides1.links = new List<LinksType>();
                // Slots are added in fixed order from 11 to 110, where 110 is block 1's tenth
                // slot. The trim loop below depends on this order, because "trailing" means the
                // highest slot numbers.
                Guides1.links.Add(new LinksType() { text = aValue.Text11, url = aValue.Url11 });
                Guides1.links.Add(new LinksType() { text = aValue.Text12, url = aValue.Url12 });
                Guides1.links.Add(new LinksType() { text = aValue.Text13, url = aValue.Url13 });
                Guides1.links.Add(new LinksType() { text = aValue.Text14, url = aValue.Url14 });
                Guides1.links.Add(new LinksType() { text = aValue.Text15, url = aValue.Url15 });
                Guides1.links.Add(new LinksType() { text = aValue.Text16, url = aValue.Url16 });
                Guides1.links.Add(new LinksType() { text = aValue.Text17, url = aValue.Url17 });
                Guides1.links.Add(new LinksType() { text = aValue.Text18, url = aValue.Url18 });
                Guides1.links.Add(new LinksType() { text = aValue.Text19, url = aValue.Url19 });
                Guides1.links.Add(new LinksType() { text = aValue.Text110, url = aValue.Url110 });
                // Removes empty slots from the end only, walking backwards and stopping at the
                // first slot that has content. For example, if slots 1, 2 and 4 are filled and 3
                // and 5 to 10 are empty, slots 10 down to 5 are removed. The loop stops at slot 4,
                // so four links remain and empty slot 3 is kept as a gap. If all ten slots are
                // empty, the list ends up empty.
                for (int i = Guides1.links.Count - 1; i >= 0; i--)
                {
                    // A slot counts as empty only when both text and url are null or "". A slot
                    // with text but no url, or url but no text, stops the trim and is kept. Going
                    // backwards with RemoveAt(i) only ever removes the current last element, so
                    // the indices still to be visited stay valid.
                    if (string.IsNullOrEmpty(Guides1.links[i].text) && string.IsNullOrEmpty(Guides1.links[i].url)) { Guides1.links.RemoveAt(i); }
                    else { break; }
                }
                // The block is added before its change entries are recorded. The two steps are
                // independent: the diff below reads the raw aValue fields, not the trimmed links
                // list.
                aGuides.Add(Guides1);
                // String != compares values ordinally, so null versus "" and differences in case
                // or whitespace all count as changes. Each entry stores the Bak value as
                // ColumnBefore and the current value as ColumnAfter, under a lowercase key such as
                // "text11". If this method runs more than once on the same aValue, the same
                // entries are added again.
                if (aValue.Text11 != aValue.Text11Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Text11Bak, ColumnAfter = aValue.Text11, Column = "text11" }); }
                // Text and url of a slot are checked separately. Changing both adds two entries,
                // text first, then url.
                if (aValue.Url11 != aValue.Url11Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Url11Bak, ColumnAfter = aValue.Url11, Column = "url11" }); }
                if (aValue.Text12 != aValue.Text12Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Text12Bak, ColumnAfter = aValue.Text12, Column = "text12" }); }
                if (aValue.Url12 != aValue.Url12Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Url12Bak, ColumnAfter = aValue.Url12, Column = "url12" }); }
                if (aValue.Text13 != aValue.Text13Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Text13Bak, ColumnAfter = aValue.Text13, Column = "text13" }); }
                if (aValue.Url13 != aValue.Url13Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Url13Bak, ColumnAfter = aValue.Url13, Column = "url13" }); }
                if (aValue.Text14 != aValue.Text14Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Text14Bak, ColumnAfter = aValue.Text14, Column = "text14" }); }
                if (aValue.Url14 != aValue.Url14Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Url14Bak, ColumnAfter = aValue.Url14, Column = "url14" }); }
                if (aValue.Text15 != aValue.Text15Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Text15Bak, ColumnAfter = aValue.Text15, Column = "text15" }); }
                if (aValue.Url15 != aValue.Url15Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Url15Bak, ColumnAfter = aValue.Url15, Column = "url15" }); }
                if (aValue.Text16 != aValue.Text16Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Text16Bak, ColumnAfter = aValue.Text16, Column = "text16" }); }
                if (aValue.Url16 != aValue.Url16Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Url16Bak, ColumnAfter = aValue.Url16, Column = "url16" }); }
                if (aValue.Text17 != aValue.Text17Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Text17Bak, ColumnAfter = aValue.Text17, Column = "text17" }); }
                if (aValue.Url17 != aValue.Url17Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Url17Bak, ColumnAfter = aValue.Url17, Column = "url17" }); }
                if (aValue.Text18 != aValue.Text18Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Text18Bak, ColumnAfter = aValue.Text18, Column = "text18" }); }
                if (aValue.Url18 != aValue.Url18Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Url18Bak, ColumnAfter = aValue.Url18, Column = "url18" }); }
                if (aValue.Text19 != aValue.Text19Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Text19Bak, ColumnAfter = aValue.Text19, Column = "text19" }); }
                if (aValue.Url19 != aValue.Url19Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Url19Bak, ColumnAfter = aValue.Url19, Column = "url19" }); }
                // The key "text110" means block 1, slot 10, matching the properties Text110 and
                // Text110Bak. It does not mean slot 1 of some eleventh block.
                if (aValue.Text110 != aValue.Text110Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Text110Bak, ColumnAfter = aValue.Text110, Column = "text110" }); }
                // After this line, Modfs holds block 1's entries in slot order. Block 2 and block
                // 3 entries are appended after them.
                if (aValue.Url110 != aValue.Url110Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Url110Bak, ColumnAfter = aValue.Url110, Column = "url110" }); }

                //Block2
                GuidesType Guides2 = new GuidesType();
                // Block 2 repeats block 1 with the properties numbered 21 to 210. It gets its own
                // title and its own new links list.
                Guides2.title = aValue.Title2;
                Guides2.links = new List<LinksType>();
                Guides2.links.Add(new LinksType() { text = aValue.Text21, url = aValue.Url21 });
                Guides2.links.Add(new LinksType() { text = aValue.Text22, url = aValue.Url22 });
                Guides2.links.Add(new LinksType() { text = aValue.Text23, url = aValue.Url23 });
                Guides2.links.Add(new LinksType() { text = aValue.Text24, url = aValue.Url24 });
                Guides2.links.Add(new LinksType() { text = aValue.Text25, url = aValue.Url25 });
                Guides2.links.Add(new LinksType() { text = aValue.Text26, url = aValue.Url26 });
                Guides2.links.Add(new LinksType() { text = aValue.Text27, url = aValue.Url27 });
                Guides2.links.Add(new LinksType() { text = aValue.Text28, url = aValue.Url28 });
                Guides2.links.Add(new LinksType() { text = aValue.Text29, url = aValue.Url29 });
                Guides2.links.Add(new LinksType() { text = aValue.Text210, url = aValue.Url210 });

                // This is the same trailing trim as block 1: only empty slots after the last
                // filled slot are removed, and gaps before it stay as empty links.
                for (int i = Guides2.links.Count - 1; i >= 0; i--)
                {
                    if (string.IsNullOrEmpty(Guides2.links[i].text) && string.IsNullOrEmpty(Guides2.links[i].url)) { Guides2.links.RemoveAt(i); }
                    else { break; }
                }
                // Block 2 is always the second element of the result, whether or not it has any
                // links left.
                aGuides.Add(Guides2);
                // Block 2 change entries use the keys "text21" to "url210". They follow the same
                // ordinal comparison and text-then-url order as block 1.
                if (aValue.Text21 != aValue.Text21Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Text21Bak, ColumnAfter = aValue.Text21, Column = "text21" }); }
                if (aValue.Url21 != aValue.Url21Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Url21Bak, ColumnAfter = aValue.Url21, Column = "url21" }); }
                if (aValue.Text22 != aValue.Text22Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Text22Bak, ColumnAfter = aValue.Text22, Column = "text22" }); }
                if (aValue.Url22 != aValue.Url22Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Url22Bak, ColumnAfter = aValue.Url22, Column = "url22" }); }
                if (aValue.Text23 != aValue.Text23Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Text23Bak, ColumnAfter = aValue.Text23, Column = "text23" }); }
                if (aValue.Url23 != aValue.Url23Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Url23Bak, ColumnAfter = aValue.Url23, Column = "url23" }); }
                if (aValue.Text24 != aValue.Text24Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Text24Bak, ColumnAfter = aValue.Text24, Column = "text24" }); }
                if (aValue.Url24 != aValue.Url24Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Url24Bak, ColumnAfter = aValue.Url24, Column = "url24" }); }
                if (aValue.Text25 != aValue.Text25Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Text25Bak, ColumnAfter = aValue.Text25, Column = "text25" }); }
                if (aValue.Url25 != aValue.Url25Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Url25Bak, ColumnAfter = aValue.Url25, Column = "url25" }); }
                if (aValue.Text26 != aValue.Text26Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Text26Bak, ColumnAfter = aValue.Text26, Column = "text26" }); }
                if (aValue.Url26 != aValue.Url26Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Url26Bak, ColumnAfter = aValue.Url26, Column = "url26" }); }
                if (aValue.Text27 != aValue.Text27Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Text27Bak, ColumnAfter = aValue.Text27, Column = "text27" }); }
                if (aValue.Url27 != aValue.Url27Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Url27Bak, ColumnAfter = aValue.Url27, Column = "url27" }); }
                if (aValue.Text28 != aValue.Text28Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Text28Bak, ColumnAfter = aValue.Text28, Column = "text28" }); }
                if (aValue.Url28 != aValue.Url28Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Url28Bak, ColumnAfter = aValue.Url28, Column = "url28" }); }
                if (aValue.Text29 != aValue.Text29Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Text29Bak, ColumnAfter = aValue.Text29, Column = "text29" }); }
                if (aValue.Url29 != aValue.Url29Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Url29Bak, ColumnAfter = aValue.Url29, Column = "url29" }); }
                if (aValue.Text210 != aValue.Text210Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Text210Bak, ColumnAfter = aValue.Text210, Column = "text210" }); }
                // Block 2's tenth url slot is compared last. After this line, Modfs holds the
                // entries of blocks 1 and 2 in order.
                if (aValue.Url210 != aValue.Url210Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Url210Bak, ColumnAfter = aValue.Url210, Column = "url210" }); }

                //Block3
                GuidesType Guides3 = new GuidesType();
                // Block 3 uses the properties numbered 31 to 310 and has the same shape and rules
                // as the two blocks before it.
                Guides3.title = aValue.Title3;
                Guides3.links = new List<LinksType>();
                Guides3.links.Add(new LinksType() { text = aValue.Text31, url = aValue.Url31 });
                Guides3.links.Add(new LinksType() { text = aValue.Text32, url = aValue.Url32 });
                Guides3.links.Add(new LinksType() { text = aValue.Text33, url = aValue.Url33 });
                Guides3.links.Add(new LinksType() { text = aValue.Text34, url = aValue.Url34 });
                Guides3.links.Add(new LinksType() { text = aValue.Text35, url = aValue.Url35 });
                Guides3.links.Add(new LinksType() { text = aValue.Text36, url = aValue.Url36 });
                Guides3.links.Add(new LinksType() { text = aValue.Text37, url = aValue.Url37 });
                Guides3.links.Add(new LinksType() { text = aValue.Text38, url = aValue.Url38 });
                Guides3.links.Add(new LinksType() { text = aValue.Text39, url = aValue.Url39 });
                Guides3.links.Add(new LinksType() { text = aValue.Text310, url = aValue.Url310 });
                // The backward trim stops at the last slot of block 3 whose text or url is
                // non-empty. If all ten slots are empty, block 3 is returned with no links.
                for (int i = Guides3.links.Count - 1; i >= 0; i--)
                {
                    if (string.IsNullOrEmpty(Guides3.links[i].text) && string.IsNullOrEmpty(Guides3.links[i].url)) { Guides3.links.RemoveAt(i); }
                    else { break; }
                }
                // Block 3 is always the third and last element of the result.
                aGuides.Add(Guides3);
                // Block 3 change entries use the keys "text31" to "url310". They are appended
                // after all entries from blocks 1 and 2.
                if (aValue.Text31 != aValue.Text31Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Text31Bak, ColumnAfter = aValue.Text31, Column = "text31" }); }
                if (aValue.Url31 != aValue.Url31Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Url31Bak, ColumnAfter = aValue.Url31, Column = "url31" }); }
                if (aValue.Text32 != aValue.Text32Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Text32Bak, ColumnAfter = aValue.Text32, Column = "text32" }); }
                if (aValue.Url32 != aValue.Url32Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Url32Bak, ColumnAfter = aValue.Url32, Column = "url32" }); }
                if (aValue.Text33 != aValue.Text33Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Text33Bak, ColumnAfter = aValue.Text33, Column = "text33" }); }
                if (aValue.Url33 != aValue.Url33Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Url33Bak, ColumnAfter = aValue.Url33, Column = "url33" }); }
                if (aValue.Text34 != aValue.Text34Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Text34Bak, ColumnAfter = aValue.Text34, Column = "text34" }); }
                if (aValue.Url34 != aValue.Url34Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Url34Bak, ColumnAfter = aValue.Url34, Column = "url34" }); }
                if (aValue.Text35 != aValue.Text35Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Text35Bak, ColumnAfter = aValue.Text35, Column = "text35" }); }
                if (aValue.Url35 != aValue.Url35Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Url35Bak, ColumnAfter = aValue.Url35, Column = "url35" }); }
                if (aValue.Text36 != aValue.Text36Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Text36Bak, ColumnAfter = aValue.Text36, Column = "text36" }); }
                if (aValue.Url36 != aValue.Url36Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Url36Bak, ColumnAfter = aValue.Url36, Column = "url36" }); }
                if (aValue.Text37 != aValue.Text37Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Text37Bak, ColumnAfter = aValue.Text37, Column = "text37" }); }
                if (aValue.Url37 != aValue.Url37Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Url37Bak, ColumnAfter = aValue.Url37, Column = "url37" }); }
                if (aValue.Text38 != aValue.Text38Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Text38Bak, ColumnAfter = aValue.Text38, Column = "text38" }); }
                if (aValue.Url38 != aValue.Url38Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Url38Bak, ColumnAfter = aValue.Url38, Column = "url38" }); }
                if (aValue.Text39 != aValue.Text39Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Text39Bak, ColumnAfter = aValue.Text39, Column = "text39" }); }
                if (aValue.Url39 != aValue.Url39Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Url39Bak, ColumnAfter = aValue.Url39, Column = "url39" }); }
                if (aValue.Text310 != aValue.Text310Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Text310Bak, ColumnAfter = aValue.Text310, Column = "text310" }); }
                // This last comparison finishes the change log. Nothing is removed from Modfs
                // here, so entries already there before the call are kept in front of the new
                // ones.
                if (aValue.Url310 != aValue.Url310Bak) { aValue.Modfs.Add(new ModfColumn() { ColumnBefore = aValue.Url310Bak, ColumnAfter = aValue.Url310, Column = "url310" }); }

                // Returns the three blocks. The per-field change entries reach the caller only
                // through aValue.Modfs, not through this list.
                return aGuides;
            }
            catch (Exception ex)
            {
                // Logs the exception under the tag "BGuides：ConvertToAPIModel" through the logger
                // from the service locator. The exception is not rethrown.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("BGuides：ConvertToAPIModel", ex);
                // Null is the only failure signal, so callers must tell null apart from a normal
                // three-block list.
                return null;
            }
        }
        #endregion
    }
}
