/*
 * Builds event log records for REST calls, websocket messages and websocket connection status,
 * hands each to EventlogDAO for insertion, and trims old rows through the same DAO. Every method
 * creates its own DAO and Eventlog, so calls share no state beyond the static category strings and
 * need no particular order. Each record gets a category and subcategory from the constants, two
 * key strings whose meaning depends on the kind of event, a data string and a UTC timestamp.
 */
using IxdaLin.Dao;
using IxdaLin.Data;
using IxdaLin.Data.API;
using IxdaLin.Data.Database;
using Newtonsoft.Json.Linq;
using System;
using Newtonsoft.Json;

namespace IxdaLin.Business
{
    public class EventlogBusiness
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Category constants go into logcate and subcategory constants into logsubcate. These
        /// fields are public static and not readonly, so reassigning one changes how every later
        /// record is tagged.
        /// </summary>
        public static string LOG_CATE_REST = "Rest";
        public static string LOG_SUBCATE_API_REST_API = "Rest API";

        public static string LOG_CATE_WEBSOCKET = "Websocket";
        public static string LOG_SUBCATE_API_WS_API = "Ws API";
        public static string LOG_SUBCATE_API_WS_STATUS = "Ws Status";

        public static string LOG_CATE_USEROP = "User Operation";
        public static string LOG_SUBCATE_USEROP_PROGRAM = "Program status";
        public static string LOG_SUBCATE_USEROP_ACCOUNT = "Account manage";
        public static string LOG_SUBCATE_USEROP_SYSFOLDER = "System folder changed";

        public static string LOG_CATE_SYS = "System";
        public static string LOG_SUBCATE_SYS_NETCHANGED = "Network changed";
        public static string LOG_SUBCATE_SYS_FIRST_LAUNCHED = "Websocket";


        /// <summary>
        /// None of the Eventlog's fields are set here, so category, keys, data and date keep the
        /// Eventlog defaults; the DAO's return value is passed through.
        /// </summary>
        public long addLog()
        {
            EventlogDAO dao = new EventlogDAO();

            Eventlog eventlog = new Eventlog();

            return dao.InsertLog(eventlog);
        }

        /// <summary>
        /// The path goes in logkey1 and the result code in logkey2 as text, so 404 is stored as
        /// "404".
        /// </summary>
        public long addRestAPILog(string restpath, int resultcode, ApiIn apiIn, ApiOut apiOut)
        {
            EventlogDAO dao = new EventlogDAO();
            Eventlog eventlog = new Eventlog();
            eventlog.logcate = LOG_CATE_REST;
            eventlog.logsubcate = LOG_SUBCATE_API_REST_API;
            eventlog.logkey1 = restpath;
            eventlog.logkey2 = string.Format("{0}", resultcode);
            // The two JSON strings are joined by a comma, so logdata holds two serialized objects
            // side by side, such as {"a":1},{"b":2}, rather than one JSON document.
            eventlog.logdata = JsonConvert.SerializeObject(apiIn) + "," + JsonConvert.SerializeObject(apiOut);
            eventlog.cdate = DateTime.UtcNow;

            return dao.InsertLog(eventlog);
        }

        /// <summary>
        /// Same record layout as the overload above, but logdata is stored exactly as the caller
        /// passes it.
        /// </summary>
        public long addRestAPILog(string restpath, int resultcode, string logdata)
        {
            EventlogDAO dao = new EventlogDAO();
            Eventlog eventlog = new Eventlog();
            eventlog.logcate = LOG_CATE_REST;
            eventlog.logsubcate = LOG_SUBCATE_API_REST_API;
            eventlog.logkey1 = restpath;
            eventlog.logkey2 = string.Format("{0}", resultcode);
            eventlog.logdata = logdata;
            eventlog.cdate = DateTime.UtcNow;

            return dao.InsertLog(eventlog);
        }

        /// <summary>
        /// Unlike REST records, the numeric code goes in logkey1 and the context id in logkey2.
        /// </summary>
        public long addWsAPILog(int wscode, string contextid, string wsapi)
        {
            EventlogDAO dao = new EventlogDAO();
            Eventlog eventlog = new Eventlog();
            eventlog.logcate = LOG_CATE_WEBSOCKET;
            eventlog.logsubcate = LOG_SUBCATE_API_WS_API;
            eventlog.logkey1 = string.Format("{0}", wscode);
            eventlog.logkey2 = contextid;
            eventlog.logdata = wsapi;
            eventlog.cdate = DateTime.UtcNow;

            return dao.InsertLog(eventlog);
        }

        /// <summary>
        /// Connected and disconnected records share the status subcategory and differ only in
        /// logkey1. The context id in logkey2 lets the two be paired per connection, and logdata is
        /// left unset.
        /// </summary>
        public long addWsConnectedLog(string contextid)
        {
            EventlogDAO dao = new EventlogDAO();
            Eventlog eventlog = new Eventlog();
            eventlog.logcate = LOG_CATE_WEBSOCKET;
            eventlog.logsubcate = LOG_SUBCATE_API_WS_STATUS;
            eventlog.logkey1 = "Connected";
            eventlog.logkey2 = contextid;
            eventlog.cdate = DateTime.UtcNow;

            return dao.InsertLog(eventlog);
        }

        public long addWsDisconnectedLog(string contextid)
        {
            EventlogDAO dao = new EventlogDAO();
            Eventlog eventlog = new Eventlog();
            eventlog.logcate = LOG_CATE_WEBSOCKET;
            eventlog.logsubcate = LOG_SUBCATE_API_WS_STATUS;
            eventlog.logkey1 = "Disconnected";
            eventlog.logkey2 = contextid;
            eventlog.cdate = DateTime.UtcNow;

            return dao.InsertLog(eventlog);
        }

        /// <summary>
        /// The DAO's result is returned unchanged.
        /// </summary>
        public long DeleteOldLogs()
        {
            EventlogDAO dao = new EventlogDAO();

            // Passes EVENTLOG_RESERVED_ROWS (10000) to the DAO as the number of entries to keep.
            return dao.DeleteOldLogs(Const.EVENTLOG_RESERVED_ROWS);
        }

    }
}
