using System;
using System.IO;
using System.Threading.Tasks;
using IxdaLin.Business;
using NLog;

namespace IxdaLin.Manager
{
    /// <summary>
    /// Copies a folder with everything under it in the background, then calls the callback with the source, the target
    /// and null, or the error message when the copy failed.
    /// </summary>
    public class CopyFileTask
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private readonly string sourcePath;
        private readonly string targetPath;
        private readonly Action<string, string, string> callback;

        public CopyFileTask(string sourcePath, string targetPath, Action<string, string, string> callback)
        {
            this.sourcePath = sourcePath;
            this.targetPath = targetPath;
            this.callback = callback;
        }

        public void Start()
        {
            Task.Run(() =>
            {
                string error = null;
                try
                {
                    Directory.CreateDirectory(targetPath);
                    new FileBusiness().CopyFilesRecursively(sourcePath, targetPath);
                }
                catch (Exception e)
                {
                    logger.Error(e);
                    error = e.Message;
                }
                callback?.Invoke(sourcePath, targetPath, error);
            });
        }
    }
}
