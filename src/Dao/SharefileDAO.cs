/*
 * Keeps the sharefile table, where each row shares a file or folder path from fromuserid to
 * touserid, looked up by those two users, filenamefull and isdirectory. Deletion is soft through
 * ddate, and the access checks and per-recipient lists see only live rows. A shared folder grants
 * access to everything below it: HasAccessRight and GetSharefileForPath match either the exact
 * entry or any live shared folder whose path plus "/" begins the requested path.
 */
namespace IxdaLin.Dao
{
    using IxdaLin.Data.Database;
    using System;
    using System.Collections.Generic;
    using System.Data.SQLite;
    
    public class SharefileDAO : BasicDAO
    {
        public override string TableName
        {
            get { return "sharefile"; }
        }


        public SharefileDAO () : base(  )
        {
            // use base constructor
        }

        public void createTable()
        {
            /*
             *  filenamefull: directory + "/" + filename
             */
            SQLiteManager.Instance.createTable(@"
CREATE TABLE IF NOT EXISTS sharefile (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    filenamefull TEXT,
    fromuserid TEXT,
    touserid TEXT,
    isdirectory INTEGER,
    ddate TIMESTAMP,
    cdate TIMESTAMP,
    udate TIMESTAMP
)");
        }

        public long InsertSharefile ( IxdaLin.Data.Database.Sharefile sharefile ) {
            return SQLiteManager.Instance.Insert<Sharefile>(sharefile);
        }

        public IxdaLin.Data.Database.Sharefile GetSharefile ( string filenamefull, string fromuserid, string touserid, int isdirectory ) {
            return SQLiteManager.Instance.QueryOne<Sharefile>(@"
SELECT * FROM sharefile 
WHERE filenamefull=@filenamefull and fromuserid=@fromuserid and touserid=@touserid and isdirectory=@isdirectory 
", new 
            { 
                filenamefull = filenamefull, 
                fromuserid = fromuserid,
                touserid = touserid,
                isdirectory = isdirectory
            });
        }

        /// <summary>
        /// Setting ddate to null revives a share; no row is inserted when the four key fields match
        /// nothing.
        /// </summary>
        public long UpdateSharefile ( string filenamefull, string fromuserid, string touserid, int isdirectory, DateTime? ddate, DateTime udate ) {
            return SQLiteManager.Instance.ExecuteStatement (@"
UPDATE sharefile
SET ddate=@ddate, udate=@udate
WHERE filenamefull=@filenamefull and fromuserid=@fromuserid and touserid=@touserid and isdirectory=@isdirectory 
", new 
            { 
                udate = udate, 
                ddate = ddate,
                filenamefull = filenamefull,
                fromuserid = fromuserid,
                touserid = touserid,
                isdirectory = isdirectory,
            });
        }
        
        /// <summary>
        /// Every share of this exact entry, to any recipient, deleted ones included.
        /// </summary>
        public List<Sharefile> GetSharefilesForFile (string filenamefull, int isdirectory)
        {
            return SQLiteManager.Instance.Query<Sharefile>(@"
SELECT * FROM sharefile 
WHERE filenamefull=@filenamefull and isdirectory=@isdirectory
", new { filenamefull = filenamefull, isdirectory = isdirectory });
        }

        /// <summary>
        /// The exact path or its descendants, for all users, deleted rows included; the "/" in the
        /// prefix keeps "/ab" out of "/a".
        /// </summary>
        public List<Sharefile> GetSharefilesUnder(string filenamefull)
        {
            return SQLiteManager.Instance.Query<Sharefile>(@"
SELECT * FROM sharefile 
WHERE filenamefull=@filenamefull or substr(filenamefull, 1, length(@filenamefull) + 1)=@filenamefull || '/'
",
                new { filenamefull = filenamefull });

        }


        /// <summary>
        /// Matches the exact path for all senders, recipients and both isdirectory values;
        /// descendants are not touched.
        /// </summary>
        public long UpdateDdate(string filenamefull, DateTime date)
        {
            return SQLiteManager.Instance.ExecuteStatement(@"
UPDATE sharefile
SET ddate=@date, udate=@date
WHERE filenamefull=@filenamefull
", new
                {
                    filenamefull = filenamefull,
                    date = date,
                });
        }

        /// <summary>
        /// Changes after udate where the user is sender or recipient, deleted rows included, since
        /// there is no ddate filter.
        /// </summary>
        public List<Sharefile> GetSharefiles ( DateTime udate, string userid ) {
            return SQLiteManager.Instance.Query<Sharefile>(@"
SELECT * FROM sharefile 
WHERE udate>@udate and ( fromuserid=@userid or touserid=@userid)
", new { udate = udate, userid = userid });
        }

        public List<Sharefile> GetSharefiles ( string touserid ) {
            return SQLiteManager.Instance.Query<Sharefile>(@"
SELECT * FROM sharefile 
WHERE touserid=@touserid and ddate is null
", new { touserid = touserid });
        }

        /// <summary>
        /// Narrower than the one-argument overload: only live shares with the given isdirectory
        /// value.
        /// </summary>
        public List<Sharefile> GetSharefiles ( string touserid, int isdirectory ) {
            return SQLiteManager.Instance.Query<Sharefile>(@"
SELECT * FROM sharefile 
WHERE touserid=@touserid and isdirectory=@isdirectory and ddate is null
", new { touserid = touserid, isdirectory = isdirectory });
        }

        /// <summary>
        /// Projects only filenamefull, so the result is the list of live paths shared to touserid.
        /// </summary>
        public List<string> GetSharedPath(string touserid)
        {
            return SQLiteManager.Instance.Query<string>(@"
SELECT filenamefull FROM sharefile 
WHERE touserid=@touserid and ddate is null
", new { touserid = touserid });
        }

        public List<string> GetSharedPath(string touserid, int isdirectory)
        {
            return SQLiteManager.Instance.Query<string>(@"
SELECT filenamefull FROM sharefile 
WHERE touserid=@touserid and isdirectory=@isdirectory and ddate is null
", new { touserid = touserid, isdirectory = isdirectory });
        }

        public bool HasAccessRight(string touserid, string filenamefull, int isdirectory)
        {
            // Example with touserid's live share of folder "/a" (isdirectory 1): a request for
            // "/a/b/c" matches because substr("/a/b/c", 1, 3) is "/a/"; a request for "/a" itself
            // as a folder matches the exact branch instead; a file share "/a" grants nothing below
            // it because the prefix branch needs isdirectory=1.
            long cnt = SQLiteManager.Instance.ExecuteScalar(@"
SELECT COUNT(*) FROM sharefile 
WHERE ( touserid=@touserid  and ddate is null ) and 
(( filenamefull=@filenamefull and isdirectory=@isdirectory ) or ( ( substr(@filenamefull, 1, length(filenamefull) + 1)=filenamefull || '/' ) and isdirectory=1))
"
                , new
                {
                    filenamefull = filenamefull,
                    isdirectory = isdirectory,
                    touserid = touserid
                });

            logger.Debug(string.Format("cnt:{0}", cnt));
            return cnt > 0;
        }


        public Sharefile GetSharefileForPath(string touserid, string filenamefull, int isdirectory)
        {
            // Same conditions as HasAccessRight, but returns a matching row; with no ORDER BY,
            // which one comes back when an exact share and folder shares all match is not fixed by
            // the query.
            return SQLiteManager.Instance.QueryOne<Sharefile>(@"
SELECT * FROM sharefile 
WHERE ( touserid=@touserid and ddate is null ) and 
( (filenamefull=@filenamefull and isdirectory=@isdirectory ) or ( (substr(@filenamefull, 1, length(filenamefull) + 1)=filenamefull || '/' ) and isdirectory=1) )
", new
                {
                    filenamefull = filenamefull,
                    isdirectory = isdirectory,
                    touserid = touserid
                });
        }


        /// <summary>
        /// Only the leading old path is swapped, and the folder's own row is left unchanged; see
        /// the matching method in OfflinefileDAO.
        /// </summary>
        public long UpdateFilenamefullStartedWith(string oldparentpath, string newparentpath)
        {
            // Rows of every sender and recipient under the old folder are renamed.
            return SQLiteManager.Instance.ExecuteStatement(@"
UPDATE sharefile 
SET filenamefull=@newparentpath || substr(filenamefull, length(@oldparentpath) + 1)
WHERE substr(filenamefull, 1, length(@oldparentpath) + 1)=@oldparentpath || '/'", new
            {
                oldparentpath = oldparentpath,
                newparentpath = newparentpath,
            });
        }


        public long SetAllDeleted(DateTime date)
        {
            // Stamps ddate and udate on every row, including rows already deleted.
            return SQLiteManager.Instance.ExecuteStatement(@"
UPDATE sharefile 
SET ddate=@date, udate=@date
", new
            {
                date = date,
            });
        }



    }
}
