/*
 * Central access point to the application's SQLite file in the user's application data folder. The
 * singleton is created at type load, after its folder is created, and most calls open a fresh
 * connection from the stored connection string and dispose it after one statement.
 * CreateTableIfNotExists calls createTable on each DAO, then runs UpdateTableByDbVersion, which
 * upgrades the schema step by step using the version stored in the cloudpc row. Most helpers log
 * failures and return an empty or sentinel value; ExecuteStatement and the connection-taking
 * Insert let exceptions through.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.IO;
using Dapper;
using Dapper.Contrib.Extensions;
using IxdaLin.Dao;
using IxdaLin.Data;
using IxdaLin.Data.Database;
using IxdaLin.Manager;
using IxdaLin.Properties;
using NLog;
using IxdaLin.Utils;

namespace IxdaLin
{
    public class SQLiteManager
    {
        private string databasePath = "";
        private string connectionString = "";
        /// <summary>
        /// Matches the last upgrade step in UpdateTableByDbVersion, which records version 3.
        /// </summary>
        public const int CURRENT_DB_VER = 3;
        private static Logger logger = LogManager.GetCurrentClassLogger();
        #region singleton
        /// <summary>
        /// Initialized at type load. If creating the folder or the manager throws, the error is
        /// logged and Instance stays null.
        /// </summary>
        private static SQLiteManager instance = createInstance();

        public static SQLiteManager Instance
        {
            get
            {
                return instance;
            }
        }

        private static SQLiteManager createInstance()
        {
            if (instance != null)
            {
                return instance;
            }
            string folder = GetDatabaseFolder();
            try
            {
                Directory.CreateDirectory(folder);
                instance = new SQLiteManager(GetDatabasePath());
            }
            catch (Exception e)
            {
                logger.Error(e);
                
            }
            return instance;
        }

        public static string GetDatabaseFolder()
        {
            // The application data path is passed through TextUtil.ToUnixPath, then joined with
            // the separator from resources and a fixed subfolder name.
            string appData = TextUtil.ToUnixPath(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            String sep = Resources.PathSeparatorChar;
            return appData + sep + "IxdaLin";
        }

        public static string GetDatabasePath()
        {
            string dbname = Resources.SQLiteFilePath;
            String sep = Resources.PathSeparatorChar;
            string folder = GetDatabaseFolder();
            return (folder + sep + dbname);
        }
        #endregion singleton

        private SQLiteManager(String dbPath)
        {
            databasePath = dbPath;
            // DateTimeKind=Utc makes the provider read stored date-time values as UTC; callers
            // pass DateTime.UtcNow to match.
            connectionString = "data source=" + dbPath + ";DateTimeKind=Utc";
        }

        /// <summary>
        /// Tables are created before the upgrade runs, so the cloudpc and file tables exist when
        /// UpdateTableByDbVersion checks their columns.
        /// </summary>
        public void CreateTableIfNotExists()
        {
            logger.Debug("");
            //create tables in Dao class
            CloudpcDAO cloudpcDAO = new IxdaLin.Dao.CloudpcDAO();
            cloudpcDAO.createTable();

            UservoDAO uservoDAO = new IxdaLin.Dao.UservoDAO();
            uservoDAO.createTable();

            UserauthDAO userauthDAO = new IxdaLin.Dao.UserauthDAO();
            userauthDAO.createTable();

            UservoimgDAO uservoimgDAO = new IxdaLin.Dao.UservoimgDAO();
            uservoimgDAO.createTable();

            FileDAO fileDAO = new IxdaLin.Dao.FileDAO();
            fileDAO.createTable();

            FileimgDAO fileimgDAO = new IxdaLin.Dao.FileimgDAO();
            fileimgDAO.createTable();

            SharefileDAO sharefileDAO = new IxdaLin.Dao.SharefileDAO();
            sharefileDAO.createTable();

            OfflinefileDAO offlinefileDAO = new IxdaLin.Dao.OfflinefileDAO();
            offlinefileDAO.createTable();

            NotifyDAO notifyDAO = new IxdaLin.Dao.NotifyDAO();
            notifyDAO.createTable();

            EventlogDAO eventlogDAO = new EventlogDAO();
            eventlogDAO.createTable();

            UpdateTableByDbVersion();
        }

        /// <summary>
        /// update database by database version
        /// </summary>
        public void UpdateTableByDbVersion()
        {
            // A single timestamp, used for the sysfolder update in step 1.
            DateTime now = DateTime.UtcNow;
            CloudpcDAO cloudpcDAO = new IxdaLin.Dao.CloudpcDAO();
            Cloudpc cloudpc = cloudpcDAO.GetCloudpc();
            Int32 dbversion = 0;

            if (!cloudpcDAO.ColumnExists("dbversion"))
            {
                logger.Debug("dbversion column does NOT exists!");
                dbversion = 0;
            }
            else
            {
                logger.Debug("dbversion column exists!");
            }
            // Without a cloudpc row there is nowhere to read or store a version, so no upgrade
            // step runs.
            if (cloudpc != null)
            {
                logger.Debug("cloudpc.dbversion:{dbversion}", cloudpc.dbversion);
                dbversion = cloudpc.dbversion;
            }
            else
            {
                logger.Warn("cloudpc is null!");
                return;
            }

            // The local dbversion is read once and never refreshed, so the steps chain. A stored 1
            // skips this block, runs steps 2 and 3 and ends at 3; a stored 3 runs none.
            if (dbversion < 1)
            {
                //update sysfolder by "\" => "/"
                string tempSysfolder = TextUtil.ToUnixPath(cloudpc.sysfolder);
                cloudpcDAO.updateSysfolder(tempSysfolder, now);
                
                

                // Each ALTER is guarded by ColumnExists because SQLite's ADD COLUMN fails on an
                // existing column. This lets a partly applied step run again.
                FileDAO fileDAO = new IxdaLin.Dao.FileDAO();

                //new columns for file table
                if (!fileDAO.ColumnExists("isdirectory"))
                {
                    Instance.AlterTable(@"
ALTER TABLE file
ADD COLUMN isdirectory INTEGER"
                        );
                }
                if (!fileDAO.ColumnExists("creationtimeutc"))
                {
                    Instance.AlterTable(@"
ALTER TABLE file
ADD COLUMN creationtimeutc TIMESTAMP"
                        );
                }
                if (!fileDAO.ColumnExists("lastwritetimeutc"))
                {
                    Instance.AlterTable(@"
ALTER TABLE file
ADD COLUMN lastwritetimeutc TIMESTAMP"
                        );
                }
                //rebuild all files data
                fileDAO.DeleteAll();

                //new columns
                if (!cloudpcDAO.ColumnExists("dbversion"))
                {
                    // The dbversion column is added at the end of step 1, just before
                    // UpdateDbversion(1) writes to it.
                    Instance.AlterTable(@"
ALTER TABLE cloudpc
ADD COLUMN dbversion INTEGER"
                        );
                }

                // Each step records its version only after its changes, so a step interrupted
                // before this point runs again on the next start.
                cloudpcDAO.UpdateDbversion(1);
            }


            if (dbversion < 2)
            {
                if (!cloudpcDAO.ColumnExists("hosts"))
                {
                    Instance.AlterTable(@"
ALTER TABLE cloudpc
ADD COLUMN hosts TEXT"
                        );
                }

                cloudpcDAO.UpdateDbversion(2);
            }

            // new column - filenotify_timeinterval
            if (dbversion < 3)
            {
                if (!cloudpcDAO.ColumnExists("filenotify_timeinterval"))
                {
                    Instance.AlterTable(@"
ALTER TABLE cloudpc
ADD COLUMN filenotify_timeinterval INTEGER"
                        );
                }
                //init 300 second (5 minutes)
                cloudpcDAO.UpdateFileNotifyTime(Const.DEFAULT_FILE_NOTIFY_TIME, DateTime.UtcNow);

                // Each time step 3 runs, it overwrites the file-notify interval with
                // Const.DEFAULT_FILE_NOTIFY_TIME before recording version 3.
                cloudpcDAO.UpdateDbversion(3);
            }


        }

        /// <summary>
        /// Runs one statement on a short-lived connection. It returns true on success, and false
        /// when the path is empty or execution throws; the error is logged.
        /// </summary>
        public bool createTable(String sqlStatement)
        {
            bool result = false;
            if (!ValidateDatabase())
            {
                return result;
            }

            try
            {
                using (var connection = new SQLiteConnection(connectionString))
                {
                    _ = connection.Execute(sqlStatement);
                    result = true;
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
            return result;
        }

        /// <summary>
        /// Same behavior as createTable. UpdateTableByDbVersion ignores the result, so a failed
        /// ALTER shows up only in the log.
        /// </summary>
        public bool AlterTable(String sqlStatement)
        {
            bool result = false;
            if (!ValidateDatabase())
            {
                return result;
            }

            try
            {
                using (var connection = new SQLiteConnection(connectionString))
                {
                    _ = connection.Execute(sqlStatement);
                    result = true;
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
            return result;
        }

        /// <summary>
        /// Untyped query: each row comes back as a Dapper dynamic row. On error an empty list is
        /// returned, so an empty list can mean either no rows or a failure.
        /// </summary>
        public List<Object> Query(String sql, Object param = null)
        {
            List<Object> result = new List<Object>();
            if (!ValidateDatabase())
            {
                return result;
            }
            using (var connection = new SQLiteConnection(connectionString))
            {
                try
                {
                    result = connection.Query(sql, param).ToList();
                    return result;
                }
                catch (Exception e)
                {
                    logger.Error(e);
                    logger.Error("Query error, sql:{0}, errmsg:{1}", sql, e.Message);
                }
            }
            return result;
        }

        /// <summary>
        /// Typed variant with the same empty-list rule on failure. The properties of param bind to
        /// the named parameters in sql.
        /// </summary>
        public List<T> Query<T>(String sql, Object param = null)
        {
            List<T> result = new List<T>();
            if (!ValidateDatabase())
            {
                return result;
            }
            using (var connection = new SQLiteConnection(connectionString))
            {
                try
                {
                    result = connection.Query<T>(sql, param).ToList();
                    return result;
                }
                catch (Exception e)
                {
                    logger.Error(e);
                    logger.Error("Query error, sql:" + sql);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns -1 when the path is empty or the query fails, which cannot be told apart from a
        /// query that really yields -1. A NULL result converts to 0.
        /// </summary>
        public long ExecuteScalar(String sql, Object param = null)
        {
            long result = -1;
            if (!ValidateDatabase())
            {
                return result;
            }
            using (var connection = new SQLiteConnection(connectionString))
            {
                try
                {
                    result = connection.ExecuteScalar<long>(sql, param);
                    return result;
                }
                catch (Exception e)
                {
                    logger.Error("sql:" + sql + ", errmsg:" + e.Message);
                }
            }
            return result;
        }

        /// <summary>
        /// Alias of QueryOne.
        /// </summary>
        public T QueryFirst<T>(String sql, Object param = null)
        {
            return QueryOne<T>(sql, param);
        }


        /// <summary>
        /// Loads every matching row and keeps the first, so a query without LIMIT reads its whole
        /// result. No rows or an error give default(T), which is null for classes.
        /// </summary>
        public T QueryOne<T>(String sql, Object param = null)
        {
            T result = default(T);
            List<T> resultList = new List<T>();
            if (!ValidateDatabase())
            {
                return result;
            }
            using (var connection = new SQLiteConnection(connectionString))
            {
                try
                {
                    resultList = connection.Query<T>(sql, param).ToList();
                    if (resultList.Count > 0)
                    {
                        result = resultList[0];
                    }
                }
                catch (InvalidOperationException ioe)
                {
                    logger.Error("QueryOne InvalidOperationException, sql:{0}, errmsg:{1}", sql, ioe.Message);
                }
                catch (Exception e)
                {
                    logger.Error("QueryOne unexpected error, sql:{0}, errmsg:{1}", sql, e.Message);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the value from Dapper.Contrib's Insert. A result of 0 means the path was empty
        /// or a SQLiteException occurred, which is logged only at debug level; other exception
        /// types propagate.
        /// </summary>
        public long Insert<T>(T vo) where T : DatabaseVO
        {
            long result = 0;
            if (!ValidateDatabase())
            {
                return result;
            }
            using (var connection = new SQLiteConnection(connectionString))
            {
                try
                {
                    result = connection.Insert(vo);
                }
                catch (SQLiteException e)
                {
                    logger.Debug(e);
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the caller's connection and leaves it as it is, so several inserts can share one
        /// connection. Exceptions are not caught here.
        /// </summary>
        public long Insert<T>(T vo, SQLiteConnection conn) where T : DatabaseVO
        {
            long result = 0;
            if (!ValidateDatabase())
            {
                return result;
            }
            result = conn.Insert(vo);
            return result;
        }

        /// <summary>
        /// Returns the affected row count from Execute, or 0 when the path is empty. Unlike the
        /// query helpers, it does not catch exceptions.
        /// </summary>
        public long ExecuteStatement(String sql, Object param = null)
        {
            long result = 0;
            if (!ValidateDatabase())
            {
                return result;
            }
            using (var connection = new SQLiteConnection(connectionString))
            {
                result = connection.Execute(sql, param);
            }
            return result;
        }

        /// <summary>
        /// Note: the declaration 'using' will auto close the connection
        /// </summary>
        /// <returns></returns>
        public SQLiteConnection GetConnection()
        {
            // Returned unopened and owned by the caller, who must dispose it. Dapper opens a
            // closed connection by itself when a command runs.
            return new SQLiteConnection(connectionString);
        }

        /// <summary>
        /// Checks only that a path was set, not that the file exists; the SQLite provider creates a
        /// missing file when the connection opens.
        /// </summary>
        private bool ValidateDatabase()
        {
            if (databasePath == null || databasePath.Equals(""))
            {
                Console.WriteLine("empty dbfile path!");
                return false;
            }
            return true;
        }
    }
}
