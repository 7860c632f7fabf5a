/*
 * Maps one parsed CSV row of the import onto a guides entity. MapPackageToGuides walks the
 * package's column/value pairs and matches each column header exactly against 64 Chinese headings:
 * three groups, each with a title and ten text/link pairs, plus one pause setting. Each value is
 * copied into the matching MGuides property. Link values first pass through the class's UrlCheck,
 * and the pause value must be accepted by importHelper.IsPause. The entity comes back through an
 * out parameter, while the returned ImportReportModel says whether the row failed and carries an
 * error built by GetError from the row's line number; exceptions are logged and reported rather
 * than thrown.
 */
using System;
using System.Text;
using Editor.Domain;
using CsvHelper;
using Editor.Domain.Common.Import;
using System.Runtime.CompilerServices;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Bootstrap2;

namespace Editor.BLL.ImportExport.Import
{
    /// <summary>
    /// csv格式的数据新增 
    /// </summary>
    public partial class CsvImportQH360
    {
        /// <summary>
        /// 效果：把 ImportPackageModel 解析成 数据实体【指南】
        /// </summary>
        /// <param name="package"></param>
        /// <param name="jW_Guides"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel MapPackageToGuides(ImportPackageModel package, out MGuides jW_Guides)
        {

            // The report starts as a success for the guides data type. Only the pause branch and
            // the catch block set isError to true, so a row with no recognised columns still
            // returns a report with isError false.
            ImportReportModel report = new ImportReportModel();
            report.DataType = EDataType.Guides;
            report.isError = false;


            //新建指南
            jW_Guides = new MGuides();

            // The out parameter is assigned before the try, so every return path, including the
            // catch block, hands the caller a non-null entity. After an early error it holds
            // whichever fields were set before the failing column.
            try
            {
                // Columns are applied in package order. If the same heading appears twice, the
                // later value overwrites the earlier one, and an empty package yields an MGuides
                // with no fields set.
                foreach (var item in package.Package)
                {
                    // Matching is an exact ordinal string comparison on the header, so a heading
                    // with an extra space or a different character falls to the default branch.
                    // Group one's headings carry no group numeral (标题, 文字一, 链接一), while groups two
                    // and three insert 二 or 三 (标题二, 文二字一, 链三接十).
                    switch (item.Column)
                    {

                        // Group one's title goes into Title1. Text and title columns are copied as
                        // they are, with no trimming or validation in this method.
                        case "标题" :
                            #region 标题
                            jW_Guides.Title1 = item.Data;

                            #endregion
                            break;
                        // Group one's text columns 文字一 to 文字十 fill Text11 to Text110. The first
                        // digit is the group and the rest is the position, so Text110 is group 1,
                        // item 10, not item 110.
                        case "文字一":
                            #region 文字一
                            jW_Guides.Text11 = item.Data;
                            #endregion
                            break;
                        // Each link is copied into its own local first because C# cannot pass a
                        // property as a ref argument. UrlCheck receives the local by reference,
                        // and whatever it leaves there is what ends up in Url11.
                        case "链接一":
                            #region 网址一
                            // Every case uses a different local name (url11, url12, …) because all
                            // sections of a switch share one declaration space, so reusing a name
                            // would not compile.
                            string url11 = item.Data;
                            // The same copy, check and store sequence repeats for all thirty link
                            // columns across the three groups.
                            UrlCheck(ref url11);
                            jW_Guides.Url11 = url11;

                            #endregion
                            break;
                        case "文字二":
                            #region 文字二
                            jW_Guides.Text12 = item.Data;
                            #endregion
                            break;
                        case "链接二":
                            #region 网址二
                            string url12 = item.Data;
                            UrlCheck(ref url12);
                            jW_Guides.Url12 = url12;
                            #endregion
                            break;
                        case "文字三":
                            #region 文字三
                            jW_Guides.Text13 = item.Data;
                            #endregion
                            break;
                        case "链接三":
                            #region 网址三
                            string url13 = item.Data;
                            UrlCheck(ref url13);
                            jW_Guides.Url13 = url13;

                            #endregion
                            break;
                        case "文字四":
                            #region 文字四
                            jW_Guides.Text14 = item.Data;
                            #endregion
                            break;
                        case "链接四":
                            #region 网址四
                            string url14 = item.Data;
                            UrlCheck(ref url14);
                            jW_Guides.Url14 = url14;

                            #endregion
                            break;
                        case "文字五":
                            #region 文字五
                            jW_Guides.Text15 = item.Data;
                            #endregion
                            break;
                        case "链接五":
                            #region 网址五
                            string url15 = item.Data;
                            UrlCheck(ref url15);
                            jW_Guides.Url15 = url15;

                            #endregion
                            break;
                        case "文字六":
                            #region 文字六
                            jW_Guides.Text16 = item.Data;
                            #endregion
                            break;
                        case "链接六":
                            #region 网址六
                            string url16 = item.Data;
                            UrlCheck(ref url16);
                            jW_Guides.Url16 = url16;

                            #endregion
                            break;
                        case "文字七":
                            #region 文字七
                            jW_Guides.Text17 = item.Data;
                            #endregion
                            break;
                        case "链接七":
                            #region 网址七
                            string url17 = item.Data;
                            UrlCheck(ref url17);
                            jW_Guides.Url17 = url17;

                            #endregion
                            break;
                       
                        // Items eight to ten follow the same pattern; 文字十 and 链接十 fill Text110 and
                        // Url110.
                        case "文字八":
                            #region 文字八
                            jW_Guides.Text18 = item.Data;
                            #endregion
                            break;
                        case "链接八":
                            #region 网址八
                            string url18 = item.Data;
                            UrlCheck(ref url18);
                            jW_Guides.Url18 = url18;
                            #endregion
                            break;
                        case "文字九":
                            #region 文字九
                            jW_Guides.Text19 = item.Data;
                            #endregion
                            break;
                        case "链接九":
                            #region 网址九
                            string url19 = item.Data;
                            UrlCheck(ref url19);
                            jW_Guides.Url19 = url19;

                            #endregion
                            break;
                        case "文字十":
                            #region 文字十
                            jW_Guides.Text110 = item.Data;
                            #endregion
                            break;
                        case "链接十":
                            #region 网址十
                            string url110 = item.Data;
                            UrlCheck(ref url110);
                            jW_Guides.Url110 = url110;

                            #endregion
                            break;


                        // Group two mirrors group one with 二 added to each heading, filling Title2
                        // and the Text2x/Url2x properties; for example, 链二接三 sets Url23.
                        case "标题二":
                            #region 第二组标题
                            jW_Guides.Title2 = item.Data;

                            #endregion
                            break;
                        // 文二字一 maps to Text21, which is group 2, item 1.
                        case "文二字一":
                            #region 文字二-1
                            jW_Guides.Text21 = item.Data;
                            #endregion
                            break;
                        case "链二接一":
                            #region 网二址一
                            string url21 = item.Data;
                            UrlCheck(ref url21);
                            jW_Guides.Url21 = url21;

                            #endregion
                            break;
                        case "文二字二":
                            #region 文二字二
                            jW_Guides.Text22 = item.Data;
                            #endregion
                            break;
                        case "链二接二":
                            #region 网二址二
                            string url22 = item.Data;
                            UrlCheck(ref url22);
                            jW_Guides.Url22 = url22;
                            #endregion
                            break;
                        case "文二字三":
                            #region 文二字三
                            jW_Guides.Text23 = item.Data;
                            #endregion
                            break;
                        case "链二接三":
                            #region 网二址三
                            string url23 = item.Data;
                            UrlCheck(ref url23);
                            jW_Guides.Url23 = url23;

                            #endregion
                            break;
                        case "文二字四":
                            #region 文二字四
                            jW_Guides.Text24 = item.Data;
                            #endregion
                            break;
                        case "链二接四":
                            #region 网二址四
                            string url24 = item.Data;
                            UrlCheck(ref url24);
                            jW_Guides.Url24 = url24;

                            #endregion
                            break;
                        case "文二字五":
                            #region 文二字五
                            jW_Guides.Text25 = item.Data;
                            #endregion
                            break;
                        case "链二接五":
                            #region 网二址五
                            string url25 = item.Data;
                            UrlCheck(ref url25);
                            jW_Guides.Url25 = url25;

                            #endregion
                            break;
                        case "文二字六":
                            #region 文二字六
                            jW_Guides.Text26 = item.Data;
                            #endregion
                            break;
                        case "链二接六":
                            #region 网二址六
                            string url26 = item.Data;
                            UrlCheck(ref url26);
                            jW_Guides.Url26 = url26;

                            #endregion
                            break;
                        case "文二字七":
                            #region 文二字七
                            jW_Guides.Text27 = item.Data;
                            #endregion
                            break;
                        case "链二接七":
                            #region 网二址七
                            string url27 = item.Data;
                            UrlCheck(ref url27);
                            jW_Guides.Url27 = url27;

                            #endregion
                            break;

                        case "文二字八":
                            #region 文二字八
                            jW_Guides.Text28 = item.Data;
                            #endregion
                            break;
                        case "链二接八":
                            #region 网二址八
                            string url28 = item.Data;
                            UrlCheck(ref url28);
                            jW_Guides.Url28 = url28;
                            #endregion
                            break;
                        case "文二字九":
                            #region 文二字九
                            jW_Guides.Text29 = item.Data;
                            #endregion
                            break;
                        case "链二接九":
                            #region 网二址九
                            string url29 = item.Data;
                            UrlCheck(ref url29);
                            jW_Guides.Url29 = url29;

                            #endregion
                            break;
                        // 文二字十 ends group two at Text210, again group 2, item 10.
                        case "文二字十":
                            #region 文二字十
                            jW_Guides.Text210 = item.Data;
                            #endregion
                            break;
                        case "链二接十":
                            #region 网二址十
                            string url210 = item.Data;
                            UrlCheck(ref url210);
                            jW_Guides.Url210 = url210;

                            #endregion
                            break;


                        //第零三组


                        case "标题三":
                            #region 第零三组标题
                            // Group three repeats the pattern with 三, filling Title3, Text31 to
                            // Text310 and Url31 to Url310.
                            jW_Guides.Title3 = item.Data;

                            #endregion
                            break;
                        case "文三字一":
                            #region 文字三-1
                            jW_Guides.Text31 = item.Data;
                            #endregion
                            break;
                        case "链三接一":
                            #region 网三址一
                            string url31 = item.Data;
                            UrlCheck(ref url31);
                            jW_Guides.Url31 = url31;

                            #endregion
                            break;
                        case "文三字二":
                            #region 文三字二
                            jW_Guides.Text32 = item.Data;
                            #endregion
                            break;
                        case "链三接二":
                            #region 网三址二
                            string url32 = item.Data;
                            UrlCheck(ref url32);
                            jW_Guides.Url32 = url32;
                            #endregion
                            break;
                        case "文三字三":
                            #region 文三字三
                            jW_Guides.Text33 = item.Data;
                            #endregion
                            break;
                        case "链三接三":
                            #region 网三址三
                            string url33 = item.Data;
                            UrlCheck(ref url33);
                            jW_Guides.Url33 = url33;

                            #endregion
                            break;
                        case "文三字四":
                            #region 文三字四
                            jW_Guides.Text34 = item.Data;
                            #endregion
                            break;
                        case "链三接四":
                            #region 网三址四
                            string url34 = item.Data;
                            UrlCheck(ref url34);
                            jW_Guides.Url34 = url34;

                            #endregion
                            break;
                        case "文三字五":
                            #region 文三字五
                            jW_Guides.Text35 = item.Data;
                            #endregion
                            break;
                        case "链三接五":
                            #region 网三址五
                            string url35 = item.Data;
                            UrlCheck(ref url35);
                            jW_Guides.Url35 = url35;

                            #endregion
                            break;
                        case "文三字六":
                            #region 文三字六
                            jW_Guides.Text36 = item.Data;
                            #endregion
                            break;
                        case "链三接六":
                            #region 网三址六
                            string url36 = item.Data;
                            UrlCheck(ref url36);
                            jW_Guides.Url36 = url36;

                            #endregion
                            break;
                        case "文三字七":
                            #region 文三字七
                            jW_Guides.Text37 = item.Data;
                            #endregion
                            break;
                        case "链三接七":
                            #region 网三址七
                            string url37 = item.Data;
                            UrlCheck(ref url37);
                            jW_Guides.Url37 = url37;

                            #endregion
                            break;

                        case "文三字八":
                            #region 文三字八
                            jW_Guides.Text38 = item.Data;
                            #endregion
                            break;
                        case "链三接八":
                            #region 网三址八
                            string url38 = item.Data;
                            UrlCheck(ref url38);
                            jW_Guides.Url38 = url38;
                            #endregion
                            break;
                        case "文三字九":
                            #region 文三字九
                            jW_Guides.Text39 = item.Data;
                            #endregion
                            break;
                        case "链三接九":
                            #region 网三址九
                            string url39 = item.Data;
                            UrlCheck(ref url39);
                            jW_Guides.Url39 = url39;

                            #endregion
                            break;
                        case "文三字十":
                            #region 文三字十
                            jW_Guides.Text310 = item.Data;
                            #endregion
                            break;
                        // 链三接十 is the last link column, and like every link it goes through
                        // UrlCheck before being stored in Url310.
                        case "链三接十":
                            #region 网三址十
                            string url310 = item.Data;
                            UrlCheck(ref url310);
                            jW_Guides.Url310 = url310;

                            #endregion
                            break;


                        // 暂停时间 is the only column whose value is validated in this method; its
                        // text must be accepted by importHelper.IsPause before it becomes an
                        // EPause.
                        case "暂停时间":
                            #region 暂停时间
                            EPause outpause = EPause.enable;
                            // IsPause reports success through its return value and delivers the
                            // parsed value through outpause. Pause is set only on success, so
                            // after a failure the entity's Pause is whatever MGuides gives it by
                            // default.
                            if (importHelper.IsPause(item.Data, out outpause))
                            {
                                jW_Guides.Pause = outpause;
                            }
                            else
                            {
                                // A rejected pause value marks the whole row as failed and returns
                                // at once, so columns after it in the package are never read and
                                // their fields stay unset.
                                report.isError = true;
                                // The error records the row's line number, the column title and
                                // the offending text, plus a message fetched from the string table
                                // by its numeric id.
                                report.ErrorData = GetError(package.Line, item.Title, item.Data, StringTable.StringTable.GetString(27782));
                                return report;
                            }

                            #endregion
                            break;
                        // Unrecognised headings are skipped without touching the report, so extra
                        // CSV columns do not fail the import.
                        default:
                            break;
                    }

                }


                //赋值对象，给出去

                return report;

            }
            catch (Exception ex)
            {
                // An exception from any step of the mapping, including UrlCheck and IsPause, is
                // logged through the service locator's logger and turned into a failed report
                // instead of propagating to the caller.
                ServiceLocator.GetLogParent().Print.Error(ex);
                report.isError = true;
                // No single column is blamed here, so title and data are passed as null and the
                // exception message becomes the error text. jW_Guides keeps the fields set before
                // the exception.
                report.ErrorData = GetError(package.Line, null, null, ex.Message);
                return report;
            }

        }
    }
}
