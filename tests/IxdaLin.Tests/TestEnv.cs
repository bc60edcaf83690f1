using System;
using System.IO;
using IxdaLin.Business;
using IxdaLin.Data.Database;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxdaLin.Tests
{
    /// <summary>
    /// Points the application-data folder (where SQLiteManager keeps its database) at a new temporary folder
    /// before any test touches the program, and creates the tables as MainForm_Load does after the device check.
    /// Call TestEnv.Init() first in every test class.
    /// </summary>
    public static class TestEnv
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "ixdalin-tests-" + Guid.NewGuid().ToString("N"));

        static TestEnv()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            SQLiteManager.Instance.CreateTableIfNotExists();
        }

        public static readonly string Sysfolder = Path.Combine(Root, "sys").Replace('\\', '/');
        public const string OwnerUserid = "owner";
        public const string OwnerPd = "owner-pd";

        public static void Init()
        {
        }

        /// <summary>
        /// The cloudpc as the setup wizard's account step leaves it: initiated with a system folder under Root and a first user.
        /// </summary>
        public static Cloudpc InitiatedCloudpc()
        {
            lock (Root)
            {
                CloudpcBusiness business = new CloudpcBusiness();
                if (!business.IsCloudpcInitiated())
                {
                    business.InitCloudpc(new Uservo { userid = OwnerUserid, pwd = OwnerPd, username = "Owner", note = "" },
                        new Cloudpc { sysfolder = Sysfolder, locale = "en" });
                }
                return business.GetCloudpc();
            }
        }
    }
}
