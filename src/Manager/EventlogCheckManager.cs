using IxdaLin.Business;
using IxdaLin.Data;
using IxdaLin.Data.Database;
using NLog;
using System;
using System.Threading.Tasks;

namespace IxdaLin.Manager
{
    public class EventlogCheckManager
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private static EventlogCheckManager instance = new EventlogCheckManager();
        public static EventlogCheckManager Instance { get { return instance; } }

        private bool running = false;
        private int checkLoop = 0;
        private DateTime lastCheckTime = DateTime.MinValue;

        private EventlogCheckManager() { }

        public void StopChecking()
        {
            running = false;
        }
        public async void StartChecking()
        {
            logger.Debug(string.Format("StartChecking Start, running:{0}", running));
            if (running) { return; }

            EventlogBusiness ebiz = new EventlogBusiness();

            running = true;
            // A loop stopped while it waits ends when it wakes, even after a new start.
            int loop = ++checkLoop;
            while (running && loop == checkLoop)
            {
                try
                {
                    // CHECK_EVENTLOG_TIME is 21600 seconds. The loop wakes hourly, so deletion runs on
                    // the first wake at least six hours after the last success. lastCheckTime
                    // starts at MinValue, so the first pass always deletes.
                    if ((DateTime.UtcNow - lastCheckTime).TotalSeconds >= Const.CHECK_EVENTLOG_TIME) //6 hour
                    {
                        ebiz.DeleteOldLogs();
                        // This is set only after DeleteOldLogs returns. A throw leaves it
                        // unchanged, so deletion is retried an hour later.
                        lastCheckTime = DateTime.UtcNow;
                    }

                }
                catch (Exception e)
                {
                    logger.Error(e);
                }

                // A stop request is seen only after this delay ends, so the loop can outlive
                // StopChecking by up to an hour.
                await Task.Delay(1000 * Const.CHECK_EVENTLOG_TIME_MIN); // wait 1 hour
            }

            logger.Debug("StartChecking End");
        }


    }
}
