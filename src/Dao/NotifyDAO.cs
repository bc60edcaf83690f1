/*
 * Stores notification messages in the SQLite "notify" table and reads them back by creation time.
 * An empty touserid addresses everyone. Polling methods return messages created strictly after a
 * given date that are addressed to everyone, to the user or sent by the user. The paged form of
 * that query and its count share one filter.
 */
using Dapper;
using IxdaLin.Data.Database;
using System;
using System.Collections.Generic;

namespace IxdaLin.Dao {
    public class NotifyDAO : BasicDAO {
        public override string TableName {
            get { return "notify"; }
        }

        public void createTable() {
            SQLiteManager.Instance.createTable(
                @"
CREATE TABLE IF NOT EXISTS notify (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    fromuserid TEXT,
    fromusername TEXT,
    touserid TEXT,
    tousername TEXT,
    msg TEXT,
    cdate TIMESTAMP
)"
                );
        }

        public long InsertNotify(Notify notify) {
            return SQLiteManager.Instance.Insert<Notify>(notify);
        }

        /// <summary>
        /// Newest first across all users, with no recipient filter.
        /// </summary>
        public List<Notify> GetNotifyList(int limit, int offset) {
            return SQLiteManager.Instance.Query<Notify>(
@"
SELECT * FROM notify 
ORDER BY cdate DESC  LIMIT @limit OFFSET @offset
", new {
                limit = limit,
                offset = offset
            });
        }

        public long GetNotifyListCount() {
            return SQLiteManager.Instance.ExecuteScalar("SELECT COUNT(*) FROM notify", null);
        }

        public List<Notify> ListNotify() {
            return SQLiteManager.Instance.Query<Notify>("SELECT * FROM notify ORDER BY cdate DESC", null);
        }

        /// <summary>
        /// Returns every notification for userid (addressed to everyone, to the user or from the
        /// user) created after date, with no paging and no defined order.
        /// </summary>
        public List<Notify> GetNewNotify(DateTime date, string userid) {
            // The strict cdate>@cdate excludes a message created exactly at date.
            return SQLiteManager.Instance.Query<Notify>("SELECT * FROM notify WHERE cdate>@cdate AND (touserid='' OR touserid=@userid OR fromuserid=@userid)", new { cdate = date, userid = userid });
        }

        /// <summary>
        /// Ascending cdate lets a client page forward in creation order with offset.
        /// </summary>
        public List<Notify> GetNewNotify(DateTime date, string userid, long limit, long offset) {
            return SQLiteManager.Instance.Query<Notify>(
@"
SELECT * FROM notify 
WHERE cdate>@cdate AND (touserid='' OR touserid=@userid OR fromuserid=@userid)
ORDER BY cdate ASC LIMIT @limit OFFSET @offset
", new {
                cdate = date,
                userid = userid,
                limit = limit,
                offset = offset
            });
        }

        /// <summary>
        /// Same filter as the GetNewNotify overloads, giving the total for paging.
        /// </summary>
        public long GetNewNotifyCount(DateTime date, string userid) {
            return SQLiteManager.Instance.ExecuteScalar(
@"
SELECT COUNT(*) FROM notify 
WHERE cdate>@cdate AND (touserid='' OR touserid=@userid OR fromuserid=@userid)", new { cdate = date, userid = userid });
        }

        public long DeleteAll() {
            return SQLiteManager.Instance.ExecuteStatement("DELETE FROM notify ", null);
        }
    }
}
