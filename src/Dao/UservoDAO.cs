/*
 * Reads and writes the uservo table in SQLite through SQLiteManager.Instance, with one user row
 * per userid. createTable must run before the other methods. Each update or delete is keyed by
 * userid and binds values from an anonymous object whose property names match the @ placeholders.
 * Deletion comes in two forms: SetUservoDeleted only flags the row with isdelete=1, which
 * getUservoByUserid then hides, while ForceDeleteUservo removes the row. GetNewOrUpdatedUservo
 * returns the rows created or changed after a given moment.
 */
using IxdaLin.Data.Database;
using System;
using System.Collections.Generic;

namespace IxdaLin.Dao
{
    public class UservoDAO : BasicDAO
    {
        /// <summary>
        /// Matches the table built in createTable and the Table attribute on Uservo.
        /// </summary>
        public override string TableName
        {
            get
            {
                return "uservo";
            }
        }

        public UservoDAO()
        {
        }

        public void createTable()
        {
            // IF NOT EXISTS lets this run on every start without failing or wiping existing rows.
            SQLiteManager.Instance.createTable(@"
CREATE TABLE IF NOT EXISTS uservo (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    userid TEXT,
    pwd TEXT,
    username TEXT,
    note TEXT,
    diskused INTEGER,
    isdelete INTEGER,
    idate TIMESTAMP,
    cdate TIMESTAMP,
    udate TIMESTAMP
)");
        }

        public long InsertUservo(Uservo uservo)
        {
            return SQLiteManager.Instance.Insert(uservo);
        }

        public long UpdateUservo(string userid, string username, string note, DateTime udate)
        {
            string sql = @"
UPDATE uservo 
SET username=@username, note=@note, udate=@udate
WHERE userid=@userid";
            return SQLiteManager.Instance.ExecuteStatement(sql, new { userid, username, note, udate });
        }

        public long UpdateUsername(string userid, string username, DateTime udate)
        {
            string sql = @"
UPDATE uservo 
SET username=@username, udate=@udate
WHERE userid=@userid";
            return SQLiteManager.Instance.ExecuteStatement(sql, new { userid, username, udate });
        }

        public long UpdateNote(string userid, string note, DateTime udate)
        {
            string sql = @"
UPDATE uservo 
SET note=@note, udate=@udate
WHERE userid=@userid";
            return SQLiteManager.Instance.ExecuteStatement(sql, new { userid, note, udate });
        }

        public long UpdateDiskUsed(string userid, long diskused, DateTime udate)
        {
            string sql = @"
UPDATE uservo 
SET diskused=@diskused, udate=@udate
WHERE userid=@userid";
            return SQLiteManager.Instance.ExecuteStatement(sql, new { userid, diskused, udate });
        }

        /// <summary>
        /// Unlike the other updates, this one leaves udate unchanged, so a password change on its
        /// own does not show up in GetNewOrUpdatedUservo.
        /// </summary>
        public long UpdatePd(string userid, string pd)
        {
            string sql = @"
UPDATE uservo 
SET pwd=@pwd
WHERE userid=@userid";
            // The parameter is renamed to pwd so that it binds to the @pwd placeholder.
            return SQLiteManager.Instance.ExecuteStatement(sql, new { userid, pwd = pd });
        }

        public long UpdateProfileImgDate(string userid, DateTime? idate, DateTime udate)
        {
            string sql = @"
UPDATE uservo 
SET idate=@idate, udate=@udate 
WHERE userid=@userid";
            return SQLiteManager.Instance.ExecuteStatement(sql, new { userid, udate, idate });
        }

        public long SetUservoDeleted(string userid, DateTime udate)
        {
            string sql = @"
UPDATE uservo 
SET isdelete=1, udate=@udate
WHERE userid=@userid";
            return SQLiteManager.Instance.ExecuteStatement(sql, new { userid, udate });
        }

        public long ForceDeleteUservo(string userid)
        {
            string sql = @"
DELETE FROM uservo 
WHERE userid=@userid";
            return SQLiteManager.Instance.ExecuteStatement(sql, new { userid });
        }

        /// <summary>
        /// Rows flagged by SetUservoDeleted are skipped here because of isdelete=0.
        /// </summary>
        public Uservo getUservoByUserid(string userid)
        {
            string sql = "SELECT * FROM uservo WHERE userid=@userid and isdelete=0";
            return SQLiteManager.Instance.QueryFirst<Uservo>(sql, new { userid });
        }

        public List<Uservo> GetAllUservo(int isdelete)
        {
            string sql = "SELECT * FROM uservo WHERE isdelete=@isdelete";
            return SQLiteManager.Instance.Query<Uservo>(sql, new { isdelete });
        }

        public List<Uservo> GetNewOrUpdatedUservo(DateTime date)
        {
            // The same moment is bound to both placeholders. SQLite's IS NOT also keeps rows whose
            // userid is NULL, so only rows whose userid equals 'all' are dropped.
            string sql = @"
SELECT * FROM uservo 
WHERE ( cdate>@cdate or udate>@udate ) and userid is not 'all'";
            return SQLiteManager.Instance.Query<Uservo>(sql, new { cdate = date, udate = date });
        }

    }
}
