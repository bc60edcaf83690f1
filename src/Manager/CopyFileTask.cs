using System;

namespace IxdaLin.Manager
{
    public class CopyFileTask
    {
        public CopyFileTask(string sourcePath, string targetPath, Action<string, string, string> callback)
        {
        }

        public void Start()
        {
        }
    }
}
