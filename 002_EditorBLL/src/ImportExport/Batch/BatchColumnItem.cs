/*
 * Defines the column layouts for batch import, where each BatchColumnItem pairs a JW_WeightHistory
 * column key with a data type and a display title. BatchColumnSource holds six static lists, a
 * Select and a Contain variant for each of Group, Idea and Keyword. Every list is built once at
 * type initialization, and its entries keep the order written here. Each Contain list repeats the
 * columns of its Select list and adds plan-related columns in front.
 */
using Pro.Common;
using Editor.Domain;
using Editor.Domain.CommEnum;
using Editor.Domain.ConstName;
using Editor.Domain.ConstName.Table;
using System.Collections.Generic;

namespace Editor.BLL.ImportExport.Batch
{
    /// <summary>
    /// A plain data holder with no validation; any of its three properties may be null or default
    /// unless the code that builds it sets them.
    /// </summary>
    public class BatchColumnItem
    {
        /// <summary>
        /// 导入文件中对应的列头
        /// </summary>
        public string Column { get; set; }
        /// <summary>
        /// 导入列的类型
        /// </summary>
        public EDataType DataType {get;set;}
        /// <summary>
        /// 导入列的标题，展示用
        /// </summary>
        public string Title { get; set; }
    }


    /// <summary>
    /// The lists are public, static and not readonly, so every caller shares the same instances,
    /// and a change made by one caller, or a reassignment of a field, affects all later users.
    /// </summary>
    public class BatchColumnSource
    {
        /// <summary>
        /// Three Group columns: plan name, ad group name and account. All of their titles end with
        /// an asterisk.
        /// </summary>
        public static List<BatchColumnItem> Select_Group_Source = new List<BatchColumnItem>() {
                   new BatchColumnItem(){  DataType = EDataType.Group , Column = JW_WeightHistory.PlanName,Title = "推广计划*"},
                   new BatchColumnItem(){  DataType = EDataType.Group , Column = JW_WeightHistory.AdgroupName ,Title = AdgroupStr.AdgroupName + "*" },
                   new BatchColumnItem(){  DataType = EDataType.Group , Column = JW_WeightHistory.ACCOUNT ,Title = AccountStr.SouArae + "*" },
        };
        /// <summary>
        /// Eight Idea columns, with the creative ID first and the account last. The titles between
        /// them come from AdideaStr constants and have no asterisk.
        /// </summary>
        public static List<BatchColumnItem> Select_Idea_Source = new List<BatchColumnItem>() {
                   new BatchColumnItem(){  DataType = EDataType.Idea , Column = JW_WeightHistory.ADCREATIVE_ID ,Title="创意ID*"},
                   new BatchColumnItem(){  DataType = EDataType.Idea , Column = JW_WeightHistory.ADCLASSS ,Title=AdideaStr.Adclasss},
                   new BatchColumnItem(){  DataType = EDataType.Idea , Column = JW_WeightHistory.TITLE   ,Title=AdideaStr.Title},
                   new BatchColumnItem(){  DataType = EDataType.Idea , Column = JW_WeightHistory.PURPOSEURL ,Title=AdideaStr.Purposeurl},
                   new BatchColumnItem(){  DataType = EDataType.Idea , Column = JW_WeightHistory.DESCRIPTION ,Title=AdideaStr.Description},
                   new BatchColumnItem(){  DataType = EDataType.Idea , Column = JW_WeightHistory.MOBILEPURPOSEURL ,Title=AdideaStr.Mobilepurposeurl},
                   new BatchColumnItem(){  DataType = EDataType.Idea , Column = JW_WeightHistory.SHOWURL ,Title=AdideaStr.Showurl},
                   new BatchColumnItem(){ DataType = EDataType.Idea , Column = JW_WeightHistory.ACCOUNT ,Title = AccountStr.SouArae + "*" },
                   };
        /// <summary>
        /// Six Keyword columns: phrase, the creative ID to write, ad group name, both purpose URLs
        /// and account. PURPOSEURL and MOBILEPURPOSEURL reuse the AdideaStr titles.
        /// </summary>
        public static List<BatchColumnItem> Select_Keyword_Source = new List<BatchColumnItem>() {
                   new BatchColumnItem(){ DataType = EDataType.Keyword , Column = JW_WeightHistory.PHRASE ,Title = "关键词*"} ,
                   new BatchColumnItem(){ DataType = EDataType.Keyword , Column = JW_WeightHistory.WRITEPID ,Title = "写入创意ID*"},
                   new BatchColumnItem(){ DataType = EDataType.Keyword , Column = JW_WeightHistory.AdgroupName ,Title = AdgroupStr.AdgroupName + "*"},
                   new BatchColumnItem(){ DataType = EDataType.Keyword , Column = JW_WeightHistory.PURPOSEURL ,Title = AdideaStr.Purposeurl},
                   new BatchColumnItem(){ DataType = EDataType.Keyword , Column = JW_WeightHistory.MOBILEPURPOSEURL ,Title = AdideaStr.Mobilepurposeurl},
                   new BatchColumnItem(){ DataType = EDataType.Keyword , Column = JW_WeightHistory.ACCOUNT ,Title = AccountStr.SouArae + "*" },
            };

