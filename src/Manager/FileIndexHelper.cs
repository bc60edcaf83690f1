/*
 * Mirrors the system folder on disk into file and thumbnail rows. Watcher events, full scans and
 * renames become tasks in one FIFO queue, which a single lazily started worker thread applies in
 * order. Each applied change records which users it concerns. When the queue drains, the batch is
 * closed: disk usage is refreshed, thumbnails are requested, a push goes to all users or to the
 * affected users, and the observers are told. Observer callbacks run in order on a second thread
 * of their own. The watcher fields are guarded by the lock on the observers dictionary. The batch
 * fields are touched only by the worker thread.
 */
using IxdaLin.Business;
using IxdaLin.Dao;
using IxdaLin.Data.Database;
using IxdaLin.Utils;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace IxdaLin.Manager
{
    /// <summary>
    /// Indexes the system folder into the file tables and keeps the index current: a watcher on the system folder
    /// turns each change on disk into a FileChangeTaskAction, and one worker thread applies the tasks in order.
    /// When the queue runs empty, the disk usage, the 7004 push and the thumbnails follow.
    /// </summary>
    public class FileIndexHelper
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public static FileIndexHelper Instance { get; } = new FileIndexHelper();

        private class FileChangeTask
        {
            public FileChangeTaskAction action;
            public string path;
            public string oldpath;
            public bool fromWatcher;
        }

        /// <summary>
        /// The observer table, whose lock also guards watcher and watchedFolder.
        /// </summary>
        private readonly Dictionary<string, FileChangedObserver> observers = new Dictionary<string, FileChangedObserver>();
        /// <summary>
        /// FIFO queue of pending index tasks. A task added while the worker is busy simply waits
        /// its turn.
        /// </summary>
        private readonly BlockingCollection<FileChangeTask> tasks = new BlockingCollection<FileChangeTask>();
        private readonly BlockingCollection<Action<FileChangedObserver>> callbacks = new BlockingCollection<Action<FileChangedObserver>>();
        private Thread notifyThread;
        /// <summary>
        /// Counts tasks that are queued or still running. It is raised before a task is added and
        /// lowered only after that task's batch check, so it reaches 0 only once all finishing work
        /// is done.
        /// </summary>
        private int pendingTasks;
        private Thread workerThread;
        private FileSystemWatcher watcher;
        private string watchedFolder;

        private FileDAO fileDao = new FileDAO();
        private FileimgDAO fileimgDao = new FileimgDAO();
        private FileBusiness fileBusiness = new FileBusiness();

        // what the tasks since the queue was last empty have changed
        private string sysfolder;
        /// <summary>
        /// Set by the first task that passes the sysfolder check, and reset in FinishBatch. Only a
        /// started batch makes observers get fileIndexUpdated.
        /// </summary>
        private bool batchStarted;
        private bool batchChanged;
        /// <summary>
        /// Set when a change is of no single user's path or did not come from the watcher. It makes
        /// the push go to all users instead of to batchUsers.
        /// </summary>
        private bool batchPublicChanged;
        private HashSet<string> batchUsers = new HashSet<string>();

        /// <summary>
        /// Program start: watch the system folder and index it.
        /// </summary>
        public void StartIndexing()
        {
            // The watcher is set up before the full scan is queued, so changes made during the
            // scan are queued too and applied after it.
            UpdateSysfolder();
            Cloudpc cloudpc = new CloudpcDAO().GetCloudpc();
            if (cloudpc != null && !string.IsNullOrEmpty(cloudpc.sysfolder))
            {
                // Queued with fromWatcher false, so the changes this scan finds mark the batch as
                // public and send no per-path notifications.
                CreateFileIndex(cloudpc.sysfolder);
            }
        }

        /// <summary>
        /// Program end: stop watching and stop making thumbnails. Tasks already queued still run.
        /// </summary>
        public void StopIndexing()
        {
            // Taken so that stopping cannot interleave with UpdateSysfolder replacing the watcher.
            lock (observers)
            {
                StopWatcher();
            }
            FileimgHelper.Instance.ForceStopJob();
        }

        /// <summary>
        /// Watches the system folder stored in the cloudpc (again, when it has changed).
        /// </summary>
        public void UpdateSysfolder()
        {
            Cloudpc cloudpc = new CloudpcDAO().GetCloudpc();
            string folder = cloudpc == null ? null : NormalizePath(cloudpc.sysfolder);
            lock (observers)
            {
                // If the same folder is already watched, nothing changes. Any other folder, or a
                // missing one, first drops the current watcher.
                if (watcher != null && string.Equals(folder, watchedFolder))
                {
                    return;
                }

                StopWatcher();
                // A missing or empty folder leaves nothing watched until a later call finds it.
                if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                {
                    logger.Error("sysfolder does not exist: " + folder);
                    return;
                }

                watcher = new FileSystemWatcher(folder);
                watcher.IncludeSubdirectories = true;
                // 64 KB event buffer. If it still overflows, the watcher raises Error, and
                // OnFileSystemError rescans.
                watcher.InternalBufferSize = 64 * 1024;
                watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Size |
                                       NotifyFilters.LastWrite | NotifyFilters.CreationTime;
                watcher.Created += OnFileSystemChanged;
                watcher.Changed += OnFileSystemChanged;
                watcher.Deleted += OnFileSystemChanged;
                watcher.Renamed += OnFileSystemRenamed;
                watcher.Error += OnFileSystemError;
                watcher.EnableRaisingEvents = true;
                watchedFolder = folder;
                logger.Debug("watching " + folder);
            }
        }

        /// <summary>
        /// Indexes the folder (with everything under it) in the background; IsFileIndexFinished is false until done.
        /// </summary>
        public void CreateFileIndex(string path)
        {
            // Null or empty input queues nothing, so pendingTasks is not raised.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            Enqueue(FileChangeTaskAction.ScanFolder, path, null, false);
        }

        public bool IsFileIndexFinished()
        {
            // pendingTasks is written from other threads through Interlocked, so it is read with a
            // volatile read.
            return Volatile.Read(ref pendingTasks) == 0;
        }

        public void AddFileChangedObserver(string name, FileChangedObserver observer)
        {
            lock (observers)
            {
                observers[name] = observer;
            }
        }

        private void StopWatcher()
        {
            if (watcher != null)
            {
                // Raising is turned off before Dispose so that no further events queue tasks.
                // watchedFolder is cleared with the watcher, so a later UpdateSysfolder starts a
                // new one.
                watcher.EnableRaisingEvents = false;
                watcher.Dispose();
                watcher = null;
                watchedFolder = null;
            }
        }

        private void OnFileSystemChanged(object sender, FileSystemEventArgs e)
        {
            string path = NormalizePath(e.FullPath);
            logger.Debug(e.ChangeType + ": " + path);
            // Every event tells the observers first, on the notify thread, before the index task
            // has run.
            NotifyObservers(o => o.fileChanged());
            if (e.ChangeType == WatcherChangeTypes.Deleted)
            {
                // A delete event becomes a delete task; it never triggers a disk read here.
                // Otherwise the disk decides: an existing folder is a folder task, and anything
                // else is treated as a file. IndexFile drops a path that has vanished.
                Enqueue(FileChangeTaskAction.DeleteFileOrFolder, path, null, true);
            }
            else if (Directory.Exists(path))
            {
                // a new folder may already hold files that no event reports (moved in, or written at once)
                Enqueue(e.ChangeType == WatcherChangeTypes.Created ? FileChangeTaskAction.ScanFolder : FileChangeTaskAction.AddOrUpdateFolder,
                    path, null, true);
            }
            else
            {
                Enqueue(FileChangeTaskAction.AddOrUpdateFile, path, null, true);
            }
        }

        private void OnFileSystemRenamed(object sender, RenamedEventArgs e)
        {
            string path = NormalizePath(e.FullPath);
            string oldpath = NormalizePath(e.OldFullPath);
            logger.Debug("Renamed: " + oldpath + " -> " + path);
            NotifyObservers(o => o.fileChanged());
            // the settings move before the old path's delete, which would drop them
            Enqueue(FileChangeTaskAction.UpdateShareAndOfflineSettings, path, oldpath, true);
            // The old path's rows, including those under it, are deleted. The new path is then
            // indexed: fully scanned if it is a folder, since none of its children have rows yet
            // under the new name.
            Enqueue(FileChangeTaskAction.DeleteFileOrFolder, oldpath, null, true);
            Enqueue(Directory.Exists(path) ? FileChangeTaskAction.ScanFolder : FileChangeTaskAction.AddOrUpdateFile, path, null, true);
        }

        private void OnFileSystemError(object sender, ErrorEventArgs e)
        {
            logger.Error(e.GetException());
            // A watcher error, such as an overflowed buffer, may have lost events, so the whole
            // watched folder is rescanned. The rescan counts as watcher tasks, so its changes
            // still notify users.
            string folder = watchedFolder;
            if (folder != null)
            {
                Enqueue(FileChangeTaskAction.ScanFolder, folder, null, true);
            }
        }

        private void Enqueue(FileChangeTaskAction action, string path, string oldpath, bool fromWatcher)
        {
            // Raised before the task is added, so IsFileIndexFinished cannot report true between
            // the add and the worker taking the task.
            Interlocked.Increment(ref pendingTasks);
            lock (tasks)
            {
                // The worker is created once, under the lock on tasks, so concurrent first calls
                // start only one worker. It is a background thread, so it does not keep the
                // process alive.
                if (workerThread == null)
                {
                    workerThread = new Thread(Work);
                    workerThread.IsBackground = true;
                    workerThread.Name = "FileIndex";
                    workerThread.Start();
                }
            }
            // Only path is normalized here; the rename handler passes oldpath already normalized.
            tasks.Add(new FileChangeTask { action = action, path = NormalizePath(path), oldpath = oldpath, fromWatcher = fromWatcher });
        }

        private void Work()
        {
            // Blocks while the queue is empty, so this loop lives for the whole process.
            foreach (FileChangeTask task in tasks.GetConsumingEnumerable())
            {
                try
                {
                    PerformTask(task);
                }
                catch (Exception e)
                {
                    logger.Error(e);
                }

                // An empty queue after a task closes the batch. A task that arrives during
                // FinishBatch starts the next batch.
                if (tasks.Count == 0)
                {
                    FinishBatch();
                }
                // Lowered after FinishBatch, so IsFileIndexFinished turns true only once the
                // batch's finishing work has run.
                Interlocked.Decrement(ref pendingTasks);
            }
        }

        private void PerformTask(FileChangeTask task)
        {
            logger.Debug(task.action + ": " + task.path);
            // The cloudpc is read again for each task, so the sysfolder field follows a changed
            // system folder. Tasks outside it are skipped but still counted.
            Cloudpc cloudpc = new CloudpcDAO().GetCloudpc();
            sysfolder = cloudpc == null ? null : NormalizePath(cloudpc.sysfolder);
            if (string.IsNullOrEmpty(sysfolder) || !IsInSysfolder(task.path))
            {
                logger.Error("not in sysfolder: " + task.path);
                return;
            }

            if (!batchStarted)
            {
                batchStarted = true;
                NotifyObservers(o => o.fileIndexStartUpdating());
            }

            switch (task.action)
            {
                case FileChangeTaskAction.AddOrUpdateFile:
                    IndexFile(task.path, task.fromWatcher);
                    break;
                case FileChangeTaskAction.AddOrUpdateFolder:
                    IndexFolder(task.path, task.fromWatcher);
                    break;
                case FileChangeTaskAction.DeleteFileOrFolder:
                    DeletePath(task.path, task.fromWatcher);
                    break;
                case FileChangeTaskAction.ScanFolder:
                    ScanFolder(task.path, task.fromWatcher);
                    break;
                case FileChangeTaskAction.UpdateShareAndOfflineSettings:
                    // The move of share and offline settings is done through fileBusiness; it adds
                    // no batch change, so only the observers hear of it.
                    fileBusiness.MoveFileVOShareAndOfflineSettings(task.oldpath, task.path);
                    NotifyObservers(o => o.otherFileUpdated());
                    break;
            }
        }

        private void IndexFile(string path, bool fromWatcher)
        {
            FileInfo fi = new FileInfo(path);
            if (!fi.Exists)
            {
                return; // gone again: its delete comes as an event of its own
            }
            // Resolving the parent may first index missing or deleted ancestor folders. A parent
            // outside the system folder yields null, and the file is skipped.
            FileVO parentVO = GetFolderVO(Path.GetDirectoryName(path), fromWatcher);
            if (parentVO != null)
            {
                // The stored row, if any, is looked up by path with 0, the file flag.
                SaveFileVO(fileBusiness.GenFileVO(fi, DateTime.UtcNow, parentVO), fileDao.GetFileVO(path, 0), fromWatcher);
            }
        }

        private FileVO IndexFolder(string path, bool fromWatcher)
        {
            DirectoryInfo di = new DirectoryInfo(path);
            if (!di.Exists)
            {
                return null;
            }
            FileVO parentVO = null;
            // The system folder itself is the root and has no parent row.
            if (!string.Equals(path, sysfolder))
            {
                parentVO = GetFolderVO(Path.GetDirectoryName(path), fromWatcher);
                if (parentVO == null)
                {
                    return null;
                }
            }
            return SaveFileVO(GenFolderVO(di, parentVO), fileDao.GetFileVO(path, 1), fromWatcher);
        }

        /// <summary>
        /// The folder's row, indexing the folder (and those above it) first when it has none.
        /// </summary>
        private FileVO GetFolderVO(string path, bool fromWatcher)
        {
            path = NormalizePath(path);
            // Only a live row, one with ddate null, is returned as is. A deleted or missing row
            // makes the folder be indexed again.
            FileVO vo = fileDao.GetFileVO(path, 1);
            if (vo != null && vo.ddate == null)
            {
                return vo;
            }
            // IndexFolder calls back into this method for its own parent, so the recursion climbs
            // until it reaches a live row or the system folder.
            return IsInSysfolder(path) ? IndexFolder(path, fromWatcher) : null;
        }

        /// <summary>
        /// The folders right under the home folder are the users' own: they and all below them belong to that user.
        /// </summary>
        private FileVO GenFolderVO(DirectoryInfo di, FileVO parentVO)
        {
            // For example, with the home folder path being sysfolder, a separator and
            // HomeFolderName, a child folder named u1 takes its owner from its own path instead of
            // from the home folder's row.
            if (parentVO != null && string.Equals(parentVO.filenamefull, sysfolder + Properties.Resources.PathSeparatorChar + Properties.Resources.HomeFolderName))
            {
                return fileBusiness.GenFolderFileVO(di, fileBusiness.GetUseridByPath(di.FullName));
            }
            return fileBusiness.GenFolderFileVO(di, parentVO);
        }

        /// <summary>
        /// Inserts the row, undeletes it or updates its metadata as the disk tells; returns the stored row.
        /// </summary>
        private FileVO SaveFileVO(FileVO fvo, FileVO old, bool fromWatcher)
        {
            if (fvo == null)
            {
                return null;
            }
            DateTime now = DateTime.UtcNow;
            FileChangedEvent.EventType? eventType = null;
            // No row yields an insert, marked Created. A row marked deleted is restored, also
            // marked Created. Size or time differences update the metadata, marked Changed unless
            // the row was already marked Created. Identical data leaves eventType null, and
            // nothing is recorded.
            if (old == null)
            {
                fileDao.InsertFile(fvo);
                eventType = FileChangedEvent.EventType.Created;
            }
            else
            {
                if (old.ddate != null)
                {
                    fileDao.RemoveDdate(fvo.filenamefull, fvo.isdirectory, now);
                    eventType = FileChangedEvent.EventType.Created;
                }
                if (old.filesize != fvo.filesize || !SameTime(old.lastwritetimeutc, fvo.lastwritetimeutc) ||
                    !SameTime(old.creationtimeutc, fvo.creationtimeutc))
                {
                    fileDao.UpdateFileMetaData(fvo.filenamefull, fvo.isdirectory, fvo.filesize, fvo.creationtimeutc,
                        fvo.lastwritetimeutc, now);
                    eventType = eventType ?? FileChangedEvent.EventType.Changed;
                }
                old.ddate = null;
                // The stored row object is returned, with its ddate cleared in memory, so callers
                // such as ScanFolder keep using the stored row.
                fvo = old;
            }

            // An image file without a thumbnail row gets one with idate null. A deleted thumbnail
            // row is restored. A live row gets a new udate only when the file itself changed.
            if (fvo.isdirectory == 0 && ImageUtil.IsImgFile(fvo.fileext))
            {
                Fileimg fileimg = fileimgDao.GetFileimg(fvo.filenamefull);
                if (fileimg == null)
                {
                    fileimg = new Fileimg();
                    fileimg.filenamefull = fvo.filenamefull;
                    fileimg.ext = fvo.fileext;
                    fileimg.idate = null;
                    fileimg.udate = now;
                    fileimg.cdate = now;
                    fileimgDao.InsertFileimg(fileimg);
                }
                else if (fileimg.ddate != null)
                {
                    fileimgDao.RemoveDDate(fvo.filenamefull, now);
                }
                else if (eventType != null)
                {
                    fileimgDao.UpdateUDate(fvo.filenamefull, now);
                }
            }

            if (eventType != null)
            {
                RecordChange(eventType.Value, fvo.filenamefull, fvo.isdirectory, fromWatcher);
            }
            return fvo;
        }

        private void DeletePath(string path, bool fromWatcher)
        {
            // A path that exists again is left alone.
            if (File.Exists(path) || Directory.Exists(path))
            {
                return; // there again (replaced): its create comes as an event of its own
            }
            FileVO fvo = fileDao.GetFileVO(path, 0);
            FileVO dvo = fileDao.GetFileVO(path, 1);
            // A live file row is taken over a folder row. If neither a live file row nor a live
            // folder row exists, the delete is a no-op, so repeated delete events do nothing.
            bool isFile = fvo != null && fvo.ddate == null;
            if (!isFile && (dvo == null || dvo.ddate != null))
            {
                return;
            }
            fileBusiness.PerformDeleteFileVO(path);
            RecordChange(FileChangedEvent.EventType.Deleted, path, isFile ? 0 : 1, fromWatcher);
        }

        /// <summary>
        /// Brings the rows of the folder and everything under it in line with the disk.
        /// </summary>
        private void ScanFolder(string path, bool fromWatcher)
        {
            // A folder that is gone or that cannot get a parent row yields null and is treated as
            // deleted.
            FileVO folderVO = IndexFolder(path, fromWatcher);
            if (folderVO == null)
            {
                DeletePath(path, fromWatcher);
                return;
            }

            // Uses an explicit stack instead of recursion, so deep trees do not grow the call
            // stack.
            var folders = new Stack<KeyValuePair<DirectoryInfo, FileVO>>();
            folders.Push(new KeyValuePair<DirectoryInfo, FileVO>(new DirectoryInfo(path), folderVO));
            while (folders.Count > 0)
            {
                var folder = folders.Pop();
                DirectoryInfo di = folder.Key;
                FileVO vo = folder.Value;
                DateTime now = DateTime.UtcNow;
                try
                {
                    // Rows marked deleted are loaded too, so SaveFileVO can restore them instead
                    // of inserting duplicates.
                    Dictionary<string, FileVO> dbFiles = fileDao.GetFileListWithDeleted(vo.filenamefull, -1, 0)
                        .ToDictionary(f => f.filenamefull);
                    Dictionary<string, FileVO> dbFolders = fileDao.GetPathListWithDeleted(vo.filenamefull)
                        .ToDictionary(f => f.filenamefull);

                    foreach (FileInfo fi in di.EnumerateFiles())
                    {
                        FileVO fvo = fileBusiness.GenFileVO(fi, now, vo);
                        if (fvo == null) continue;
                        dbFiles.TryGetValue(fvo.filenamefull, out FileVO old);
                        // Each entry found on disk is removed from the lookup, so what remains
                        // afterwards are rows with no entry on disk.
                        dbFiles.Remove(fvo.filenamefull);
                        SaveFileVO(fvo, old, fromWatcher);
                    }

                    foreach (DirectoryInfo sub in di.EnumerateDirectories())
                    {
                        FileVO svo = GenFolderVO(sub, vo);
                        if (svo == null) continue;
                        dbFolders.TryGetValue(svo.filenamefull, out FileVO old);
                        dbFolders.Remove(svo.filenamefull);
                        svo = SaveFileVO(svo, old, fromWatcher);
                        // The subfolder is pushed with its stored row, which then serves as the
                        // parent for its own children.
                        folders.Push(new KeyValuePair<DirectoryInfo, FileVO>(sub, svo));
                    }

                    // Only rows still live are deleted; rows already marked deleted stay as they
                    // are.
                    foreach (FileVO gone in dbFiles.Values.Concat(dbFolders.Values).Where(f => f.ddate == null))
                    {
                        DeletePath(gone.filenamefull, fromWatcher);
                    }
                }
                catch (Exception e)
                {
                    // a folder that cannot be read (no right, gone meanwhile) keeps its rows
                    logger.Error(e);
                }
            }
        }

        /// <summary>
        /// Remembers whom the change concerns: the owner of the path, the users it is shared with and those keeping it
        /// offline get the 7004 push; changes seen on disk also become file-change notifications.
        /// </summary>
        private void RecordChange(FileChangedEvent.EventType eventType, string path, int isdirectory, bool fromWatcher)
        {
            // Any recorded change makes FinishBatch refresh usage and push. Changes not from the
            // watcher mark the batch public and skip per-path notifications.
            batchChanged = true;
            if (!fromWatcher)
            {
                batchPublicChanged = true;
                return;
            }

            FileChangedAppNotifyManager notifyManager = FileChangedAppNotifyManager.Instance;
            // A folder's metadata change is only counted in the batch; files, and folder creates
            // and deletes, also send notifications.
            bool notify = isdirectory == 0 || eventType != FileChangedEvent.EventType.Changed;
            string userid = fileBusiness.GetUseridByPath(path);
            // An empty userid or the value "all" marks the path as public. Otherwise the owner
            // gets the change, as does each user whose share covers the path.
            if (string.IsNullOrEmpty(userid) || string.Equals(userid, "all"))
            {
                batchPublicChanged = true;
                if (notify) notifyManager.addPublicEvent(new FileChangedEvent(eventType, path));
            }
            else
            {
                batchUsers.Add(userid);
                if (notify) notifyManager.addEvent(userid, new FileChangedEvent(eventType, path));
                // Each user returned by GetAllUservo(0) is checked for a share covering the path;
                // a match adds that user and a shared event naming the share.
                foreach (Uservo uservo in new UservoDAO().GetAllUservo(0))
                {
                    Sharefile sharefile = fileBusiness.GetSharefileForPath(uservo.userid, path, isdirectory);
                    if (sharefile == null) continue;
                    batchUsers.Add(uservo.userid);
                    if (notify)
                    {
                        FileChangedEvent sharedEvent = new FileChangedEvent(eventType, path);
                        sharedEvent.relatedSharefile = sharefile.filenamefull;
                        notifyManager.addSharedEvent(uservo.userid, sharedEvent);
                    }
                }
            }
            // Users keeping the path offline are added to the batch whether or not the path is
            // public.
            batchUsers.UnionWith(new OfflinefileBusiness().GetRelatedUsersForOfflinefileChanged(path));
        }

        /// <summary>
        /// The queue is empty: update the disk usage, make the thumbnails, push 7004 and tell the observers.
        /// </summary>
        private void FinishBatch()
        {
            // The flags are copied first, because the resets below run even when the finishing
            // work throws.
            bool changed = batchChanged;
            bool started = batchStarted;
            try
            {
                if (changed)
                {
                    UpdateDiskUsage();
                    FileimgHelper.Instance.CreateFileimg();
                    WebsocketBusiness websocketBiz = new WebsocketBusiness();
                    // A public change pushes to all users, which covers every user in batchUsers
                    // too. Otherwise the push goes only to the collected users.
                    if (batchPublicChanged)
                    {
                        websocketBiz.FileChanged();
                    }
                    else if (batchUsers.Count > 0)
                    {
                        websocketBiz.FileChangedForUsers(batchUsers.ToList());
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            // The flags reset even after a failure, so the next batch starts clean.
            batchStarted = false;
            batchChanged = false;
            batchPublicChanged = false;
            batchUsers.Clear();
            if (started)
            {
                NotifyObservers(o => o.fileIndexUpdated());
            }
        }

        private void UpdateDiskUsage()
        {
            DateTime now = DateTime.UtcNow;
            UserBusiness userBiz = new UserBusiness();
            foreach (Uservo uservo in new UservoDAO().GetAllUservo(0))
            {
                long diskused = userBiz.GetUsage(uservo.userid);
                // A user's usage is written only when it differs from the stored value.
                if (diskused != uservo.diskused)
                {
                    userBiz.UpdateDiskUsed(uservo.userid, diskused, now);
                }
            }

            CloudpcBusiness cloudpcBiz = new CloudpcBusiness();
            Cloudpc cloudpc = cloudpcBiz.GetCloudpc();
            if (cloudpc != null && !string.IsNullOrEmpty(cloudpc.sysfolder))
            {
                long used = cloudpcBiz.CalculateSysfolderUsedSpace();
                // The free and total space come from the drive that holds the system folder. The
                // cloudpc row is written only when one of the three values differs.
                DriveInfo drive = new DriveInfo(Path.GetPathRoot(cloudpc.sysfolder));
                if (used != cloudpc.diskused || drive.AvailableFreeSpace != cloudpc.diskremain || drive.TotalSize != cloudpc.disksize)
                {
                    cloudpcBiz.UpdateDataUsage(used, drive.AvailableFreeSpace, drive.TotalSize);
                }
            }
        }

        /// <summary>
        /// The observers (pages that Invoke onto the UI thread) are called in order on a thread of their own, so that
        /// indexing never waits for the UI.
        /// </summary>
        private void NotifyObservers(Action<FileChangedObserver> callback)
        {
            lock (callbacks)
            {
                // The thread is created once, lazily, under the lock on callbacks. Callbacks run
                // in the order they were queued.
                if (notifyThread == null)
                {
                    notifyThread = new Thread(() =>
                    {
                        foreach (Action<FileChangedObserver> next in callbacks.GetConsumingEnumerable())
                        {
                            List<FileChangedObserver> list;
                            lock (observers)
                            {
                                // A copy of the observers is taken for each callback, so observers
                                // added meanwhile get the next callback. An observer's exception
                                // is logged and does not stop the others.
                                list = observers.Values.ToList();
                            }
                            foreach (FileChangedObserver observer in list)
                            {
                                try
                                {
                                    next(observer);
                                }
                                catch (Exception e)
                                {
                                    logger.Error(e);
                                }
                            }
                        }
                    });
                    notifyThread.IsBackground = true;
                    notifyThread.Name = "FileIndexObservers";
                    notifyThread.Start();
                }
            }
            callbacks.Add(callback);
        }

        private bool IsInSysfolder(string path)
        {
            // The separator is appended so that a sibling such as sysfolder followed by x does not
            // count as inside.
            return string.Equals(path, sysfolder) || path.StartsWith(sysfolder + Properties.Resources.PathSeparatorChar);
        }

        private static string NormalizePath(string path)
        {
            // Separators are converted with TextUtil.ToUnixPath, then trailing slashes are
            // trimmed, except on a one-character path, so a lone / stays as it is.
            path = TextUtil.ToUnixPath(path);
            if (path != null && path.Length > 1)
            {
                path = path.TrimEnd('/');
            }
            return path;
        }

        private static bool SameTime(DateTime a, DateTime b)
        {
            // Times within 1 ms count as the same after conversion to UTC. For example, a
            // difference of 0.4 ms counts as the same, while 1.5 ms counts as a change.
            return Math.Abs((a.ToUniversalTime() - b.ToUniversalTime()).TotalMilliseconds) < 1;
        }
    }
}
