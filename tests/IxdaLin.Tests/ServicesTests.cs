/*
 * Starts the background services through ServicesManager.InitServices and checks what they do by
 * reading back the database, the file index, mDNS answers and the pushes recorded in
 * PushGateway.Sent. Some tests use reflection to reach private members: they reset a loop's last
 * check time or call the network-change handler directly. Tests that start services, change the
 * port or change the notice interval undo it in a finally block. PushGateway.Sent is shared across
 * tests, so push checks look only at entries added after a count taken beforehand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using IxdaLin.Business;
using IxdaLin.Dao;
using IxdaLin.Data.API;
using IxdaLin.Data.Database;
using IxdaLin.Manager;
using IxdaLin.Utils;
using Makaretu.Dns;
using Newtonsoft.Json.Linq;
using PushServices;
using Xunit;

namespace IxdaLin.Tests
{
    /// <summary>
    /// The background services: ServicesManager and what it starts, notices and their pushes, the network watch.
    /// </summary>
    public class ServicesTests
    {
        /// <summary>
        /// This cloudpc row is read once per test. Its sysfolder, cloudpcid and original port are
        /// used, and the port is the value restored after a port change.
        /// </summary>
        private readonly Cloudpc cloudpc;

        public ServicesTests()
        {
            cloudpc = TestEnv.InitiatedCloudpc();
        }

        [Fact]
        public async Task InitServicesServesAdvertisesAndRunsTheLoopsUntilStopThreadsFreesThePort()
        {
            // Three Created events for the user svc-files are queued before the loops start, so
            // the first notice pass finds them together.
            for (int i = 0; i < 3; i++)
            {
                FileChangedAppNotifyManager.Instance.addEvent("svc-files",
                    new FileChangedEvent(FileChangedEvent.EventType.Created, cloudpc.sysfolder + "/Home/svc-files/f" + i + ".txt"));
            }
            // A recursive CTE inserts 10005 rows whose logkey2 runs from 1 to 10005. That is five
            // more than the 10000 the trim keeps, so the oldest five must go.
            SQLiteManager.Instance.ExecuteStatement(
                "INSERT INTO eventlog (logcate, logkey1, logkey2, cdate) WITH RECURSIVE c(x) AS (SELECT 1 UNION ALL SELECT x + 1 FROM c WHERE x < @n) "
                + "SELECT @cate, @key, x, @d FROM c", new { n = 10005, cate = "test", key = "fill", d = DateTime.UtcNow });

            // Another test class may have run the loops already: their first pass is due at once only after a long pause.
            foreach (object manager in new object[] { FileChangedAppNotifyManager.Instance, EventlogCheckManager.Instance })
            {
                manager.GetType().GetField("lastCheckTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, DateTime.MinValue);
            }
            // port is declared outside the try block because the port-release check after
            // stopThreads needs it.
            int port;
            ServicesManager.Instance.InitServices();
            try
            {
                // The event-log loop's first pass trims at once to Const.EVENTLOG_RESERVED_ROWS, keeping the newest rows.
                Assert.Equal(10000L, SQLiteManager.Instance.ExecuteScalar("SELECT count(*) FROM eventlog"));
                // Of the first and last filler rows, only "10005" may remain, which shows the trim
                // removes the oldest rows.
                Assert.Equal(new[] { "10005" }, SQLiteManager.Instance.Query<string>("SELECT logkey2 FROM eventlog WHERE logkey1 = @key AND logkey2 IN (@first, @last)",
                    new { key = "fill", first = "1", last = "10005" }));

                // The notice loop's first pass sends the three gathered changes as one notice.
                List<Notify> notices = SQLiteManager.Instance.Query<Notify>("SELECT * FROM notify WHERE touserid = @userid", new { userid = "svc-files" });
                // Assert.Single requires exactly one notice for svc-files, whose rendered text
                // counts all three queued events.
                Assert.Equal("3 files were updated in the last 5 minute(s).", new NotifyBusiness().ConvertNotifyMsg(Assert.Single(notices)));

                // The file watch: once the first index is done, a new file is indexed as it appears.
                Assert.True(TestEnv.WaitFor(() => FileIndexHelper.Instance.IsFileIndexFinished(), 60000));
                string watched = ServerFixture.Home(TestEnv.OwnerUserid) + "/svc-watched.txt";
                File.WriteAllText(watched, "watched");
                // A non-null row from FileDAO means the new file has been indexed.
                Assert.True(TestEnv.WaitFor(() => new FileDAO().GetFile(watched) != null));

                Assert.Equal(cloudpc.cloudpcid, (string)Version()["cloudpcid"]);
                // The port is read back from the database rather than from the snapshot, since the
                // running server's saved port is what gets advertised.
                port = new CloudpcBusiness().GetCloudpc().port;

                Assert.True(await AdvertisesAsync(cloudpc.cloudpcid, port), "not advertised on port " + port);
            }
            finally
            {
                // Stopping in finally keeps a failed assertion from leaving the server, loops and
                // watch running for later tests.
                ServicesManager.Instance.stopThreads();
            }

            // Binding the port again within 10 s shows the server released it.
            Assert.True(TestEnv.WaitFor(() => CanListen(port), 10000), "port " + port + " still taken after stopThreads");
            string unwatched = ServerFixture.Home(TestEnv.OwnerUserid) + "/svc-unwatched.txt";
            File.WriteAllText(unwatched, "unwatched");
            // An absence can only be checked after a fixed wait, so 3 s is given for an indexer
            // that should no longer react.
            await Task.Delay(3000);
            Assert.Null(new FileDAO().GetFile(unwatched));
        }

        [Fact]
        public async Task AfterThePortIsChangedTheAdvertisementFollowsTheServer()
        {
            // The cloudpc's port is taken when the services start: the server moves to the next port and saves it,
            // and the advertisement follows.
            TcpListener taken = new TcpListener(IPAddress.Any, ServerFixture.FreePort());
            // This listener keeps the port busy until the finally block. If the port is 50000, the
            // server is expected to save and listen on 50001.
            taken.Start();
            int port = ((IPEndPoint)taken.LocalEndpoint).Port;
            new CloudpcBusiness().UpdateCloudpcPort(port);
            ServicesManager.Instance.InitServices();
            try
            {
                Assert.True(TestEnv.WaitFor(() => new CloudpcBusiness().GetCloudpc().port == port + 1, 60000), "the server did not move to the next port");
                // Version reads the port from the database on each try, so this reaches the server
                // at its new port.
                Assert.Equal(200, (int)Version()["rcode"]);
                Assert.True(await AdvertisesAsync(cloudpc.cloudpcid, port + 1), "not advertised on port " + (port + 1));
            }
            finally
            {
                // The order is: stop the services, release the held port, then restore the
                // cloudpc's original port.
                ServicesManager.Instance.stopThreads();
                taken.Stop();
                new CloudpcBusiness().UpdateCloudpcPort(cloudpc.port);
            }
        }

        [Fact]
        public void AccountCreatedIsStoredSentToLoggedInClientsAndPushedToEachRegisteredDevice()
        {
            // The Android device registers only an FCM id. The iPhone logs in with stagingapp 1
            // and also registers a VoIP id.
            string androidToken = LoginDevice("svc-android", Userauth.OSTYPE_ANDROID, 0, "reg-android", null);
            LoginDevice("svc-iphone", Userauth.OSTYPE_IOS, 1, "reg-iphone", "voip-iphone");
            int pushesBefore = PushGateway.Sent.Count;

            // This class has no class fixture, so it starts its own server here, and disposing it
            // stops the server.
            using (ServerFixture server = new ServerFixture())
            using (WsClient client = server.Connect())
            {
                // Only a WebSocket that has logged in with 1001 is expected to receive the 7007
                // message.
                Assert.Equal(200, client.Login("svc-android", androidToken));

                new UserBusiness().InsertUser(new Uservo { userid = "svc-new", pwd = "new-pd", username = "New", note = "" });

                // 7007 must arrive within Next's default 10 s after the new account is inserted.
                Assert.NotNull(client.Next(7007));
            }

            // Exactly one stored notice mentions svc-new.
            Notify notify = Assert.Single(SQLiteManager.Instance.Query<Notify>("SELECT * FROM notify WHERE msg LIKE @msg", new { msg = "%svc-new%" }));
            string text = new NotifyBusiness().ConvertNotifyMsg(notify);
            Assert.Equal("Account New (svc-new) was created.", text);

            List<PushMessage> pushes = PushGateway.Sent.Skip(pushesBefore).ToList();
            PushMessage android = Assert.Single(pushes, p => p.RegistrationId == "reg-android");
            // The Android push goes through FCM with the notice text as notification.body.
            Assert.Equal(PushPlatform.Fcm, android.Platform);
            Assert.Equal(text, (string)JObject.Parse(android.Payload)["notification"]["body"]);
            PushMessage iphone = Assert.Single(pushes, p => p.RegistrationId == "reg-iphone");
            Assert.Equal(PushPlatform.Apns, iphone.Platform);
            // The iPhone device, logged in with stagingapp 1, gets an APNs push marked Sandbox,
            // with the text in aps.alert.body.
            Assert.True(iphone.Sandbox);
            Assert.Equal(text, (string)JObject.Parse(iphone.Payload)["aps"]["alert"]["body"]);
            // The VoIP registration gets its own push on the ApnsVoip platform.
            Assert.Equal(PushPlatform.ApnsVoip, Assert.Single(pushes, p => p.RegistrationId == "voip-iphone").Platform);
        }

        [Fact]
        public void PushesGoOnlyToTheTargetUsersRegisteredDevicesAndAnInvalidRegistrationIsReset()
        {
            new UserBusiness().InsertUser(new Uservo { userid = "svc-other", pwd = "other-pd", username = "Other", note = "" });
            LoginDevice("svc-mine-1", Userauth.OSTYPE_ANDROID, 0, "reg-mine-1", null);
            LoginDevice("svc-mine-gone", Userauth.OSTYPE_ANDROID, 0, "reg-mine-gone", null);
            // The devices cover the owner with a working id, an id the gateway will reject, and no
            // id at all, plus one device of svc-other.
            LoginDevice("svc-mine-none", Userauth.OSTYPE_ANDROID, 0, null, null);
            LoginDevice("svc-other-1", Userauth.OSTYPE_ANDROID, 0, "reg-other-1", null, "svc-other", "other-pd");
            PushGateway.MarkInvalid("reg-mine-gone");
            int pushesBefore = PushGateway.Sent.Count;

            // The push goes to the owner only.
            NotificationSenderManager.Instance.SendNotifyToUser(TestEnv.OwnerUserid, "text", "title", new { notifymsg = "{}" });

            string[] sentTo = PushGateway.Sent.Skip(pushesBefore).Select(p => p.RegistrationId).ToArray();
            Assert.Contains("reg-mine-1", sentTo);
            // The id marked invalid is still tried once, while the other user's device and the
            // device without an id get nothing.
            Assert.Contains("reg-mine-gone", sentTo);
            Assert.DoesNotContain("reg-other-1", sentTo);
            Assert.DoesNotContain(null, sentTo);
            // The gateway's rejection clears that device's stored registerid to an empty string.
            Assert.Equal("", new UserauthDAO().GetUserauth(TestEnv.OwnerUserid, "svc-mine-gone").registerid);

            pushesBefore = PushGateway.Sent.Count;
            NotificationSenderManager.Instance.SendNotifyToUser(TestEnv.OwnerUserid, "text", "title", new { notifymsg = "{}" });
            // On the next send the cleared id is skipped rather than pushed as "".
            Assert.DoesNotContain("", PushGateway.Sent.Skip(pushesBefore).Select(p => p.RegistrationId));
        }

        [Fact]
        public async Task FileChangesGatheredWhileTheIntervalIsNeverAreNotSent()
        {
            CloudpcBusiness business = new CloudpcBusiness();
            int interval = business.GetCloudpc().filenotify_timeinterval;
            // An interval of -1 is the "never" setting. The old value is kept so finally can
            // restore it.
            business.UpdateFileNotifyTime(-1);
            FileChangedAppNotifyManager manager = FileChangedAppNotifyManager.Instance;
            try
            {
                manager.addEvent("svc-never", new FileChangedEvent(FileChangedEvent.EventType.Created, cloudpc.sysfolder + "/Home/svc-never/a.txt"));
                // A new loop makes its first pass at once; later passes come every 5 seconds while sending.
                manager.StopCheckingFileChangedEventAndSendNotify();
                // Restarting the loop is what makes its first pass happen at once.
                manager.StartCheckingFileChangedEventAndSendNotify();
                // Seven seconds cover the immediate pass and one 5-second pass after it.
                await Task.Delay(TimeSpan.FromSeconds(7));

                Assert.Empty(SQLiteManager.Instance.Query<Notify>("SELECT * FROM notify WHERE touserid = @userid", new { userid = "svc-never" }));
            }
            finally
            {
                manager.StopCheckingFileChangedEventAndSendNotify();
                business.UpdateFileNotifyTime(interval);
            }
        }

        [Fact]
        public async Task NetworkAddressChangeUpdatesTheCloudpcHostsAndReachesTheObservers()
        {
            RecordingObserver observer = new RecordingObserver();
            ServicesManager.Instance.AddNetworkChangedObserver("svc-observer", observer);
            new CloudpcDAO().updateHost("stale-host", DateTime.UtcNow);
            // Stale host values are stored first so the handler's update can be told apart from
            // what was already there.
            new CloudpcDAO().updateHosts("stale-host", DateTime.UtcNow);

            // The handler NetworkChange.NetworkAddressChanged calls.
            Task raise = Task.Run(() => typeof(ServicesManager)
                .GetMethod("NetworkAddressChangedHandler", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(ServicesManager.Instance, new object[] { null, EventArgs.Empty }));
            // Racing against a 20 s delay turns a hang into a failed assertion instead of a
            // blocked test run.
            Assert.Same(raise, await Task.WhenAny(raise, Task.Delay(TimeSpan.FromSeconds(20))));
            // Awaiting the finished task rethrows any exception the handler raised.
            await raise;

            Cloudpc updated = new CloudpcBusiness().GetCloudpc();
            Assert.Equal(NetUtils.GetMyIP(), updated.host);
            // hosts is expected to hold every local address joined with ";", and host the single
            // address from GetMyIP.
            Assert.Equal(NetUtils.GetMyIPList(";"), updated.hosts);
            // The observer must have been called exactly once, with that address.
            Assert.Equal(new[] { NetUtils.GetMyIP() }, observer.NewIps);
        }

        /// <summary>
        /// This observer records each new IP it is given and ignores changes in network
        /// availability.
        /// </summary>
        private class RecordingObserver : NetworkChangedObserver
        {
            public readonly List<string> NewIps = new List<string>();

            public void NetworkAvailabilityChanged(NetworkAvailabilityEventArgs e) { }

            public void NetworkIPAddrChanged(string newip) { NewIps.Add(newip); }
        }

        /// <summary>
        /// A phone app's sign-in: login, then the push registration ids it reports. Returns the token.
        /// </summary>
        private static string LoginDevice(string did, int ostype, int stagingapp, string registerid, string regVoip,
            string userid = TestEnv.OwnerUserid, string pd = TestEnv.OwnerPd)
        {
            UserBusiness business = new UserBusiness();
            // This calls the business layer directly, with no HTTP, and defaults to the owner's
            // account.
            ApiOutRestUserLogin login = business.RestLogin(new ApiInRestUserLogin
            {
                userid = userid, pd = pd, did = did, ostype = ostype, stagingapp = stagingapp, devicename = did
            });
            Assert.Equal(200, login.rcode);
            // A null id skips the update, which leaves that device without a registration of that
            // kind.
            if (registerid != null)
            {
                Assert.Equal(200, business.RestUpdateInfo(new ApiInRestUserUpdateInfo { did = did, token = login.token, column = "registerid", value = registerid }).rcode);
            }
            if (regVoip != null)
            {
                Assert.Equal(200, business.RestUpdateInfo(new ApiInRestUserUpdateInfo { did = did, token = login.token, column = "reg_voip", value = regVoip }).rcode);
            }
            return login.token;
        }

        /// <summary>/rest/info/version from the port the cloudpc holds, once the server there answers (within 60 s).</summary>
        private static JObject Version()
        {
            JObject version = null;
            // TryPost returns null while nothing answers, so WaitFor keeps retrying. The port is
            // re-read on every try so a moved server is still found.
            Assert.True(TestEnv.WaitFor(() => (version = ServerFixture.TryPost(new CloudpcBusiness().GetCloudpc().port, "/rest/info/version")) != null, 60000));
            return version;
        }

        /// <summary>
        /// Asks on the local network every second, as a phone app would, for the SRV records of this PC's service
        /// instance; true once one gives the port (within 10 s).
        /// </summary>
        private static async Task<bool> AdvertisesAsync(string instance, int port)
        {
            TaskCompletionSource<bool> found = new TaskCompletionSource<bool>();
            using (MulticastService mdns = new MulticastService())
            using (ServiceDiscovery discovery = new ServiceDiscovery(mdns))
            {
                mdns.AnswerReceived += (s, e) =>
                {
                    // Answers and additional records are both searched. An SRV record counts only
                    // if its name starts with the instance plus the service name and it carries
                    // the expected port.
                    if (e.Message.Answers.Concat(e.Message.AdditionalRecords).OfType<SRVRecord>()
                        .Any(srv => srv.Name.ToString().StartsWith(instance + "." + ServicesManager.MDNS_SERVICE_NAME) && srv.Port == port))
                    {
                        found.TrySetResult(true);
                    }
                };
                mdns.Start();
                DateTime end = DateTime.UtcNow.AddSeconds(10);
                while (!found.Task.IsCompleted && DateTime.UtcNow < end)
                {
                    // The query is repeated every second until a match arrives or 10 s pass.
                    // WhenAny wakes the loop as soon as a match is found.
                    discovery.QueryServiceInstances(ServicesManager.MDNS_SERVICE_NAME);
                    await Task.WhenAny(found.Task, Task.Delay(1000));
                }
                // The result is true only if the answer handler completed the task before the
                // deadline.
                return found.Task.IsCompleted;
            }
        }

        private static bool CanListen(int port)
        {
            TcpListener listener = new TcpListener(IPAddress.Any, port);
            try
            {
                // Binding on every address and catching SocketException shows whether anything
                // still holds the port.
                listener.Start();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
            finally
            {
                // The listener is stopped in every case, so a successful probe does not itself
                // keep the port.
                listener.Stop();
            }
        }
    }
}
