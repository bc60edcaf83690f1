/*
 * Converts path separators between backslash and the separator string in Resources, and builds
 * folder paths and joined paths with that separator.
 */
using IxdaLin.Properties;
using System;
namespace IxdaLin.Utils
{
    public class TextUtil
    {
        /// <summary>
        /// Null or empty input returns null rather than an empty string.
        /// </summary>
        public static String ToUnixPath(String path)
        {
            if(String.IsNullOrEmpty(path))
            {
                return null;
            }
            return path.Replace(@"\", Resources.PathSeparatorChar);
        }

        public static String ToWindowsPath(string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                return null;
            }
            return path.Replace("/", @"\");
        }

        public static String ToFolderPath(String path)
        {
            char[] pathSeparators = Resources.PathSeparatorChar.ToCharArray();
            // The path must be non-empty, since ToUnixPath returns null for it. All trailing
            // separators are trimmed and exactly one is appended.
            path = ToUnixPath(path).TrimEnd(pathSeparators) + Resources.PathSeparatorChar;
            return path; 
        }

        public static String ToPath(string[] folders)
        {
            // Segments are joined as given, so a segment that already ends in the separator
            // produces a doubled one.
            return String.Join(Resources.PathSeparatorChar, folders);
        }

    }


}
