using IxdaLin.Properties;
using System;
using System.IO;
using System.Linq;

namespace IxdaLin.Manager
{
    public class SysfolderSettingHelper
    {
        public static SysfolderSettingHelper Instance { get; } = new SysfolderSettingHelper();

        /// <summary>
        /// Creates the system folder and its home folder (for the users' own folders).
        /// </summary>
        public void SetSysFolderPath(string path)
        {
            Directory.CreateDirectory(path);
            Directory.CreateDirectory(path + Resources.PathSeparatorChar + Resources.HomeFolderName);
        }

        /// <summary>
        /// Throws ArgumentException with the text the setup wizard shows when the path cannot be the system folder:
        /// a folder that already holds files, or one that cannot be created.
        /// </summary>
        public void TestSysFolderPath(string path)
        {
            bool exists;
            try
            {
                exists = new DirectoryInfo(path).Exists;
                if (!exists)
                {
                    Directory.CreateDirectory(path);
                }
            }
            catch (Exception e) when (e is ArgumentException || e is NotSupportedException ||
                                      e is UnauthorizedAccessException || e is IOException)
            {
                throw new ArgumentException(string.Format(strings.ErrorMsgInvalidPELRAVELCloudDirectory, e.Message));
            }

            if (exists && Directory.EnumerateFileSystemEntries(path).Any())
            {
                throw new ArgumentException(strings.ErrorMsgPELRAVELCloudDirectoryAlreadyExists);
            }
        }
    }
}
