/*
 * Stores one image per user in uservoimg, both the raw bytes and a thumbnail, with their byte
 * counts in size_r and size_t. Rows are inserted, replaced in place by userid, read back with
 * QueryFirst and deleted by userid.
 */
namespace IxdaLin.Dao
{
    using IxdaLin.Data.Database;
    using System;
    using System.Data.SQLite;

    public class UservoimgDAO
    {
        public void createTable()
        {
            SQLiteManager.Instance.createTable(@"
CREATE TABLE IF NOT EXISTS uservoimg (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    userid TEXT,
    raw BLOB,
    thumb BLOB,
    size_r INTEGER,
    size_t INTEGER,
    ext TEXT,
    cdate TIMESTAMP,
    udate TIMESTAMP
)");
        }

		public long InsertUservoimg ( IxdaLin.Data.Database.Uservoimg uservoimg ) {
			return SQLiteManager.Instance.Insert<Uservoimg>(uservoimg);
		}

		/// <summary>
		/// thumb and raw must not be null, since their Length is read before the statement runs;
		/// the stored sizes therefore match the blobs written.
		/// </summary>
		public long UpdateUservoimg ( string userid, string ext, DateTime udate, byte[] thumb, byte[] raw ) {

            int size_t = thumb.Length;
            int size_r = raw.Length;

            return SQLiteManager.Instance.ExecuteStatement (@"
UPDATE uservoimg 
SET size_r=@size_r ,size_t=@size_t, udate=@udate, thumb=@thumb, raw=@raw, ext=@ext
WHERE userid=@userid", new 
				{ 
					userid = userid, 
					ext = ext, 
					thumb = thumb, 
					raw = raw, 
					size_t = size_t, 
					size_r = size_r,
					udate = udate
				});
		}

        public long DeleteUservoimg(string userid)
        {
            return SQLiteManager.Instance.ExecuteStatement(@"DELETE FROM uservoimg WHERE userid=@userid", new
                 {
                     userid = userid
                 });
        }

        /// <summary>
        /// There is no ORDER BY, so with several rows for one user the query does not fix which
        /// comes first.
        /// </summary>
        public Uservoimg GetUservoimgByUserid(string userid) {
            return SQLiteManager.Instance.QueryFirst<Uservoimg>(@"SELECT * FROM uservoimg WHERE userid=@userid", new 
				{ 
					userid = userid
				});
		}

	}
}
