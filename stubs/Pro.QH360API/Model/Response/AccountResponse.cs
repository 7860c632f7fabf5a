// Stand-in for the ad platform's API client: the account service's response models.

using System.Collections.Generic;

namespace Pro.QH360API.Model.Response.AccountResponse
{
    /// <summary>
    /// 账户信息
    /// </summary>
    public class GetInfoType
    {
        public long uid { get; set; }

        public string userName { get; set; }

        public string companyName { get; set; }

        public double balance { get; set; }

        public double budget { get; set; }

        public double mvBudget { get; set; }

        public double appBudget { get; set; }

        public int status { get; set; }

        /// <summary>
        /// 逗号分隔
        /// </summary>
        public string allowDomain { get; set; }

        /// <summary>
        /// 逗号分隔
        /// </summary>
        public string allowMobileDomain { get; set; }

        public string industry1 { get; set; }

        public string industry2 { get; set; }

        public string allowDevice { get; set; }

        public int isMedical { get; set; }

        public string agency { get; set; }

        public string category { get; set; }

        public string email { get; set; }

        public string resources { get; set; }
    }

    /// <summary>
    /// 创建整户导出文件
    /// </summary>
    public class GetAllObjectsType
    {
        public string fileId { get; set; }
    }

    /// <summary>
    /// 导出文件状态：isGenerated 为 waiting、generating、success、failed 或 expired
    /// </summary>
    public class GetFileStateType
    {
        public string isGenerated { get; set; }

        public string fileMd5 { get; set; }

        /// <summary>
        /// 文件地址（本地文件的 file:// 地址）
        /// </summary>
        public string filePath { get; set; }

        public long fileSize { get; set; }
    }

    public class GetExcludeIpType
    {
        public List<string> excludeIpList { get; set; }
    }

    public class UpdateBudgetType
    {
        public double budget { get; set; }
    }

    public class UpdateExcludeIpType
    {
        public List<string> excludeIpList { get; set; }
    }

    /// <summary>
    /// 代理登录结果：代理下的客户账户
    /// </summary>
    public class ManagerLoginType
    {
        public List<ManagerLoginItem> customerList { get; set; }
    }

    public class ManagerLoginItem
    {
        public long uid { get; set; }

        public string userName { get; set; }

        public string accessToken { get; set; }
    }

    /// <summary>
    /// 账户下全部计划的ID
    /// </summary>
    public class GetCampaignIdListType
    {
        public List<long> campaignIdList { get; set; }
    }
}
