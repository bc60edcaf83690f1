/*
 * Keeps one thumbnail row per path in the SQLite "fileimg" table and tracks whether each thumbnail
 * is current. udate marks when the source changed and idate marks when the stored thumbnail caught
 * up. A row needs regenerating while idate is NULL or older than udate and the row is not deleted.
 * UpdateUDate and RemoveDDate can move udate past idate; UpdateFileimg and UpdateIDateToUDate set
 * idate back to udate. Delete and rename helpers use the same "/" prefix rule as the file table.
 */
using Dapper;
using IxdaLin.Data.Database;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxdaLin.Dao {
    public class FileimgDAO : BasicDAO {
        public override string TableName {
            get { return "fileimg"; }
        }

        public FileimgDAO() : base() { }
        public FileimgDAO(System.Data.SQLite.SQLiteConnection conn) : base(conn) { }

        /// <summary>
        /// UNIQUE(filenamefull) allows a single thumbnail row per path, so inserting an existing
        /// path violates the constraint.
        /// </summary>
        public void createTable() {
            SQLiteManager.Instance.createTable(
                @"
CREATE TABLE IF NOT EXISTS fileimg (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    filenamefull TEXT,
    thumb BLOB,
    iresult TEXT,
    ext TEXT,
    idate TIMESTAMP,
    ddate TIMESTAMP,
    cdate TIMESTAMP,
    udate TIMESTAMP,
    UNIQUE(filenamefull)
)"
                );
        }

        public long InsertFileimg(Fileimg fileimg) {
            return SQLiteManager.Instance.Insert<Fileimg>(fileimg);
        }

        /// <summary>
        /// Returns every stale, non-deleted row with no paging or order; a NULL idate counts as
        /// never processed.
        /// </summary>
        public List<Fileimg> GetOutDatedFileimg() {
            return SQLiteManager.Instance.Query<Fileimg>(
@"
SELECT * from fileimg 
WHERE (( idate IS NULL ) or idate<udate ) and (ddate IS NULL)", null);
        }

        public Fileimg GetFileimg(String filenamefull) {
            return SQLiteManager.Instance.QueryOne<Fileimg>(
@"
SELECT * FROM fileimg 
WHERE filenamefull=@filenamefull", new
            {
                filenamefull = filenamefull
            });
        }

        /// <summary>
        /// Stores the thumbnail and copies the row's current udate into idate, which removes the
        /// row from GetOutDatedFileimg until udate moves again.
        /// </summary>
        public long UpdateFileimg(String filenamefull, Byte[] thumb) {
            return SQLiteManager.Instance.ExecuteStatement(
@"
UPDATE fileimg 
SET idate=udate, thumb=@thumb
WHERE filenamefull=@filenamefull", new
            {
                filenamefull = filenamefull,
                thumb = thumb
            });
        }

        /// <summary>
        /// Marks the row current without storing a thumbnail.
        /// </summary>
        public long UpdateIDateToUDate(String filenamefull) {
            return SQLiteManager.Instance.ExecuteStatement(
@"
UPDATE fileimg 
SET idate=udate
WHERE filenamefull=@filenamefull", new
            {
                filenamefull = filenamefull
            });
        }

        /// <summary>
        /// A date later than idate makes the row stale, so GetOutDatedFileimg returns it again.
        /// </summary>
        public long UpdateUDate(string filenamefull, DateTime date) {
            return SQLiteManager.Instance.ExecuteStatement(
@"
UPDATE fileimg 
SET udate=@date
WHERE filenamefull=@filenamefull", new {
                date = date,
                filenamefull = filenamefull
            });
        }

        /// <summary>
        /// udate moves too, but the non-NULL ddate keeps the row out of GetOutDatedFileimg.
        /// </summary>
        public long UpdateDDate(string filenamefull, DateTime date) {
            return SQLiteManager.Instance.ExecuteStatement(
@"
UPDATE fileimg 
SET ddate=@date, udate=@date
WHERE filenamefull=@filenamefull", new
            {
                date = date,
                filenamefull = filenamefull
            });
        }

        /// <summary>
        /// Marks the subtree under the path; the "/" keeps sibling paths that share the prefix out.
        /// </summary>
        public long UpdateDdateByFilenamefullStartedWith(string parentpath, DateTime ddate, DateTime udate) {
            return SQLiteManager.Instance.ExecuteStatement(
@"
UPDATE fileimg 
SET ddate=@ddate, udate=@udate
WHERE substr(filenamefull, 1, length(@parentpath) + 1)=@parentpath || '/'", new {
                ddate = ddate,
                udate = udate,
                parentpath = parentpath
            });
        }

        /// <summary>
        /// Clearing ddate and bumping udate makes the row stale again when date is later than
        /// idate, so its thumbnail is rebuilt.
        /// </summary>
        public long RemoveDDate(string filenamefull, DateTime date) {
            return SQLiteManager.Instance.ExecuteStatement(
@"
UPDATE fileimg 
SET ddate=null, udate=@date
WHERE filenamefull=@filenamefull", new
            {
                date = date,
                filenamefull = filenamefull
            });
        }

        /// <summary>
        /// Only the leading oldparentpath is swapped; a later occurrence in the path stays.
        /// </summary>
        public long UpdateFilenamefullStartedWith(string oldparentpath, string newparentpath) {
            // The folder's own path is not matched, because a "/" must follow the old prefix.
            return SQLiteManager.Instance.ExecuteStatement(
@"
UPDATE fileimg
SET filenamefull=@newparentpath || substr(filenamefull, length(@oldparentpath) + 1)
WHERE substr(filenamefull, 1, length(@oldparentpath) + 1)=@oldparentpath || '/'", new {
                oldparentpath = oldparentpath,
                newparentpath = newparentpath,
            });
        }

        public long DeleteAll() {
            return SQLiteManager.Instance.ExecuteStatement("DELETE FROM fileimg", null);
        }

    }
}
