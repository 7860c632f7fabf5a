/*
 * Builds progress notices and row filters for the upload check. HelperSendUpdateProgress packs an
 * error item for one data type and passes it, with the shared processedCount and totalCount, to
 * taskCommand.ReportValue. _GetByName reads one display column of a plan, group, keyword, idea,
 * phone or sublink row by index under taskCommand.Key. Permission_AdvancedCreative is a static
 * check on the account's editor permission details. Each _SendData_ method turns a list of ids
 * into one OR-joined contains filter on a table, using a column name taken from the string table,
 * and passes that one-item filter list to the loader or checker for that table.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Pro.Common;

using Editor.BLL;
using Editor.BLL.EditorDB;
using Editor.Domain;
using Editor.Domain.CommEnum;
using Editor.Domain.SQL.Model;
using Editor.Domain.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.Common.Upload;

using Privonex.MainSDK;
using Privonex.MainSDK.Models;
using Privonex.MainSDK.Models.DetailPermission;

namespace Editor.BLL.Online.Upload
{
    public partial class UploadCheckData
    {
        /// <summary>
        /// 通知前段, 已经处理的数量
        /// </summary>
        /// <remarks>
        /// CRM: 17811, 这个操作通知的数量表达得不清楚了.
        /// </remarks>
        /// <param name="type"></param>
        private void HelperSendUpdateProgress(EUploadDataType type)
        {
            // Building the item and reporting it both sit inside the try. If either fails, the
            // error is logged below and dropped: the caller sees no exception and no progress
            // report for that call.
            try
            {
                // A new item is built on every call, so nothing from an earlier report carries
                // into this one.
                var check_ressult = new UploadCheckProgressItem();
                check_ressult.DataType = type;

                // The item is always flagged as an error with a fixed description, whatever the
                // type. Only DataType, and the two strings derived from it, change between calls.
                check_ressult.isError = true;
                check_ressult.ErrorData = new UploadCheckErrorItem();
                // DataType and Name get the same reference, both from the text bound to the enum
                // value by GetAttachBinderData, so the receiver gets identical text in both
                // fields.
                check_ressult.ErrorData.DataType = stringReference.GetReference(type.GetAttachBinderData());
                check_ressult.ErrorData.Name = stringReference.GetReference(type.GetAttachBinderData());
                // The description is a fixed literal, resolved through the same stringReference
                // lookup as the type text.
                check_ressult.ErrorData.Desc = stringReference.GetReference("多个上传数据错误");
                // The current counter and total are reported as they stand; this method does not
                // change them, so the caller must advance processedCount before calling if the
                // count is to move.
                taskCommand.ReportValue(processedCount, totalCount, check_ressult);

            }
            catch (Exception ex)
            {

                // Only the exception is logged, with no message text, unlike the other handlers
                // here.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 得到名称通过数据类型(2-6, 7), 索引
        /// </summary>
        /// <param name="datatype"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private string _GetByName(long index, EDataType datatype)
        {
            // The lookup runs inside the try, so a database error is logged and turned into an
            // empty string instead of being thrown to the caller.
            try
            {
                // Starts empty, so a datatype outside the six cases, or a row that is not found,
                // returns string.Empty rather than null.
                string result = string.Empty;
                switch (datatype)
                {
                    case EDataType.Plan:
                        // Each case passes a SqlColumn that names one column of its table, and
                        // reads back only that same property from the returned model. For plans,
                        // that is Name.
                        var planm = BPlan.GetByIndex(taskCommand.Key, index, new SqlColumn() { ColumnName = JW_Plan.Name, TableName = JW_Plan.TableName }
                            );
                        // A null model means no row was found at that index under taskCommand.Key,
                        // and result stays empty.
                        if (null != planm)
                        {
                            result = planm.Name;
                        }
                        break;
                    case EDataType.Group:
                        // Groups follow the plan pattern: only JW_Group.Name is requested and
                        // returned.
                        var groupm = BGroup.GetByIndex(taskCommand.Key, index, new SqlColumn() { ColumnName = JW_Group.Name, TableName = JW_Group.TableName });
                        if (null != groupm)
                        {
                            result = groupm.Name;
                        }
                        break;
                    case EDataType.Keyword:
                        // Keywords return Word, not Name. Example: Keyword with index 5 calls
                        // BKeyword.GetByIndex for JW_Keyword.Word and returns km.Word, or an empty
                        // string if no row comes back.
                        var km = BKeyword.GetByIndex(taskCommand.Key, index, new SqlColumn() { ColumnName = JW_Keyword.Word, TableName = JW_Keyword.TableName });
                        if (null != km)
                        {
                            result = km.Word;
                        }
                        break;
                    case EDataType.Idea:
                        // Ideas return Title, the only column requested for them.
                        var im = BIdea.GetByIndex(taskCommand.Key, index, new SqlColumn() { ColumnName = JW_Idea.Title, TableName = JW_Idea.TableName });
                        if (null != im)
                        {
                            result = im.Title;
                        }
                        break;
                    case EDataType.Phone:
                        // Phones return the Num column.
                        var pm = BPhone.GetByIndex(taskCommand.Key, index, new SqlColumn() { ColumnName = JW_Phone.Num, TableName = JW_Phone.TableName });
                        if (null != pm)
                        {
                            result = pm.Num;
                        }
                        break;
                    case EDataType.Sublink:
                        // Sublinks return the Desc column.
                        var sm = BSublink.GetByIndex(taskCommand.Key, index, new SqlColumn() { ColumnName = JW_Sublink.Desc, TableName = JW_Sublink.TableName });
                        if (null != sm)
                        {
                            result = sm.Desc;
                        }
                        break;
                }
                return result;
            }
            catch (Exception ex)
            {
                // A failed lookup and a missing row both return string.Empty, so callers cannot
                // tell them apart.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("获取名称出现错误!!", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// 判定是否具有权限 - 初级创意权限
        /// </summary>
        /// <returns>是否</returns>
        public static bool Permission_AdvancedCreative()
        {
            // Static and stateless: it reads only Factory.AccountManager and uses no instance
            // fields, so it can be called without an UploadCheckData.
            try
            {
                bool ds = false;
                // Only the EProduct.Editor permission is read. A null result leaves ds false.
                ResPermissions sm = Factory.AccountManager.GetPermission(EProduct.Editor);
                if (null != sm)
                {
                    // The as cast turns details of any other type into null, which gives false
                    // instead of an exception.
                    PermissionQH360Edit ssm = sm.Details as PermissionQH360Edit;
                    if (null != ssm)
                    {
                        // Any nonzero AC grants the permission, negative values included. Only 0
                        // denies it.
                        if (ssm.AC != 0)
                        {
                            ds = true;
                        }
                    }
                }
                return ds;
            }
            catch (Exception ex)
            {
                // Any exception from the account manager is logged and treated as having no
                // permission.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("得到初级创意权限失败", ex);
                return false;
            }
        }

        /// <summary>
        /// 发送URL
        /// </summary>
        private void _SendData_URL(List<long> idl)
        {
            // A new list is made per call and holds only the filter built below, so the checker
            // receives exactly this condition.
            List<SqlWhere> wl = new List<SqlWhere>();

            // GetWhereContain on the Windows table builds a condition from the ids in idl, joined
            // with OR, against the column named by string-table entry 12488.
            SqlWhere where = Factory.DalFactory.EditorDB.Windows.GetWhereContain(
                Editor.Domain.SQL.Enum.ESqlConnectionSign.OR,
                StringTable.StringTable.GetString(12488),
                idl
                );
            wl.Add(where);
            // CheckWindowsData does the work on the rows this filter selects. The method returns
            // nothing and adds no checks of its own.
            CheckWindowsData(wl);
        }

        /// <summary>
        /// 发送URL
        /// </summary>
        private void _SendData_URL2(List<long> idl)
        {
            List<SqlWhere> wl = new List<SqlWhere>();

            // Identical to _SendData_URL except that the column comes from entry 19108. The three
            // URL senders differ only in which column the ids are matched against.
            SqlWhere where = Factory.DalFactory.EditorDB.Windows.GetWhereContain(
                Editor.Domain.SQL.Enum.ESqlConnectionSign.OR,
                StringTable.StringTable.GetString(19108),
                idl
                );
            wl.Add(where);
            CheckWindowsData(wl);
        }

        /// <summary>
        /// 发送URL
        /// </summary>
        private void _SendData_URL3(List<long> idl)
        {
            List<SqlWhere> wl = new List<SqlWhere>();

            // Third URL variant, matching the ids against the column from entry 19130.
            SqlWhere where = Factory.DalFactory.EditorDB.Windows.GetWhereContain(
                Editor.Domain.SQL.Enum.ESqlConnectionSign.OR,
                StringTable.StringTable.GetString(19130),
                idl
                );
            wl.Add(where);
            CheckWindowsData(wl);
        }

        /// <summary>
        /// 发送URL引导
        /// </summary>
        private void _SendData_URLGuide(List<long> idl)
        {
            List<SqlWhere> wl = new List<SqlWhere>();

            // Same pattern on the Guides table, with the filter handed to CheckGuidesData instead
            // of the Windows checker.
            SqlWhere where = Factory.DalFactory.EditorDB.Guides.GetWhereContain(
                Editor.Domain.SQL.Enum.ESqlConnectionSign.OR,
                StringTable.StringTable.GetString(12488),
                idl
                );
            wl.Add(where);
            CheckGuidesData(wl);
        }

        /// <summary>
        /// 发送URL引导
        /// </summary>
        private void _SendData_URLGuide2(List<long> idl)
        {
            List<SqlWhere> wl = new List<SqlWhere>();

            // Guides variant for the column from entry 19108.
            SqlWhere where = Factory.DalFactory.EditorDB.Guides.GetWhereContain(
                Editor.Domain.SQL.Enum.ESqlConnectionSign.OR,
                StringTable.StringTable.GetString(19108),
                idl
                );
            wl.Add(where);
            CheckGuidesData(wl);
        }

        /// <summary>
        /// 发送URL引导
        /// </summary>
        private void _SendData_URLGuide3(List<long> idl)
        {
            List<SqlWhere> wl = new List<SqlWhere>();

            // Guides variant for the column from entry 19130.
            SqlWhere where = Factory.DalFactory.EditorDB.Guides.GetWhereContain(
                Editor.Domain.SQL.Enum.ESqlConnectionSign.OR,
                StringTable.StringTable.GetString(19130),
                idl
                );
            wl.Add(where);
            CheckGuidesData(wl);
        }

        /// <summary>
        /// 发送Window副短链
        /// </summary>
        private void _SendData_ShortSublink(List<long> idl)
        {
            List<SqlWhere> wl = new List<SqlWhere>();

            // Lists table, with the single filter passed to ReadListUploadData. The three variants
            // use entries 12488, 19108 and 19130 in that order.
            SqlWhere where = Factory.DalFactory.EditorDB.Lists.GetWhereContain(
                Editor.Domain.SQL.Enum.ESqlConnectionSign.OR,
                StringTable.StringTable.GetString(12488),
                idl
                );
            wl.Add(where);
            ReadListUploadData(wl);
        }

        /// <summary>
        /// 发送Window副短链
        /// </summary>
        private void _SendData_ShortSublink2(List<long> idl)
        {
            List<SqlWhere> wl = new List<SqlWhere>();

            // Lists variant for entry 19108.
            SqlWhere where = Factory.DalFactory.EditorDB.Lists.GetWhereContain(
                Editor.Domain.SQL.Enum.ESqlConnectionSign.OR,
                StringTable.StringTable.GetString(19108),
                idl
                );
            wl.Add(where);
            ReadListUploadData(wl);
        }

        /// <summary>
        /// 发送Window副短链
        /// </summary>
        private void _SendData_ShortSublink3(List<long> idl)
        {
            List<SqlWhere> wl = new List<SqlWhere>();

            // Lists variant for entry 19130.
            SqlWhere where = Factory.DalFactory.EditorDB.Lists.GetWhereContain(
                Editor.Domain.SQL.Enum.ESqlConnectionSign.OR,
                StringTable.StringTable.GetString(19130),
                idl
                );
            wl.Add(where);
            ReadListUploadData(wl);
        }

        /// <summary>
        /// 发送SiteLink副短链
        /// </summary>
        /// <param name="idl"></param>
        private void _SendData_SiteLink(List<long> idl)
        {
            List<SqlWhere> wl = new List<SqlWhere>();

            // Links table, with the filter passed to ReadLinkUploadData and the column taken from
            // entry 12488.
            SqlWhere where = Factory.DalFactory.EditorDB.Links.GetWhereContain(
                Editor.Domain.SQL.Enum.ESqlConnectionSign.OR,
                StringTable.StringTable.GetString(12488),
                idl
                );
            wl.Add(where);
            ReadLinkUploadData(wl);
        }

        /// <summary>
        /// 发送SiteLink副短链
        /// </summary>
        /// <param name="idl"></param>
        private void _SendData_SiteLink2(List<long> idl)
        {
            List<SqlWhere> wl = new List<SqlWhere>();

            // Links variant for entry 19108.
            SqlWhere where = Factory.DalFactory.EditorDB.Links.GetWhereContain(
                Editor.Domain.SQL.Enum.ESqlConnectionSign.OR,
                StringTable.StringTable.GetString(19108),
                idl
                );
            wl.Add(where);
            ReadLinkUploadData(wl);
        }

        /// <summary>
        /// 发送SiteLink副短链
        /// </summary>
        /// <param name="idl"></param>
        private void _SendData_SiteLink3(List<long> idl)
        {
            List<SqlWhere> wl = new List<SqlWhere>();

            // Links variant for entry 19130.
            SqlWhere where = Factory.DalFactory.EditorDB.Links.GetWhereContain(
                Editor.Domain.SQL.Enum.ESqlConnectionSign.OR,
                StringTable.StringTable.GetString(19130),
                idl
                );
            wl.Add(where);
            ReadLinkUploadData(wl);
        }

        /// <summary>
        /// 发送PC站短链
        /// </summary>
        private void _SendData_PCShortSublink(List<long> idl)
        {
            List<SqlWhere> wl = new List<SqlWhere>();

            // PCShortSublinks table, with the filter passed to ReadShortSublinkUploadData. The ids
            // are matched against the entry 12488 column.
            SqlWhere where = Factory.DalFactory.EditorDB.PCShortSublinks.GetWhereContain(
                Editor.Domain.SQL.Enum.ESqlConnectionSign.OR,
                StringTable.StringTable.GetString(12488),
                idl
                );
            wl.Add(where);
            ReadShortSublinkUploadData(wl);
        }

        /// <summary>
        /// 发送PC站短链
        /// </summary>
        private void _SendData_PCShortSublink2(List<long> idl)
        {
            List<SqlWhere> wl = new List<SqlWhere>();

            // PCShortSublinks variant for entry 19108.
            SqlWhere where = Factory.DalFactory.EditorDB.PCShortSublinks.GetWhereContain(
                Editor.Domain.SQL.Enum.ESqlConnectionSign.OR,
                StringTable.StringTable.GetString(19108),
                idl
                );
            wl.Add(where);
            ReadShortSublinkUploadData(wl);
        }

        /// <summary>
        /// 发送PC站短链
        /// </summary>
        private void _SendData_PCShortSublink3(List<long> idl)
        {
            List<SqlWhere> wl = new List<SqlWhere>();

            // PCShortSublinks variant for entry 19130.
            SqlWhere where = Factory.DalFactory.EditorDB.PCShortSublinks.GetWhereContain(
                Editor.Domain.SQL.Enum.ESqlConnectionSign.OR,
                StringTable.StringTable.GetString(19130),
                idl
                );
            wl.Add(where);
            ReadShortSublinkUploadData(wl);
        }

        /// <summary>
        /// 发送移动站短链
        /// </summary>
        private void _SendData_MobileShortSublink(List<long> idl)
        {
            List<SqlWhere> wl = new List<SqlWhere>();

            // MobileShortSublinks table, with the filter passed to LoadMobileSublinks and the
            // column from entry 12488.
            SqlWhere where = Factory.DalFactory.EditorDB.MobileShortSublinks.GetWhereContain(
                Editor.Domain.SQL.Enum.ESqlConnectionSign.OR,
                StringTable.StringTable.GetString(12488),
                idl
                );
            wl.Add(where);
            LoadMobileSublinks(wl);
        }

        /// <summary>
        /// 发送移动站短链
        /// </summary>
        private void _SendData_MobileShortSublink2(List<long> idl)
        {
            List<SqlWhere> wl = new List<SqlWhere>();

            // MobileShortSublinks variant for entry 19108.
            SqlWhere where = Factory.DalFactory.EditorDB.MobileShortSublinks.GetWhereContain(
                Editor.Domain.SQL.Enum.ESqlConnectionSign.OR,
                StringTable.StringTable.GetString(19108),
                idl
                );
            wl.Add(where);
            LoadMobileSublinks(wl);
        }

        /// <summary>
        /// 发送移动站短链
        /// </summary>
        private void _SendData_MobileShortSublink3(List<long> idl)
        {
            List<SqlWhere> wl = new List<SqlWhere>();

            // MobileShortSublinks variant for entry 19130.
            SqlWhere where = Factory.DalFactory.EditorDB.MobileShortSublinks.GetWhereContain(
                Editor.Domain.SQL.Enum.ESqlConnectionSign.OR,
                StringTable.StringTable.GetString(19130),
                idl
                );
            wl.Add(where);
            LoadMobileSublinks(wl);
        }

        /// <summary>
        /// 发送短引导
        /// </summary>
        private void _SendData_ShortGuide(List<long> idl)
        {
            List<SqlWhere> wl = new List<SqlWhere>();

            // ShortGuides table, with the filter passed to LoadShortGuides and the column from
            // entry 12488.
            SqlWhere where = Factory.DalFactory.EditorDB.ShortGuides.GetWhereContain(
                Editor.Domain.SQL.Enum.ESqlConnectionSign.OR,
                StringTable.StringTable.GetString(12488),
                idl
                );
            wl.Add(where);
            LoadShortGuides(wl);
        }

        /// <summary>
        /// 发送短引导
        /// </summary>
        private void _SendData_ShortGuide2(List<long> idl)
        {
            List<SqlWhere> wl = new List<SqlWhere>();

            // ShortGuides variant for entry 19108.
            SqlWhere where = Factory.DalFactory.EditorDB.ShortGuides.GetWhereContain(
                Editor.Domain.SQL.Enum.ESqlConnectionSign.OR,
                StringTable.StringTable.GetString(19108),
                idl
                );
            wl.Add(where);
            LoadShortGuides(wl);
        }

        /// <summary>
        /// 发送短引导
        /// </summary>
        private void _SendData_ShortGuide3(List<long> idl)
        {
            List<SqlWhere> wl = new List<SqlWhere>();

            // ShortGuides variant for entry 19130.
            SqlWhere where = Factory.DalFactory.EditorDB.ShortGuides.GetWhereContain(
                Editor.Domain.SQL.Enum.ESqlConnectionSign.OR,
                StringTable.StringTable.GetString(19130),
                idl
                );
            wl.Add(where);
            LoadShortGuides(wl);
        }

        /// <summary>
        /// 发送电话
        /// </summary>
        private void _SendData_Phone(List<long> idl)
        {
            List<SqlWhere> wl = new List<SqlWhere>();

            // Phone table, with the filter passed to LoadPhones and the column from entry 12488.
            SqlWhere where = Factory.DalFactory.EditorDB.Phone.GetWhereContain(
                Editor.Domain.SQL.Enum.ESqlConnectionSign.OR,
                StringTable.StringTable.GetString(12488),
                idl
                );
            wl.Add(where);
            LoadPhones(wl);
        }

        /// <summary>
        /// 发送电话
        /// </summary>
        private void _SendData_Phone2(List<long> idl)
        {
            List<SqlWhere> wl = new List<SqlWhere>();

            // Phone variant for entry 19108.
            SqlWhere where = Factory.DalFactory.EditorDB.Phone.GetWhereContain(
                Editor.Domain.SQL.Enum.ESqlConnectionSign.OR,
                StringTable.StringTable.GetString(19108),
                idl
                );
            wl.Add(where);
            LoadPhones(wl);
        }

        /// <summary>
        /// 发送电话
        /// </summary>
        private void _SendData_Phone3(List<long> idl)
        {
            List<SqlWhere> wl = new List<SqlWhere>();

            // Phone variant for entry 19130.
            SqlWhere where = Factory.DalFactory.EditorDB.Phone.GetWhereContain(
                Editor.Domain.SQL.Enum.ESqlConnectionSign.OR,
                StringTable.StringTable.GetString(19130),
                idl
                );
            wl.Add(where);
            LoadPhones(wl);
        }

        /// <summary>
        /// 发送短链
        /// </summary>
        private void _SendData_Sublink(List<long> idl)
        {
            List<SqlWhere> wl = new List<SqlWhere>();

            // Sublink table, with the filter passed to LoadSublinks and the column from entry
            // 12488.
            SqlWhere where = Factory.DalFactory.EditorDB.Sublink.GetWhereContain(
                Editor.Domain.SQL.Enum.ESqlConnectionSign.OR,
                StringTable.StringTable.GetString(12488), idl);
            wl.Add(where);
            LoadSublinks(wl);
        }

        /// <summary>
        /// 发送短链
        /// </summary>
        private void _SendData_Sublink2(List<long> idl)
        {
            List<SqlWhere> wl = new List<SqlWhere>();

            // Sublink variant for entry 19108.
            SqlWhere where = Factory.DalFactory.EditorDB.Sublink.GetWhereContain(
                Editor.Domain.SQL.Enum.ESqlConnectionSign.OR,
                StringTable.StringTable.GetString(19108), idl);
            wl.Add(where);
            LoadSublinks(wl);
        }

        /// <summary>
        /// 发送短链
        /// </summary>
        private void _SendData_Sublink3(List<long> idl)
        {
            List<SqlWhere> wl = new List<SqlWhere>();

            // Sublink variant for entry 19130.
            SqlWhere where = Factory.DalFactory.EditorDB.Sublink.GetWhereContain(
                Editor.Domain.SQL.Enum.ESqlConnectionSign.OR,
                StringTable.StringTable.GetString(19130), idl);
            wl.Add(where);
            LoadSublinks(wl);
        }

        /// <summary>
        /// 发送创意
        /// </summary>
        private void _SendData_Idea(List<long> idl)
        {
            List<SqlWhere> wl = new List<SqlWhere>();

            // Idea table, with the filter passed to LoadIdeas. Only two Idea senders exist here,
            // for entries 12488 and 19108, and none for 19130.
            SqlWhere where = Factory.DalFactory.EditorDB.Idea.GetWhereContain(
                Editor.Domain.SQL.Enum.ESqlConnectionSign.OR,
                StringTable.StringTable.GetString(12488),
                idl
                );
            wl.Add(where);
            LoadIdeas(wl);
        }

        /// <summary>
        /// 发送创意
        /// </summary>
        private void _SendData_Idea2(List<long> idl)
        {
            List<SqlWhere> wl = new List<SqlWhere>();

            // Second Idea variant, matching the ids against the column from entry 19108 before
            // LoadIdeas runs.
            SqlWhere where = Factory.DalFactory.EditorDB.Idea.GetWhereContain(
                Editor.Domain.SQL.Enum.ESqlConnectionSign.OR,
                StringTable.StringTable.GetString(19108),
                idl
                );
            wl.Add(where);
            LoadIdeas(wl);
        }
    }

}
