using System;

namespace IxdaLin.Manager
{
    /// <summary>
    /// Indexes the system folder into the file tables and keeps the index current.
    /// </summary>
    public class FileIndexHelper
    {
        public static FileIndexHelper Instance { get; } = new FileIndexHelper();

        public void UpdateSysfolder()
        {
        }

        public void CreateFileIndex(string path)
        {
        }

        public bool IsFileIndexFinished()
        {
            return true;
        }

        public void AddFileChangedObserver(string name, FileChangedObserver observer)
        {
        }
    }
}
