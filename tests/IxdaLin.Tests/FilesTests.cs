/*
 * Runs file-index, upload, download and transfer-state checks against the HTTPS server of one
 * ServerFixture that the whole class shares. Each test logs a device in for a token, then posts to
 * /rest/sync/syncfileindex or calls /rest/file, and compares the replies with files written
 * straight to disk or with rows read through FileBusiness and FileDAO. The constructor initiates
 * the cloudpc and points the folder watch at the system folder before each test. The class is also
 * a ClientStatusObserver, so transfer start and end reports land in the transfers list that the
 * last test checks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using IxdaLin.Business;
using IxdaLin.Dao;
using IxdaLin.Manager;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IxdaLin.Tests
{
    /// <summary>
    /// The system-folder index (with thumbnails), upload and download over /rest/file on the real server, and the
    /// transfer state of a device.
    /// </summary>
    public class FilesTests : IClassFixture<ServerFixture>, ClientStatusObserver
    {
        private readonly ServerFixture server;
        /// <summary>
        /// Filled by the ClientStatusObserver callbacks, which can run on server threads, so every
        /// access takes its lock.
        /// </summary>
        private readonly List<string> transfers = new List<string>();

        public FilesTests(ServerFixture server)
        {
            TestEnv.InitiatedCloudpc();
            FileIndexHelper.Instance.UpdateSysfolder(); // the system folder is watched from program start
            this.server = server;
        }

        /// <summary>
        /// A solid-colour PNG of the given size, used to see how the server scales images and
        /// thumbnails.
        /// </summary>
        private static byte[] Png(int width, int height)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            using (MemoryStream png = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(bitmap)) g.Clear(Color.OrangeRed);
                bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                return png.ToArray();
            }
        }

        /// <summary>
        /// Decodes image bytes only to read their pixel size.
        /// </summary>
        private static Size SizeOf(byte[] image)
        {
            using (Image read = Image.FromStream(new MemoryStream(image))) return read.Size;
        }

        /// <summary>The rows /rest/sync/syncfileindex lists under the folder (the folder's own row left out).</summary>
        private JArray Index(string did, string token, string folder)
        {
            // One page of up to 1000 rows is enough for the small folders these tests build.
            JObject reply = server.Post("/rest/sync/syncfileindex", new { did, token, filenamefull = folder, isdirectory = 1, page_no = 1, max_result = 1000, row_count = -1, page_count = -1 });
            Assert.Equal(200, (int)reply["rcode"]);
            // Rows whose ddate is set are left out, so an entry deleted on disk counts as gone
            // even if its row remains.
            return new JArray(reply["obj"]["vos"].Where(v => (string)v["filenamefull"] != folder && v["ddate"].Type == JTokenType.Null));
        }

        private static JToken Row(JArray rows, string filename)
        {
            // Matches the exact filename; null when no row has it.
            return rows.FirstOrDefault(r => (string)r["filename"] == filename);
        }

        /// <summary>
        /// With a null filenamefull, as for a profile image, the path field is sent empty, ext
        /// becomes "png" and the raw part is named me.png; for home/docs/data.bin ext is "bin" and
        /// the part is named data.bin.
        /// </summary>
        private MultipartFormDataContent UploadForm(string did, string token, string filetype, string filenamefull, HttpContent raw)
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            form.Add(new StringContent(did), "did");
            form.Add(new StringContent(token), "token");
            form.Add(new StringContent(filetype), "filetype");
            form.Add(new StringContent("0"), "action");
            form.Add(new StringContent(filenamefull ?? ""), "filenamefull");
            form.Add(new StringContent(Path.GetExtension(filenamefull ?? ".png").TrimStart('.')), "ext");
            form.Add(new StringContent("0"), "size_raw");
            form.Add(raw, "raw", Path.GetFileName(filenamefull ?? "me.png"));
            return form;
        }

        /// <summary>
        /// The HTTP status must be 200 even when the server refuses, so a refusal shows only in the
        /// returned rcode, such as 403.
        /// </summary>
        private int Upload(string did, string token, string filetype, string filenamefull, byte[] raw)
        {
            HttpResponseMessage response = ServerFixture.Http.PostAsync($"https://127.0.0.1:{server.Port}/rest/file/upload_file",
                UploadForm(did, token, filetype, filenamefull, new ByteArrayContent(raw))).Result;
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return (int)JObject.Parse(response.Content.ReadAsStringAsync().Result)["rcode"];
        }

        /// <summary>
        /// Only token and filenamefull are escaped; the status code is left for the caller to
        /// check.
        /// </summary>
        private HttpResponseMessage Download(string did, string token, string userid, string filetype, string rawfile, string filenamefull = "")
        {
            return ServerFixture.Http.GetAsync($"https://127.0.0.1:{server.Port}/rest/file/download_file/?did={did}&token={Uri.EscapeDataString(token)}" +
                $"&userid={userid}&filetype={filetype}&rawfile={rawfile}&filenamefull={Uri.EscapeDataString(filenamefull)}").Result;
        }

        public void UploadingFile(string userid, string did, bool status)
        {
            // Each report becomes "up userid did status", the form the transfer test compares.
            lock (transfers) transfers.Add($"up {userid} {did} {status}");
        }

        public void DownloadingFile(string userid, string did, bool status)
        {
            lock (transfers) transfers.Add($"down {userid} {did} {status}");
        }

        [Fact]
        public void IndexListsTheSystemFolderWithThumbnailsAndFollowsChangesOnDisk()
        {
            string folder = TestEnv.Sysfolder + "/index-" + Guid.NewGuid().ToString("N");
            // my-photos and my_photos differ in one character, and notes.txt is a prefix of
            // notes.txt.bak, so removing one of each pair must leave the other in the index.
            Directory.CreateDirectory(folder + "/my-photos");
            Directory.CreateDirectory(folder + "/my_photos");
            File.WriteAllText(folder + "/notes.txt", "first");
            File.WriteAllText(folder + "/notes.txt.bak", "backup");
            File.WriteAllText(folder + "/todo.txt", "a");
            File.WriteAllBytes(folder + "/my-photos/pic.png", Png(120, 80));

            FileIndexHelper.Instance.StartIndexing(); // as the services do at program start
            // Indexing runs in the background: it is not done right after the start call, and the
            // test then waits for it.
            Assert.False(FileIndexHelper.Instance.IsFileIndexFinished());
            Assert.True(TestEnv.WaitFor(FileIndexHelper.Instance.IsFileIndexFinished));

            string token = server.Login(TestEnv.OwnerUserid, "files-index-d1");
            // Nested rows such as pic.png are listed too; ordinal order puts '-' before '_' and
            // notes.txt before notes.txt.bak.
            Assert.Equal(new[] { "my-photos", "my_photos", "notes.txt", "notes.txt.bak", "pic.png", "todo.txt" },
                Index("files-index-d1", token, folder).Select(r => (string)r["filename"]).OrderBy(n => n, StringComparer.Ordinal));
            // 5 is the byte length of "first".
            Assert.Equal(5, (long)Row(Index("files-index-d1", token, folder), "notes.txt")["filesize"]);
            // The thumbnail appears later than the index row, so it is polled for.
            Assert.True(TestEnv.WaitFor(() => new FileBusiness().GetFileimg(folder + "/my-photos/pic.png")?.thumb != null));

            using (WsClient client = server.LoggedIn("files-index-u", "files-index-d2"))
            {
                File.WriteAllText(folder + "/added.txt", "new");
                File.AppendAllText(folder + "/todo.txt", "bc");
                File.Delete(folder + "/notes.txt");
                Directory.Delete(folder + "/my_photos");
                // The client of a second device must get a 7004 message within the 30000 limit
                // passed to Next once these disk changes happen.
                Assert.NotNull(client.Next(7004, 30000));
                Assert.True(TestEnv.WaitFor(() =>
                {
                    JArray rows = Index("files-index-d1", token, folder);
                    return Row(rows, "added.txt") != null && Row(rows, "notes.txt") == null && Row(rows, "notes.txt.bak") != null
                           && (long)Row(rows, "todo.txt")["filesize"] == 3 && Row(rows, "my_photos") == null && Row(rows, "pic.png") != null;
                }));
                // Deleting my_photos must not mark the image row of my-photos/pic.png deleted.
                Assert.Null(new FileBusiness().GetFileimg(folder + "/my-photos/pic.png").ddate);
            }
        }

        [Fact]
        public void ASharedFolderIsIndexedForItsUserButAFolderNamedLikeItIsNot()
        {
            string home = ServerFixture.Home("files-sharer"), friend = ServerFixture.User("files-friend");
            Directory.CreateDirectory(home + "/my-docs/private");
            File.WriteAllText(home + "/my-docs/private/diary.txt", "mine");
            Directory.CreateDirectory(home + "/my_docs");
            File.WriteAllText(home + "/my_docs/plan.txt", "shared");
            FileIndexHelper.Instance.CreateFileIndex(home);
            // The index rows are in place before the share is stored and the friend logs in.
            TestEnv.WaitIndexed();
            DateTime now = DateTime.UtcNow;
            // Only my_docs is shared; my-docs differs from it by one character and must stay
            // private.
            new SharefileBusiness().InsertOrUpdateSharefile(new Data.Database.Sharefile { filenamefull = home + "/my_docs", fromuserid = "files-sharer", touserid = friend, isdirectory = 1, cdate = now, udate = now });
            string token = server.Login(friend, "files-friend-d1");

            Assert.Equal(new[] { "plan.txt" }, Index("files-friend-d1", token, home + "/my_docs").Select(r => (string)r["filename"]));
            // The private folder answers rcode 403 for the friend, and no share covers the diary
            // inside it.
            Assert.Equal(403, (int)server.Post("/rest/sync/syncfileindex", new { did = "files-friend-d1", token, filenamefull = home + "/my-docs/private", isdirectory = 1, page_no = 1, max_result = 10, row_count = -1, page_count = -1 })["rcode"]);
            Assert.Null(new FileBusiness().GetSharefileForPath(friend, home + "/my-docs/private/diary.txt", 0));
        }

        [Fact]
        public void UploadWritesTheFileUnderTheUsersFolderAndIndexesIt()
        {
            string home = ServerFixture.Home("files-up");
            string token = server.Login("files-up", "files-up-d1");
            // 100000 bytes cycling with period 251, a prime, so the pattern never lines up with a
            // power-of-two read size and a lost, repeated or shifted piece changes the bytes
            // compared below.
            byte[] content = Enumerable.Range(0, 100000).Select(i => (byte)(i % 251)).ToArray();

            Assert.Equal(200, Upload("files-up-d1", token, "2", home + "/docs/data.bin", content));

            Assert.Equal(content, File.ReadAllBytes(home + "/docs/data.bin"));
            // The index catches up in the background, so the test polls until the row shows the
            // full length.
            Assert.True(TestEnv.WaitFor(() => (long?)Row(Index("files-up-d1", token, home), "data.bin")?["filesize"] == content.Length));
            // The row the upload itself records holds the whole file (the folder watch, paused here, would record the size later).
            FileSystemWatcher watch = (FileSystemWatcher)typeof(FileIndexHelper).GetField("watcher", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(FileIndexHelper.Instance);
            // Raising events is switched off on the private watcher field read above, and the
            // finally block turns it back on for later tests.
            watch.EnableRaisingEvents = false;
            try
            {
                // A folder scan still queued by an earlier test would record the file as it stood mid-upload.
                Assert.True(TestEnv.WaitFor(FileIndexHelper.Instance.IsFileIndexFinished));
                Assert.Equal(200, Upload("files-up-d1", token, "2", home + "/whole.bin", content));
                // With the watch paused, this size can only come from the row the upload wrote.
                Assert.Equal(content.Length, new FileDAO().GetFileVO(home + "/whole.bin", 0).filesize);
            }
            finally
            {
                watch.EnableRaisingEvents = true;
            }
            // A wrong token, a path in another user's home and a ".." path that climbs into it are
            // each refused with rcode 403, and no target file appears.
            Assert.Equal(403, Upload("files-up-d1", token + "x", "2", home + "/bad.bin", content));
            Assert.Equal(403, Upload("files-up-d1", token, "2", ServerFixture.Home("files-up-other") + "/stolen.bin", content));
            Assert.Equal(403, Upload("files-up-d1", token, "2", home + "/../files-up-other/stolen.bin", content));
            Assert.False(File.Exists(home + "/bad.bin") || File.Exists(ServerFixture.Home("files-up-other") + "/stolen.bin"));
        }

        [Fact]
        public void ProfileImageIsStoredByUploadAndServedWithItsThumbnail()
        {
            string token = server.Login(ServerFixture.User("files-me"), "files-me-d1");

            // filetype "1" with no path stores the caller's profile image.
            Assert.Equal(200, Upload("files-me-d1", token, "1", null, Png(300, 200)));

            HttpResponseMessage raw = Download("files-me-d1", token, "files-me", "1", "1");
            Assert.Equal(HttpStatusCode.OK, raw.StatusCode);
            // A 300x200 upload comes back as 240x240 with rawfile 1 and 60x60 with rawfile 0; for
            // files under a home folder rawfile 1 yields the thumbnail instead, as the next test
            // shows.
            Assert.Equal(new Size(240, 240), SizeOf(raw.Content.ReadAsByteArrayAsync().Result));
            Assert.Equal(new Size(60, 60), SizeOf(Download("files-me-d1", token, "files-me", "1", "0").Content.ReadAsByteArrayAsync().Result));
        }

        [Fact]
        public void DownloadReturnsTheFileOrItsThumbnailAndRefusesABadToken()
        {
            string home = ServerFixture.Home("files-down");
            File.WriteAllText(home + "/letter.txt", "dear phone");
            File.WriteAllBytes(home + "/shot.png", Png(90, 90));
            FileIndexHelper.Instance.CreateFileIndex(home);
            // Waits for the thumbnail so the rawfile 1 download below has one to return.
            Assert.True(TestEnv.WaitFor(() => new FileBusiness().GetFileimg(home + "/shot.png")?.thumb != null));
            string token = server.Login("files-down", "files-down-d1");

            HttpResponseMessage file = Download("files-down-d1", token, "files-down", "2", "0", home + "/letter.txt");
            Assert.Equal("dear phone", file.Content.ReadAsStringAsync().Result);
            HttpResponseMessage thumb = Download("files-down-d1", token, "files-down", "2", "1", home + "/shot.png");
            Assert.Equal(new Size(60, 60), SizeOf(thumb.Content.ReadAsByteArrayAsync().Result));
            // A path with no file gives 404; a wrong token may give any status except 200.
            Assert.Equal(HttpStatusCode.NotFound, Download("files-down-d1", token, "files-down", "2", "0", home + "/none.txt").StatusCode);
            Assert.NotEqual(HttpStatusCode.OK, Download("files-down-d1", token + "x", "files-down", "2", "0", home + "/letter.txt").StatusCode);

            // Another user's private file, named plainly or through the caller's own folder, is refused.
            File.WriteAllText(ServerFixture.Home("files-down-other") + "/private.txt", "not yours");
            // Here the refusal is the HTTP status 401, not an rcode in a 200 reply as for upload.
            Assert.Equal(HttpStatusCode.Unauthorized, Download("files-down-d1", token, "files-down", "2", "0", ServerFixture.Home("files-down-other") + "/private.txt").StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, Download("files-down-d1", token, "files-down", "2", "0", home + "/../files-down-other/private.txt").StatusCode);
        }

        [Fact]
        public void TransferStateShowsTheDeviceUploadingWhileTheBodyArrivesAndDownloading()
        {
            string home = ServerFixture.Home("files-state");
            string token = server.Login("files-state", "files-state-d1");
            // Registered under the class name so ClientStatusManager reports transfer start and
            // end to UploadingFile and DownloadingFile.
            ClientStatusManager.Instance.AddObserver(GetType().Name, this);
            SemaphoreSlim more = new SemaphoreSlim(0);
            // SlowContent holds back the second half of the raw part until more is released.
            SlowContent raw = new SlowContent(more);

            Task<HttpResponseMessage> upload = ServerFixture.Http.PostAsync($"https://127.0.0.1:{server.Port}/rest/file/upload_file",
                UploadForm("files-state-d1", token, "2", home + "/slow.bin", raw));
            // The device must count as transferring while half the body is still held back, so the
            // state is set as the body arrives, not after it.
            Assert.True(TestEnv.WaitFor(() => ClientStatusManager.Instance.isFileTransfering("files-state", "files-state-d1")));
            more.Release();
            Assert.Equal(200, (int)JObject.Parse(upload.Result.Content.ReadAsStringAsync().Result)["rcode"]);
            // Once the reply is in, the state must be cleared again.
            Assert.False(ClientStatusManager.Instance.isFileTransfering("files-state", "files-state-d1"));

            // Two writes of Size bytes: 2 x 65536 = 131072 bytes.
            Assert.Equal(SlowContent.Size * 2, Download("files-state-d1", token, "files-state", "2", "0", home + "/slow.bin").Content.ReadAsByteArrayAsync().Result.Length);
            lock (transfers)
            {
                // Filtering on files-state leaves out reports from other tests; each transfer must
                // report its start (True) before its end (False), the upload before the download.
                Assert.Equal(new[] { "up files-state files-state-d1 True", "up files-state files-state-d1 False",
                    "down files-state files-state-d1 True", "down files-state files-state-d1 False" }, transfers.Where(t => t.Contains("files-state")));
            }
        }

        /// <summary>A raw part that sends half its bytes, then the rest when released.</summary>
        private class SlowContent : HttpContent
        {
            public const int Size = 64 * 1024;
            private readonly SemaphoreSlim more;

            public SlowContent(SemaphoreSlim more)
            {
                this.more = more;
            }

            protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
            {
                // Zero-filled bytes; the flush pushes them out so the server sees part of the body
                // before the release.
                await stream.WriteAsync(new byte[Size], 0, Size);
                await stream.FlushAsync();
                // The 30000 ms limit makes a missing release fail the test instead of hanging it.
                Assert.True(await more.WaitAsync(30000));
                await stream.WriteAsync(new byte[Size], 0, Size);
            }

            protected override bool TryComputeLength(out long length)
            {
                // Reporting no length makes the whole form's length unknown, so HttpClient streams
                // the request with chunked transfer encoding rather than a Content-Length.
                length = 0;
                return false;
            }
        }
    }
}
