/*
 * Keeps the userauth table, with one row per user and device (userid, did) holding a token, device
 * details and push registration ids. Rows are found by user and device, or by device and token,
 * and changed in place by the update methods, which never insert; InsertUserauth adds rows. Unlike
 * the other DAOs here it does not derive from BasicDAO, so it has no TableName or ColumnExists.
 */
namespace IxdaLin.Dao
{
    using IxdaLin.Data.Database;
    using System;
    using System.Collections.Generic;
    using System.Data.SQLite;

    public class UserauthDAO
    {
        public void createTable()
        {
            SQLiteManager.Instance.createTable(@"
CREATE TABLE IF NOT EXISTS userauth (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    userid TEXT,
    did TEXT,
    token TEXT,
    devicename TEXT,
    ostype INTEGER,
    registerid TEXT,
    reg_voip TEXT,
    stagingapp INTEGER,
    cdate TIMESTAMP,
    udate TIMESTAMP
)");
        }

        /// <summary>
        /// Leaves out the empty string that resetInvalidRegisterid writes, as well as NULL.
        /// </summary>
        public List<Userauth> GetUserauthWithValidRegisterid ( ) {
            return SQLiteManager.Instance.Query<Userauth>( @"SELECT * FROM userauth WHERE registerid IS NOT NULL and registerid<>''");
        }

        /// <summary>
        /// Looks up by user and device together; the same did under another userid is a separate
        /// row.
        /// </summary>
        public Userauth GetUserauth ( string userid, string did ) {
            return SQLiteManager.Instance.QueryOne<Userauth>( @"SELECT * FROM userauth WHERE userid=@userid and did=@did", 
                new { userid=userid, did = did });
        }

        /// <summary>
        /// All device rows of one user.
        /// </summary>
        public List<Userauth> GetUserauthByUserid (string userid) {
            return SQLiteManager.Instance.Query<Userauth>(@"SELECT * FROM userauth WHERE userid=@userid",
                new { userid = userid });
        }

        /// <summary>
        /// Finds a device row by did and token without the user; a token that has since been
        /// replaced finds nothing.
        /// </summary>
        public Userauth GetUserauthByDidToken(string did, string token)
        {
            return SQLiteManager.Instance.QueryOne<Userauth>(@"SELECT * FROM userauth WHERE did=@did and token=@token",
                new { did = did, token = token });
        }

		public long InsertUserauth ( Userauth userauth ) {
			return SQLiteManager.Instance.Insert<Userauth>(userauth);
		}

		/// <summary>
		/// Writes token, device details and stagingapp for an existing (userid, did) row;
		/// registerid and reg_voip are left alone, and nothing happens if the row is missing.
		/// </summary>
		public long UpdateUserauthToken ( string userid, string did, string token, string devicename, int ostype,int stagingapp, DateTime udate ) {
			return SQLiteManager.Instance.ExecuteStatement (
                @"
UPDATE userauth 
SET token=@token, devicename=@devicename, ostype=@ostype, stagingapp=@stagingapp, udate=@udate
WHERE userid=@userid and did=@did", new 
				{
					userid=userid,
					did=did,
					token=token,
					devicename=devicename,
					ostype=ostype,
                    stagingapp = stagingapp,
					udate=udate
				});
		}

        /// <summary>
        /// Sets only registerid and udate; the VoIP id has its own setter, UpdateRegVoip.
        /// </summary>
        public long UpdateRegisterid(string userid, string did, string registerid, DateTime udate)
        {
            return SQLiteManager.Instance.ExecuteStatement(
                @"
UPDATE userauth 
SET registerid=@registerid, udate=@udate
WHERE userid=@userid and did=@did", new
                {
                    userid = userid,
                    did = did,
                    registerid = registerid,
                    udate = udate,
                });
        }

        public long UpdateRegVoip(string userid, string did, string reg_voip, DateTime udate)
        {
            return SQLiteManager.Instance.ExecuteStatement(
                @"
UPDATE userauth 
SET reg_voip=@reg_voip, udate=@udate
WHERE userid=@userid and did=@did", new
                {
                    userid = userid,
                    did = did,
                    reg_voip = reg_voip,
                    udate = udate,
                });
        }

        /// <summary>
        /// Removes every device row of the user.
        /// </summary>
        public long DeleteUserauth(string userid)
        {
            return SQLiteManager.Instance.ExecuteStatement(
                @"
DELETE FROM userauth WHERE userid=@userid"
                , new
                {
                    userid = userid
                });
        }

        /// <summary>
        /// Removes only the rows matching both user and device.
        /// </summary>
        public long DeleteUserauth(string userid, string did)
        {
            return SQLiteManager.Instance.ExecuteStatement(
                @"
DELETE FROM userauth WHERE userid=@userid and did=@did"
                , new
                {
                    userid = userid,
                    did = did
                });
        }

        /// <summary>
        /// Matches by registerid alone, so every user and device holding that id is cleared in one
        /// statement.
        /// </summary>
        public long resetInvalidRegisterid ( string registerid, DateTime udate ) {
			return SQLiteManager.Instance.ExecuteStatement (
                @"
UPDATE userauth 
SET registerid='', udate=@udate
WHERE registerid=@registerid", new 
				{
					registerid=registerid,
					udate=udate
				});
		}

	}
}
