using Report.Model;

namespace Report.Bll.BCommons
{
    /// <summary>
    /// 报告的公共换算
    /// </summary>
    public static class BCommon
    {
        /// <summary>
        /// 接口返回的设备类型（pc/computer、mobile/wap，大小写不论）换成设备类型；其余为全部
        /// </summary>
        public static DeviceType ConvertToDeviceType(string aType)
        {
            switch ((aType ?? string.Empty).ToLowerInvariant())
            {
                case "pc":
                case "computer":
                    return DeviceType.PC;
                case "mobile":
                case "wap":
                    return DeviceType.Mobile;
                default:
                    return DeviceType.All;
            }
        }
    }
}
