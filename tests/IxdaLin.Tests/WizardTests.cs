/*
 * Walks the setup wizard through the UI, with every test starting MainForm behind the device check
 * on a UiThread and clicking labels and filling text boxes as a user would. InNewInstallation
 * swaps SQLiteManager's static instance for one on a fresh folder and restores the shared one
 * afterwards. Wizard then starts the form and waits for the SetupWizardForm, and Step waits until
 * a given step control appears in panel_Container. The step helpers build on one another:
 * ToFolderStep passes the locale step, ToAccountStep also chooses a folder, and EnterAccount fills
 * the account step. InNewInstallation wraps Wizard so that the replacement database is in place
 * before the form starts.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using IxdaLin.Business;
using IxdaLin.Data.Database;
using IxdaLin.Properties;
using IxdaLin.UI.SubView;
using IxdaLin.UI.SubView.SetupWizard;
using Xunit;

namespace IxdaLin.Tests
{
    /// <summary>
    /// The setup wizard as MainForm shows it on a new installation. The other tests share one initiated
    /// database, so each of these points the program at a new, empty one for its duration.
    /// </summary>
    public class WizardTests
    {
        public WizardTests()
        {
            // xUnit builds a new instance for each fact, so the shared test environment is
            // prepared before every test.
            TestEnv.Init();
        }

        [Fact]
        public void TheWizardOpensAtTheLocaleStepAndTheChosenLanguageCarriesOn()
        {
            InNewInstallation(root => Wizard((ui, wizard) =>
            {
                Control locale = Step<LocaleSettingUserControl>(ui, wizard);
                // Clicking label_Lang1 picks the language that the later assertions expect to be
                // zh-TW, so the expected texts are looked up in the resources for that culture.
                ui.Click(ui.Find<Label>(locale, "label_Lang1"));
                ui.Click(ui.Find<Label>(locale, "label_NextButton"));

                Control folder = Step<SysfolderSettingUserControl>(ui, wizard);
                CultureInfo zhTW = CultureInfo.GetCultureInfo("zh-TW");
                Assert.Equal(strings.ResourceManager.GetString("SysfolderSelectPathLabel", zhTW), ui.Text(folder, "label_Title"));
                Assert.Equal(strings.ResourceManager.GetString("NextButton", zhTW), ui.Text(folder, "label_NextButton"));
                // GetCloudpc is read through ui.On, on the UI thread that owns the wizard, and the
                // chosen locale is already stored there before any account exists.
                Assert.Equal("zh-TW", ui.On(() => UiThread.Field<SetupWizardUserControl>(wizard, "setupWizardUserControl").GetCloudpc().locale));

                // Passing the folder step already shown stops ToAccountStep from clicking through
                // the locale step again, and a null errorLabel marks an entry that should pass.
                EnterAccount(ui, ToAccountStep(ui, wizard, root, folder), "ann", "Ann", "pd", "pd", null);
                Control download = Step<DownloadAppUserControl>(ui, wizard);
                Assert.Equal(strings.ResourceManager.GetString("DownloadAppTitleLabel", zhTW), ui.Text(download, "label_Title"));
                // The info format gets the app name and the user id "ann" as its two arguments.
                Assert.Equal(string.Format(strings.ResourceManager.GetString("DownloadAppInfoLabel", zhTW), Resources.AppName, "ann"), ui.Text(download, "label_Info"));
                ui.Click(ui.Find<Label>(download, "label_NextButton"));
                Control tutorial = Step<TutorialUserControl>(ui, wizard);
                Assert.Equal(string.Format(strings.ResourceManager.GetString("TutorialTitleLabel", zhTW), Resources.AppName), ui.Text(tutorial, "label_Title"));
                Assert.Equal(strings.ResourceManager.GetString("FinishButton", zhTW), ui.Text(tutorial, "label_FinishButton"));
            }));
        }

        [Fact]
        public void TheFolderStepTakesAFolderChosenThroughChangeAndRefusesAnUnusableOne()
        {
            InNewInstallation(root => Wizard((ui, wizard) =>
            {
                Control folder = ToFolderStep(ui, wizard);
                string used = Path.Combine(root, "used");
                // A SysFolderName folder that already holds a file is the unusable case that the
                // step must refuse.
                Directory.CreateDirectory(Path.Combine(used, Resources.SysFolderName));
                File.WriteAllText(Path.Combine(used, Resources.SysFolderName, "file.txt"), "x");

                ChooseFolder(ui, folder, used);
                // The error label fills in only after the dialog returns, so the test waits until
                // it is non-empty.
                ui.WaitFor(() => ui.Text(folder, "label_sysfolderError") != "");
                ui.Click(ui.Find<Label>(folder, "label_NextButton"));
                // Assert.Same shows that Next left the wizard on the same folder step instance.
                Assert.Same(folder, Step<SysfolderSettingUserControl>(ui, wizard));

                ChooseFolder(ui, folder, root);
                // The path label joins the chosen parent and SysFolderName with "/". For example,
                // root ".../new-1a2b" shows ".../new-1a2b/" followed by SysFolderName, and root
                // already uses forward slashes so the strings match.
                ui.WaitFor(() => ui.Text(folder, "label_SysfolderPath") == root + "/" + Resources.SysFolderName);
                Assert.Equal("", ui.Text(folder, "label_sysfolderError"));
                ui.Click(ui.Find<Label>(folder, "label_NextButton"));
                Step<AccountSettingUserControl>(ui, wizard);
            }));
        }

        [Fact]
        public void TheAccountStepShowsWhatIsWrongAndCreatesTheCloudpcItsFolderAndTheFirstUser()
        {
            InNewInstallation(root => Wizard((ui, wizard) =>
            {
                Control account = ToAccountStep(ui, wizard, root);
                // The refused entries are an empty user id, the user id "all", a blank username,
                // an empty password, and a confirmation that differs from the password. Each one
                // must show its own error text.
                Assert.Equal(strings.ErrorMsgInvalidUserid, EnterAccount(ui, account, "", "Ann", "pd", "pd", "label_UseridError"));
                Assert.Equal(strings.ErrorMsgInvalidUserid, EnterAccount(ui, account, "all", "Ann", "pd", "pd", "label_UseridError"));
                Assert.Equal(strings.ErrorMsgInvalidUsername, EnterAccount(ui, account, "ann", " ", "pd", "pd", "label_UsernameError"));
                Assert.Equal(strings.ErrorMsgInvalidPd, EnterAccount(ui, account, "ann", "Ann", "", "", "label_PdError"));
                Assert.Equal(strings.ErrorMsgPdNotEqual, EnterAccount(ui, account, "ann", "Ann", "pd", "pe", "label_PdError"));
                // None of the refused entries may have initiated the cloudpc.
                Assert.False(new CloudpcBusiness().IsCloudpcInitiated());

                EnterAccount(ui, account, "ann", "Ann", "pd", "pd", null);
                Step<DownloadAppUserControl>(ui, wizard);
                Cloudpc cloudpc = new CloudpcBusiness().GetCloudpc();
                Assert.Equal(root + "/" + Resources.SysFolderName, cloudpc.sysfolder);
                // No language was picked on the locale step, so the stored locale is "en".
                Assert.Equal("en", cloudpc.locale);
                Assert.True(Directory.Exists(cloudpc.sysfolder + "/" + Resources.HomeFolderName));
                Assert.Equal("Ann", new UserBusiness().GetUservoByUserid("ann").username);
            }));
        }

        [Fact]
        public void DownloadAppAndTutorialEndTheWizardAndTheMainFormGoesOn()
        {
            InNewInstallation(root => Wizard((ui, wizard) =>
            {
                Control account = ToAccountStep(ui, wizard, root);
                EnterAccount(ui, account, "ann", "Ann", "pd", "pd", null);
                Control download = Step<DownloadAppUserControl>(ui, wizard);
                Assert.Equal(strings.DownloadAppTitleLabel, ui.Text(download, "label_Title"));
                ui.Click(ui.Find<Label>(download, "label_NextButton"));
                Control tutorial = Step<TutorialUserControl>(ui, wizard);
                Assert.Equal(strings.FinishButton, ui.Text(tutorial, "label_FinishButton"));
                ui.Click(ui.Find<Label>(tutorial, "label_FinishButton"));

                ui.WaitFor(() => !wizard.Visible);
                ui.WaitFor(() => ui.Find<Panel>(ui.Form, "panel_Main").Controls.OfType<MainUserControl>().Any());
                // The program must still be running after a wait of 500, now that MainUserControl
                // has replaced the wizard.
                Assert.False(ui.Ended(500));
            }));
        }

        [Fact]
        public void ClosingTheWizardBeforeTheAccountExistsEndsTheProgram()
        {
            InNewInstallation(root => Wizard((ui, wizard) =>
            {
                ToFolderStep(ui, wizard);
                // Closing at the folder step, before an account exists, must end the program
                // without initiating the cloudpc.
                ui.Click(ui.Find<PictureBox>(wizard, "pictureBox_Close"));
                Assert.True(ui.Ended(), "the program did not end");
                Assert.False(new CloudpcBusiness().IsCloudpcInitiated());
            }));
        }

        // --- the wizard's steps, as a user walks them ---

        private static Control ToFolderStep(UiThread ui, SetupWizardForm wizard)
        {
            ui.Click(ui.Find<Label>(Step<LocaleSettingUserControl>(ui, wizard), "label_NextButton"));
            return Step<SysfolderSettingUserControl>(ui, wizard);
        }

        private static Control ToAccountStep(UiThread ui, SetupWizardForm wizard, string root, Control folder = null)
        {
            // A folder step passed in by the caller is reused, and otherwise the locale step is
            // passed to reach it.
            folder = folder ?? ToFolderStep(ui, wizard);
            ChooseFolder(ui, folder, root);
            // Waiting for a non-empty path keeps Next from being clicked before the chosen folder
            // is applied.
            ui.WaitFor(() => ui.Text(folder, "label_SysfolderPath") != "");
            ui.Click(ui.Find<Label>(folder, "label_NextButton"));
            return Step<AccountSettingUserControl>(ui, wizard);
        }

        /// <summary>"Change", then OK in the folder dialog with parent selected.</summary>
        private static void ChooseFolder(UiThread ui, Control folderStep, string parent)
        {
            // The click opens the folder dialog, and it is answered inside the scope of the handle
            // that Press returns. The dialog is reached through the step's private
            // folderBrowserDialog1 field.
            using (ui.Press(folderStep, "label_ChangeSysfolderButton"))
            {
                ui.ChooseFolder(UiThread.Field<FolderBrowserDialog>(folderStep, "folderBrowserDialog1"), parent);
            }
        }

        /// <summary>Fills the account step, clicks Next and returns the text of errorLabel.</summary>
        private static string EnterAccount(UiThread ui, Control account, string userid, string username, string pd, string confirm, string errorLabel)
        {
            // All four boxes are set in one call on the UI thread before Next is clicked.
            ui.On(() =>
            {
                ui.Find<TextBox>(account, "textBox_Userid").Text = userid;
                ui.Find<TextBox>(account, "textBox_Username").Text = username;
                ui.Find<TextBox>(account, "textBox_Pd").Text = pd;
                ui.Find<TextBox>(account, "textBox_ConfirmPd").Text = confirm;
            });
            ui.Click(ui.Find<Label>(account, "label_NextButton"));
            // A null errorLabel returns null, for entries that are expected to move the wizard on.
            return errorLabel == null ? null : ui.Text(account, errorLabel);
        }

        /// <summary>Waits until the wizard shows the step T.</summary>
        private static Control Step<T>(UiThread ui, SetupWizardForm wizard) where T : Control
        {
            // Controls.Find searches panel_Container recursively, and WaitFor keeps polling while
            // no control of type T is found, then returns the first one.
            return ui.WaitFor(() => wizard.Controls.Find("panel_Container", true).SelectMany(p => p.Controls.OfType<T>()).FirstOrDefault());
        }

        // --- a new installation ---

        /// <summary>MainForm behind the device check shows the wizard; body drives it.</summary>
        private static void Wizard(Action<UiThread, SetupWizardForm> body)
        {
            // The using block disposes the UiThread after body, even when an assertion throws.
            using (UiThread ui = UiThread.Run(() => new MainFormBehindCheck()))
            {
                SetupWizardForm wizard = ui.WaitForForm<SetupWizardForm>();
                body(ui, wizard);
            }
        }

        /// <summary>
        /// Runs test with the program's database in a new, empty application-data folder (root), then
        /// points the program back at the database the other tests share.
        /// </summary>
        private static void InNewInstallation(Action<string> test)
        {
            // A "N"-formatted GUID gives each test its own folder. Backslashes become "/" so that
            // paths built from root compare equal with the "/"-joined paths the program stores.
            string root = Path.Combine(TestEnv.Root, "new-" + Guid.NewGuid().ToString("N")).Replace('\\', '/');
            Directory.CreateDirectory(root);
            // The private static field "instance" holds the SQLiteManager the program uses. It is
            // saved here and replaced with a manager built through its non-public constructor on
            // the new folder's database file.
            FieldInfo instance = typeof(SQLiteManager).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic);
            object shared = instance.GetValue(null);
            instance.SetValue(null, Activator.CreateInstance(typeof(SQLiteManager), BindingFlags.Instance | BindingFlags.NonPublic,
                null, new object[] { root + "/" + Resources.SQLiteFilePath }, null));
            try
            {
                test(root);
            }
            finally
            {
                // The restore runs in finally, so later tests get the shared database back even
                // when this one fails.
                instance.SetValue(null, shared);
            }
        }
    }
}
