/*
 * Entry point that allows one running copy per machine. A named global mutex gates startup: the
 * first holder runs MainForm, while a later launch instead asks the running copy to activate
 * through its local HTTPS endpoint on the stored port. In production mode, every NLog rule is
 * changed before the form starts.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using IxdaLin.Business;
using IxdaLin.Data.Database;
using NLog.Config;

namespace IxdaLin
{
    static class Program
    {
        /// <summary>
        /// Suffix of the mutex name; the Global\ prefix makes the mutex visible across sessions.
        /// </summary>
        private static string appGuid = "{1e3ef3f7-b98c-4f0f-8f5e-edec977ced69}";
        public static bool PROD_FLAG = true;

        [STAThread]
        static void Main()
        {
            using (Mutex mutex = new Mutex(false, "Global\\" + appGuid))
            {
                // A zero timeout returns at once, true only when no other process already holds
                // the mutex.
                if (mutex.WaitOne(0, false))
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    if (PROD_FLAG)
                    {
                        ChangeLogLevelForAllRules();
                    }
                    Application.Run(new MainForm());
                }
                else
                {
                    System.Diagnostics.Process curProcess = System.Diagnostics.Process.GetCurrentProcess();
                    System.Diagnostics.Process[] arrayProcess = System.Diagnostics.Process.GetProcessesByName(curProcess.ProcessName);
                    // The activation request is sent only if another process with the same name
                    // exists, and at most once.
                    foreach (System.Diagnostics.Process process in arrayProcess)
                    {
                        if (process.Id != curProcess.Id)
                        {
                            ActivateByLocalRequest();
                            break;
                        }
                    }
                }
            }
        }

        private static void ActivateByLocalRequest()
        {
            var client = new System.Net.Http.HttpClient();
            CloudpcBusiness business = new CloudpcBusiness();
            Cloudpc cloudpc = business.GetCloudpc();
            // With no stored cloudpc record there is no known port, so nothing is sent.
            if (cloudpc != null)
            {
                try
                {
                    //The server certificates are self signed, so we need to escape the need to validate
                    System.Net.ServicePointManager.ServerCertificateValidationCallback += (sender, cert, chain, sslPolicyErrors) =>
                        sslPolicyErrors == System.Net.Security.SslPolicyErrors.None
                        || (sender is System.Net.HttpWebRequest webRequest && webRequest.RequestUri.IsLoopback);
                    // Empty form body; the request acts through its route alone.
                    System.Net.Http.HttpContent httpContent = new System.Net.Http.FormUrlEncodedContent(new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>());
                    var postTask = client.PostAsync($"https://127.0.0.1:{cloudpc.port}/rest/info/activate", httpContent);
                    // Blocks until the running copy answers. Failures, such as a refused
                    // connection, arrive wrapped from Wait and are written to the console, after
                    // which Main returns.
                    postTask.Wait();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        /// <summary>
        /// Disables every level from Trace through Fatal on each configured rule.
        /// ReconfigExistingLoggers then applies the change to loggers that were already created.
        /// </summary>
        public static void ChangeLogLevelForAllRules()
        {
            foreach (LoggingRule rule in NLog.LogManager.Configuration.LoggingRules)
            {
                rule.DisableLoggingForLevels(NLog.LogLevel.Trace, NLog.LogLevel.Fatal);
            }
            NLog.LogManager.ReconfigExistingLoggers();
        }
    }
}
