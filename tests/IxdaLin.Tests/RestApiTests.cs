/*
 * Drives the running server's HTTPS API end to end. Each test posts JSON through the shared
 * ServerFixture, reads the rcode inside the JSON reply, and cross-checks stored rows through the
 * business classes. ServerFixture.Post already asserts HTTP 200, so a refusal shows up only as
 * rcode 403 or 404 in the body. Users come from ServerFixture.User, so each password is the userid
 * plus "-pd".
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using IxdaLin.Business;
using IxdaLin.Data.Database;
using IxdaLin.Manager;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IxdaLin.Tests
{
    /// <summary>
    /// The HTTPS REST API (/rest/info, /rest/user, /rest/sync), web_folder and the catch-all, on the real server.
    /// </summary>
    public class RestApiTests : IClassFixture<ServerFixture>
    {
        /// <summary>
        /// xUnit shares this one server with every test in the class and disposes it after the last
        /// one, so users and rows made by one test stay visible to the others.
        /// </summary>
        private readonly ServerFixture server;

        public RestApiTests(ServerFixture server)
        {
            // This runs again for each test, because xUnit builds a new instance of this class per
            // test while the fixture is built once.
            TestEnv.InitiatedCloudpc();
            this.server = server;
        }

        [Fact]
        public void InfoVersionGivesTheCloudpcAndTheProgramVersion()
        {
            // An empty object is enough, because this call carries no did or token.
            JObject reply = server.Post("/rest/info/version", new { });

            Assert.Equal(200, (int)reply["rcode"]);
            Assert.Equal(new CloudpcBusiness().GetCloudpc().cloudpcid, (string)reply["cloudpcid"]);
            Assert.Equal(typeof(PCServiceServer).Assembly.GetName().Version.ToString(), (string)reply["cloudpcversion"]);
        }

        [Fact]
        public void UserApiLogsInUpdatesRenewsAndLogsOut()
        {
            string userid = ServerFixture.User("rest-user1");
            // The password follows ServerFixture.User's rule. The devicename is stored on the new
            // device row checked below.
            JObject login = server.Post("/rest/user/login", new { userid, pd = "rest-user1-pd", did = "rest-d1", devicename = "Phone", ostype = 1 });
            Assert.Equal(200, (int)login["rcode"]);
            Assert.Equal(userid, (string)login["userid"]);
            string token = (string)login["token"];
            // This checks only the token's shape, three dot-separated segments, and not what they
            // hold.
            Assert.Equal(3, token.Split('.').Length);
            Assert.Equal("Phone", new UserBusiness().GetUserauthByUserIDAndDid(userid, "rest-d1").devicename);

            // update_info names the column to change, here the user's note.
            Assert.Equal(200, (int)server.Post("/rest/user/update_info", new { did = "rest-d1", token, column = "note", value = "new note" })["rcode"]);
            Assert.Equal("new note", new UserBusiness().GetUservoByUserid(userid).note);

            // A wrong old password gets 403. The two logins that follow show the stored password
            // changed only when the right old one was given.
            Assert.Equal(403, (int)server.Post("/rest/user/update_pd", new { did = "rest-d1", token, oldpd = "wrong", newpd = "pd2" })["rcode"]);
            Assert.Equal(200, (int)server.Post("/rest/user/update_pd", new { did = "rest-d1", token, oldpd = "rest-user1-pd", newpd = "pd2" })["rcode"]);
            // These logins use a second device, rest-d2, so rest-d1's token stays in use for the
            // renewal below.
            Assert.Equal(403, (int)server.Post("/rest/user/login", new { userid, pd = "rest-user1-pd", did = "rest-d2" })["rcode"]);
            Assert.Equal(200, (int)server.Post("/rest/user/login", new { userid, pd = "pd2", did = "rest-d2" })["rcode"]);

            JObject renewed = server.Post("/rest/user/renew_token", new { did = "rest-d1", token });
            Assert.Equal(200, (int)renewed["rcode"]);
            string newToken = (string)renewed["token"];
            // After renewal the token from login is refused and only the new one works, so renewal
            // replaces the device's token.
            Assert.Equal(403, (int)server.Post("/rest/sync/syncuser", new { did = "rest-d1", token })["rcode"]);
            Assert.Equal(200, (int)server.Post("/rest/sync/syncuser", new { did = "rest-d1", token = newToken })["rcode"]);

            Assert.Equal(200, (int)server.Post("/rest/user/logout", new { did = "rest-d1", token = newToken })["rcode"]);
            // Logout deletes the device's auth row, which is why a second logout with the same
            // token gets 403.
            Assert.Null(new UserBusiness().GetUserauthByUserIDAndDid(userid, "rest-d1"));
            Assert.Equal(403, (int)server.Post("/rest/user/logout", new { did = "rest-d1", token = newToken })["rcode"]);
        }

        [Fact]
        public void LoginRefusesAWrongPasswordAnUnknownUserAndAll()
        {
            // There are three refusals here: a wrong password, a userid with no account, and "all"
            // with an empty password. The last check shows the owner got no row for rest-bad.
            Assert.Equal(403, (int)server.Post("/rest/user/login", new { userid = TestEnv.OwnerUserid, pd = "wrong", did = "rest-bad" })["rcode"]);
            Assert.Equal(403, (int)server.Post("/rest/user/login", new { userid = "rest-nobody", pd = "x", did = "rest-bad" })["rcode"]);
            Assert.Equal(403, (int)server.Post("/rest/user/login", new { userid = "all", pd = "", did = "rest-bad" })["rcode"]);
            Assert.Null(new UserBusiness().GetUserauthByUserIDAndDid(TestEnv.OwnerUserid, "rest-bad"));
        }

        [Fact]
        public void QrcodeKeyLogsItsUserInUntilTheUserIsDeleted()
        {
            string userid = ServerFixture.User("rest-qr1");
            // The key is made directly through the manager, not through HTTP.
            string key = QRCodeLoginManager.Instance.CreateQRCodeKey(userid);

            JObject login = server.Post("/rest/user/qrcode", new { qrcodekey = key, did = "rest-qr-d1", devicename = "Tablet" });
            Assert.Equal(200, (int)login["rcode"]);
            Assert.Equal(userid, (string)login["userid"]);
            Assert.Equal(200, (int)server.Post("/rest/sync/syncuser", new { did = "rest-qr-d1", token = (string)login["token"] })["rcode"]);

            // An unknown key gets 404, and so does the key that worked above once its user is
            // deleted.
            Assert.Equal(404, (int)server.Post("/rest/user/qrcode", new { qrcodekey = "no-such-key", did = "rest-qr-d2" })["rcode"]);
            new UserBusiness().DeleteUserByUserid(userid);
            Assert.Equal(404, (int)server.Post("/rest/user/qrcode", new { qrcodekey = key, did = "rest-qr-d2" })["rcode"]);
        }

        [Fact]
        public void SyncApisReturnTheStoredRowsForAValidTokenAndRefuseABadOne()
        {
            string userid = ServerFixture.User("rest-sync1");
            string token = server.Login(userid, "rest-sync-d1");
            string shared = ServerFixture.Home(TestEnv.OwnerUserid) + "/rest-shared.txt";
            string offline = ServerFixture.Home(userid) + "/rest-offline.txt";
            DateTime now = DateTime.UtcNow;
            // This sets up one row for each sync call: a file the owner shares with this user,
            // this user's offline file, and two notices. The notice for rest-sync-else must not
            // reach this user.
            new SharefileBusiness().InsertOrUpdateSharefile(new Sharefile { filenamefull = shared, fromuserid = TestEnv.OwnerUserid, touserid = userid, cdate = now, udate = now });
            new OfflinefileBusiness().InsertOrUpdateOfflinefile(new Offlinefile { filenamefull = offline, fromuserid = userid, cdate = now, udate = now });
            new NotifyBusiness().InsertNotify(new Notify { fromuserid = "", touserid = userid, msg = "{}", cdate = now });
            new NotifyBusiness().InsertNotify(new Notify { fromuserid = "", touserid = "rest-sync-else", msg = "{}", cdate = now });
            var auth = new { did = "rest-sync-d1", token };

            // synccloudpc replies with a single obj, while the other sync calls reply with an objs
            // array.
            Assert.Equal(new CloudpcBusiness().GetCloudpc().cloudpcid, (string)server.Post("/rest/sync/synccloudpc", auth)["obj"]["cloudpcid"]);
            Assert.Contains(userid, server.Post("/rest/sync/syncuser", auth)["objs"].Select(o => (string)o["userid"]));
            Assert.Contains(server.Post("/rest/sync/syncnotify", auth)["objs"], o => ((string)o["msg"]).Contains(userid));
            // Notices addressed to the caller are synced, those addressed to another user are not, with or without paging.
            JObject page = server.Post("/rest/sync/syncnotify", new { did = "rest-sync-d1", token, page_no = 1, max_result = 1000, row_count = -1, page_count = -1 });
            foreach (JToken notices in new[] { server.Post("/rest/sync/syncnotify", auth)["objs"], page["obj"]["vos"] })
            {
                Assert.Contains(userid, notices.Select(o => (string)o["touserid"]));
                Assert.DoesNotContain("rest-sync-else", notices.Select(o => (string)o["touserid"]));
            }
            Assert.Equal(page["obj"]["vos"].Count(), (int)page["obj"]["row_count"]);
            Assert.Contains(shared, server.Post("/rest/sync/syncsharefile", auth)["objs"].Select(o => (string)o["filenamefull"]));
            Assert.Contains(offline, server.Post("/rest/sync/syncofflinefile", auth)["objs"].Select(o => (string)o["filenamefull"]));

            // Every sync call, syncfileindex included, refuses a token with a character appended
            // and a valid token sent with another did. A token works only with the device it was
            // issued to.
            foreach (string api in new[] { "synccloudpc", "syncuser", "syncnotify", "syncfileindex", "syncsharefile", "syncofflinefile" })
            {
                Assert.Equal(403, (int)server.Post("/rest/sync/" + api, new { did = "rest-sync-d1", token = token + "x" })["rcode"]);
                Assert.Equal(403, (int)server.Post("/rest/sync/" + api, new { did = "rest-sync-other", token })["rcode"]);
            }
        }

        [Fact]
        public void WebFolderFilesAreServedAndUnknownPathsReachTheCatchAll()
        {
            HttpResponseMessage page = server.Send(HttpMethod.Get, "/qrcodeLogin.html?qrcodekey=abc");
            Assert.Equal(HttpStatusCode.OK, page.StatusCode);
            Assert.Equal("text/html", page.Content.Headers.ContentType.MediaType);
            Assert.Contains("QR code", page.Content.ReadAsStringAsync().Result);

            foreach (HttpMethod method in new[] { HttpMethod.Get, HttpMethod.Post })
            {
                // Send is used instead of Post, so the HTTP status is not asserted. Only the JSON
                // credential "Error" is checked, for both GET and POST.
                HttpResponseMessage unknown = server.Send(method, "/rest/user/no-such-api", new { });
                Assert.Equal("Error", (string)JObject.Parse(unknown.Content.ReadAsStringAsync().Result)["credential"]);
            }
        }
    }
}
