/*
 * Dumps hardware and firmware details to the debug log, either by querying WMI classes through
 * System.Management or by reading a Linux sysfs DMI file. Each test method stands alone and only
 * writes log entries. ReadSysFS is the only member that returns a value, and it gives null instead
 * of throwing when the file is absent or unreadable. All methods share the static class logger.
 */
using System;
using System.IO;
using System.Management;

namespace IxdaLin.Utils
{
    public class BIOSUtil
    {
        /// <summary>
        /// Shared by every static method here. All entries are written at Debug level, so they show
        /// up only when NLog is set to keep that level.
        /// </summary>
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Enumerates every Win32_ComputerSystemProduct instance and logs each of its properties as
        /// a name and value pair. The output therefore lists whatever properties WMI reports rather
        /// than a fixed set.
        /// </summary>
        public static void testInfo1()
        {
            using ManagementClass mbs = new ManagementClass("Win32_ComputerSystemProduct");
            using var instances = mbs.GetInstances();
            if (instances.Count != 0)
            {
                foreach (var instance in instances)
                {
                    var managementObject = (ManagementObject)instance;
                    foreach (PropertyData propertyData in managementObject.Properties)
                    {
                        logger.Debug("{0}: {1}", propertyData.Name, propertyData.Value);
                    }
                }
            }
        }

        public static void testInfo2()
        {
            using ManagementClass mbs = new ManagementClass("Win32_ComputerSystem");
            using var instances = mbs.GetInstances();
            if (instances.Count != 0)
            {
                foreach (ManagementObject item in instances)
                {
                    logger.Debug(string.Format("Manufacturer: {0}", item["Manufacturer"]));
                    logger.Debug(string.Format("Model: {0}", item["Model"]));
                }
            }
        }




        public static void testRead() 
        {
            // The sysfs path exists on Linux. Elsewhere ReadSysFS returns null, and the log line
            // shows just the "productName:" prefix.
            var productName = ReadSysFS("/sys/class/dmi/id/product_name");
            logger.Debug("productName:" + productName);
        }
        /// <summary>
        /// Returns the first line of the file, which leaves out the trailing newline. It gives null
        /// when the file is missing, when it is empty, or when opening or reading throws.
        /// </summary>
        internal static string ReadSysFS(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    using (StreamReader sr = new StreamReader(path))
                    {
                        return sr.ReadLine();
                    }
                }
                else return null;
            }
            catch { return null; }
        }

        /// <summary>
        /// Runs a WQL query over Win32_BIOS and logs a fixed list of properties for each result.
        /// </summary>
        public static void testInfo()
        {
            using ManagementObjectSearcher query = new ManagementObjectSearcher("SELECT * FROM Win32_BIOS");
            using ManagementObjectCollection queryCollection = query.Get();
            foreach (ManagementObject mo in queryCollection)
            {
                logger.Debug(string.Format("Name : {0}", mo["Name"]));
                // BIOSVersion is an array of strings, and its parts are joined with no separator,
                // so {"A", "B"} is logged as AB. Starting from a null string works because null
                // plus a string yields that string.
                string[] propData = (string[])mo["BIOSVersion"];
                var propDataStr = default(string);
                foreach (String obj in propData)
                {
                    propDataStr += obj;
                }
                logger.Debug("BIOSVersion : " + propDataStr);
                logger.Debug(string.Format("Caption : {0}", mo["Caption"]));
                logger.Debug(string.Format("Description : {0}", mo["Description"]));
                // Convert.ToUInt16 turns a null property into 0, so a missing value is logged as 0
                // rather than blank.
                logger.Debug(string.Format("InstallableLanguages : {0}", Convert.ToUInt16(mo["InstallableLanguages"])));
                logger.Debug(string.Format("InstallDate : {0}", mo["InstallDate"]));
                logger.Debug(string.Format("Manufacturer : {0}", mo["Manufacturer"]));
                logger.Debug(string.Format("PrimaryBIOS : {0}", mo["PrimaryBIOS"]));
                logger.Debug(string.Format("ReleaseDate : {0}", mo["ReleaseDate"]));
                logger.Debug(string.Format("SerialNumber : {0}", mo["SerialNumber"]));
                logger.Debug(string.Format("SMBIOSBIOSVersion : {0}", mo["SMBIOSBIOSVersion"]));
                logger.Debug(string.Format("SMBIOSMajorVersion : {0}", mo["SMBIOSMajorVersion"]));
                logger.Debug(string.Format("SMBIOSMinorVersion : {0}", mo["SMBIOSMinorVersion"]));
                logger.Debug(string.Format("SMBIOSMinorVersion : {0}", mo["SMBIOSMinorVersion"]));
                logger.Debug(string.Format("SoftwareElementID : {0}", mo["SoftwareElementID"]));
                logger.Debug(string.Format("SoftwareElementState : {0}", mo["SoftwareElementState"]));
                logger.Debug(string.Format("Status : {0}", mo["Status"]));
                logger.Debug(string.Format("TargetOperatingSystem : {0}", mo["TargetOperatingSystem"]));
                logger.Debug(string.Format("Version: {0}", mo["Version"]));
            }
        }
    }
}
