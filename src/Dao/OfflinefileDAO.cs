/*
 * Keeps the offlinefile table, which records file and folder paths per fromuserid, looked up by
 * filenamefull, fromuserid and isdirectory. Rows are not removed: deletion sets ddate, most reads
 * filter on ddate is null, and the udate-based read returns deleted rows too. Path matching
 * throughout compares a prefix against the path plus "/", so subtree queries, renames and
 * deletions under a folder agree on what lies beneath it.
 */
namespace IxdaLin.Dao
{
    using IxdaLin.Data.Database;
    using System;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using Microsoft.Win32;
    using System.Diagnostics;

    public class OfflinefileDAO : BasicDAO
    {
        public override string TableName
        {
            get {
                return "offlinefile";
            }
        }

        public OfflinefileDAO() : base()
        {
            // Use base constructor
        }

        public void createTable()
        {
            /*
             *  filenamefull: directory + "/" + filename
             */
            SQLiteManager.Instance.createTable(@"
CREATE TABLE IF NOT EXISTS offlinefile (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    filenamefull TEXT,
    fromuserid TEXT,
    isdirectory INTEGER,
    ddate TIMESTAMP,
    cdate TIMESTAMP,
    udate TIMESTAMP
)");
        }



		public long InsertOfflinefile ( IxdaLin.Data.Database.Offlinefile offlinefile ) {
			return SQLiteManager.Instance.Insert<Offlinefile>(offlinefile);
		}

		/// <summary>
		/// Matches on the same three fields GetOfflinefile uses; passing null for ddate clears the
		/// deletion mark, and no row is created when none matches.
		/// </summary>
		public long UpdateOfflinefile ( string filenamefull, string fromuserid, int isdirectory, DateTime? ddate, DateTime udate ) {
			return SQLiteManager.Instance.ExecuteStatement (@"
UPDATE offlinefile
SET ddate=@ddate, udate=@udate
WHERE filenamefull=@filenamefull and fromuserid=@fromuserid and isdirectory=@isdirectory
", new 
				{ 
					udate = udate, 
					ddate = ddate,
					filenamefull = filenamefull,
					fromuserid = fromuserid,
					isdirectory = isdirectory,
				});
		}

		public IxdaLin.Data.Database.Offlinefile GetOfflinefile ( string filenamefull, string fromuserid, int isdirectory ) {
			return SQLiteManager.Instance.QueryOne<Offlinefile>(@"
SELECT * FROM offlinefile 
WHERE filenamefull=@filenamefull and fromuserid=@fromuserid and isdirectory=@isdirectory
", new 
				{ 
					filenamefull = filenamefull, 
					fromuserid = fromuserid,
					isdirectory = isdirectory
				});
		}

		/// <summary>
		/// Live rows for this exact path from every user; there is no prefix matching, so entries
		/// below a folder are not returned.
		/// </summary>
		public List<Offlinefile> GetOfflinefiles (string filenamefull ) {
			return SQLiteManager.Instance.Query<Offlinefile>(@"
SELECT * FROM offlinefile 
WHERE filenamefull=@filenamefull and ddate is null
", new { filenamefull = filenamefull });
		}

        /// <summary>
        /// Returns the path itself plus everything below it, soft-deleted rows included. The "/" in
        /// the prefix keeps "a/bc" from matching under "a/b".
        /// </summary>
        public List<Offlinefile> GetOfflinefilesUnder (string filenamefull)
        {
			return SQLiteManager.Instance.Query<Offlinefile>(@"
SELECT * FROM offlinefile 
WHERE filenamefull=@filenamefull or substr(filenamefull, 1, length(@filenamefull) + 1)=@filenamefull || '/'
", new { filenamefull = filenamefull });
        }


		/// <summary>
		/// Unlike the one-argument overload, this one skips soft-deleted rows and looks only at one
		/// user's entries; the path itself and its descendants both match.
		/// </summary>
		public List<Offlinefile> GetOfflinefilesUnder (string filenamefull, String fromuserid ) {
			return SQLiteManager.Instance.Query<Offlinefile>(@"
SELECT * FROM offlinefile 
WHERE (ddate is null) and 
(fromuserid=@fromuserid) and 
(filenamefull=@filenamefull or substr(filenamefull, 1, length(@filenamefull) + 1)=@filenamefull || '/')
", new { fromuserid = fromuserid, filenamefull = filenamefull });
		}

		/// <summary>
		/// Returns rows changed strictly after udate for one user, deleted ones included since
		/// there is no ddate filter.
		/// </summary>
		public List<Offlinefile> GetOfflinefile ( DateTime udate, string fromuserid ) {
			return SQLiteManager.Instance.Query<Offlinefile>(@"
SELECT * FROM offlinefile 
WHERE udate>@udate and fromuserid=@fromuserid
", new { udate = udate, fromuserid = fromuserid });
		}

        /// <summary>
        /// Only the leading oldparentpath is rewritten. For example, moving "/a" to "/b" turns
        /// "/a/x/a/y" into "/b/x/a/y". The path itself does not begin with "/a/", so only
        /// descendants change.
        /// </summary>
        public long UpdateFilenamefullStartedWith( string oldparentpath, string newparentpath )
        {
            // Trace for old "/a", new "/b", row "/a/x": length("/a")+1 is 3, substr("/a/x", 3) is
            // "/x", so the row becomes "/b/x". Rows of every user are rewritten.
            return SQLiteManager.Instance.ExecuteStatement(@"
UPDATE offlinefile 
SET filenamefull=@newparentpath || substr(filenamefull, length(@oldparentpath) + 1)
WHERE substr(filenamefull, 1, length(@oldparentpath) + 1)=@oldparentpath || '/'", new
            {
                oldparentpath = oldparentpath,
                newparentpath = newparentpath,
            });
        }


        public long SetAllDeleted( DateTime date )
        {
            // No WHERE clause: every row of every user, already deleted or not, gets ddate and
            // udate set to date.
            return SQLiteManager.Instance.ExecuteStatement(@"
UPDATE offlinefile 
SET ddate=@date, udate=@date
", new
            {
                date = date,
            });
        }

        /// <summary>
        /// The prefix is the stored row, not the parameter: it counts this user's live offline
        /// folders that are strict ancestors of filenamefull. A folder does not count as under
        /// itself, and the isdirectory argument is not used in the query.
        /// </summary>
        public bool IsUnderOfflineFolder( string userid, string filenamefull, int isdirectory  )
        {
            // Example: a live folder row "/a" matches filenamefull "/a/b", since substr("/a/b", 1,
            // 3) is "/a/"; a row "/ab" does not, because the first four characters give "/a/b",
            // not "/ab/".
            long cnt = SQLiteManager.Instance.ExecuteScalar(@"
SELECT COUNT(*) FROM offlinefile 
WHERE ( fromuserid=@userid  and ddate is null ) and 
( ( substr(@filenamefull, 1, length(filenamefull) + 1)=filenamefull || '/' ) and isdirectory=1)
"
                , new
                {
                    filenamefull = filenamefull,
                    isdirectory = isdirectory,
                    userid = userid
                });

            logger.Debug(string.Format("cnt:{0}", cnt));
            return cnt > 0;
        }

        public List<Offlinefile> GetUsersHaveOfflinefileUnderPath( string filenamefull )
        {
            // Same ancestor test as IsUnderOfflineFolder but across all users, returning the
            // matching folder rows themselves, whose fromuserid tells which users hold them.
            var offlinefiles =
            SQLiteManager.Instance.Query<Offlinefile>(@"

SELECT * FROM offlinefile 
WHERE ( ddate is null ) and 
( ( substr(@filenamefull, 1, length(filenamefull) + 1)=filenamefull || '/' ) and isdirectory=1)
"
                , new
                {
                    filenamefull = filenamefull,
                }
                
                );


            logger.Debug(string.Format("cnt:{0}", offlinefiles.Count));
            return offlinefiles;
        }

        public long UpdateDdateUnderPath ( string userid, string path, DateTime date )
        {
            // Only descendants of path match, not the row at path itself, and rows already deleted
            // are stamped again with the new date.
            return SQLiteManager.Instance.ExecuteStatement(@"
UPDATE offlinefile 
SET ddate=@date, udate=@date
WHERE ( fromuserid=@userid  ) and 
( substr(filenamefull, 1, length(@path) + 1)=@path || '/')
", new
            {
                date = date,
                path = path,
                userid = userid,
            });
        }

    }
}
