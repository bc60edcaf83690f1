using IxdaLin.Data.Database;
using System;

namespace IxdaLin.Dao {
    /// <summary>
    /// Event log rows are append-only; DeleteOldLogs keeps the newest rows only.
    /// </summary>
    public class EventlogDAO : BasicDAO {
        public override string TableName {
            get { return "eventlog"; }
        }

        public void createTable() {
            SQLiteManager.Instance.createTable(
                @"
CREATE TABLE IF NOT EXISTS eventlog (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    logcate TEXT,
    logsubcate TEXT,
    logkey1 TEXT,
    logkey2 TEXT,
    logdata TEXT,
    cdate TIMESTAMP
)"
                );
        }

        public long InsertLog(Eventlog eventlog) {
            return SQLiteManager.Instance.Insert<Eventlog>(eventlog);
        }

        /// <summary>
        /// Deletes every row but the newest keep rows, and returns the number of rows deleted.
        /// </summary>
        public long DeleteOldLogs(long keep) {
            return SQLiteManager.Instance.ExecuteStatement(
@"
DELETE FROM eventlog WHERE id NOT IN (SELECT id FROM eventlog ORDER BY id DESC LIMIT @keep)
", new {
                keep = keep
            });
        }
    }
}
