/*
 * Queries WMI for every instance of the hardware class named by hardType and collects the values
 * of one property whose text contains "COM". A property name unknown to WMI yields null instead of
 * an array.
 */
using System;
using System.Collections.Generic;
using System.Management;

namespace ComputerHardware
{
    public class SerialPortInfo
    {
        /// <summary>
        /// 初始化 SerialPortInfo 类的新实例
        /// </summary>
        public SerialPortInfo()
        {

        }
        /// <summary>
        /// 获取制定硬件类型的多项信息
        /// </summary>
        /// <param name="hardType">硬件类型</param>
        /// <param name="propKey">查询的属性</param>
        /// <returns>特定属性的属性值</returns>
        public String[] MulGetHardwareInfo(HardwareEnum hardType, string propKey)
        {
            List<String> strs = new List<String>();
            try
            {
                // The enum value is concatenated into the WQL text, so its name becomes the WMI
                // class queried; the searcher and the result collection are disposed when the
                // block ends.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from " + hardType))
                {
                    using (ManagementObjectCollection hardInfos = searcher.Get())
                    {
                        foreach (ManagementObject hardInfo in hardInfos)
                        {
                            // Each returned ManagementObject is disposed once its property has
                            // been read.
                            using (hardInfo)
                            {
                                // Instances where the property has no value are skipped rather
                                // than added as empty strings.
                                if (hardInfo.Properties[propKey].Value != null)
                                {
                                    // The match is a case-sensitive substring test, so "com" in
                                    // lower case is not kept.
                                    if (hardInfo.Properties[propKey].Value.ToString().Contains("COM"))
                                    {
                                        strs.Add(hardInfo.Properties[propKey].Value.ToString());
                                    }
                                }
                            }
                        }
                    }
                }
                // No match gives an empty array, and ManagementExceptions with any other error
                // code are not caught.
                return strs.ToArray();
            }
            catch (ManagementException e) when (e.ErrorCode == ManagementStatus.NotFound)
            {
                // An unknown property name throws ManagementException (NotFound) from the indexer,
                // so callers get null instead of an empty array.
                return null;
            }
            finally { strs = null; }
        }
    }
}
