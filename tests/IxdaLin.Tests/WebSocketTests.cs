/*
 * Exercises the WebSocket API against the real server that ServerFixture starts once for the
 * class. WsClient connections call numbered operations and read back an rcode, or wait for
 * numbered pushes with Next. Each test first makes sure the cloudpc is initiated, then uses its
 * own user and device ids. It checks each answer against the disk, the rows read through DAOs or
 * SQL, and WebSocketServer's online state. Covered are login, the closing of idle connections,
 * concurrent connects, file operations and their refusal across users, listing from the index,
 * sharing and offline marking, and pushes that reach logged-in clients only.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IxdaLin.Business;
using IxdaLin.Dao;
using IxdaLin.Manager;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IxdaLin.Tests
{
    /// <summary>
    /// The WebSocket API at /ws on the real server: login, file operations, share and offline, and the server's pushes.
    /// </summary>
    public class WebSocketTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture server;

        public WebSocketTests(ServerFixture server)
        {
            // Makes sure the cloudpc exists with the owner account that the login and push tests
            // use; InitiatedCloudpc creates it only when it is not yet initiated.
            TestEnv.InitiatedCloudpc();
            this.server = server;
        }

        [Fact]
        public void LoginWithAValidTokenAnswersOkAndABadTokenAnError()
        {
            string token = server.Login(TestEnv.OwnerUserid, "ws-login-d1");
            using (WsClient other = server.Connect())
            using (WsClient client = server.Connect())
            {
                // Before any login, call 2008 answers 403; a token with one character added and
                // the right token under another device id both answer 404, and the connection
                // stays unauthenticated, so 2008 still answers 403.
                Assert.Equal(403, (int)other.Call(2008)["rcode"]);
                Assert.Equal(404, other.Login("ws-login-d1", token + "x"));
                Assert.Equal(404, other.Login("ws-login-d2", token));
                Assert.Equal(403, (int)other.Call(2008)["rcode"]);
                // The failed login under d2 must not leave that device online.
                Assert.False(WebSocketServer.Instance.IsOnline(TestEnv.OwnerUserid, "ws-login-d2"));

                Assert.Equal(200, client.Login("ws-login-d1", token));
                Assert.True(WebSocketServer.Instance.IsOnline(TestEnv.OwnerUserid, "ws-login-d1"));
                Assert.Equal("127.0.0.1", WebSocketServer.Instance.GetClientIP(TestEnv.OwnerUserid, "ws-login-d1"));
            }
            // Disposing the client closes the socket; the offline state is polled for up to 30
            // seconds rather than checked once after Dispose.
            Assert.True(TestEnv.WaitFor(() => !WebSocketServer.Instance.IsOnline(TestEnv.OwnerUserid, "ws-login-d1")));

            // The event log holds the connection's Connected row, then its Disconnected row.
            string context = SQLiteManager.Instance.Query<string>("SELECT logkey2 FROM eventlog WHERE logkey1 = @msgid AND logdata = @did ORDER BY id DESC",
                new { msgid = "1001", did = "ws-login-d1" }).First();
            // The newest 1001 row for this device gives the context of the connection just closed;
            // the rows with that context must be exactly Connected then Disconnected, polled
            // because the close is logged by the server on its own side.
            Assert.True(TestEnv.WaitFor(() => SQLiteManager.Instance.Query<string>("SELECT logkey1 FROM eventlog WHERE logsubcate = @status AND logkey2 = @context ORDER BY id",
                new { status = EventlogBusiness.LOG_SUBCATE_API_WS_STATUS, context }).SequenceEqual(new[] { "Connected", "Disconnected" })));
        }

        [Fact]
        public void AConnectionThatNeverLogsInIsClosedAfterAboutFiveSeconds()
        {
            // A logged-in connection stays open beside the idle one, so the test also shows that
            // closing an idle connection leaves a logged-in one working.
            using (WsClient loggedIn = server.LoggedIn(TestEnv.OwnerUserid, "ws-idle-d1"))
            using (WsClient idle = server.Connect())
            {
                Stopwatch watch = Stopwatch.StartNew();
                Assert.True(idle.Closed.Wait(20000), "not closed");
                // The close must come no sooner than 4.5 seconds and within 15, a loose window
                // around five seconds so a slow run still passes.
                Assert.InRange(watch.Elapsed.TotalSeconds, 4.5, 15);
                Assert.False(loggedIn.Closed.IsCompleted);
                Assert.Equal(200, (int)loggedIn.Call(2008)["rcode"]);
            }
        }

        [Fact]
        public void ClientsConnectingAndLeavingWhileTheServerWalksItsClientsBreakNothing()
        {
            // Twenty connect-and-dispose cycles run on a pool thread while the test thread walks
            // the client list in a tight loop; an exception on either side fails the test, the
            // churn task's through Wait.
            Task churn = Task.Run(() =>
            {
                for (int i = 0; i < 20; i++)
                {
                    using (server.Connect()) { }
                }
            });
            while (!churn.IsCompleted)
            {
                WebSocketServer.Instance.IsOnline("ws-nobody"); // walks the clients as the login check and the pushes do
            }
            churn.Wait();
        }

        [Fact]
        public void FileOperationsAnswerAndChangeTheDisk()
        {
            string home = ServerFixture.Home("ws-files1");
            File.WriteAllText(home + "/a.txt", "A");
            using (WsClient client = server.LoggedIn("ws-files1", "ws-files-d1"))
            {
                string docs = home + "/docs";
                Assert.Equal(200, (int)client.Call(2002, new { filenamefull = docs })["rcode"]);
                Assert.True(Directory.Exists(docs));
                // Creating a folder that already exists answers 405.
                Assert.Equal(405, (int)client.Call(2002, new { filenamefull = docs })["rcode"]);
                File.WriteAllText(docs + "/inner.txt", "in");

                // isdirectory picks the kind of copy: 0 copies a.txt into docs, 1 copies docs with
                // both of its files to docs-copy, whose files are polled for up to 30 seconds.
                Assert.Equal(200, (int)client.Call(2005, new { filenamefull = home + "/a.txt", newfilenamefull = docs + "/a-copy.txt", isdirectory = 0 })["rcode"]);
                Assert.Equal("A", File.ReadAllText(docs + "/a-copy.txt"));
                Assert.Equal(200, (int)client.Call(2005, new { filenamefull = docs, newfilenamefull = home + "/docs-copy", isdirectory = 1 })["rcode"]);
                Assert.True(TestEnv.WaitFor(() => File.Exists(home + "/docs-copy/inner.txt") && File.Exists(home + "/docs-copy/a-copy.txt")));

                JObject moved = client.Call(2003, new { filenamefull = docs, newfilenamefull = home + "/papers", isdirectory = 1 });
                Assert.Equal(200, (int)moved["rcode"]);
                Assert.Equal(home + "/papers", (string)moved["newfilenamefull"]);
                Assert.False(Directory.Exists(docs));
                Assert.True(File.Exists(home + "/papers/inner.txt"));
                Assert.Equal(200, (int)client.Call(2003, new { filenamefull = home + "/a.txt", newfilenamefull = home + "/A.txt", isdirectory = 0 })["rcode"]);
                // a.txt was renamed to A.txt, a change of case only; GetFiles lists files and not
                // the docs-copy folder, so A.txt must be the single file left.
                Assert.Equal(new[] { "A.txt" }, Directory.GetFiles(home).Select(Path.GetFileName).ToArray());

                Assert.Equal(200, (int)client.Call(2004, new { filenamefull = home + "/papers", isdirectory = 1 })["rcode"]);
                Assert.False(Directory.Exists(home + "/papers"));
                // Deleting the folder already removed answers 404.
                Assert.Equal(404, (int)client.Call(2004, new { filenamefull = home + "/papers", isdirectory = 1 })["rcode"]);
            }
        }

        [Fact]
        public void FileOperationsInAnotherUsersFolderAreRefused()
        {
            string theirs = ServerFixture.Home("ws-rights-b") + "/private.txt";
            File.WriteAllText(theirs, "B");
            string mine = ServerFixture.Home("ws-rights-a") + "/mine.txt";
            File.WriteAllText(mine, "A");
            using (WsClient client = server.LoggedIn("ws-rights-a", "ws-rights-d1"))
            {
                Assert.Equal(403, (int)client.Call(2002, new { filenamefull = ServerFixture.Home("ws-rights-b") + "/new" })["rcode"]);
                Assert.Equal(403, (int)client.Call(2003, new { filenamefull = mine, newfilenamefull = ServerFixture.Home("ws-rights-b") + "/mine.txt", isdirectory = 0 })["rcode"]);
                Assert.Equal(403, (int)client.Call(2004, new { filenamefull = theirs, isdirectory = 0 })["rcode"]);
                Assert.Equal(403, (int)client.Call(2005, new { filenamefull = theirs, newfilenamefull = ServerFixture.Home("ws-rights-a") + "/stolen.txt", isdirectory = 0 })["rcode"]);
                // Each of the five operations names a path in ws-rights-b's folder as source,
                // target or parent and must answer 403; the checks after the block confirm nothing
                // was deleted, created or copied.
                Assert.Equal(403, (int)client.Call(2001, new { parentpath = ServerFixture.Home("ws-rights-b"), page_no = 1, max_result = 10, row_count = -1 })["rcode"]);
            }
            Assert.True(File.Exists(theirs) && File.Exists(mine));
            Assert.False(Directory.Exists(ServerFixture.Home("ws-rights-b") + "/new") || File.Exists(ServerFixture.Home("ws-rights-a") + "/stolen.txt"));
        }

        [Fact]
        public void ListSearchInfoAndRecentAnswerFromTheFileIndex()
        {
            string home = ServerFixture.Home("ws-index1");
            string file = home + "/ws-report.txt";
            File.WriteAllText(file, "12345");
            // Indexes the whole system folder and waits for a full idle second, so the file
            // written above is in the index before listing and searching.
            FileIndexHelper.Instance.CreateFileIndex(TestEnv.Sysfolder);
            TestEnv.WaitIndexed();
            using (WsClient client = server.LoggedIn("ws-index1", "ws-index-d1"))
            {
                Assert.Equal(200, (int)client.Call(2002, new { filenamefull = home + "/ws-made" })["rcode"]);

                JObject list = client.Call(2001, new { parentpath = home, page_no = 1, max_result = 50, row_count = -1 });
                Assert.Equal(200, (int)list["rcode"]);
                // ws-made is created through the API after indexing, yet the listing must hold it
                // next to the file; sorting makes the comparison independent of the answer's
                // order.
                Assert.Equal(new[] { home + "/ws-made", file }, list["obj"]["vos"].Select(o => (string)o["filenamefull"]).OrderBy(f => f).ToArray());

                JObject search = client.Call(2006, new { keyword = "ws-report", page_no = 1, max_result = 50, row_count = -1 });
                Assert.Equal(new[] { file }, search["obj"]["vos"].Select(o => (string)o["filenamefull"]).ToArray());

                JObject info = client.Call(2007, new { filenamefull = file, isdirectory = 0 });
                Assert.Equal(200, (int)info["rcode"]);
                // The file holds the five characters 12345, so its size is 5.
                Assert.Equal(5, (long)info["obj"]["filesize"]);
                Assert.Equal("ws-index1", (string)info["obj"]["fromuserid"]);

                JObject recent = client.Call(2008);
                Assert.Equal(200, (int)recent["rcode"]);
                Assert.Contains(file, recent.ToString());
            }
        }

        [Fact]
        public void ShareAndOfflineAnswerStoreTheRowsAndPushToTheOtherClients()
        {
            string owner = "ws-share-a", friend = "ws-share-b";
            string folder = ServerFixture.Home(owner) + "/shared";
            string own = ServerFixture.Home(owner) + "/own.txt";
            File.WriteAllText(own, "own");
            ServerFixture.Home(friend);
            using (WsClient a1 = server.LoggedIn(owner, "ws-share-a1"))
            using (WsClient a2 = server.LoggedIn(owner, "ws-share-a2"))
            using (WsClient b1 = server.LoggedIn(friend, "ws-share-b1"))
            using (WsClient b2 = server.LoggedIn(friend, "ws-share-b2"))
            {
                Assert.Equal(200, (int)a1.Call(2002, new { filenamefull = folder })["rcode"]);
                // Before the folder is shared, the friend can neither share it nor mark it
                // offline: both calls answer 403.
                Assert.Equal(403, (int)b1.Call(2101, new { filenamefull = folder, touserid = friend, action = 0, isdirectory = 1 })["rcode"]);
                Assert.Equal(403, (int)b1.Call(2102, new { filenamefull = folder, action = 0, isdirectory = 1 })["rcode"]);

                Assert.Equal(200, (int)a1.Call(2101, new { filenamefull = folder, touserid = friend, action = 0, isdirectory = 1 })["rcode"]);
                // The DAO's last argument matches the isdirectory value sent (1 for the folder, 0
                // for own.txt); ddate stays null after action 0 and is set after action 1.
                Assert.Null(new SharefileDAO().GetSharefile(folder, owner, friend, 1).ddate);
                // The share is pushed to the friend's other device and to the owner's other
                // device.
                Assert.Equal(folder, (string)b2.Next(7002)["filenamefull"]);
                Assert.NotNull(a2.Next(7002));

                Assert.Equal(200, (int)b1.Call(2102, new { filenamefull = folder, action = 0, isdirectory = 1 })["rcode"]);
                Assert.Null(new OfflinefileDAO().GetOfflinefile(folder, friend, 1).ddate);
                Assert.Equal(folder, (string)b2.Next(7003)["filenamefull"]);

                // Call 2104 takes a list of files and answers it back; the owner's second device
                // gets the 7003 push.
                JObject list = a1.Call(2104, new { offlinefiles = new[] { new { filenamefull = own, isdirectory = 0 } }, action = 0 });
                Assert.Equal(200, (int)list["rcode"]);
                Assert.Equal(own, (string)list["offlinefiles"][0]["filenamefull"]);
                Assert.Null(new OfflinefileDAO().GetOfflinefile(own, owner, 0).ddate);
                Assert.NotNull(a2.Next(7003));

                // Action 1 dates the share row and also the friend's offline row for that folder,
                // and pushes 7002 with action 1 and 7003 to the friend's other device.
                Assert.Equal(200, (int)a1.Call(2101, new { filenamefull = folder, touserid = friend, action = 1, isdirectory = 1 })["rcode"]);
                Assert.NotNull(new SharefileDAO().GetSharefile(folder, owner, friend, 1).ddate);
                Assert.NotNull(new OfflinefileDAO().GetOfflinefile(folder, friend, 1).ddate);
                Assert.Equal(1, (int)b2.Next(7002)["action"]);
                Assert.NotNull(b2.Next(7003));
            }
        }

        [Fact]
        public void AccountCloudpcAndNotifyChangesArePushedToLoggedInClientsOnly()
        {
            // The idle connection never logs in; it is there to show that the pushes skip it.
            using (WsClient client = server.LoggedIn(TestEnv.OwnerUserid, "ws-push-d1"))
            using (WsClient idle = server.Connect())
            {
                new UserBusiness().UpdateNote(TestEnv.OwnerUserid, "pushed", DateTime.UtcNow);
                Assert.Equal(TestEnv.OwnerUserid, (string)client.Next(7001)["fromuserid"]);

                CloudpcBusiness cloudpc = new CloudpcBusiness();
                // Setting the name to its current value is still enough to push 7006.
                cloudpc.UpdateCloudpcName(cloudpc.GetCloudpc().cloudpcname);
                Assert.NotNull(client.Next(7006));

                new NotifyBusiness().SendAccountUpdatedNotify(new UserBusiness().GetUservoByUserid(TestEnv.OwnerUserid));
                Assert.NotNull(client.Next(7007));

                // The ?? chain stops at the first push the idle connection received, so Null holds
                // only when it got none of the three.
                Assert.Null(idle.Next(7001, 500) ?? idle.Next(7006, 0) ?? idle.Next(7007, 0));
            }
        }
    }
}
