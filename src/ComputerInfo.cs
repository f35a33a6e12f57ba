/*
 * Builds a machine identifier for the local Windows machine by asking WMI for the processor ID,
 * the base board product and a network adapter's MAC address, then joining the three. Each helper
 * query runs on its own and turns any exception into an empty string, so one failed query does not
 * stop the others.
 */
using System;
using System.Linq;
using System.Management;

namespace VELROLIO.Utils
{
    /// <summary>
    /// 机器码获取类
    /// </summary>
    class ComputerInfo
    {
        /// <summary>
        /// The parts are joined in the fixed order CPU, board, MAC, with no separator. A part that
        /// comes back empty just shortens the string: "AB" + "" + "CD" gives "ABCD".
        /// </summary>
        public static string GetComputerInfo()
        {
            string cpuSerialNumber = string.Empty;
            string baseBoardSerialNumber = string.Empty;
            string macAddress = string.Empty;
            string computerInfo = string.Empty;

            // 获取 CPU 序列号
            cpuSerialNumber = GetCPUSerialNumber();

            // 获取主板序列号
            baseBoardSerialNumber = GetBaseBoardInfo();

            // 获取 MAC 地址
            macAddress = GetMacAddress();

            // 拼接以上三部分为加密串
            computerInfo = cpuSerialNumber + baseBoardSerialNumber + macAddress;

            return computerInfo;
        }

        /// <summary>
        /// 获取CPU硬件信息
        /// </summary>
        /// <returns></returns>
        private static string GetCPUSerialNumber()
        {
            try
            {
                ManagementObjectSearcher cpuSearch = new ManagementObjectSearcher("Select * From Win32_Processor");
                string cpuInfo = string.Empty;
                // When several processors are returned, each pass overwrites cpuInfo, so the last
                // instance's ID wins. With none, the empty string stays.
                foreach (ManagementObject mobj in cpuSearch.Get())
                {
                    cpuInfo = mobj["ProcessorId"].ToString().Trim();
                }
                return cpuInfo;
            }
            catch
            {
                // Any failure, including a null ProcessorId whose ToString throws, gives an empty
                // part rather than an exception.
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取BIOS信息（目前不稳累不稳定）
        /// </summary>
        /// <returns></returns>
        private static string GetBIOSInfo()
        {
            try
            {
                ManagementObjectSearcher biosSearch = new ManagementObjectSearcher("Select * From Win32_BIOS");
                string biosInfo = string.Empty;
                foreach (ManagementObject mobj in biosSearch.Get())
                {
                    biosInfo = mobj["SerialNumber"].ToString().Trim();
                }
                return biosInfo;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取主板信息
        /// </summary>
        /// <returns></returns>
        private static string GetBaseBoardInfo()
        {
            try
            {
                ManagementObjectSearcher baseBoardSearch = new ManagementObjectSearcher("Select * from Win32_BaseBoard");
                string baseBoardInfo = string.Empty;
                foreach (ManagementObject mobj in baseBoardSearch.Get())
                {
                    // Unlike the CPU and MAC values, this one is not trimmed, so spaces reported
                    // by WMI become part of the identifier.
                    baseBoardInfo = mobj["Product"].ToString();
                }
                return baseBoardInfo;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取网卡硬件地址
        /// </summary>
        /// <returns></returns>
        private static string GetMacAddress()
        {
            try
            {
                // Only adapters that report a MAC address and whose manufacturer is not Microsoft
                // are queried, and the loop below keeps the last match.
                ManagementObjectSearcher mac = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapter WHERE ((MACAddress Is Not NULL) AND (Manufacturer <> 'Microsoft'))");
                string macAddress = string.Empty;
                foreach (ManagementObject mo in mac.Get())
                {
                    macAddress = mo["MACAddress"].ToString().Trim();
                }
                return macAddress;
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
