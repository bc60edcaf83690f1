using System;

namespace IxdaLin.Utils
{
    public class SMBIOS
    {
        public bool IsPELRAVELManufacturerName() { return false; }
        public bool IsPELRAVELAllowedProductName() { return false; }
    }
}