        /// <summary>
        /// The same three columns as Select_Group_Source, preceded by JW_WeightHistory.PLANNAME.
        /// PLANNAME and PlanName are separate members, and both appear in this list.
        /// </summary>
        public static List<BatchColumnItem> Contain_Group_Source = new List<BatchColumnItem>(){
                   new BatchColumnItem(){  DataType = EDataType.Group , Column = JW_WeightHistory.PLANNAME ,Title = "新计划名*"} ,
                   new BatchColumnItem(){  DataType = EDataType.Group , Column = JW_WeightHistory.PlanName ,Title = "推广计划*"} ,
                   new BatchColumnItem(){  DataType = EDataType.Group , Column = JW_WeightHistory.AdgroupName ,Title = AdgroupStr.AdgroupName + "*" },
                   new BatchColumnItem(){  DataType = EDataType.Group , Column = JW_WeightHistory.ACCOUNT ,Title = AccountStr.SouArae + "*" },
            };

        /// <summary>
        /// The eight Select_Idea_Source columns, preceded by PLANNAME and ADGROUPNAME. This gives
        /// ten entries, with the account still last.
        /// </summary>
        public static List<BatchColumnItem> Contain_Idea_Source = new List<BatchColumnItem>() {
                   new BatchColumnItem(){  DataType = EDataType.Idea , Column = JW_WeightHistory.PLANNAME ,Title="新计划名*"},
                   new BatchColumnItem(){  DataType = EDataType.Idea , Column = JW_WeightHistory.ADGROUPNAME ,Title="推广计划*"},
                   new BatchColumnItem(){  DataType = EDataType.Idea , Column = JW_WeightHistory.ADCREATIVE_ID ,Title="创意ID*"},
                   new BatchColumnItem(){  DataType = EDataType.Idea , Column = JW_WeightHistory.ADCLASSS ,Title=AdideaStr.Adclasss},
                   new BatchColumnItem(){  DataType = EDataType.Idea , Column = JW_WeightHistory.TITLE   ,Title=AdideaStr.Title},
                   new BatchColumnItem(){  DataType = EDataType.Idea , Column = JW_WeightHistory.PURPOSEURL ,Title=AdideaStr.Purposeurl},
                   new BatchColumnItem(){  DataType = EDataType.Idea , Column = JW_WeightHistory.DESCRIPTION ,Title=AdideaStr.Description},
                   new BatchColumnItem(){  DataType = EDataType.Idea , Column = JW_WeightHistory.MOBILEPURPOSEURL ,Title=AdideaStr.Mobilepurposeurl},
                   new BatchColumnItem(){  DataType = EDataType.Idea , Column = JW_WeightHistory.SHOWURL ,Title=AdideaStr.Showurl},
                   new BatchColumnItem(){ DataType = EDataType.Idea , Column = JW_WeightHistory.ACCOUNT ,Title = AccountStr.SouArae + "*" },
                   };
        /// <summary>
        /// The six Select_Keyword_Source columns, preceded by PLANNAME and ADGROUPNAME, for eight
        /// entries. Both ADGROUPNAME and AdgroupName are present as separate columns.
        /// </summary>
        public static List<BatchColumnItem> Contain_Keyword_Source = new List<BatchColumnItem>() {
                   new BatchColumnItem(){ DataType = EDataType.Keyword , Column = JW_WeightHistory.PLANNAME ,Title = "新计划名*"},
                   new BatchColumnItem(){ DataType = EDataType.Keyword , Column = JW_WeightHistory.ADGROUPNAME ,Title = "推广计划*"},
                   new BatchColumnItem(){ DataType = EDataType.Keyword , Column = JW_WeightHistory.PHRASE ,Title = "关键词*"},
                   new BatchColumnItem(){ DataType = EDataType.Keyword , Column = JW_WeightHistory.WRITEPID ,Title = "写入创意ID*"},
                   new BatchColumnItem(){ DataType = EDataType.Keyword , Column = JW_WeightHistory.AdgroupName ,Title = AdgroupStr.AdgroupName + "*"},
                   new BatchColumnItem(){ DataType = EDataType.Keyword , Column = JW_WeightHistory.PURPOSEURL ,Title = AdideaStr.Purposeurl},
                   new BatchColumnItem(){ DataType = EDataType.Keyword , Column = JW_WeightHistory.MOBILEPURPOSEURL ,Title = AdideaStr.Mobilepurposeurl},
                   new BatchColumnItem(){ DataType = EDataType.Keyword , Column = JW_WeightHistory.ACCOUNT ,Title = AccountStr.SouArae + "*" },
                   };
    }
}
