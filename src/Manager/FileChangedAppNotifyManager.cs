/*
 * Holds file-change events in memory and sends them out as notifications on a timed background
 * loop. Callers queue events through addEvent, addPublicEvent and addSharedEvent into three
 * buckets: one list per user, one list for public files, and one list per user for shared files.
 * StartCheckingFileChangedEventAndSendNotify runs an async loop that re-reads the notify interval
 * from the cloud PC settings on each pass. Once that interval has passed since the last send, the
 * loop hands every non-empty bucket to NotifyBusiness and then clears it. The buckets are shared
 * between the adders and the loop, and StopCheckingFileChangedEventAndSendNotify ends the loop at
 * its next wake.
 */
using IxdaLin.Business;
using IxdaLin.Data;
using IxdaLin.Data.Database;
using NLog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxdaLin.Manager
{
    public class FileChangedAppNotifyManager
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private static FileChangedAppNotifyManager instance = new FileChangedAppNotifyManager();
        public static FileChangedAppNotifyManager Instance { get { return instance; } }
        private bool runningSendNotifyThread = false;
        private int sendNotifyLoop = 0;
        private DateTime lastCheckTime = DateTime.MinValue;
        /// <summary>
        /// Keyed by user id. A user's list is cleared after each send but never removed, so a key
        /// stays once it has been added.
        /// </summary>
        private Dictionary<string,List<FileChangedEvent >> fileChangedEvents;
        private List<FileChangedEvent> publicfileChangedEvents;
        /// <summary>
        /// Keyed by user id, and handled the same way as fileChangedEvents, but sent through
        /// SendSharedFileChangedNotify.
        /// </summary>
        private Dictionary<string, List<FileChangedEvent>> sharedfileChangedEvents;

        private FileChangedAppNotifyManager()
        {
            fileChangedEvents = new Dictionary<string, List<FileChangedEvent>>();
            publicfileChangedEvents = new List<FileChangedEvent>();
            sharedfileChangedEvents = new Dictionary<string, List<FileChangedEvent>>();
        }

        /// <summary>
        /// Creates the user's list on their first event, then appends to it in arrival order. A
        /// null userid throws from ContainsKey.
        /// </summary>
        public void addEvent(string userid, FileChangedEvent fileEvent)
        {
            List<FileChangedEvent> fileevents;
            if (!fileChangedEvents.ContainsKey(userid)) {
                fileevents = new List<FileChangedEvent>();
                fileChangedEvents.Add(userid, fileevents);
            }
            else { fileevents = fileChangedEvents[userid]; }
            fileevents.Add(fileEvent);            
        }   
        
        public void addPublicEvent(FileChangedEvent fileEvent)
        {
            publicfileChangedEvents.Add(fileEvent);
        }

        public void addSharedEvent(string userid, FileChangedEvent fileEvent)
        {
            List<FileChangedEvent> fileevents;
            if (!sharedfileChangedEvents.ContainsKey(userid))
            {
                fileevents = new List<FileChangedEvent>();
                sharedfileChangedEvents.Add(userid, fileevents);
            }
            else { fileevents = sharedfileChangedEvents[userid]; }
            fileevents.Add(fileEvent);
        }

        public void StopCheckingFileChangedEventAndSendNotify()
        {
            runningSendNotifyThread = false;
        }

        public async void StartCheckingFileChangedEventAndSendNotify()
        {
            logger.Debug(string.Format("CheckFileChangedEventAndSendNotify Start, runningSendNotifyThread:{0}", runningSendNotifyThread));
            // A second start while the loop runs returns here, so only one send loop exists at a
            // time. A loop stopped while it waits ends when it wakes, even after a new start.
            if (runningSendNotifyThread) { return; }

            NotifyBusiness nbiz = new NotifyBusiness();
            CloudpcBusiness cbiz = new CloudpcBusiness();

            runningSendNotifyThread = true;
            // Each start takes a new generation number. The while test compares it with the
            // current one, which is how an older loop recognises that it has been replaced.
            int loop = ++sendNotifyLoop;
            while (runningSendNotifyThread && loop == sendNotifyLoop)
            {
                try
                {
                    var now = DateTime.UtcNow;
                    // Starts true and becomes false only when a positive interval has fully
                    // elapsed.
                    bool isWaiting = true;

                    //every some seconds, can be modifed in settings
                    int interval = Const.DEFAULT_FILE_NOTIFY_TIME; // 5 minutes
                    // Re-read on every pass, so a changed setting applies within about a minute.
                    var cloudpc = cbiz.GetCloudpc();
                    if(cloudpc != null)
                    {
                        interval = cloudpc.filenotify_timeinterval;
                    }
                    // Intervals of 1 to 59 seconds are raised to 60. Zero or negative ("never",
                    // stored as -1 by the Settings page) keeps waiting, so nothing is sent.
                    if (interval > 0) { 
                        if (interval < Const.FILE_NOTIFY_TIME_MIN) { interval = Const.FILE_NOTIFY_TIME_MIN; }
                    } else { isWaiting = true; }

                    // Example: with an interval of 300 and a last send at 10:00:00, a pass at
                    // 10:04:30 waits and a pass at 10:05:30 sends. Because lastCheckTime starts at
                    // MinValue, the first pass sends as soon as the interval is positive.
                    if (interval > 0 && (now - lastCheckTime).TotalSeconds >= interval)
                    {
                        isWaiting = false;
                    }

                    if (isWaiting)
                    {
                        // The continue skips the five-second delay at the bottom, so while waiting
                        // the loop checks once a minute. A send can therefore start up to about 60
                        // seconds after the interval ends.
                        await Task.Delay(60 * 1000); //once a minitue. wait
                        continue;
                    }
                    // Set before sending. If a send throws, the catch skips the Clear calls that
                    // follow, so the remaining events stay queued until the next interval.
                    lastCheckTime = now;

                    // Iterates a copy of the keys rather than the live key collection, and checks
                    // each key again before using it.
                    var allKeys = new List<string>(fileChangedEvents.Keys);
                    foreach (var userid in allKeys)
                    {
                        if (fileChangedEvents.ContainsKey(userid))
                        {
                            var events = fileChangedEvents[userid];
                            if (events.Count >= 1)
                            {
                                nbiz.SendFileChangedNotify(userid, events);

                            }
                            // Clearing keeps the same list instance in the dictionary, so the next
                            // addEvent appends to it. The list passed to the send call is this
                            // same instance.
                            fileChangedEvents[userid].Clear();
                        }
                    }

                    if (publicfileChangedEvents.Count >= 1)
                    {
                        nbiz.SendPublicFileChangedNotify(publicfileChangedEvents);
                    }
                    // Cleared on every send pass, whether or not anything was sent.
                    publicfileChangedEvents.Clear();

                    allKeys = new List<string>(sharedfileChangedEvents.Keys);
                    foreach (var userid in allKeys)
                    {
                        if (sharedfileChangedEvents.ContainsKey(userid))
                        {
                            var events = sharedfileChangedEvents[userid];
                            if (events.Count >= 1)
                            {
                                nbiz.SendSharedFileChangedNotify(userid, events);                                
                            }
                            sharedfileChangedEvents[userid].Clear();
                        }
                    }

                }
                catch (Exception e)
                {
                    logger.Error(e);
                }

                // After a send pass or an error, the loop tries again in five seconds. The
                // interval check then sends it back into one-minute waits.
                await Task.Delay(5 * 1000); //wait 5 seconds
            }

            logger.Debug("CheckFileChangedEventAndSendNotify End");
        }


    }


    /// <summary>
    /// Describes a single change to one file path.
    /// </summary>
    public class FileChangedEvent
    {
        /// <summary>
        /// The values are numbered 0 to 3 in declaration order.
        /// </summary>
        public enum EventType
        {
            Created, //0
            Changed, //1
            Deleted, //2
            Renamed, //3
        }

        public EventType eventType { get; set; }

        public string oldpath { get; set; }

        public string path { get; set; }

        public string relatedSharefile { get; set; } //share key or public key

        /// <summary>
        /// oldpath defaults to null. relatedSharefile is not set here and stays null until it is
        /// assigned.
        /// </summary>
        public FileChangedEvent(EventType eventType, string path, string oldpath = null)
        {
            this.eventType = eventType;
            this.path = path;
            this.oldpath = oldpath;
        }
    }
}
