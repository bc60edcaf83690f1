/*
 * Keeps the path table, where each row is a path entry with its full name, its parentpath and a
 * type, owned by fromuserid. Deletion is soft: ddate marks a row, RemoveDdate clears it again, and
 * GetPathList hides marked rows while GetPathListWithDeleted does not. DeleteAll is the only call
 * here that removes rows.
 */
namespace IxdaLin.Dao
{
    using IxdaLin.Data.Database;
    using System;
    using System.Collections.Generic;
    using System.Data.SQLite;

    public class PathDAO : BasicDAO
    {
        public override string TableName 
        {
            get { return "path"; }
        }

        public PathDAO() : base()
        {
            // default constructor
        }

        public PathDAO(SQLiteConnection conn) : base(conn)
        {
            // Use base constructor
        }

        public void createTable()
        {
            SQLiteManager.Instance.createTable(@"
CREATE TABLE IF NOT EXISTS path (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    pathnamefull TEXT,
    parentpath TEXT,
    pathname TEXT,
    pathtype INTEGER,
    fromuserid TEXT,
    ddate TIMESTAMP,
    cdate TIMESTAMP,
    udate TIMESTAMP
)");
        }

		public long InsertPath ( PathVO path ) {
			return SQLiteManager.Instance.Insert<PathVO>(path);
		}

		/// <summary>
		/// Live children of parentpath, across all users.
		/// </summary>
		public List<PathVO> GetPathList ( string parentpath) {
			return SQLiteManager.Instance.Query<PathVO>(@"
SELECT * FROM path 
WHERE parentpath=@parentpath and ddate IS NULL", new
                {
                    parentpath = parentpath
				}
				);
		}

		public List<PathVO> GetPathListWithDeleted ( string parentpath) {
			return SQLiteManager.Instance.Query<PathVO>(@"
SELECT * FROM path 
WHERE parentpath=@parentpath", new
                {
                    parentpath = parentpath
				}
				);
		}

		/// <summary>
		/// Matches one full path only; entries beneath it keep their ddate unless
		/// UpdateDdateByParent or UpdateDdateByParentStartedWith is also called.
		/// </summary>
		public long UpdateDdate ( string pathnamefull, DateTime ddate, DateTime udate ) {
			return SQLiteManager.Instance.ExecuteStatement (@"
UPDATE path 
SET ddate=@ddate, udate=@udate
WHERE pathnamefull=@pathnamefull", new
                {
					pathnamefull = pathnamefull, 
					ddate = ddate, 
					udate = udate
				});
		}

		/// <summary>
		/// Clears ddate for this path alone, so entries beneath it that were marked through a
		/// parent update stay deleted.
		/// </summary>
		public long RemoveDdate ( string pathnamefull, DateTime udate ) {
			return SQLiteManager.Instance.ExecuteStatement (@"
UPDATE path 
SET ddate=null, udate=@udate
WHERE pathnamefull=@pathnamefull", new
                {
					pathnamefull = pathnamefull, 
					udate = udate
				});
		}


        /// <summary>
        /// Matches direct children only: parentpath must equal the argument exactly, so
        /// grandchildren are left as they are.
        /// </summary>
        public long UpdateDdateByParent ( string parentpath, DateTime ddate, DateTime udate ) {
			return SQLiteManager.Instance.ExecuteStatement (@"
UPDATE path 
SET ddate=@ddate, udate=@udate
WHERE parentpath=@parentpath", new
                {
					parentpath = parentpath, 
					ddate = ddate, 
					udate = udate
				});
		}

        /// <summary>
        /// Rows whose parent is parentpath or lies under it ("/a" or "/a/..."; the "/" keeps
        /// children of "/ab" out). Passing the parent's own path covers its whole subtree.
        /// </summary>
        public long UpdateDdateByParentStartedWith ( string parentpath, DateTime ddate, DateTime udate ) {
			return SQLiteManager.Instance.ExecuteStatement (@"
UPDATE path 
SET ddate=@ddate, udate=@udate
WHERE parentpath=@parentpath or substr(parentpath, 1, length(@parentpath) + 1)=@parentpath || '/'", new
                {
					parentpath = parentpath, 
					ddate = ddate, 
					udate = udate
				});
		}

        /// <summary>
        /// Removes every row, deleted or live, and takes no parameters; unlike the ddate updates,
        /// this cannot be undone with RemoveDdate.
        /// </summary>
        public long DeleteAll()
        {
            return SQLiteManager.Instance.ExecuteStatement($@"DELETE FROM path", null);
        }




    }
}
