using Privonex.MainSDK;

namespace Pro.Launcher.Model
{
    /// <summary>
    /// 保存的登录用户（用户名 un、密码 up；IsDefault 为默认用户）
    /// </summary>
    public class MUserTemp
    {
        public string un { get; set; }

        public string up { get; set; }

        public bool IsDefault { get; set; }
    }

    /// <summary>
    /// 交给其他产品的登录信息
    /// </summary>
    public class MPlatLoginInfo
    {
        public string un { get; set; }

        public string up { get; set; }

        public EProduct PoductType { get; set; }
    }
}
