/*
 * Static, writable sample strings and addresses for the idea and sublink preview.
 * PicIdea_OnlineUrl and Sublink_Desc5 start empty, and any of the values may be overwritten at run
 * time.
 */
namespace Editor.Domain.Config
{
    public class PreviewConfig
    {
        public static string Idea_ShowUrl = "http://www.baidu.cn";
        public static string Idea_VisitUrl = "http://www.baidu.com/?tn=iphone";
        public static string Idea_MobileShowUrl = "http://www.baidu.cn";
        public static string Idea_MobileVisitUrl = "http://www.baidu.com/?tn=iphone";
        public static string Idea_Title = "方案预览";
        public static string Idea_Desc1 = "添加围绕（产品/服务）精准的描述文字";
        public static string Idea_Desc2 = "添加包含（产品概念/口碑/价格/活动内容等）的描述文字";
        public static string PicIdea_OnlineUrl = "";
        /// <summary>
        /// The &amp;nbsp; entities here and in Sublink_Desc3 only render as spaces when the text is
        /// placed into HTML; as plain text they appear literally.
        /// </summary>
        public static string Sublink_Desc1 = "风格 &nbsp;&nbsp;&nbsp;&nbsp;|&nbsp;";
        public static string Sublink_Desc2 = "多色可选 |";
        public static string Sublink_Desc3 = "尺码&nbsp;&nbsp;&nbsp;|&nbsp;";
        public static string Sublink_Desc4 = "包括20/25/35cm三个码";
        public static string Sublink_Desc5 = "";
        public static string Sublink_DescUrl = "http://www.baidu.cn";

        public static string PreviewSublinkDesc = "添加包含（产品概念/口碑/价格/活动内容等）的描述文字";
    }
}
