/*
 * Defines plain data holders for a product catalogue. AppInfo carries an ID, name, platform and
 * description. MProduct pairs a product type and name with an AppInfo plus icon data.
 * ResultAppstor groups MProduct lists under each platform key and adds a completion flag.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Privonex.MainSDK;

namespace Editor.Domain.Common
{
    /// <summary>
    /// appInfo文件的对象格式
    /// </summary>
    public class AppInfo
    {
        /// <summary>
        /// 标识ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 产品名字
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 平台
        /// </summary>
        public  EPlatform Plat { get; set; }

        /// <summary>
        /// 产品描述
        /// </summary>
        public string Desc { get; set; }
    }

    /// <summary>
    /// 在展示界面的专用对象
    /// </summary>
    public class MProduct
    {
        public EProduct AppType { get; set; }

        public string AppName { get; set; }

        public AppInfo Detailed { get; set; }

        /// <summary>
        /// The raw icon bytes and the BitmapImage below are separate properties, and nothing in
        /// this class keeps them in step.
        /// </summary>
        public byte[] AppIconByte { get; set; }

        public BitmapImage AppIcon { get; set; }
    }
    /// <summary>
    /// 返回值对象
    /// </summary>
    public class ResultAppstor
    {
        private Dictionary<EPlatform, List<MProduct>> dAppDic;

        /// <summary>
        /// 加载文件是否完成
        /// </summary>
        public bool IsComplete { get; set; }
        /// <summary>
        /// 平台包含列表
        /// </summary>
        public Dictionary<EPlatform,List<MProduct>> AppDic
        {
            get
            {
                // Because the dictionary is created on first read, AppDic never returns null, even
                // after null was assigned through the setter.
                if(this.dAppDic == null)
                {
                    this.dAppDic = new Dictionary<EPlatform, List<MProduct>>();
                }
                return this.dAppDic;
            }
            set { this.dAppDic = value; }
        }
    }
}
