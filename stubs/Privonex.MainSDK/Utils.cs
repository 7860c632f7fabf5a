// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;

namespace Privonex.MainSDK
{
    /// <summary>
    /// 本机信息
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// 入口程序的版本
        /// </summary>
        public static string Version()
        {
            Assembly _Entry = Assembly.GetEntryAssembly();
            Version _Version = _Entry == null ? null : _Entry.GetName().Version;
            return _Version == null ? "0.0.0.0" : _Version.ToString();
        }

        /// <summary>
        /// 处理器标识（取处理器架构与个数）
        /// </summary>
        public static string GetCPUId()
        {
            return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture + "-" + Environment.ProcessorCount;
        }

        /// <summary>
        /// 物理内存（字节）
        /// </summary>
        public static string GetPhysicalMemory()
        {
            return GC.GetGCMemoryInfo().TotalAvailableMemoryBytes.ToString();
        }

        /// <summary>
        /// 第一块在用的物理网卡的 MAC，没有时为空串
        /// </summary>
        public static string GetHostPhyMACString()
        {
            try
            {
                NetworkInterface _Nic = NetworkInterface.GetAllNetworkInterfaces()
                    .FirstOrDefault(c => c.NetworkInterfaceType != NetworkInterfaceType.Loopback && c.OperationalStatus == OperationalStatus.Up);
                return _Nic == null ? string.Empty : _Nic.GetPhysicalAddress().ToString();
            }
            catch (NetworkInformationException)
            {
                return string.Empty;
            }
        }
    }
}
