using System;

namespace IxdaLin.Manager
{
    public class SysfolderSettingHelper
    {
        public static SysfolderSettingHelper Instance { get; } = new SysfolderSettingHelper();

        public void SetSysFolderPath(string path)
        {
        }

        public void TestSysFolderPath(string path)
        {
        }
    }
}
