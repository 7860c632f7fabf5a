// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): the layout of the local user file.
using System.Collections.Generic;
using Privonex.MainSDK.Models;
using Privonex.MainSDK.Models.Soft;

namespace Privonex.MainSDK.Local
{
    /// <summary>
    /// 本地用户文件的内容
    /// </summary>
    internal class StoreData
    {
        public List<StoreUser> Users { get; set; } = new List<StoreUser>();

        /// <summary>
        /// 商品目录（没有时为空）
        /// </summary>
        public List<StoreGoods> Goods { get; set; } = new List<StoreGoods>();

        public List<Goods_Legal> LegalGoods { get; set; } = new List<Goods_Legal>();

        /// <summary>
        /// 关于信息，按产品编号
        /// </summary>
        public Dictionary<string, List<AboutData>> About { get; set; } = new Dictionary<string, List<AboutData>>();

        public List<SoftCenterItem> SoftCenter { get; set; } = new List<SoftCenterItem>();

        /// <summary>
        /// 应用设置，按 EAppDianjingInfo 名
        /// </summary>
        public Dictionary<string, ResSoftDianjing> AppSettings { get; set; } = new Dictionary<string, ResSoftDianjing>();
    }

    /// <summary>
    /// 一个用户
    /// </summary>
    internal class StoreUser
    {
        public long Id { get; set; }

        public string UName { get; set; }

        /// <summary>
        /// 密码的 SHA-256（十六进制小写）
        /// </summary>
        public string PwdHash { get; set; }

        public string Mobile { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// 绑定的帐户
        /// </summary>
        public List<StoreAccount> Accounts { get; set; } = new List<StoreAccount>();

        /// <summary>
        /// 解绑过的帐户
        /// </summary>
        public List<StoreAccount> History { get; set; } = new List<StoreAccount>();

        public List<ResUserAgent> Agents { get; set; } = new List<ResUserAgent>();

        /// <summary>
        /// 上报过的帐户资料（最近的在后，最多 MaxReports 条）
        /// </summary>
        public List<DJ_Info> Reports { get; set; } = new List<DJ_Info>();

        public const int MaxReports = 100;
    }

    /// <summary>
    /// 一个帐户
    /// </summary>
    internal class StoreAccount
    {
        public long AccID { get; set; }

        public string AccName { get; set; }

        public string LName { get; set; }

        public string Pwd { get; set; }

        public string AccessToken { get; set; }

        public EPlatform Platform { get; set; }

        public EProduct PT { get; set; }

        public int PA_ID { get; set; }

        public string PA_Name { get; set; }

        public string CompanyName { get; set; }

        public string Industry1 { get; set; }

        public string Industry2 { get; set; }

        public ResGetAccList ToRes()
        {
            return new ResGetAccList()
            {
                AccID = AccID,
                AccName = AccName,
                LName = LName,
                AccessToken = AccessToken,
                Platform = Platform,
                PA_ID = PA_ID,
                PA_Name = PA_Name,
                QH360Data = new QH360AttachData() { IsCloud = 1, CompanyName = CompanyName, Industry1 = Industry1, Industry2 = Industry2 }
            };
        }
    }

    /// <summary>
    /// 商品目录的一项
    /// </summary>
    internal class StoreGoods
    {
        public int GoodsId { get; set; }

        /// <summary>
        /// 所属产品编号
        /// </summary>
        public int ProId { get; set; }

        public string GoodsName { get; set; }

        public string Note { get; set; }

        public double DisPrice { get; set; }

        public double DisYearPrice { get; set; }

        public string ProVersion { get; set; }

        public bool IsMP { get; set; }

        public bool IsYP { get; set; }

        public ResUserGetGoods ToRes()
        {
            return new ResUserGetGoods() { GoodsId = GoodsId, GoodsName = GoodsName, Note = Note, DisPrice = DisPrice, DisYearPrice = DisYearPrice, ProVersion = ProVersion, IsMP = IsMP, IsYP = IsYP };
        }
    }
}
