/*
 * Builds 60x60 PNG thumbnails for image records whose stored thumbnails are out of date, and saves
 * the bytes through FileimgDAO. CreateFileimg starts a thread that runs CreateFileimgJob. If a job
 * is already running, the call only sets shouldReDoing, and the job runs itself again when it
 * ends. Files registered with AddUploadingFile are skipped until RemoveUploadingFile drops them,
 * and a skip also triggers a rerun. ForceStopJob makes the job stop before its next file and
 * cancels any rerun.
 */
using IxdaLin.Dao;
using IxdaLin.Data.Database;
using IxdaLin.Utils;
using NLog;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using IxdaLin.Business;

namespace IxdaLin.Manager
{
    public class FileimgHelper
    {
        private FileimgDAO fileimgDao = new FileimgDAO();
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private static FileimgHelper instance = createInstance();

        public static FileimgHelper Instance { get { return instance; } }
        /// <summary>
        /// P/Invoke to the gdi32 function that frees a GDI object handle.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Keys are compared by exact, case-sensitive string. They must be the same filenamefull
        /// form that GenerateFileThumb checks. Upload threads and the job share it under its lock.
        /// </summary>
        HashSet<string> uploadingFiles = new HashSet<string>();
        /// <summary>
        /// Guards only the check and set of working inside CreateFileimgJob. The other flags are
        /// read and written without it.
        /// </summary>
        private readonly object jobLock = new object();

        public FileimgHelper() { }

        private static FileimgHelper createInstance()
        {
            return new FileimgHelper();
        }

        Thread generateFileimgThread;
        bool jobFinished;
        /// <summary>
        /// True from the moment a job claims the run until it finishes, including its closing
        /// two-second delay.
        /// </summary>
        bool working;
        /// <summary>
        /// Set by callers and by uploading files, this flag asks the finishing job to run once
        /// more.
        /// </summary>
        bool shouldReDoing;
        bool forceStop;

        public void ForceStopJob()
        {
            logger.Debug("ForceStopJob");
            forceStop = true;
        }

        /// <summary>
        /// This check of working happens without the lock. Two quick calls can both start threads,
        /// but the job rechecks working under jobLock, so the second thread just sets
        /// shouldReDoing.
        /// </summary>
        public void CreateFileimg()
        {
            if (working)
            {
                logger.Debug("nowCreateFileimg... perform later!");
                shouldReDoing = true;
                return;
            }
            
            ThreadStart threadStart = new ThreadStart(CreateFileimgJob);
            generateFileimgThread = new Thread(threadStart);
            generateFileimgThread.Start();
        }

        private async void CreateFileimgJob()
        {
            lock (jobLock)
            {
                if (working)            
                {
                    logger.Debug("nowCreateFileimg... perform later!");
                    shouldReDoing = true;
                    return;
                }
                working = true;
            }
            jobFinished = false;
            shouldReDoing = false;
            forceStop = false;

            // Files are processed in list order, and forceStop is checked before each one.
            List<Fileimg> fileimgs = fileimgDao.GetOutDatedFileimg();
            foreach (var img in fileimgs)
            {
                if (forceStop)
                {
                    logger.Debug("ForceStopJob");
                    break;
                }

                GenerateFileThumb(img);
            }

            // The job still counts as working during this delay, so CreateFileimg calls in this
            // window cause a rerun. After the await, the rest of the method runs on a thread-pool
            // thread rather than the thread that was started.
            await Task.Delay(2000);

            jobFinished = true;
            working = false;
            logger.Debug(string.Format("shouldReDoing : {0}, forceStop:{1}" , shouldReDoing, forceStop));
            // Example: shouldReDoing true with forceStop false leads to a rerun. With both true,
            // shouldReDoing becomes false and no rerun happens.
            shouldReDoing = shouldReDoing && !forceStop;
            forceStop = false;
            if (shouldReDoing)
            {
                // Runs synchronously up to its own await. Because working is already false, it
                // claims the lock again normally.
                CreateFileimgJob();
            }
        }
        
        public void GenerateFileThumb(Fileimg fileimg)
        {
            logger.Debug("fimg:" + fileimg.filenamefull);
            try
            {
                bool uploading;
                lock (uploadingFiles) { uploading = uploadingFiles.Contains(fileimg.filenamefull); }
                // Skipping sets shouldReDoing, so the job runs again after its delay and retries
                // this file if the DAO still returns it as outdated.
                if (uploading)
                {
                    logger.Error("File uploading, skip!" + fileimg.filenamefull);
                    shouldReDoing = true;
                    return;
                }

                string fullpath = fileimg.filenamefull;
                if (!File.Exists(fullpath))
                {
                    logger.Error("File does not exist:" + fullpath);
                    // For a missing file, the current UTC time is written through UpdateDDate and
                    // no thumbnail is made.
                    fileimgDao.UpdateDDate(fileimg.filenamefull, DateTime.UtcNow);
                    return;
                }

                using (Bitmap originImg = ImageUtil.GetImageFromFile(fileimg.filenamefull))
                using (Bitmap resizedImg = ImageUtil.ResizeImage(originImg, 60, 60))
                {

                    if (originImg != null)
                    {
                        byte[] imgBytes;
                        using (var m = new MemoryStream())
                        {
                            // The 60x60 copy is encoded as PNG. Both bitmaps are disposed when the
                            // using blocks end.
                            resizedImg.Save(m, System.Drawing.Imaging.ImageFormat.Png);
                            imgBytes = m.ToArray();
                        }

                        fileimgDao.UpdateFileimg(fileimg.filenamefull, imgBytes);
                    }
                    else
                    {
                        // When no source image is loaded, nothing is written for this record.
                        logger.Debug("fimg originImg null");
                    }
                }

            }
            catch (Exception e)
            {
                // Exceptions are logged here, so one bad file does not stop the job's loop.
                logger.Error(e);
            }
        }

        /// <summary>
        /// HashSet ignores duplicates, so a single RemoveUploadingFile undoes any number of adds
        /// for the same name. Each add logs the whole set.
        /// </summary>
        public void AddUploadingFile(string filenamefull)
        {
            try
            {
                lock (uploadingFiles)
                {
                    uploadingFiles.Add(filenamefull);
                    logger.Debug(string.Format("uploadingFiles Count:{0}", uploadingFiles.Count));
                    foreach(var k in uploadingFiles)
                    {
                        logger.Debug(string.Format("f:{0}", k));
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }
        /// <summary>
        /// Removing a name that is not in the set does nothing.
        /// </summary>
        public void RemoveUploadingFile(string filenamefull)
        {
            try
            {
                lock (uploadingFiles)
                {
                    if (uploadingFiles.Contains(filenamefull))
                    {
                        uploadingFiles.Remove(filenamefull);
                        logger.Debug(string.Format("uploadingFiles Count:{0}", uploadingFiles.Count));
                        foreach (var k in uploadingFiles)
                        {
                            logger.Debug(string.Format("f:{0}", k));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }
    }
}
