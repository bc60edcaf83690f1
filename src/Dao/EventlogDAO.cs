namespace IxdaLin.Dao
{
    using IxdaLin.Data.Database;
    using System;

    /// <summary>
    /// DAO of the eventlog table.
    /// </summary>
    public class EventlogDAO : BasicDAO
    {
        public override String TableName { get { return "eventlog"; } }

        public void createTable()
        {
            SQLiteManager.Instance.ExecuteStatement(
                "create table if not exists eventlog (id integer primary key autoincrement, logcate text, logsubcate text, "
                + "logkey1 text, logkey2 text, logdata text, cdate datetime)");
        }

        public long InsertLog(Eventlog eventlog)
        {
            return SQLiteManager.Instance.Insert<Eventlog>(eventlog);
        }

        /// <summary>
        /// Deletes all but the newest keep rows; returns the number of rows deleted.
        /// </summary>
        public long DeleteOldLogs(long keep)
        {
            return SQLiteManager.Instance.ExecuteStatement(
                "delete from eventlog where id not in (select id from eventlog order by id desc limit @keep)", new { keep });
        }
    }
}
