/*
 * Turns the search settings attached to a tree-view node into a list of condition objects for plan
 * queries, and turns a list of indexes into a single condition. GetPlanSearchWheres walks each key
 * of model.Search, picks a branch by search type and appends conditions built by PlanDal, every
 * one joined with And. For the Exist type it builds raw condition text from string-table
 * fragments, a child table name and the plan table name. GetIndexSearchWhere chooses an equality
 * or a containment condition by how many indexes it gets. Both methods are static, share no state
 * and log exceptions instead of letting them escape.
 */
using Bootstrap2;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;

using Editor.Domain;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.DalInterface;
using Editor.DalInterface.EditorDB;

namespace Editor.BLL.EditorDB
{
    public partial class BPlan
    {
        #region 获取Where

        /// <summary>
        /// 获取"后台/计划"领域的查询条件
        /// </summary>
        /// <param name="model">每个节点上的查询条件</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<SqlWhere> GetPlanSearchWheres(TreeViewSearchTask model)
        {
            // Created before the try so the catch path can still return it; the caller always gets
            // a list, possibly empty, never null from this method.
            var tWheres = new List<SqlWhere>();

            #region 循环对象

            // Everything below runs inside one try: a failure on any key stops the loop, but
            // conditions already appended stay in the list. A null model, a null Search or an
            // empty Search adds nothing, so the result is an empty list.
            try
            {
                //条件对象不为空，且不能为Null
                if (model != null && tWheres != null && model.Search != null && model.Search.Count > 0)
                {
                    // Each key of Search is visited once and may add at most one condition. Keys
                    // with no matching case below are silently ignored.
                    foreach (TreeViewSearchType vSearchType in model.Search.Keys)
                    {
                        // Each case declares its own local names (tSearchTitle, tSearchOverOnL and
                        // so on) because all sections of one switch share a single declaration
                        // space, so reusing a name across cases would not compile.
                        switch (vSearchType)
                        {
                            //标题
                            case TreeViewSearchType.Text:
                                // The value is typed as object; each case interprets it
                                // differently: as text here, as a boxed enum for Pause, and as a
                                // TreeViewSearchExist for Exist.
                                object tSearchTitle = model.Search[vSearchType];
                                // Null values and values whose ToString() is empty add nothing. A
                                // whitespace-only title such as "   " passes this check and
                                // reaches the next line as an empty string after Trim.
                                if (tSearchTitle != null && !String.IsNullOrEmpty(tSearchTitle.ToString()))
                                {
                                    // Surrounding whitespace is stripped before the like-style
                                    // condition is built, so "  abc " is matched as "abc". The
                                    // first argument comes from the string table and is passed
                                    // through unchanged.
                                    SqlWhere tSqlWhere = PlanDal.GetWhereLike(ESqlConnectionSign.And, StringTable.StringTable.GetString(19308), tSearchTitle.ToString().Trim());
                                    // Appended in key order; since every condition uses And, order
                                    // does not change which rows match.
                                    tWheres.Add(tSqlWhere);
                                }
                                // Ends the Text case; nothing else is done for a title.
                                break;
                            //状态
                            case TreeViewSearchType.Pause:
                                // For Pause the stored value must be unboxable as EPause.
                                object tSearchOverOnL = model.Search[vSearchType];
                                // A null value means no state filter and adds nothing.
                                if (tSearchOverOnL != null)
                                {
                                    // The explicit cast unboxes the object; a value of an
                                    // unrelated type throws InvalidCastException, which the catch
                                    // below logs, ending the loop with the conditions added so
                                    // far. tSqlWhere can reuse the Text case's name because that
                                    // one lives inside the if block's braces.
                                    SqlWhere tSqlWhere = PlanDal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(23806), (EPause)tSearchOverOnL);
                                    // Adds the equality condition on the state.
                                    tWheres.Add(tSqlWhere);
                                }
                                break;
                            //投放推广状态
                            case TreeViewSearchType.OnlineStatus:
                                // Unlike Pause, the as-cast to a nullable enum never throws: a
                                // value of any other type simply becomes null.
                                var tSearchSwitch = model.Search[vSearchType] as EOnlineStatus?;
                                // A condition is added only when an EOnlineStatus value is
                                // present; otherwise this key contributes nothing.
                                if (tSearchSwitch != null)
                                {
                                    SqlWhere tSqlWhere = PlanDal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(22598), 200);
                                    tWheres.Add(tSqlWhere);
                                }
                                break;
                            //含有
                            case TreeViewSearchType.Exist:
                                // The as-cast yields null when the value is not a
                                // TreeViewSearchExist.
                                var tSearchOverExist = model.Search[vSearchType] as TreeViewSearchExist;
                                // Reading Type from a null tSearchOverExist throws
                                // NullReferenceException; the catch logs it and the method returns
                                // whatever was gathered before this key.
                                EDataType tEDataType = tSearchOverExist.Type;
                            
                                // Each supported data type follows the same pattern and differs
                                // only in the child table class whose TableName is spliced into
                                // the text. Data types with no case here add nothing.
                                switch (tEDataType)
                                {
                                    //含有与部署
                                    case EDataType.Group:
                                        // ExistStatus selects between two forms: 0 and 1. Any
                                        // other value matches no case and adds nothing.
                                        switch (tSearchOverExist.ExistStatus)
                                        {
                                            //不含有
                                            case 0:
                                                    // Text is assembled in this order: the leading
                                                    // fragment 103154, the child table name, fragment
                                                    // 103212, the child table name again, fragment
                                                    // 109830, the plan table name, and fragment 103270.
                                                    // The same fragment ids are used by every data type
                                                    // below, so changing one string-table entry changes
                                                    // all of them.
                                                    string tSqlGroup = String.Concat(
                                                    StringTable.StringTable.GetString(103154), JW_Group.TableName,
                                                    StringTable.StringTable.GetString(103212), JW_Group.TableName, StringTable.StringTable.GetString(109830), JW_Plan.TableName, StringTable.StringTable.GetString(103270));
                                                // GetWhereCustom takes the finished text as-is, so
                                                // its correctness rests entirely on the fragments
                                                // and table names above.
                                                SqlWhere tSqlWhereGroup = PlanDal.GetWhereCustom(ESqlConnectionSign.And, tSqlGroup);
                                                // Appends the condition for ExistStatus 0.
                                                tWheres.Add(tSqlWhereGroup);
                                                // Leaves the ExistStatus switch; the outer break
                                                // then leaves the data-type switch.
                                                break;
                                            //含有
                                            case 1:
                                                // Identical to the 0 form except that the leading
                                                // fragment is 103294 instead of 103154. A distinct
                                                // name such as tSqlGroup2 is required because both
                                                // sections of this inner switch share one
                                                // declaration space.
                                                string tSqlGroup2 = String.Concat(
                                                    StringTable.StringTable.GetString(103294), JW_Group.TableName,
                                                    StringTable.StringTable.GetString(103212), JW_Group.TableName, StringTable.StringTable.GetString(109830), JW_Plan.TableName, StringTable.StringTable.GetString(103270));
                                                // Wrapped and joined with And exactly as in the 0
                                                // form.
                                                SqlWhere tSqlWhereGroup2 = PlanDal.GetWhereCustom(ESqlConnectionSign.And, tSqlGroup2);
                                                tWheres.Add(tSqlWhereGroup2);
                                                break;
                                        }
                                        // Ends the Group case.
                                        break;
                                    //含有与部署推广创意
                                    case EDataType.Idea:
                                        // Same two-way split as Group, with JW_Idea filling both
                                        // table slots.
                                        switch (tSearchOverExist.ExistStatus)
                                        {
                                            //不含有
                                            case 0:
                                                // ExistStatus 0 uses leading fragment 103154 with
                                                // the idea table.
                                                string tSqlIdea = String.Concat(
                                                    StringTable.StringTable.GetString(103154), JW_Idea.TableName,
                                                    StringTable.StringTable.GetString(103212), JW_Idea.TableName, StringTable.StringTable.GetString(109830), JW_Plan.TableName, StringTable.StringTable.GetString(103270));
                                                SqlWhere tSqlWhereIdea = PlanDal.GetWhereCustom(ESqlConnectionSign.And, tSqlIdea);
                                                tWheres.Add(tSqlWhereIdea);
                                                break;
                                            //含有
                                            case 1:
                                                string tSqlIdea2 = String.Concat(
                                                    StringTable.StringTable.GetString(103294), JW_Idea.TableName,
                                                    StringTable.StringTable.GetString(103212), JW_Idea.TableName, StringTable.StringTable.GetString(109830), JW_Plan.TableName, StringTable.StringTable.GetString(103270));
                                                // ExistStatus 1 variant for ideas, built with
                                                // fragment 103294.
                                                SqlWhere tSqlWhereIdea2 = PlanDal.GetWhereCustom(ESqlConnectionSign.And, tSqlIdea2);
                                                tWheres.Add(tSqlWhereIdea2);
                                                break;
                                        }
                                        // Ends the Idea case.
                                        break;
                                    //含有与部署推广创意关键词
                                    case EDataType.Keyword:
                                        // Keyword case: JW_Keyword fills both table slots, and
                                        // JW_Plan stays as the single outer table.
                                        switch (tSearchOverExist.ExistStatus)
                                        {
                                            //不含有
                                            case 0:
                                                // Built with leading fragment 103154, as in every 0
                                                // form.
                                                string tSqlKeyword = String.Concat(
                                                    StringTable.StringTable.GetString(103154), JW_Keyword.TableName,
                                                    StringTable.StringTable.GetString(103212), JW_Keyword.TableName, StringTable.StringTable.GetString(109830), JW_Plan.TableName, StringTable.StringTable.GetString(103270));
                                                SqlWhere tSqlWhereKeyword = PlanDal.GetWhereCustom(ESqlConnectionSign.And, tSqlKeyword);
                                                tWheres.Add(tSqlWhereKeyword);
                                                break;
                                            //含有
                                            case 1:
                                                string tSqlKeyword2 = String.Concat(
                                                    StringTable.StringTable.GetString(103294), JW_Keyword.TableName,
                                                    StringTable.StringTable.GetString(103212), JW_Keyword.TableName, StringTable.StringTable.GetString(109830), JW_Plan.TableName, StringTable.StringTable.GetString(103270));
                                                // ExistStatus 1 variant for keywords.
                                                SqlWhere tSqlWhereKeyword2 = PlanDal.GetWhereCustom(ESqlConnectionSign.And, tSqlKeyword2);
                                                tWheres.Add(tSqlWhereKeyword2);
                                                break;
                                        }
                                        break;
                                    //含有与部署推广创意子链
                                    case EDataType.Sublink:
                                        // Sublink case, built from JW_Sublink.
                                        switch (tSearchOverExist.ExistStatus)
                                        {
                                            //不含有
                                            case 0:
                                                string tSqlSublink = String.Concat(
                                                    StringTable.StringTable.GetString(103154), JW_Sublink.TableName,
                                                    StringTable.StringTable.GetString(103212), JW_Sublink.TableName, StringTable.StringTable.GetString(109830), JW_Plan.TableName, StringTable.StringTable.GetString(103270));
                                                // tSqlWhereSublink is declared again later in the
                                                // PCShortSublinks case; that is allowed because it
                                                // sits in a different switch statement.
                                                SqlWhere tSqlWhereSublink = PlanDal.GetWhereCustom(ESqlConnectionSign.And, tSqlSublink);
                                                tWheres.Add(tSqlWhereSublink);
                                                break;
                                            //含有
                                            case 1:
                                                string tSqlSublink2 = String.Concat(
                                                    StringTable.StringTable.GetString(103294), JW_Sublink.TableName,
                                                    StringTable.StringTable.GetString(103212), JW_Sublink.TableName, StringTable.StringTable.GetString(109830), JW_Plan.TableName, StringTable.StringTable.GetString(103270));
                                                // ExistStatus 1 variant for sublinks.
                                                SqlWhere tSqlWhereSublink2 = PlanDal.GetWhereCustom(ESqlConnectionSign.And, tSqlSublink2);
                                                tWheres.Add(tSqlWhereSublink2);
                                                break;
                                        }
                                        break;
                                    //含有与部署推广电话
                                    case EDataType.Phone:
                                        // Phone case, built from JW_Phone in both table slots.
                                        switch (tSearchOverExist.ExistStatus)
                                        {
                                            //不含有
                                            case 0:
                                                string tSqlPhone = String.Concat(
                                                    StringTable.StringTable.GetString(103154), JW_Phone.TableName,
                                                    StringTable.StringTable.GetString(103212), JW_Phone.TableName, StringTable.StringTable.GetString(109830), JW_Plan.TableName, StringTable.StringTable.GetString(103270));
                                                // Wraps the ExistStatus 0 text for phones.
                                                SqlWhere tSqlWherePhone = PlanDal.GetWhereCustom(ESqlConnectionSign.And, tSqlPhone);
                                                tWheres.Add(tSqlWherePhone);
                                                break;
                                            //含有
                                            case 1:
                                                string tSqlPhone2 = String.Concat(
                                                    StringTable.StringTable.GetString(103294), JW_Phone.TableName,
                                                    StringTable.StringTable.GetString(103212), JW_Phone.TableName, StringTable.StringTable.GetString(109830), JW_Plan.TableName, StringTable.StringTable.GetString(103270));
                                                // ExistStatus 1 variant for phones.
                                                SqlWhere tSqlWherePhone2 = PlanDal.GetWhereCustom(ESqlConnectionSign.And, tSqlPhone2);
                                                tWheres.Add(tSqlWherePhone2);
                                                break;
                                        }
                                        break;
                                    //含有与部署推广创意窗口对象
                                    case EDataType.Windows:
                                        // Windows case, built from JW_Windows.
                                        switch (tSearchOverExist.ExistStatus)
                                        {
                                            //不含有
                                            case 0:
                                                string tSqlWindows = String.Concat(
                                                    StringTable.StringTable.GetString(103154), JW_Windows.TableName,
                                                    StringTable.StringTable.GetString(103212), JW_Windows.TableName, StringTable.StringTable.GetString(109830), JW_Plan.TableName, StringTable.StringTable.GetString(103270));
                                                // Wraps the ExistStatus 0 text for windows.
                                                SqlWhere tSqlWhereWindows = PlanDal.GetWhereCustom(ESqlConnectionSign.And, tSqlWindows);
                                                tWheres.Add(tSqlWhereWindows);
                                                break;
                                            //含有
                                            case 1:
                                                string tSqlWindows2 = String.Concat(
                                                    StringTable.StringTable.GetString(103294), JW_Windows.TableName,
                                                    StringTable.StringTable.GetString(103212), JW_Windows.TableName, StringTable.StringTable.GetString(109830), JW_Plan.TableName, StringTable.StringTable.GetString(103270));
                                                // ExistStatus 1 variant for windows.
                                                SqlWhere tSqlWhereWindows2 = PlanDal.GetWhereCustom(ESqlConnectionSign.And, tSqlWindows2);
                                                tWheres.Add(tSqlWhereWindows2);
                                                break;
                                        }
                                        break;
                                    //含有与部署推广创意摘要
                                    case EDataType.Guides:
                                        // Guides case, built from JW_Guides; kept separate from
                                        // ShortGuides below, which uses its own table.
                                        switch (tSearchOverExist.ExistStatus)
                                        {
                                            //不含有
                                            case 0:
                                                string tSqlGuides = String.Concat(
                                                    StringTable.StringTable.GetString(103154), JW_Guides.TableName,
                                                    StringTable.StringTable.GetString(103212), JW_Guides.TableName, StringTable.StringTable.GetString(109830), JW_Plan.TableName, StringTable.StringTable.GetString(103270));
                                                // Wraps the ExistStatus 0 text for guides.
                                                SqlWhere tSqlWhereGuides = PlanDal.GetWhereCustom(ESqlConnectionSign.And, tSqlGuides);
                                                tWheres.Add(tSqlWhereGuides);
                                                break;
                                            //含有
                                            case 1:
                                                string tSqlGuides2 = String.Concat(
                                                    StringTable.StringTable.GetString(103294), JW_Guides.TableName,
                                                    StringTable.StringTable.GetString(103212), JW_Guides.TableName, StringTable.StringTable.GetString(109830), JW_Plan.TableName, StringTable.StringTable.GetString(103270));
                                                // ExistStatus 1 variant for guides.
                                                SqlWhere tSqlWhereGuides2 = PlanDal.GetWhereCustom(ESqlConnectionSign.And, tSqlGuides2);
                                                tWheres.Add(tSqlWhereGuides2);
                                                break;
                                        }
                                        break;
                                    //含有与部署推广创意列表项
                                    case EDataType.Lists:
                                        // Lists case, built from JW_Lists.
                                        switch (tSearchOverExist.ExistStatus)
                                        {
                                            //不含有
                                            case 0:
                                                string tSqlLists = String.Concat(
                                                    StringTable.StringTable.GetString(103154), JW_Lists.TableName,
                                                    StringTable.StringTable.GetString(103212), JW_Lists.TableName, StringTable.StringTable.GetString(109830), JW_Plan.TableName, StringTable.StringTable.GetString(103270));
                                                // Wraps the ExistStatus 0 text for lists.
                                                SqlWhere tSqlWhereLists = PlanDal.GetWhereCustom(ESqlConnectionSign.And, tSqlLists);
                                                tWheres.Add(tSqlWhereLists);
                                                break;
                                            //含有
                                            case 1:
                                                string tSqlLists2 = String.Concat(
                                                    StringTable.StringTable.GetString(103294), JW_Lists.TableName,
                                                    StringTable.StringTable.GetString(103212), JW_Lists.TableName, StringTable.StringTable.GetString(109830), JW_Plan.TableName, StringTable.StringTable.GetString(103270));
                                                // ExistStatus 1 variant for lists.
                                                SqlWhere tSqlWhereLists2 = PlanDal.GetWhereCustom(ESqlConnectionSign.And, tSqlLists2);
                                                tWheres.Add(tSqlWhereLists2);
                                                break;
                                        }
                                        break;
                                    //含有与部署推广链接
                                    case EDataType.Links:
                                        // EDataType.Links maps to the table JW_Links.
                                        switch (tSearchOverExist.ExistStatus)
                                        {
                                            //不含有
                                            case 0:
                                                // ExistStatus 0 text for links, built with fragment
                                                // 103154.
                                                string tSqlLinks = String.Concat(
                                                    StringTable.StringTable.GetString(103154), JW_Links.TableName,
                                                    StringTable.StringTable.GetString(103212), JW_Links.TableName, StringTable.StringTable.GetString(109830), JW_Plan.TableName, StringTable.StringTable.GetString(103270));
                                                SqlWhere tSqlWhereLinks = PlanDal.GetWhereCustom(ESqlConnectionSign.And, tSqlLinks);
                                                tWheres.Add(tSqlWhereLinks);
                                                break;
                                            //含有
                                            case 1:
                                                string tSqlLinks2 = String.Concat(
                                                    StringTable.StringTable.GetString(103294), JW_Links.TableName,
                                                    StringTable.StringTable.GetString(103212), JW_Links.TableName, StringTable.StringTable.GetString(109830), JW_Plan.TableName, StringTable.StringTable.GetString(103270));
                                                // ExistStatus 1 variant for links.
                                                SqlWhere tSqlWhereLinks2 = PlanDal.GetWhereCustom(ESqlConnectionSign.And, tSqlLinks2);
                                                tWheres.Add(tSqlWhereLinks2);
                                                break;
                                        }
                                        break;
                                    //含有与部署推广创意精简子链
                                    case EDataType.PCShortSublinks:
                                        // PCShortSublinks case, built from JW_PCShortSublinks
                                        // rather than JW_Sublink.
                                        switch (tSearchOverExist.ExistStatus)
                                        {
                                            //不含有
                                            case 0:
                                                string tSqlShortSublink = String.Concat(
                                                    StringTable.StringTable.GetString(103154), JW_PCShortSublinks.TableName,
                                                    StringTable.StringTable.GetString(103212), JW_PCShortSublinks.TableName, StringTable.StringTable.GetString(109830), JW_Plan.TableName, StringTable.StringTable.GetString(103270));
                                                // Reuses the local names tSqlWhereSublink and
                                                // tSqlWhereSublink2 from the Sublink case; each
                                                // lives in its own inner switch, so the names do not
                                                // clash.
                                                SqlWhere tSqlWhereSublink = PlanDal.GetWhereCustom(ESqlConnectionSign.And, tSqlShortSublink);
                                                tWheres.Add(tSqlWhereSublink);
                                                break;
                                            //含有
                                            case 1:
                                                string tSqlShortSublink2 = String.Concat(
                                                    StringTable.StringTable.GetString(103294), JW_PCShortSublinks.TableName,
                                                    StringTable.StringTable.GetString(103212), JW_PCShortSublinks.TableName, StringTable.StringTable.GetString(109830), JW_Plan.TableName, StringTable.StringTable.GetString(103270));
                                                // ExistStatus 1 variant for PC short sublinks.
                                                SqlWhere tSqlWhereSublink2 = PlanDal.GetWhereCustom(ESqlConnectionSign.And, tSqlShortSublink2);
                                                tWheres.Add(tSqlWhereSublink2);
                                                break;
                                        }
                                        break;
                                    //含有与部署推广创意精简子链(M)
                                    case EDataType.MobileShortSublinks:
                                        // MobileShortSublinks case, built from
                                        // JW_MobileShortSublinks; a separate table from the PC
                                        // variant above.
                                        switch (tSearchOverExist.ExistStatus)
                                        {
                                            //不含有
                                            case 0:
                                                string tSqlMShortSublink = String.Concat(
                                                    StringTable.StringTable.GetString(103154), JW_MobileShortSublinks.TableName,
                                                    StringTable.StringTable.GetString(103212), JW_MobileShortSublinks.TableName, StringTable.StringTable.GetString(109830), JW_Plan.TableName, StringTable.StringTable.GetString(103270));
                                                // Wraps the ExistStatus 0 text for mobile short
                                                // sublinks.
                                                SqlWhere tSqlWhereMSublink = PlanDal.GetWhereCustom(ESqlConnectionSign.And, tSqlMShortSublink);
                                                tWheres.Add(tSqlWhereMSublink);
                                                break;
                                            //含有
                                            case 1:
                                                string tSqlMShortSublink2 = String.Concat(
                                                    StringTable.StringTable.GetString(103294), JW_MobileShortSublinks.TableName,
                                                    StringTable.StringTable.GetString(103212), JW_MobileShortSublinks.TableName, StringTable.StringTable.GetString(109830), JW_Plan.TableName, StringTable.StringTable.GetString(103270));
                                                // ExistStatus 1 variant for mobile short sublinks.
                                                SqlWhere tSqlWhereMSublink2 = PlanDal.GetWhereCustom(ESqlConnectionSign.And, tSqlMShortSublink2);
                                                tWheres.Add(tSqlWhereMSublink2);
                                                break;
                                        }
                                        break;
                                    //含有与部署推广创意精简摘要
                                    case EDataType.ShortGuides:
                                        // ShortGuides case, built from JW_ShortGuides; last of the
                                        // supported data types.
                                        switch (tSearchOverExist.ExistStatus)
                                        {
                                            //不含有
                                            case 0:
                                                string tSqlShortGuides = String.Concat(
                                                   StringTable.StringTable.GetString(103154), JW_ShortGuides.TableName,
                                                    StringTable.StringTable.GetString(103212), JW_ShortGuides.TableName, StringTable.StringTable.GetString(109830), JW_Plan.TableName, StringTable.StringTable.GetString(103270));
                                                // Wraps the ExistStatus 0 text for short guides.
                                                SqlWhere tSqlWhereShortGuides = PlanDal.GetWhereCustom(ESqlConnectionSign.And, tSqlShortGuides);
                                                tWheres.Add(tSqlWhereShortGuides);
                                                break;
                                            //含有
                                            case 1:
                                                string tSqlShortGuides2 = String.Concat(
                                                    StringTable.StringTable.GetString(103294), JW_ShortGuides.TableName,
                                                    StringTable.StringTable.GetString(103212), JW_ShortGuides.TableName, StringTable.StringTable.GetString(109830), JW_Plan.TableName, StringTable.StringTable.GetString(103270));
                                                // ExistStatus 1 variant for short guides.
                                                SqlWhere tSqlWhereShortGuides2 = PlanDal.GetWhereCustom(ESqlConnectionSign.And, tSqlShortGuides2);
                                                tWheres.Add(tSqlWhereShortGuides2);
                                                break;
                                        }
                                        break;
                                }
                                // Ends the Exist case of the outer switch, returning control to
                                // the foreach for the next key.
                                break;
                        }
                    }
                }
            }
            catch (Exception tEx)
            {
                // The exception is logged and swallowed; the caller cannot tell a failed build
                // from a search that simply had fewer conditions.
                ServiceLocator.GetLogParent().Print.Error(tEx);
            }

