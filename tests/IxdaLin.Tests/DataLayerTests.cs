/*
 * Checks the program's SQLite store through its DAO and business classes, with TestEnv.Init run
 * before each test because xUnit builds a new instance of the class for every Fact. The tests
 * cover where the database file lies and which tables it has, the cloudpc row and first user that
 * initiation writes, the exact-prefix rules for moving and deleting file rows, and the refusal of
 * bad user ids.
 */
using System.Collections.Generic;
using System.IO;
using IxdaLin.Business;
using IxdaLin.Dao;
using IxdaLin.Data.Database;
using Xunit;

namespace IxdaLin.Tests
{
    /// <summary>
    /// The program's own database: tables, the cloudpc and its first user.
    /// </summary>
    public class DataLayerTests
    {
        public DataLayerTests()
        {
            TestEnv.Init();
        }

        [Fact]
        public void CreateTableIfNotExistsMakesEveryTableInTheApplicationDataFolder()
        {
            Assert.True(File.Exists(SQLiteManager.GetDatabasePath()));
            // The database path is expected in forward-slash form, so the root's backslashes are
            // turned into slashes before the prefix check.
            Assert.StartsWith(TestEnv.Root.Replace('\\', '/'), SQLiteManager.GetDatabasePath());
            List<string> tables = SQLiteManager.Instance.Query<string>("SELECT name FROM sqlite_master WHERE type = @type", new { type = "table" });
            // Assert.Subset checks that every listed name is among the tables found; other tables
            // may exist too.
            Assert.Subset(new HashSet<string>(tables), new HashSet<string> {
                "cloudpc", "uservo", "userauth", "uservoimg", "file", "fileimg", "sharefile", "offlinefile", "notify", "eventlog" });
            Assert.True(new CloudpcDAO().ColumnExists("dbversion"));
        }

        [Fact]
        public void InitCloudpcStoresTheCloudpcAndItsFirstUser()
        {
            Cloudpc cloudpc = TestEnv.InitiatedCloudpc();

            Assert.True(new CloudpcBusiness().IsCloudpcInitiated());
            Assert.Equal(TestEnv.Sysfolder, cloudpc.sysfolder);
            Assert.Equal(9000, cloudpc.port);
            Assert.Equal(SQLiteManager.CURRENT_DB_VER, cloudpc.dbversion);
            Uservo owner = new UserBusiness().GetUservoByUserid(TestEnv.OwnerUserid);
            Assert.Equal("Owner", owner.username);
            // The stored password must differ from the plain one it was given.
            Assert.NotEqual(TestEnv.OwnerPd, owner.pwd);
            Assert.True(Directory.Exists(TestEnv.Sysfolder + "/Home/" + TestEnv.OwnerUserid));
        }

        /// <summary>Moving a folder's rows rewrites only the leading path; deleting by parent spares a parent named like it.</summary>
        [Fact]
        public void FileRowsAreMovedAndDeletedByTheirExactFolderPrefix()
        {
            string root = TestEnv.Root + "/datalayer-rows";
            FileDAO dao = new FileDAO();
            // The first path holds root + "/a" twice, at its start and at its end, so only a
            // rewrite of the leading prefix keeps it findable as root/b/copy{root}/a with parent
            // root/b/copy{root}; a lookup that misses yields null through ?. and fails.
            foreach (string path in new[] { root + "/a/copy" + root + "/a", root + "/a_b/x", root + "/axb/y" })
            {
                dao.InsertFile(new FileVO { filenamefull = path, parentpath = path.Substring(0, path.LastIndexOf('/')), isdirectory = 0 });
            }

            dao.UpdateFilenamefullStartedWith(root + "/a", root + "/b");
            // a_b and axb differ only where '_' stands, which a SQL LIKE pattern would match as
            // any one character; only a_b/x may get a ddate.
            dao.UpdateDdateByParentStartedWith(root + "/a_b", System.DateTime.UtcNow, System.DateTime.UtcNow);

            Assert.Equal(root + "/b/copy" + root, dao.GetFileVO(root + "/b/copy" + root + "/a", 0)?.parentpath);
            Assert.Null(dao.GetFileVO(root + "/axb/y", 0).ddate);
            Assert.NotNull(dao.GetFileVO(root + "/a_b/x", 0).ddate);
        }

        [Fact]
        public void InsertUserRefusesAnInvalidOrTakenUserid()
        {
            TestEnv.InitiatedCloudpc();
            UserBusiness business = new UserBusiness();

            // A userid with a space and the owner's existing userid must both throw
            // ArgumentException.
            Assert.Throws<System.ArgumentException>(() => business.InsertUser(new Uservo { userid = "a b", pwd = "x", username = "x" }));
            Assert.Throws<System.ArgumentException>(() => business.InsertUser(new Uservo { userid = TestEnv.OwnerUserid, pwd = "x", username = "x" }));
        }
    }
}
