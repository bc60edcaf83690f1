using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using IxdaLin.Business;
using IxdaLin.Dao;
using IxdaLin.Data.API;
using IxdaLin.Data.Database;
using IxdaLin.Manager;
using Xunit;

namespace IxdaLin.Tests
{
    /// <summary>
    /// The system-folder index (with thumbnails), upload and download over /rest/file, and the transfer state.
    /// </summary>
    public class FilesTests
    {
        public FilesTests()
        {
            TestEnv.InitiatedCloudpc();
        }

        static bool WaitFor(Func<bool> condition, int seconds = 30)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end) return false;
                Thread.Sleep(100);
            }
            return true;
        }

        static string Login(string userid, string pd, string did)
        {
            ApiOutRestUserLogin login = new UserBusiness().RestLogin(new ApiInRestUserLogin { userid = userid, pd = pd, did = did, authtype = 1, ostype = 0x7002 });
            Assert.Equal(200, login.rcode);
            return login.token;
        }

        static List<ApiOutRestSyncFileindex.ApiOutRestSyncFileindexObj> SyncFolder(string did, string token, string folder)
        {
            ApiOutRestSyncFileindex sync = new FileBusiness().RestSyncFileindex(new ApiInRestSyncFileindex
            { did = did, token = token, filenamefull = folder, isdirectory = 1, page_no = 1, max_result = 1000, row_count = -1, page_count = -1 });
            Assert.Equal(200, sync.rcode);
            return sync.obj.vos.Where(v => v.filenamefull != folder).ToList();
        }

        static void SavePng(string path)
        {
            using (Bitmap bitmap = new Bitmap(120, 80))
            {
                using (Graphics g = Graphics.FromImage(bitmap)) g.Clear(Color.OrangeRed);
                bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            }
        }

        [Fact]
        public void IndexListsTheSystemFolderWithThumbnailsAndFollowsChangesOnDisk()
        {
            string folder = TestEnv.Sysfolder + "/index-" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(folder + "/photos");
            File.WriteAllText(folder + "/notes.txt", "first");
            File.WriteAllText(folder + "/notes.txt.bak", "backup");
            File.WriteAllText(folder + "/todo.txt", "a");
            SavePng(folder + "/photos/pic.png");

            FileIndexHelper.Instance.StartIndexing(); // as ServicesManager does at program start
            Assert.False(FileIndexHelper.Instance.IsFileIndexFinished());
            Assert.True(WaitFor(FileIndexHelper.Instance.IsFileIndexFinished));

            string token = Login(TestEnv.OwnerUserid, TestEnv.OwnerPd, "did-index");
            var vos = SyncFolder("did-index", token, folder);
            Assert.Equal(new[] { "notes.txt", "notes.txt.bak", "photos", "pic.png", "todo.txt" }, vos.Where(v => v.ddate == null).Select(v => v.filename).OrderBy(n => n));
            Assert.Equal(5, vos.Single(v => v.filename == "notes.txt").filesize);
            Assert.True(WaitFor(() => new FileBusiness().GetFileimg(folder + "/photos/pic.png")?.thumb != null));
            using (Image thumb = Image.FromStream(new MemoryStream(new FileBusiness().GetFileimg(folder + "/photos/pic.png").thumb)))
            {
                Assert.Equal(60, thumb.Width);
            }

            File.WriteAllText(folder + "/added.txt", "new");
            File.AppendAllText(folder + "/todo.txt", "bc");
            File.Delete(folder + "/notes.txt");
            Assert.True(WaitFor(() =>
            {
                var now = SyncFolder("did-index", token, folder).Where(v => v.ddate == null).ToList();
                return now.Any(v => v.filename == "added.txt") && !now.Any(v => v.filename == "notes.txt")
                       && now.Any(v => v.filename == "notes.txt.bak") && now.Any(v => v.filename == "todo.txt" && v.filesize == 3);
            }));
        }

        [Fact]
        public void TestSysFolderPathSaysWhyAFolderCannotBeTheSystemFolder()
        {
            string root = TestEnv.Root + "/sysfolder-" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(root + "/used");
            File.WriteAllText(root + "/used/file.txt", "x");
            File.WriteAllText(root + "/plainfile", "x");
            SysfolderSettingHelper helper = SysfolderSettingHelper.Instance;

            helper.TestSysFolderPath(root + "/new/IxdaLinCloud");
            helper.SetSysFolderPath(root + "/new/IxdaLinCloud");
            Assert.True(Directory.Exists(root + "/new/IxdaLinCloud/Home"));
            Assert.Equal(Properties.strings.ErrorMsgPELRAVELCloudDirectoryAlreadyExists,
                Assert.Throws<ArgumentException>(() => helper.TestSysFolderPath(root + "/used")).Message);
            Assert.StartsWith(string.Format(Properties.strings.ErrorMsgInvalidPELRAVELCloudDirectory, ""),
                Assert.Throws<ArgumentException>(() => helper.TestSysFolderPath(root + "/plainfile/IxdaLinCloud")).Message);
        }
    }
}
