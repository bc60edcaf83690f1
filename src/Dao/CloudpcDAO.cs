/*
 * Reads and writes the cloudpc table of device settings and disk figures through SQLiteManager.
 * createTable makes the table if it is absent, InsertCloudpc adds a row, and GetCloudpc reads one
 * back with QueryOne. Each update statement has no WHERE clause, so it writes every row in the
 * table; all of them except UpdateDbversion also stamp udate.
 */
namespace IxdaLin.Dao
{
    using IxdaLin.Data.Database;
    using System;
    using System.Data.SQLite;

    public class CloudpcDAO : BasicDAO
    {
        public CloudpcDAO() : base()
        {
            // Use base constructor
        }

        public override string TableName
        {
            get { return "cloudpc"; }
        }

		public long InsertCloudpc ( IxdaLin.Data.Database.Cloudpc cloudpc ) {
			return SQLiteManager.Instance.Insert<Cloudpc>(cloudpc);
		}

		/// <summary>
		/// The query selects every row with no ORDER BY; which one comes back is up to QueryOne.
		/// </summary>
		public IxdaLin.Data.Database.Cloudpc GetCloudpc () {
			return SQLiteManager.Instance.QueryOne<Cloudpc>( @"SELECT * FROM cloudpc");
		}

        public long updateSysfolder ( string sysfolder, DateTime udate ) {
			return SQLiteManager.Instance.ExecuteStatement (@"UPDATE cloudpc SET sysfolder=@sysfolder, udate=@udate", new 
				{
					sysfolder=sysfolder,
					udate=udate
				});
		}

        public long updateHost(string host, DateTime udate)
        {
			return SQLiteManager.Instance.ExecuteStatement (@"UPDATE cloudpc SET host=@host, udate=@udate", new 
				{
					host=host,
					udate=udate
				});
		}

        public long updateHosts(string hosts, DateTime udate)
        {
            return SQLiteManager.Instance.ExecuteStatement(@"UPDATE cloudpc SET hosts=@hosts, udate=@udate", new
            {
                hosts = hosts,
                udate = udate
            });
        }

        public long updatePort ( int port, DateTime udate ) {
			return SQLiteManager.Instance.ExecuteStatement (@"UPDATE cloudpc SET port=@port, udate=@udate", new 
				{
					port=port,
					udate=udate
				});
		}

		public long updateLocale ( string locale, DateTime udate ) {
			return SQLiteManager.Instance.ExecuteStatement (@"UPDATE cloudpc SET locale=@locale, udate=@udate", new 
				{
					locale=locale,
					udate=udate
				});
		}


		public long updateCloudpcName ( string cloudpcname, DateTime udate ) {
			return SQLiteManager.Instance.ExecuteStatement (@"UPDATE cloudpc SET cloudpcname=@cloudpcname, udate=@udate", new 
				{
					cloudpcname=cloudpcname,
					udate=udate
				});
		}

		public long UpdateFileNotifyTime ( int val, DateTime udate ) {
			return SQLiteManager.Instance.ExecuteStatement (@"UPDATE cloudpc SET filenotify_timeinterval=@filenotify_timeinterval, udate=@udate", new 
				{
					filenotify_timeinterval=val,
					udate=udate
				});
		}

		/// <summary>
		/// Unlike the other setters, this one leaves udate unchanged.
		/// </summary>
		public long UpdateDbversion ( int dbversion ) {
			return SQLiteManager.Instance.ExecuteStatement (@"UPDATE cloudpc SET dbversion=@dbversion", new 
				{
					dbversion=dbversion
				});
		}

		/// <summary>
		/// All three disk figures and udate change in one statement, so a reader never sees a mix
		/// of old and new values from this call.
		/// </summary>
		public long UpdateDataUsage ( long diskused, long diskremain, long disksize, DateTime udate ) {
			return SQLiteManager.Instance.ExecuteStatement (@"UPDATE cloudpc SET 
diskused=@diskused, 
diskremain=@diskremain, 
disksize=@disksize, 
udate=@udate", new 
				{ 
					diskused=diskused,
					diskremain=diskremain,
					disksize=disksize,
					udate=udate
				});
		}

		/// <summary>
		/// Only diskremain and udate change; diskused and disksize keep whatever UpdateDataUsage
		/// last wrote.
		/// </summary>
		public long UpdateDiskRemain ( long diskremain, DateTime udate ) {
			return SQLiteManager.Instance.ExecuteStatement (@"UPDATE cloudpc SET 
diskremain=@diskremain, 
udate=@udate", new 
				{
					diskremain=diskremain,
					udate=udate
				});
		}


        /// <summary>
        /// IF NOT EXISTS leaves an existing table as it is, so a column listed here but absent from
        /// an older cloudpc table is not added by this call; BasicDAO.ColumnExists can test for
        /// such a column.
        /// </summary>
        public void createTable()
        {

            SQLiteManager.Instance.createTable(@"
CREATE TABLE IF NOT EXISTS cloudpc (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    cloudpcid TEXT,
    cloudpcname TEXT,
    sysfolder TEXT,
    host TEXT,
    hosts TEXT,
    port INTEGER,
    locale TEXT,
    diskused INTEGER,
    diskremain INTEGER,
    disksize INTEGER,
    filenotify_timeinterval INTEGER,
    gcm_api_key TEXT,
    gcm_senserid TEXT,
    ios_key TEXT,
    ios_key_dev TEXT,
    ios_voip TEXT,
    dbversion INTEGER,
    cdate TIMESTAMP,
    udate TIMESTAMP
)");
        }



    }
}
