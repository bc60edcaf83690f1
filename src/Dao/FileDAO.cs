/*
 * Reads and writes the SQLite "file" table, in which each row is one path, marked as a file or as
 * a directory. Removal is soft: ddate is set and udate is bumped, so that sync queries comparing
 * udate against a client's last date still return the removed row. Subtree operations (sync, size,
 * delete, move) match descendants by testing whether a path begins with the folder path plus "/".
 * Search and recent-file queries add an access filter: the caller's own rows, rows owned by 'all',
 * exact shared paths from SharefileDAO, and one generated prefix clause for each shared folder.
 * Every statement goes through the SQLiteManager singleton.
 */
using Dapper;
using IxdaLin.Data.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxdaLin.Dao {
    public class FileDAO : BasicDAO {
        public override string TableName {
            get { return "file"; }
        }

        public FileDAO() : base() { }
        public FileDAO(System.Data.SQLite.SQLiteConnection conn) : base(conn) { }

        /// <summary>
        /// The unique key is the pair (filenamefull, isdirectory), so the same path can exist once
        /// as a file and once as a directory. Queries that filter only on filenamefull can
        /// therefore match two rows.
        /// </summary>
        public void createTable() {
            SQLiteManager.Instance.createTable(
                @"
CREATE TABLE IF NOT EXISTS file (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    filenamefull TEXT,
    parentpath TEXT,
    filename TEXT,
    fileext TEXT,
    filesize INTEGER,
    creationtimeutc TIMESTAMP,
    lastwritetimeutc TIMESTAMP,
    isdirectory INTEGER,
    filetype INTEGER,
    fromuserid TEXT,
    ddate TIMESTAMP,
    cdate TIMESTAMP,
    udate TIMESTAMP,
    UNIQUE(filenamefull,isdirectory)
)"
                );
        }
        
        /// <summary>
        /// Adds only the columns that are missing, each checked on its own, so it can run
        /// repeatedly on a table created without some of them. Existing rows get NULL in each added
        /// column.
        /// </summary>
        public void updateTable()
        {
            if (!ColumnExists("isdirectory"))
            {
                SQLiteManager.Instance.AlterTable(
                    @"
ALTER TABLE file
ADD COLUMN isdirectory INTEGER");
            }

            if (!ColumnExists("creationtimeutc"))
            {
                SQLiteManager.Instance.AlterTable(
                    @"
ALTER TABLE file
ADD COLUMN creationtimeutc TIMESTAMP");
            }

            if (!ColumnExists("lastwritetimeutc"))
            {
                SQLiteManager.Instance.AlterTable(
                    @"
ALTER TABLE file
ADD COLUMN lastwritetimeutc TIMESTAMP");
            }
        }

        /// <summary>
        /// Exact lookup on the unique pair; deleted rows are included because ddate is not tested.
        /// </summary>
        public FileVO GetFile(String filenamefull, int isdirectory) {
            return SQLiteManager.Instance.QueryOne<FileVO>(@"
SELECT * FROM file 
WHERE filenamefull=@filenamefull and isdirectory=@isdirectory
", new
            {
                filenamefull = filenamefull,
                isdirectory = isdirectory
            });
        }

        /// <summary>
        /// Can match both the file row and the directory row for the same path, because uniqueness
        /// covers the pair and not the path alone.
        /// </summary>
        public FileVO GetFile(String filenamefull) {
            return SQLiteManager.Instance.QueryOne<FileVO>(@"
SELECT * FROM file 
WHERE filenamefull=@filenamefull
", new
            {
                filenamefull = filenamefull
            });
        }

        /// <summary>
        /// Matches only a file row (isdirectory=0) whose udate is strictly later than the given
        /// date. An unchanged file or a directory yields no row. Deleted files still match, so a
        /// client learns of the removal.
        /// </summary>
        public FileVO SyncFileIndex(String filenamefull,DateTime udate) {
            return SQLiteManager.Instance.QueryOne<FileVO>(@"
SELECT * FROM file 
WHERE filenamefull=@filenamefull and isdirectory=0 and udate>@udate
", new
            {
                filenamefull = filenamefull,
                udate = udate
            });
        }

        /// <summary>
        /// Returns the folder row itself plus every row at any depth below it that changed after
        /// udate, with deleted rows included so clients see removals. Results are sorted by udate
        /// then filename so paging by offset stays stable. For example, "/a" matches parentpath
        /// "/a" directly and "/a/b/c" because it begins with "/a/". The "/" separator keeps a sibling
        /// such as "/ab" out.
        /// </summary>
        public List<FileVO> SyncFolderIndex(String parentpath, DateTime udate,String homepath, long limit, long offset) {
            // The filenamefull!=@homepath condition keeps the home folder's own row out even when
            // it is the folder being synced.
            return SQLiteManager.Instance.Query<FileVO>(@"
SELECT * FROM file 
WHERE ( (filenamefull=@filenamefull or parentpath=@parentpath or substr(parentpath, 1, length(@parentpath) + 1)=@parentpath || '/') and udate>@udate and filenamefull!=@homepath )
ORDER BY udate ASC, filename ASC LIMIT @limit OFFSET @offset
", new {
            	filenamefull=parentpath,
            	parentpath=parentpath,
                homepath = homepath,
            	limit=limit,
            	offset=offset,
                udate = udate
            });
        }

        /// <summary>
        /// Uses the same WHERE clause as SyncFolderIndex without LIMIT/OFFSET, so the total agrees
        /// with the pages. Change both together.
        /// </summary>
        public long GetFolderIndexCount(string parentpath, DateTime udate, string homepath)
        {
            return SQLiteManager.Instance.ExecuteScalar(
@"
SELECT COUNT(*) FROM file 
WHERE (filenamefull=@filenamefull or parentpath=@parentpath or substr(parentpath, 1, length(@parentpath) + 1)=@parentpath || '/') and udate>@udate and filenamefull!=@homepath
", new {
                filenamefull = parentpath,
                parentpath = parentpath,
                homepath = homepath,
                udate = udate
            });
        }

        public long InsertFile(FileVO file) {
            return SQLiteManager.Instance.Insert<FileVO>(file);
        }

        /// <summary>
        /// Lists only live direct children. Sorting by isdirectory DESC puts directories (1) before
        /// files (0), with each group by name. Example: entries "b.txt", "a" (dir), "c" (dir) come
        /// back as a, c, b.txt.
        /// </summary>
        public List<FileVO> GetFileList(String parentpath, String homepath, long limit, long offset) {
            return SQLiteManager.Instance.Query<FileVO>(
@"
SELECT * FROM file 
WHERE parentpath=@parentpath and ddate is null and filenamefull!=@homepath
ORDER BY isdirectory DESC, filename ASC LIMIT @limit OFFSET @offset
", new {
                parentpath = parentpath,
                homepath = homepath,
                limit = limit,
                offset = offset
            });
        }

        /// <summary>
        /// Count that matches GetFileList's filter, used for paging totals.
        /// </summary>
        public long GetFileListCount(String parentpath, String homepath) {
            return SQLiteManager.Instance.ExecuteScalar(
@"
SELECT COUNT(*) FROM file 
WHERE parentpath=@parentpath and ddate is null and filenamefull!=@homepath
", new
            {
                parentpath = parentpath,
                homepath = homepath
            });
        }

        /// <summary>
        /// A row is visible to the user when it belongs to them, belongs to 'all', is a path shared
        /// with them exactly, or lies under a folder shared with them. Each shared folder adds its
        /// own numbered prefix parameter, so the SQL text grows with the number of shares.
        /// </summary>
        public List<FileVO> SearchFile(string keyword, string userid, string homepath, long limit, long offset)
        {
            // The keyword is wrapped for a substring LIKE match, so any % or _ inside it also acts
            // as a wildcard.
            String keywordWithLikeSyntax = "%" + keyword + "%";

            // 获取分享的目录
            SharefileDAO sharefileDAO = new SharefileDAO();
            // The plain list is bound to the IN clause; the folder list below becomes prefix
            // clauses.
            List<String> sharedpaths = sharefileDAO.GetSharedPath(userid);
            BasicDAO.logger.Debug("sharedpaths:" + sharedpaths.Count);
            // 文件夹
            List<String> sharedfolders = sharefileDAO.GetSharedPath(userid, 1);
            BasicDAO.logger.Debug("sharedfoldedrs:" + sharedfolders.Count);

            // The "and (" opened here is left unclosed; the shared-folder clauses are appended
            // inside it and the closing ")" is added after the loop.
            string sql = @"
SELECT * FROM file 
WHERE ddate is null and filename like @keywordWithLikeSyntax and filenamefull!=@homepath 
and (
fromuserid=@userid or fromuserid='all' 
or filenamefull in @sharedpaths 
";

            var paramDic = new Dapper.DynamicParameters();
            paramDic.Add("keywordWithLikeSyntax", keywordWithLikeSyntax);
            paramDic.Add("userid", userid);
            paramDic.Add("homepath", homepath);
            paramDic.Add("sharedpaths", sharedpaths);

            // used for dynamic binding
            int folderIndex = 0;
            // Each shared folder gets its own numbered parameter. Example: folders "/p" and "/q"
            // add clauses bound to @sharedfolder0="/p/" and @sharedfolder1="/q/". A folder's own
            // row is not matched by its clause; it needs the exact-path list.
            foreach (var path in sharedfolders)
            {
                // The leading space and the "/" suffix matter. The space keeps the SQL valid when
                // fragments are joined, and the suffix means "/x" matches "/x/..." but not "/xy".
                sql += " or substr(filenamefull, 1, length(@sharedfolder" + folderIndex + "))=@sharedfolder" + folderIndex;
                paramDic.Add("sharedfolder" + folderIndex, path + "/");
                folderIndex++;
            }

            // Closes the access group before ORDER BY, so the LIMIT/OFFSET paging applies to the
            // whole filtered result.
            sql += ") ORDER BY filename ASC LIMIT @limit OFFSET @offset";
            paramDic.Add("limit", limit);
            paramDic.Add("offset", offset);

            return SQLiteManager.Instance.Query<FileVO>(sql, paramDic);
        }

        /// <summary>
        /// Builds the same filter as SearchFile with the same parameter names and numbering, minus
        /// ordering and paging. The two must stay in step for totals to match pages.
        /// </summary>
        public long SearchFileCount(String keyword, String userid, String homepath) {
            String keywordWithLikeSyntax = "%" + keyword + "%";

            // 获取分享的目录
            SharefileDAO sharefileDAO = new SharefileDAO();
            List<String> sharedpaths = sharefileDAO.GetSharedPath(userid);
            foreach (var path in sharedpaths)
            {
                BasicDAO.logger.Debug("sharedpaths:" + path);
            }

            // 文件夹
            List<String> sharedfolders = sharefileDAO.GetSharedPath(userid, 1);
            foreach(var path in sharedfolders)
            {
                BasicDAO.logger.Debug("sharedfoldedrs:" + path);
            }

            
            StringBuilder sqlBuilder = new StringBuilder(@"
SELECT COUNT(*) FROM file 
WHERE ddate is null and filename like @keywordWithLikeSyntax and filenamefull!=@homepath 
and (
fromuserid=@userid or fromuserid='all' 
or filenamefull in @sharedpaths 
");

            var paramDic = new Dapper.DynamicParameters();
            paramDic.Add("keywordWithLikeSyntax", keywordWithLikeSyntax);
            paramDic.Add("userid", userid);
            paramDic.Add("homepath", homepath);
            paramDic.Add("sharedpaths", sharedpaths);

            int folderIndex = 0;
            foreach (var path in sharedfolders)
            {
                sqlBuilder.Append(" or substr(filenamefull, 1, length(@sharedfolder").Append(folderIndex).Append("))=@sharedfolder").Append(folderIndex);
                paramDic.Add("sharedfolder" + folderIndex, path + "/");
                folderIndex++;
            }

            // Closes the "and (" group; with no shared folders the group holds only the owner and
            // exact-path tests.
            sqlBuilder.Append(")");
            return SQLiteManager.Instance.ExecuteScalar(sqlBuilder.ToString(), paramDic);
        }

        /// <summary>
        /// Same lookup as GetFile on the pair, but a deleted row is not returned.
        /// </summary>
        public FileVO GetFileInfo(String filenamefull, int isdirectory) {
            return SQLiteManager.Instance.QueryOne<FileVO>(@"
SELECT * FROM file 
WHERE filenamefull=@filenamefull and isdirectory=@isdirectory and ddate is null
", new
            {
                filenamefull = filenamefull,
                isdirectory = isdirectory
            });
        }

        /// <summary>
        /// Applies the same access filter as SearchFile, with no keyword. It also drops the home
        /// row and its direct children, and keeps only rows whose udate is strictly after date. The
        /// newest appear first.
        /// </summary>
        public List<FileVO> RecentFile(String userid, DateTime date, String homepath, int limit, int offset)
        {
            // 获取分享的目录
            SharefileDAO sharefileDAO = new SharefileDAO();
            List<String> sharedpaths = sharefileDAO.GetSharedPath(userid);

            // 文件夹
            List<String> sharedfolders = sharefileDAO.GetSharedPath(userid, 1);


            StringBuilder sqlBuilder = new StringBuilder(@"
SELECT * FROM file 
WHERE ddate is null and filenamefull!=@homepath and parentpath!=@homepath and udate>@date
and (
fromuserid=@userid or fromuserid='all' 
or filenamefull in @sharedpaths 
");

            var paramDic = new Dapper.DynamicParameters();
            paramDic.Add("userid", userid);
            paramDic.Add("date", date);
            paramDic.Add("homepath", homepath);
            paramDic.Add("sharedpaths", sharedpaths);

            int folderIndex = 0;
            foreach (var path in sharedfolders)
            {
                sqlBuilder.Append(" or substr(filenamefull, 1, length(@sharedfolder").Append(folderIndex).Append("))=@sharedfolder").Append(folderIndex);
                paramDic.Add("sharedfolder" + folderIndex, path + "/");
                folderIndex++;
            }

            // Sorting by udate DESC gives the most recently changed rows first; ties have no
            // defined order, so offset paging across equal udates can shift.
            sqlBuilder.Append(") ORDER BY udate DESC LIMIT @limit OFFSET @offset");
            paramDic.Add("limit", limit);
            paramDic.Add("offset", offset);

            return SQLiteManager.Instance.Query<FileVO>(sqlBuilder.ToString(), paramDic);
        }

        /// <summary>
        /// Direct child files only, deleted ones included, so a caller can see removed files as
        /// well as live ones.
        /// </summary>
        public List<FileVO> GetFileListWithDeleted(string parentpath, long limit, long offset)
        {
            return SQLiteManager.Instance.Query<FileVO>(
@"
SELECT * FROM file 
WHERE isdirectory=0 and parentpath=@parentpath
ORDER BY filename ASC LIMIT @limit OFFSET @offset
", new
            {
                parentpath = parentpath,
                limit = limit,
                offset = offset
            });
        }

        /// <summary>
        /// Count that matches GetFileListWithDeleted's filter.
        /// </summary>
        public long GetFileListCountWithDeleted(string parentpath)
        {
            return SQLiteManager.Instance.ExecuteScalar(
@"
SELECT COUNT(*) FROM file 
WHERE isdirectory=0 and parentpath=@parentpath
", new
            {
                parentpath = parentpath
            });
        }

        /// <summary>
        /// Direct child directories, deleted ones included, without paging or a defined order.
        /// </summary>
        public List<FileVO> GetPathListWithDeleted(string parentpath)
        {
            return SQLiteManager.Instance.Query<FileVO>(
@"
SELECT * FROM file 
WHERE isdirectory=1 and parentpath=@parentpath", new { parentpath = parentpath }
);
        }

        public FileVO GetFileVO(String filenamefull) {
            return SQLiteManager.Instance.QueryOne<FileVO>(@"
SELECT * FROM file 
WHERE filenamefull=@filenamefull
", new
            {
                filenamefull = filenamefull
            });
        }

        public FileVO GetFileVO(String filenamefull, int isdirectory)
        {
            return SQLiteManager.Instance.QueryOne<FileVO>(@"
SELECT * FROM file 
WHERE filenamefull=@filenamefull and isdirectory=@isdirectory
", new
            {
                filenamefull = filenamefull,
                isdirectory = isdirectory
            });
        }

        /// <summary>
        /// Sums live file sizes owned by the user; directory rows are excluded. With no matching
        /// rows SQL SUM yields NULL rather than 0.
        /// </summary>
        public long CalculateSizeByUserid(String fromuserid) {
            return SQLiteManager.Instance.ExecuteScalar(
@"
SELECT SUM(filesize) FROM file 
WHERE isdirectory=0 and fromuserid=@fromuserid and ddate IS NULL
", new { fromuserid = fromuserid });
        }

        /// <summary>
        /// Totals the live file sizes at every depth under parentpath, using the same "/" subtree
        /// rule as SyncFolderIndex.
        /// </summary>
        public long CalculateSize(String parentpath) {
            // The folder's own row is excluded both by isdirectory=0 and by the parentpath tests,
            // which look only at rows below it.
            return SQLiteManager.Instance.ExecuteScalar(
@"
SELECT SUM(filesize) FROM file 
WHERE isdirectory=0 and ( parentpath=@parentpath or ( substr(parentpath, 1, length(@parentpath) + 1)=@parentpath || '/' )) and ddate IS NULL
", new {
                parentpath = parentpath
            });
        }

        /// <summary>
        /// Soft delete of one row: udate is set alongside ddate so sync queries that compare udate
        /// pick up the removal.
        /// </summary>
        public long UpdateDdate(String filenamefull, int isdirectory, DateTime ddate, DateTime udate) {
            return SQLiteManager.Instance.ExecuteStatement(
@"
UPDATE file 
SET ddate=@ddate, udate=@udate
WHERE filenamefull=@filenamefull and isdirectory=@isdirectory", new
            {
                filenamefull = filenamefull,
                isdirectory = isdirectory,
                ddate = ddate,
                udate = udate
            });
        }

        /// <summary>
        /// Without isdirectory this marks both the file row and the directory row if the path has
        /// both.
        /// </summary>
        public long UpdateDdate(String filenamefull, DateTime ddate, DateTime udate) {
            return SQLiteManager.Instance.ExecuteStatement(
@"
UPDATE file 
SET ddate=@ddate, udate=@udate
WHERE filenamefull=@filenamefull", new
            {
                filenamefull = filenamefull,
                ddate = ddate,
                udate = udate
            });
        }

        /// <summary>
        /// Stamps every ancestor folder of filenamefull with date, so sync queries notice a change
        /// deep in the tree. The prefix is built from each row's path: folder "/a" gives "/a/",
        /// which "/a/b/c" begins with.
        /// </summary>
        public long UpdateParentsUdate(string filenamefull, DateTime date)
        {
            // Only strict ancestors match: for "/a/b/c", rows "/a" and "/a/b" match, while
            // "/a/b/c" itself does not, because it would need "/a/b/c/" as a prefix.
            return SQLiteManager.Instance.ExecuteStatement(
@"
UPDATE file
SET udate = @date
WHERE (isdirectory=1) and (substr(@filenamefull, 1, length(filenamefull) + 1)=filenamefull || '/')", new {
                date = date,
                filenamefull = filenamefull
            });
        }

        /// <summary>
        /// Touches only udate, making the row visible to sync queries after the given date without
        /// changing its data.
        /// </summary>
        public long UpdateUdate(String filenamefull, int isdirectory, DateTime udate) {
            return SQLiteManager.Instance.ExecuteStatement(
@"
UPDATE file 
SET udate=@udate
WHERE filenamefull=@filenamefull and isdirectory=@isdirectory", new
            {
                udate = udate,
                filenamefull = filenamefull,
                isdirectory = isdirectory
            });
        }

        /// <summary>
        /// Undeletes the row and bumps udate so clients that saw the deletion also see it restored.
        /// </summary>
        public long RemoveDdate(String filenamefull, int isdirectory, DateTime udate) {
            return SQLiteManager.Instance.ExecuteStatement(
@"
UPDATE file 
SET ddate=null, udate=@udate
WHERE filenamefull=@filenamefull and isdirectory=@isdirectory", new
            {
                udate = udate,
                filenamefull = filenamefull,
                isdirectory = isdirectory
            });
        }

        /// <summary>
        /// Marks the subtree under "/a" ("/a/..."); the "/" keeps a sibling such as "/ab" out.
        /// </summary>
        public long UpdateDdateByFilenamefullStartedWith(string parentpath, DateTime ddate, DateTime udate) {
            // The folder's own row is not matched; it has to be marked separately, for example
            // with UpdateDdate.
            return SQLiteManager.Instance.ExecuteStatement(
@"
UPDATE file 
SET ddate=@ddate, udate=@udate
WHERE substr(filenamefull, 1, length(@parentpath) + 1)=@parentpath || '/'", new {
                ddate = ddate,
                udate = udate,
                parentpath = parentpath
            });
        }

        /// <summary>
        /// Direct children only; deeper descendants keep their ddate unchanged.
        /// </summary>
        public long UpdateDdateByParent(string parentpath, DateTime ddate, DateTime udate) {
            return SQLiteManager.Instance.ExecuteStatement(
@"
UPDATE file 
SET ddate=@ddate, udate=@udate
WHERE parentpath=@parentpath", new {
                ddate = ddate,
                udate = udate,
                parentpath = parentpath
            });
        }

        /// <summary>
        /// Marks the rows whose parent is "/a" or lies under "/a/"; the "/" keeps sibling parents
        /// such as "/ab" out.
        /// </summary>
        public long UpdateDdateByParentStartedWith(string parentpath, DateTime ddate, DateTime udate) {
            // The folder's own row is not matched, since its parentpath is its parent's path.
            return SQLiteManager.Instance.ExecuteStatement(
@"
UPDATE file 
SET ddate=@ddate, udate=@udate
WHERE parentpath=@parentpath or substr(parentpath, 1, length(@parentpath) + 1)=@parentpath || '/'", new {
                ddate = ddate,
                udate = udate,
                parentpath = parentpath
            });
        }

        /// <summary>
        /// Moves a subtree by rewriting filenamefull only; parentpath is left unchanged. Only the
        /// leading old path is swapped. For example, with old "/a" and new "/b", "/a/x/a" becomes
        /// "/b/x/a".
        /// </summary>
        public long UpdateParentStartedWith(string oldparentpath, string newparentpath) {
            // substr from length(old)+1 keeps the tail from the "/" onward. With old "/a" (length
            // 2), "/a/x/a" keeps "/x/a" from position 3, and new "/b" is put in front. If a
            // rewritten path collides with an existing row of the same kind, the unique key fails
            // the statement.
            return SQLiteManager.Instance.ExecuteStatement(
@"
UPDATE file 
SET filenamefull=@newparentpath || substr(filenamefull, length(@oldparentpath) + 1)
WHERE substr(filenamefull, 1, length(@oldparentpath) + 1)=@oldparentpath || '/'", new {
                oldparentpath = oldparentpath,
                newparentpath = newparentpath,
            });
        }

        /// <summary>
        /// Rewrites both filenamefull and parentpath for rows under oldparentpath. The folder's own
        /// row is not matched, because the prefix requires a "/" after it. Only the leading old
        /// path is swapped.
        /// </summary>
        public long UpdateFilenamefullStartedWith(string oldparentpath, string newparentpath) {
            // parentpath uses the same splice. A direct child's parentpath equals old exactly, so
            // its tail is empty and it becomes new: "/a" becomes "/b", and "/a/c" becomes "/b/c".
            // A collision on the unique key fails the statement.
            return SQLiteManager.Instance.ExecuteStatement(
@"
UPDATE file 
SET filenamefull=@newparentpath || substr(filenamefull, length(@oldparentpath) + 1), parentpath=@newparentpath || substr(parentpath, length(@oldparentpath) + 1)
WHERE substr(filenamefull, 1, length(@oldparentpath) + 1)=@oldparentpath || '/'", new {
                oldparentpath = oldparentpath,
                newparentpath = newparentpath,
            });
        }

        /// <summary>
        /// Overwrites the stored metadata and bumps udate so sync queries report the changed file.
        /// </summary>
        public long UpdateFileMetaData(String filenamefull, int isdirectory, long filesize, DateTime creationtimeutc, DateTime lastwritetimeutc, DateTime udate)
        {
            return SQLiteManager.Instance.ExecuteStatement(
@"
UPDATE file 
SET filesize=@filesize, creationtimeutc=@creationtimeutc, lastwritetimeutc=@lastwritetimeutc, udate=@udate
WHERE filenamefull=@filenamefull and isdirectory=@isdirectory", new
    {
        filesize = filesize,
        creationtimeutc = creationtimeutc,
        lastwritetimeutc = lastwritetimeutc,
        udate = udate,
        filenamefull = filenamefull,
        isdirectory = isdirectory
    }) ;
        }

        /// <summary>
        /// Hard delete of all of a user's rows, unlike the ddate soft delete, so sync queries
        /// cannot report these removals.
        /// </summary>
        public long DeleteByUserid(string fromuserid) {
            return SQLiteManager.Instance.ExecuteStatement("DELETE FROM file WHERE fromuserid=@fromuserid", new { fromuserid = fromuserid });
        }

        /// <summary>
        /// Removes every row, with no soft-delete marking.
        /// </summary>
        public long DeleteAll() {
            return SQLiteManager.Instance.ExecuteStatement("DELETE FROM file", null);
        }
    }
}
