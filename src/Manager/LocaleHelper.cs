/*
 * Reports the fixed language codes the program supports: en and zh-TW.
 */
using System;

namespace IxdaLin.Manager
{
    public class LocaleHelper
    {
        public static LocaleHelper Instance { get; } = new LocaleHelper();

        public string[] GetSupportedLangs()
        {
            return new string[] { "en", "zh-TW" };
        }
    }
}