            #endregion

            #region 返回对象

            // Returns the collected conditions, each joined with And; an empty list means no
            // filtering was requested or nothing could be built.
            return tWheres;

            #endregion
        }

        /// <summary>
        /// 获取查询条件对象General-Index(判断数量)
        /// </summary>
        /// <param name="aIndexs">索引集合表</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SqlWhere GetIndexSearchWhere(List<Int64> aIndexs)
        {
            #region 条件组合对象

            // The condition depends only on the count: none gives equality against -1, one gives
            // equality, more gives containment. For example, an empty list gives value = -1; [42]
            // gives value = 42; [3, 7, 9] gives a containment over all three.
            try
            {
                //null或空集合
                if (aIndexs == null || aIndexs.Count == 0)
                {
                    // A null or empty list does not become an empty containment; it becomes an
                    // equality against the fixed value -1 on the string-table field 12488.
                    return PlanDal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), -1);
                }
                //一个值
                if (aIndexs.Count == 1)
                {
                    // A single index uses plain equality instead of a one-element containment. All
                    // three branches use the same field and the And sign.
                    return PlanDal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), aIndexs[0]);
                }
                //其它
                return PlanDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), aIndexs);
            }
            catch (Exception tEx)
            {
                // Logs the exception rather than rethrowing it.
                ServiceLocator.GetLogParent().Print.Error(tEx);
                // Unlike GetPlanSearchWheres, which always returns a list, this method returns
                // null on failure, so callers must check for null before using the condition.
                return null;
            }
            #endregion
        }

        #endregion
    }
}
