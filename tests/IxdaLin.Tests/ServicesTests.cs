using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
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
        private readonly Cloudpc cloudpc;

        public ServicesTests()
        {
            cloudpc = TestEnv.InitiatedCloudpc();
        }

        [Fact]
        public async Task InitServicesServesAdvertisesAndRunsTheLoopsUntilStopThreadsFreesThePort()
        {
            for (int i = 0; i < 3; i++)
            {
                FileChangedAppNotifyManager.Instance.addEvent("svc-files",
                    new FileChangedEvent(FileChangedEvent.EventType.Created, cloudpc.sysfolder + "/Home/svc-files/f" + i + ".txt"));
            }
            SQLiteManager.Instance.ExecuteStatement(
                "INSERT INTO eventlog (logcate, logkey1, cdate) WITH RECURSIVE c(x) AS (SELECT 1 UNION ALL SELECT x + 1 FROM c WHERE x < @n) "
                + "SELECT 'test', 'fill', @d FROM c", new { n = 10005, d = DateTime.UtcNow });

            int port;
            ServicesManager.Instance.InitServices();
            try
            {
                // The event-log loop's first pass trims at once to Const.EVENTLOG_RESERVED_ROWS.
                Assert.Equal(10000L, SQLiteManager.Instance.ExecuteScalar("SELECT count(*) FROM eventlog"));

                // The notice loop's first pass sends the three gathered changes as one notice.
                List<Notify> notices = SQLiteManager.Instance.Query<Notify>("SELECT * FROM notify WHERE touserid='svc-files'");
                Assert.Equal("3 files were updated in the last 5 minute(s).", new NotifyBusiness().ConvertNotifyMsg(Assert.Single(notices)));

                // The file watch: once the first index is done, a new file is indexed as it appears.
                Assert.True(await WaitForAsync(() => FileIndexHelper.Instance.IsFileIndexFinished(), 60));
                string watched = cloudpc.sysfolder + "/Home/" + TestEnv.OwnerUserid + "/svc-watched.txt";
                File.WriteAllText(watched, "watched");
                Assert.True(await WaitForAsync(() => new FileDAO().GetFile(watched) != null, 30));

                JObject version = await GetVersionAsync(TimeSpan.FromSeconds(60));
                Assert.Equal(cloudpc.cloudpcid, (string)version["cloudpcid"]);
                port = new CloudpcBusiness().GetCloudpc().port;

                Assert.Equal(port, await FindAdvertisedPortAsync(cloudpc.cloudpcid, TimeSpan.FromSeconds(10)));
            }
            finally
            {
                ServicesManager.Instance.stopThreads();
            }

            Assert.True(await CanListenAsync(port, TimeSpan.FromSeconds(10)), "port " + port + " still taken after stopThreads");
            string unwatched = cloudpc.sysfolder + "/Home/" + TestEnv.OwnerUserid + "/svc-unwatched.txt";
            File.WriteAllText(unwatched, "unwatched");
            await Task.Delay(3000);
            Assert.Null(new FileDAO().GetFile(unwatched));
        }

        [Fact]
        public async Task AfterThePortIsChangedTheAdvertisementFollowsTheServer()
        {
            int newPort = ServerFixture.FreePort();
            ServicesManager.Instance.InitServices();
            try
            {
                await GetVersionAsync(TimeSpan.FromSeconds(60));
                // As the Settings page saves a new port.
                PCServiceServer.Instance.RestartServerWithPort(newPort);
                ServicesManager.Instance.StartMDNSService();

                Assert.True(await WaitForAsync(() => new CloudpcBusiness().GetCloudpc().port == newPort, 30));
                Assert.Equal(200, (int)(await GetVersionAsync(TimeSpan.FromSeconds(10)))["rcode"]);
                Assert.Equal(newPort, await FindAdvertisedPortAsync(cloudpc.cloudpcid, TimeSpan.FromSeconds(10)));
            }
            finally
            {
                ServicesManager.Instance.stopThreads();
                new CloudpcBusiness().UpdateCloudpcPort(cloudpc.port);
            }
        }

        [Fact]
        public void AccountCreatedIsStoredSentToLoggedInClientsAndPushedToEachRegisteredDevice()
        {
            string androidToken = LoginDevice("svc-android", Userauth.OSTYPE_ANDROID, 0, "reg-android", null);
            LoginDevice("svc-iphone", Userauth.OSTYPE_IOS, 1, "reg-iphone", "voip-iphone");
            int pushesBefore = PushGateway.Sent.Count;

            using (ServerFixture server = new ServerFixture())
            using (WsClient client = server.Connect())
            {
                Assert.Equal(200, client.Login("svc-android", androidToken));

                new UserBusiness().InsertUser(new Uservo { userid = "svc-new", pwd = "new-pd", username = "New", note = "" });

                Assert.NotNull(client.Next(7007));
            }

            Notify notify = Assert.Single(SQLiteManager.Instance.Query<Notify>("SELECT * FROM notify WHERE msg LIKE '%svc-new%'"));
            string text = new NotifyBusiness().ConvertNotifyMsg(notify);
            Assert.Equal("Account New (svc-new) was created.", text);

            List<PushMessage> pushes = PushGateway.Sent.Skip(pushesBefore).ToList();
            PushMessage android = Assert.Single(pushes, p => p.RegistrationId == "reg-android");
            Assert.Equal(PushPlatform.Fcm, android.Platform);
            Assert.Equal(text, (string)JObject.Parse(android.Payload)["notification"]["body"]);
            PushMessage iphone = Assert.Single(pushes, p => p.RegistrationId == "reg-iphone");
            Assert.Equal(PushPlatform.Apns, iphone.Platform);
            Assert.True(iphone.Sandbox);
            Assert.Equal(text, (string)JObject.Parse(iphone.Payload)["aps"]["alert"]["body"]);
            Assert.Equal(PushPlatform.ApnsVoip, Assert.Single(pushes, p => p.RegistrationId == "voip-iphone").Platform);
        }

        [Fact]
        public void PushesGoOnlyToTheTargetUsersRegisteredDevicesAndAnInvalidRegistrationIsReset()
        {
            new UserBusiness().InsertUser(new Uservo { userid = "svc-other", pwd = "other-pd", username = "Other", note = "" });
            LoginDevice("svc-mine-1", Userauth.OSTYPE_ANDROID, 0, "reg-mine-1", null);
            LoginDevice("svc-mine-gone", Userauth.OSTYPE_ANDROID, 0, "reg-mine-gone", null);
            LoginDevice("svc-mine-none", Userauth.OSTYPE_ANDROID, 0, null, null);
            LoginDevice("svc-other-1", Userauth.OSTYPE_ANDROID, 0, "reg-other-1", null, "svc-other", "other-pd");
            PushGateway.MarkInvalid("reg-mine-gone");
            int pushesBefore = PushGateway.Sent.Count;

            NotificationSenderManager.Instance.SendNotifyToUser(TestEnv.OwnerUserid, "text", "title", new { notifymsg = "{}" });

            string[] sentTo = PushGateway.Sent.Skip(pushesBefore).Select(p => p.RegistrationId).ToArray();
            Assert.Contains("reg-mine-1", sentTo);
            Assert.Contains("reg-mine-gone", sentTo);
            Assert.DoesNotContain("reg-other-1", sentTo);
            Assert.DoesNotContain(null, sentTo);
            Assert.Equal("", new UserauthDAO().GetUserauth(TestEnv.OwnerUserid, "svc-mine-gone").registerid);

            pushesBefore = PushGateway.Sent.Count;
            NotificationSenderManager.Instance.SendNotifyToUser(TestEnv.OwnerUserid, "text", "title", new { notifymsg = "{}" });
            Assert.DoesNotContain("", PushGateway.Sent.Skip(pushesBefore).Select(p => p.RegistrationId));
        }

        [Fact]
        public async Task FileChangesGatheredWhileTheIntervalIsNeverAreNotSent()
        {
            CloudpcBusiness business = new CloudpcBusiness();
            int interval = business.GetCloudpc().filenotify_timeinterval;
            business.UpdateFileNotifyTime(-1);
            FileChangedAppNotifyManager manager = FileChangedAppNotifyManager.Instance;
            try
            {
                manager.addEvent("svc-never", new FileChangedEvent(FileChangedEvent.EventType.Created, cloudpc.sysfolder + "/Home/svc-never/a.txt"));
                // A new loop makes its first pass at once; later passes come every 5 seconds while sending.
                manager.StopCheckingFileChangedEventAndSendNotify();
                manager.StartCheckingFileChangedEventAndSendNotify();
                await Task.Delay(TimeSpan.FromSeconds(7));

                Assert.Empty(SQLiteManager.Instance.Query<Notify>("SELECT * FROM notify WHERE touserid='svc-never'"));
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
            new CloudpcDAO().updateHosts("stale-host", DateTime.UtcNow);

            // The handler NetworkChange.NetworkAddressChanged calls.
            Task raise = Task.Run(() => typeof(ServicesManager)
                .GetMethod("NetworkAddressChangedHandler", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(ServicesManager.Instance, new object[] { null, EventArgs.Empty }));
            Assert.Same(raise, await Task.WhenAny(raise, Task.Delay(TimeSpan.FromSeconds(20))));
            await raise;

            Cloudpc updated = new CloudpcBusiness().GetCloudpc();
            Assert.Equal(NetUtils.GetMyIP(), updated.host);
            Assert.Equal(NetUtils.GetMyIPList(";"), updated.hosts);
            Assert.Equal(new[] { NetUtils.GetMyIP() }, observer.NewIps);
        }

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
            ApiOutRestUserLogin login = business.RestLogin(new ApiInRestUserLogin
            {
                userid = userid, pd = pd, did = did, ostype = ostype, stagingapp = stagingapp, devicename = did
            });
            Assert.Equal(200, login.rcode);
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

        private static async Task<bool> WaitForAsync(Func<bool> condition, int seconds)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end) return false;
                await Task.Delay(100);
            }
            return true;
        }

        private static async Task<JObject> GetVersionAsync(TimeSpan timeout)
        {
            HttpClientHandler handler = new HttpClientHandler { ServerCertificateCustomValidationCallback = (m, c, ch, e) => true };
            using (HttpClient client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) })
            {
                DateTime end = DateTime.UtcNow + timeout;
                while (true)
                {
                    try
                    {
                        int port = new CloudpcBusiness().GetCloudpc().port;
                        HttpResponseMessage response = await client.PostAsync("https://127.0.0.1:" + port + "/rest/info/version", new StringContent("{}"));
                        return JObject.Parse(await response.Content.ReadAsStringAsync());
                    }
                    catch (Exception) when (DateTime.UtcNow < end)
                    {
                        await Task.Delay(500);
                    }
                }
            }
        }

        /// <summary>
        /// Asks on the local network, as a phone app would, for the SRV record of this PC's service instance.
        /// </summary>
        private static async Task<int> FindAdvertisedPortAsync(string instance, TimeSpan timeout)
        {
            TaskCompletionSource<int> found = new TaskCompletionSource<int>();
            using (MulticastService mdns = new MulticastService())
            using (ServiceDiscovery discovery = new ServiceDiscovery(mdns))
            {
                mdns.AnswerReceived += (s, e) =>
                {
                    foreach (SRVRecord srv in e.Message.Answers.Concat(e.Message.AdditionalRecords).OfType<SRVRecord>())
                    {
                        if (srv.Name.ToString().StartsWith(instance + "." + ServicesManager.MDNS_SERVICE_NAME))
                        {
                            found.TrySetResult(srv.Port);
                        }
                    }
                };
                mdns.Start();
                DateTime end = DateTime.UtcNow + timeout;
                while (!found.Task.IsCompleted && DateTime.UtcNow < end)
                {
                    discovery.QueryServiceInstances(ServicesManager.MDNS_SERVICE_NAME);
                    await Task.WhenAny(found.Task, Task.Delay(1000));
                }
                return found.Task.IsCompleted ? found.Task.Result : -1;
            }
        }

        private static async Task<bool> CanListenAsync(int port, TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            while (true)
            {
                TcpListener listener = new TcpListener(IPAddress.Any, port);
                try
                {
                    listener.Start();
                    return true;
                }
                catch (SocketException) when (DateTime.UtcNow < end)
                {
                    await Task.Delay(250);
                }
                catch (SocketException)
                {
                    return false;
                }
                finally
                {
                    listener.Stop();
                }
            }
        }
    }
}
