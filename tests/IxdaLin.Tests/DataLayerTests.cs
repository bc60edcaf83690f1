using System.Collections.Generic;
using System.IO;
using System.Linq;
using IxdaLin.Business;
using IxdaLin.Dao;
using IxdaLin.Data.Database;
using Xunit;

namespace IxdaLin.Tests
{
    /// <summary>
    /// The program's own database: tables, the cloudpc and its first user, event logs.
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
            Assert.StartsWith(TestEnv.Root.Replace('\\', '/'), SQLiteManager.GetDatabasePath());
            List<string> tables = SQLiteManager.Instance.Query<string>("SELECT name FROM sqlite_master WHERE type='table'");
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
            Assert.NotEqual(TestEnv.OwnerPd, owner.pwd);
            Assert.True(Directory.Exists(TestEnv.Sysfolder + "/Home/" + TestEnv.OwnerUserid));
        }

        [Fact]
        public void InsertUserRefusesAnInvalidOrTakenUserid()
        {
            TestEnv.InitiatedCloudpc();
            UserBusiness business = new UserBusiness();

            Assert.Throws<System.ArgumentException>(() => business.InsertUser(new Uservo { userid = "a b", pwd = "x", username = "x" }));
            Assert.Throws<System.ArgumentException>(() => business.InsertUser(new Uservo { userid = TestEnv.OwnerUserid, pwd = "x", username = "x" }));
        }

        [Fact]
        public void EventLogRowsAreStoredAndTrimmedToTheNewest()
        {
            EventlogBusiness business = new EventlogBusiness();
            long first = business.addWsConnectedLog("ctx-first");
            long last = 0;
            for (int i = 0; i < 4; i++)
            {
                last = business.addWsDisconnectedLog("ctx-" + i);
            }

            Eventlog row = SQLiteManager.Instance.QueryOne<Eventlog>("SELECT * FROM eventlog WHERE id=@id", new { id = first });
            Assert.Equal("ctx-first", row.logkey2);
            Assert.Equal(EventlogBusiness.LOG_CATE_WEBSOCKET, row.logcate);

            long deleted = new EventlogDAO().DeleteOldLogs(3);
            // A server still running from another test may log meanwhile: only the rows up to ours are compared.
            List<string> kept = SQLiteManager.Instance.Query<string>("SELECT logkey2 FROM eventlog WHERE id <= @last ORDER BY id", new { last });
            Assert.True(deleted >= 2);
            Assert.Equal(new[] { "ctx-1", "ctx-2", "ctx-3" }, kept.ToArray());
        }
    }
}
