// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.
using System.Collections.Generic;

namespace Privonex.MainSDK.Models.Soft
{
    /// <summary>
    /// 关于信息的一组（gname 组名，img 图片地址，list 条目）
    /// </summary>
    public class AboutData
    {
        public string gname { get; set; }

        public string img { get; set; }

        public List<Item> list { get; set; } = new List<Item>();

        /// <summary>
        /// 一个条目（name 文字，link 链接，tag 按钮文字）
        /// </summary>
        public class Item
        {
            public string name { get; set; }

            public string link { get; set; }

            public string tag { get; set; }
        }
    }
}
