/*
 * Reads the vendor and model strings once, in the constructor, and keeps them for two checks. On
 * Unix each value comes from one sysfs file through BIOSUtil; on other platforms from the
 * Win32_ComputerSystem WMI class. The vendor check requires the trimmed value to equal the
 * expected name, ignoring case. The product check requires the trimmed value to begin with one
 * entry of an allow-list, so a model string with a suffix still passes.
 */
using System;
using System.Management;

namespace IxdaLin.Utils
{
    /// <summary>
    /// Reads the machine's manufacturer and product name from SMBIOS: WMI on Windows,
    /// /sys/class/dmi/id on Linux. A value that cannot be read is null and never matches.
    /// </summary>
    public class SMBIOS
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        private const string PELRAVELManufacturerName = "PELRAVEL";
        private static readonly string[] PELRAVELAllowedProductNames = { "PELRAVEL CloudPC" };

        private string manufacturerName;
        private string productName;

        public SMBIOS()
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // The two files are read separately, so one value can be present while the other
                // is null.
                manufacturerName = BIOSUtil.ReadSysFS("/sys/class/dmi/id/sys_vendor");
                productName = BIOSUtil.ReadSysFS("/sys/class/dmi/id/product_name");
            }
            else
            {
                ReadWMI();
            }
            logger.Debug(string.Format("Manufacturer: {0}, Product: {1}", manufacturerName, productName));
        }

        public bool IsPELRAVELManufacturerName()
        {
            return manufacturerName != null
                && string.Equals(manufacturerName.Trim(), PELRAVELManufacturerName, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsPELRAVELAllowedProductName()
        {
            if (productName == null)
            {
                return false;
            }
            foreach (string allowed in PELRAVELAllowedProductNames)
            {
                // Prefix match: a model string that continues after an allowed name passes, while
                // one that is shorter than the allowed name fails.
                if (productName.Trim().StartsWith(allowed, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        private void ReadWMI()
        {
            try
            {
                ManagementClass mbs = new ManagementClass("Win32_ComputerSystem");
                // With several instances the last one's values remain; with none, both fields stay
                // null.
                foreach (ManagementObject item in mbs.GetInstances())
                {
                    // The "as" cast gives null when the property is missing or not a string.
                    manufacturerName = item["Manufacturer"] as string;
                    productName = item["Model"] as string;
                }
            }
            catch (Exception ex)
            {
                // Whatever was read before the exception is kept; e.g. the manufacturer can be set
                // while the product stays null.
                logger.Error(ex);
            }
        }
    }
}
