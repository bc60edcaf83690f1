/*
 * Collects the details for a new local user account and creates it: account id, password typed
 * twice, name and note, plus an optional profile picture. Pressing the create label runs
 * CreateAccount, which checks the input with ValidUserInput and rejects an id that is already
 * stored. It then inserts the user through UserBusiness and saves the picture only if
 * EditProfileimg loaded one. Finally it returns the parent to its account view and shows a QR-code
 * login dialog built from the stored cloud PC record. The profileImgSelected flag is the state
 * shared by EditProfileimg, CreateAccount and ResetFields, and the two password placeholder labels
 * are shown and hidden by focus and click handlers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using IxdaLin.Business;
using IxdaLin.Data.Database;
using IxdaLin.Manager;
using IxdaLin.Properties;
using IxdaLin.UI.SubView.FormDialog;
using IxdaLin.Utils;

namespace IxdaLin.UI.SubView
{
    public class AddAccountUserControl : MainSubUserControl
    {
        /// <summary>
        /// Parent view that CreateAccount and the back button use to switch back to the account
        /// view; it is set in the constructor and cleared in the finalizer.
        /// </summary>
        private MainUserControl parentView;
        /// <summary>
        /// True only after EditProfileimg has loaded a picture, and set back to false by
        /// ResetFields. CreateAccount relies on it because the default picture and a chosen one
        /// both live in the same BackgroundImage.
        /// </summary>
        bool profileImgSelected = false;

        private IContainer components = null;
        private Label label_Title;
        private Label label_Account;
        private Label label_Pd;
        private TextBox textBox_Account;
        private Label label_Name;
        private Label label_Note;
        private TextBox textBox_Pd;
        private TextBox textBox_PdConfirm;
        private TextBox textBox_Name;
        private TextBox textBox_Note;
        private PictureBox pictureBox_ProfileImage;
        private OpenFileDialog openFileDialog_Profileimg;
        private PictureBox pictureBox_BackButton;
        private Panel panel_LabelName;
        private Panel panel1;
        private Panel panel_Account;
        private Panel panel_PdConfirm;
        private Panel panel_Pd;
        private Panel panel_Note;
        private Panel panel_Name;
        private Label label_PlaceholderEnterPd;
        private Label label_PlaceholderConfirmPd;
        private Label label_CreateAccountButton;
        private Label label_ProfileImgButton;

        /// <summary>
        /// Localization and theming run after InitializeComponent because both write to the
        /// controls it creates; the shown versions of these calls do not use parentView, which is
        /// stored last.
        /// </summary>
        public AddAccountUserControl(MainUserControl parent)
            : base(parent)
        {
            InitializeComponent();
            PerformLocalization();
            RenderUITheme();
            parentView = parent;
        }

        /// <summary>
        /// Runs at garbage collection and only drops the reference to the parent view.
        /// </summary>
        ~AddAccountUserControl()
        {
            parentView = null;
        }

        /// <summary>
        /// Field labels get a colon appended here, while the placeholder labels take their strings
        /// unchanged; this runs from the constructor and again on Load.
        /// </summary>
        public override void PerformLocalization()
        {
            label_Title.Text = Properties.strings.Account_AddAccountTitleLabel;
            label_Account.Text = Properties.strings.Account + ":";
            label_Pd.Text = Properties.strings.Account_PdLabel + ":";
            label_Name.Text = Properties.strings.Account_NameLabel + ":";
            label_Note.Text = Properties.strings.Account_NoteLabel + ":";
            label_CreateAccountButton.Text = Properties.strings.Account_AddAccountButton;
            label_ProfileImgButton.Text = Properties.strings.Account_EditProfileimgButton;
            label_PlaceholderEnterPd.Text = Properties.strings.Placeholder_EnterPd;
            label_PlaceholderConfirmPd.Text = Properties.strings.Placeholder_EnterPdConfirm;
        }

        /// <summary>
        /// Colours come from resource strings in HTML notation through ColorTranslator. Text boxes,
        /// label buttons and label fonts are then styled through the shared ThemeManager instance,
        /// with the five caption labels fixed at 11 points.
        /// </summary>
        public override void RenderUITheme()
        {
            panel_Account.BackColor = ColorTranslator.FromHtml(Properties.Resources.TextBoxBackColor);
            panel_Pd.BackColor = ColorTranslator.FromHtml(Properties.Resources.TextBoxBackColor);
            panel_PdConfirm.BackColor = ColorTranslator.FromHtml(Properties.Resources.TextBoxBackColor);
            panel_Name.BackColor = ColorTranslator.FromHtml(Properties.Resources.TextBoxBackColor);
            panel_Note.BackColor = ColorTranslator.FromHtml(Properties.Resources.TextBoxBackColor);
            label_Title.ForeColor = ColorTranslator.FromHtml(Properties.Resources.HeaderTextColor);
            label_Account.ForeColor = ColorTranslator.FromHtml(Properties.Resources.HeaderTextColor);
            label_Name.ForeColor = ColorTranslator.FromHtml(Properties.Resources.HeaderTextColor);
            label_Note.ForeColor = ColorTranslator.FromHtml(Properties.Resources.HeaderTextColor);
            label_Pd.ForeColor = ColorTranslator.FromHtml(Properties.Resources.HeaderTextColor);
            label_PlaceholderEnterPd.ForeColor = ColorTranslator.FromHtml(Properties.Resources.PlaceholderColor);
            label_PlaceholderConfirmPd.ForeColor = ColorTranslator.FromHtml(Properties.Resources.PlaceholderColor);

            ThemeManager themeManager = ThemeManager.Instance;
            themeManager.SetTextBoxTheme(this.textBox_Account);
            themeManager.SetTextBoxTheme(this.textBox_Name);
            themeManager.SetTextBoxTheme(this.textBox_Pd);
            themeManager.SetTextBoxTheme(this.textBox_PdConfirm);
            themeManager.SetTextBoxTheme(this.textBox_Note);


            // The second argument matches the btn_b4 and btn_b3 image sets that the click handlers
            // below restore to their normal state.
            themeManager.SetLabelButtonHelper(this.label_CreateAccountButton, "b4");
            themeManager.SetLabelButtonHelper(this.label_ProfileImgButton, "b3");

            float textSize = 11f;
            themeManager.FixLabelFont(label_Title, textSize);
            themeManager.FixLabelFont(label_Account, textSize);
            themeManager.FixLabelFont(label_Pd, textSize);
            themeManager.FixLabelFont(label_Name, textSize);
            themeManager.FixLabelFont(label_Note, textSize);
        }

        /// <summary>
        /// Makes a reused control start empty. The placeholders are shown here explicitly because
        /// setting Text from code does not raise the Leave events that would otherwise show them.
        /// Clearing the flag stops a later create from saving the default picture.
        /// </summary>
        public void ResetFields()
        {
            this.textBox_Account.Text = string.Empty;
            this.textBox_Name.Text = string.Empty;
            this.textBox_Note.Text = string.Empty;

            this.textBox_Pd.Text = string.Empty;
            this.label_PlaceholderEnterPd.Show();
            this.textBox_PdConfirm.Text = string.Empty;
            this.label_PlaceholderConfirmPd.Show();
            this.pictureBox_ProfileImage.BackgroundImage = Properties.Resources.pic_defauit_l;
            profileImgSelected = false;
        }

        /// <summary>
        /// The constructor has already localized once, so this repeats the same assignments when
        /// the control loads.
        /// </summary>
        private void AddAccountUserControl_Load(object sender, EventArgs e)
        {
            PerformLocalization();
        }

        /// <summary>
        /// Steps run in a fixed order: validate, build the Uservo, reject a duplicate id, insert,
        /// save the picture, switch views, then show the QR dialog. Validation and duplicate
        /// failures show an alert and return before any write. Exceptions from the insert step
        /// onward are shown in a message box.
        /// </summary>
        private void CreateAccount()
        {
            string validresult = ValidUserInput();
            if (validresult != null)
            {
                BasicForm form = GetBasicForm();
                AlertFormDialog alertFormDialog = new AlertFormDialog(form, Properties.strings.Dialog_ErrorTitle, validresult);
                alertFormDialog.ShowDialog(this);
                return;
            }
            Uservo uservo = new Uservo();
            uservo.userid = this.textBox_Account.Text;
            uservo.username = this.textBox_Name.Text;
            uservo.pwd = this.textBox_Pd.Text;
            uservo.note = this.textBox_Note.Text;
            UserBusiness userBusiness = new UserBusiness();
            // An existing user with the same id stops creation before InsertUser is called.
            if (userBusiness.GetUservoByUserid(uservo.userid) != null)
            {
                BasicForm form = GetBasicForm();
                var alertFormDialog = new AlertFormDialog(form, Properties.strings.Dialog_ErrorTitle, Properties.strings.ErrorMsgUseridExists);
                alertFormDialog.ShowDialog();
                return;
            }
            try
            {
                userBusiness.InsertUser(uservo);
                // 使用者圖片預設使用 picturebox 背景原本的圖
                // 所以要先判斷, 是否有選自訂圖片，有選才需要新增
                // 沒選 (無)不新增 userimg 資料，使用者讀取時，datarow 若沒有就不會覆蓋背景預設圖
                if (this.pictureBox_ProfileImage.BackgroundImage != null)
                {
                    if (profileImgSelected)
                    {
                        // The Image object is passed with the format tag png and the current UTC
                        // time.
                        DateTime now = DateTime.UtcNow;
                        userBusiness.InsertOrUpdateUservoimg(uservo.userid, "png", now, this.pictureBox_ProfileImage.BackgroundImage, null);
                    }
                    else
                    {
                        logger.Debug("profileimg is default, skip ");
                    }
                }
                else
                {
                    logger.Debug("pictureBox_ProfileImage Image is null");
                }
                // 切回帳號管理主頁
                this.parentView.SwitchToAccountView();

                // 顯示 QRCode Dialog
                ShowQRCodeLoginForm(uservo.userid);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error");
            }
        }

        private void ShowQRCodeLoginForm(string userid)
        {
            CloudpcBusiness cloudpcBusiness = new CloudpcBusiness();
            Cloudpc cloudpc = cloudpcBusiness.GetCloudpc();

            if (cloudpc != null)
            {
                // A login key is requested from the QRCodeLoginManager singleton for this user id
                // before the URL is built.
                string qrcodekey = QRCodeLoginManager.Instance.CreateQRCodeKey(userid);
                string cloudpcidParam = "";

                //產生 cloudpcidParam 時，若 cloudpcid 是空，就只用 qrcodekey 來進行連線驗證
                if (!string.IsNullOrEmpty(cloudpc.cloudpcid))
                {
                    // The trailing ampersand lets qrcodekey follow directly in the format string
                    // below.
                    cloudpcidParam = "cloudpcid=" + cloudpc.cloudpcid + "&";
                }

                string url = 
                    string.Format("https://{0}:{1}/qrcodeLogin.html?{2}qrcodekey={3}",
                                    cloudpc.host, cloudpc.port, cloudpcidParam, qrcodekey);
                // check userid exists then render QRCode form
                UserBusiness userBusiness = new UserBusiness();
                // Looks the user up again; if no row is found it logs and returns without showing
                // the QR dialog.
                if (userBusiness.GetUservoByUserid(userid) == null)
                {
                    logger.Error("User does NOT exists! userid: " + userid);
                    return;
                }

                new QRCodeFormDialog(GetBasicForm(), userid, url).ShowDialog(GetBasicForm());
            }
        }

        /// <summary>
        /// Returns the first error message found, or null when every check passes. The order is id,
        /// password, name, then matching passwords, so a badly formed password is reported before a
        /// mismatch. Each DataValidator call is treated as valid when it returns null.
        /// </summary>
        private string ValidUserInput()
        {
            String checkUserid = DataValidator.validUserid(this.textBox_Account.Text);

            if (checkUserid != null)
            {
                return checkUserid;
            }

            String checkPd = DataValidator.validPd(this.textBox_Pd.Text);

            if (checkPd != null)
            {
                return checkPd;
            }

            // The trimmed name is written back into the text box, so CreateAccount stores the
            // trimmed value. The password boxes are never trimmed.
            textBox_Name.Text = textBox_Name.Text.Trim();
            string checkUsername = DataValidator.ValidUsername(this.textBox_Name.Text);

            if (checkUsername != null)
            {
                return checkUsername;
            }

            // string.Equals on two strings compares ordinally, so "Abc" and "abc" count as
            // different.
            if (!string.Equals(this.textBox_Pd.Text, this.textBox_PdConfirm.Text))
            {
                return Properties.strings.ErrorMsgPdNotEqual;
            }

            return null;
        }

        private void titleLabel_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// A cancelled dialog is logged as an error and leaves the current picture and flag
        /// untouched. The file size in bytes from FileInfo.Length is checked against
        /// MaxProfileimgSize, parsed as Int32, before the image is loaded. The flag is set only
        /// after a successful load, so a failed load keeps the previous state.
        /// </summary>
        private void EditProfileimg()
        {
            if (openFileDialog_Profileimg.ShowDialog() == DialogResult.OK)
            {
                logger.Debug("openFileDialog_Profileimg, filename:" + openFileDialog_Profileimg.FileName);
                String filename = openFileDialog_Profileimg.FileName;

                FileInfo fileInfo = new FileInfo(filename);
                logger.Debug(string.Format("{0}, {1}, {2}",
                            fileInfo.Name, fileInfo.Length, fileInfo.Extension));
                try
                {
                    // If the resource value is not a number, Convert.ToInt32 throws a
                    // FormatException, which the general catch below handles.
                    if (fileInfo.Length > Convert.ToInt32(IxdaLin.Properties.Resources.MaxProfileimgSize))
                    {
                        throw new ArgumentException(IxdaLin.Properties.strings.ErrorHintProfileimgTooLarge);
                    }
                    // The picture goes into BackgroundImage because Image holds the sticker mask
                    // drawn on top of it; 120 by 120 matches the picture box size.
                    pictureBox_ProfileImage.BackgroundImage = Utils.ImageUtil.GetResizedImageFromFile(filename, 120, 120);
                    profileImgSelected = true;
                }
                catch (ArgumentException ex)
                {
                    BasicForm form = GetBasicForm();
                    var alertFormDialog = new AlertFormDialog(form, IxdaLin.Properties.strings.Account_InvalidProfileimgHint, ex.Message);
                    alertFormDialog.ShowDialog(this);
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                    BasicForm form = GetBasicForm();
                    var alertFormDialog = new AlertFormDialog(form, IxdaLin.Properties.strings.Account_InvalidProfileimgHint, ex.Message);
                    alertFormDialog.ShowDialog(this);
                }
            }
            else
            {
                logger.Error("openFileDialog_Profileimg ShowDialog DialogResult failed!");
            }
        }

        /// <summary>
        /// Switches back without clearing the fields.
        /// </summary>
        private void pictureBox_BackButton_Click(object sender, EventArgs e)
        {
            this.parentView.SwitchToAccountView();
        }

        private void label_Account_Click(object sender, EventArgs e)
        {

        }

        private void label_Note_Click(object sender, EventArgs e)
        {

        }

        private void panel1_Paint(object sender, PaintEventArgs e)
        {

        }

        private void textBox_Account_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The placeholder label is added to its panel before the text box, so it sits in front of
        /// the box; hiding it and moving focus lets typing reach the box.
        /// </summary>
        private void label_PlaceholderEnterPd_Click(object sender, EventArgs e)
        {
            this.label_PlaceholderEnterPd.Hide();
            this.textBox_Pd.Focus();
        }

        private void textBox_Pd_Enter(object sender, EventArgs e)
        {
            this.label_PlaceholderEnterPd.Hide();
        }

        private void label_PlaceholderConfirmPd_Click(object sender, EventArgs e)
        {
            this.label_PlaceholderConfirmPd.Hide();
            this.textBox_PdConfirm.Focus();
        }

        /// <summary>
        /// The placeholder reappears only if the box was left empty, so typed text is never
        /// covered.
        /// </summary>
        private void textBox_Pd_Leave(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(this.textBox_Pd.Text))
            {
                this.label_PlaceholderEnterPd.Show();
            }
        }

        private void textBox_PdConfirm_Enter(object sender, EventArgs e)
        {
            this.label_PlaceholderConfirmPd.Hide();
        }


        private void textBox_PdConfirm_Leave(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(this.textBox_PdConfirm.Text))
            {
                this.label_PlaceholderConfirmPd.Show();
            }
        }

        /// <summary>
        /// CreateAccount runs synchronously, including any modal dialogs, and the normal button
        /// image is restored 100 ms after it returns; the await resumes on the UI thread.
        /// </summary>
        private async void label_CreateAccountButton_Click(object sender, EventArgs e)
        {
            CreateAccount();
            await Task.Delay(100);
            this.label_CreateAccountButton.Image = Properties.Resources.btn_b4_normal;
        }

        private async void label_ProfileImgButton_Click(object sender, EventArgs e)
        {
            EditProfileimg();
            await Task.Delay(100);
            this.label_ProfileImgButton.Image = Properties.Resources.btn_b3_normal;
        }

        /// <summary>
        /// Back button images follow the mouse: over on enter and release, pressed on mouse down,
        /// normal on leave.
        /// </summary>
        private void pictureBox_BackButton_MouseEnter(object sender, EventArgs e)
        {
            this.pictureBox_BackButton.Image = Properties.Resources.btn_back_over;
        }

        private void pictureBox_BackButton_MouseDown(object sender, MouseEventArgs e)
        {
            this.pictureBox_BackButton.Image = Properties.Resources.btn_back_pre;
        }

        private void pictureBox_BackButton_MouseUp(object sender, MouseEventArgs e)
        {
            this.pictureBox_BackButton.Image = Properties.Resources.btn_back_over;
        }

        private void pictureBox_BackButton_MouseLeave(object sender, EventArgs e)
        {
            this.pictureBox_BackButton.Image = Properties.Resources.btn_back_nor;
        }

        /// <summary>
        /// The designer container is disposed only when disposing is true; the base class disposes
        /// child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a fixed 560 by 420 layout. The picture box is on the left, caption labels are in
        /// panel_LabelName, and the inputs are in panel1, where each text box sits in its own 250
        /// by 25 panel that RenderUITheme colours. Texts set here are defaults that
        /// PerformLocalization overwrites, and layout is suspended until every control is added.
        /// </summary>
        private void InitializeComponent()
        {
            this.label_Title = new Label();
            this.label_Account = new Label();
            this.label_Pd = new Label();
            this.textBox_Account = new TextBox();
            this.label_Name = new Label();
            this.label_Note = new Label();
            this.textBox_Pd = new TextBox();
            this.textBox_PdConfirm = new TextBox();
            this.textBox_Name = new TextBox();
            this.textBox_Note = new TextBox();
            this.pictureBox_ProfileImage = new PictureBox();
            this.openFileDialog_Profileimg = new OpenFileDialog();
            this.pictureBox_BackButton = new PictureBox();
            this.panel_LabelName = new Panel();
            this.panel1 = new Panel();
            this.label_CreateAccountButton = new Label();
            this.panel_Note = new Panel();
            this.panel_Name = new Panel();
            this.panel_PdConfirm = new Panel();
            this.label_PlaceholderConfirmPd = new Label();
            this.panel_Pd = new Panel();
            this.label_PlaceholderEnterPd = new Label();
            this.panel_Account = new Panel();
            this.label_ProfileImgButton = new Label();
            ((ISupportInitialize)(this.pictureBox_ProfileImage)).BeginInit();
            ((ISupportInitialize)(this.pictureBox_BackButton)).BeginInit();
            this.panel_LabelName.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel_Note.SuspendLayout();
            this.panel_Name.SuspendLayout();
            this.panel_PdConfirm.SuspendLayout();
            this.panel_Pd.SuspendLayout();
            this.panel_Account.SuspendLayout();
            this.SuspendLayout();
            // 
            // label_Title
            // 
            this.label_Title.AutoSize = true;
            this.label_Title.BackColor = Color.Transparent;
            this.label_Title.Font = new Font("微軟正黑體", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(136)));
            this.label_Title.ForeColor = SystemColors.Window;
            this.label_Title.Location = new Point(47, 16);
            this.label_Title.Margin = new Padding(10, 0, 10, 0);
            this.label_Title.Name = "label_Title";
            this.label_Title.Size = new Size(107, 21);
            this.label_Title.TabIndex = 1;
            this.label_Title.Text = "Add account";
            this.label_Title.Click += new EventHandler(this.titleLabel_Click);
            // 
            // label_Account
            // 
            this.label_Account.BackColor = Color.Transparent;
            this.label_Account.Font = new Font("微軟正黑體", 11.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label_Account.ForeColor = SystemColors.Window;
            this.label_Account.Location = new Point(-2, 2);
            this.label_Account.Name = "label_Account";
            this.label_Account.Size = new Size(80, 20);
            this.label_Account.TabIndex = 2;
            this.label_Account.Text = "Account :";
            this.label_Account.TextAlign = ContentAlignment.MiddleRight;
            this.label_Account.Click += new EventHandler(this.label_Account_Click);
            // 
            // label_Pd
            // 
            this.label_Pd.BackColor = Color.Transparent;
            this.label_Pd.Font = new Font("微軟正黑體", 11.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(136)));
            this.label_Pd.ForeColor = SystemColors.Window;
            this.label_Pd.Location = new Point(-2, 36);
            this.label_Pd.Name = "label_Pd";
            this.label_Pd.Size = new Size(80, 20);
            this.label_Pd.TabIndex = 3;
            this.label_Pd.Text = "Password :";
            this.label_Pd.TextAlign = ContentAlignment.MiddleRight;
            // 
            // textBox_Account
            // 
            this.textBox_Account.BackColor = SystemColors.WindowText;
            this.textBox_Account.BorderStyle = BorderStyle.None;
            this.textBox_Account.Font = new Font("微軟正黑體", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
            this.textBox_Account.ForeColor = SystemColors.Window;
            this.textBox_Account.Location = new Point(10, 4);
            this.textBox_Account.Name = "textBox_Account";
            this.textBox_Account.Size = new Size(240, 18);
            this.textBox_Account.TabIndex = 5;
            this.textBox_Account.TextChanged += new EventHandler(this.textBox_Account_TextChanged);
            // 
            // label_Name
            // 
            this.label_Name.BackColor = Color.Transparent;
            this.label_Name.Font = new Font("微軟正黑體", 11.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(136)));
            this.label_Name.ForeColor = SystemColors.Window;
            this.label_Name.Location = new Point(-2, 106);
            this.label_Name.Name = "label_Name";
            this.label_Name.Size = new Size(80, 36);
            this.label_Name.TabIndex = 6;
            this.label_Name.Text = "Name :";
            this.label_Name.TextAlign = ContentAlignment.TopRight;
            // 
            // label_Note
            // 
            this.label_Note.BackColor = Color.Transparent;
            this.label_Note.Font = new Font("微軟正黑體", 11.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(136)));
            this.label_Note.ForeColor = SystemColors.Window;
            this.label_Note.Location = new Point(-2, 142);
            this.label_Note.Name = "label_Note";
            this.label_Note.Size = new Size(80, 20);
            this.label_Note.TabIndex = 7;
            this.label_Note.Text = "Note :";
            this.label_Note.TextAlign = ContentAlignment.MiddleRight;
            this.label_Note.Click += new EventHandler(this.label_Note_Click);
            // 
            // textBox_Pd
            // 
            this.textBox_Pd.BackColor = SystemColors.WindowText;
            this.textBox_Pd.BorderStyle = BorderStyle.None;
            this.textBox_Pd.Font = new Font("微軟正黑體", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
            this.textBox_Pd.ForeColor = SystemColors.Window;
            this.textBox_Pd.Location = new Point(10, 3);
            this.textBox_Pd.Name = "textBox_Pd";
            this.textBox_Pd.PasswordChar = '*';
            this.textBox_Pd.Size = new Size(240, 18);
            this.textBox_Pd.TabIndex = 8;
            this.textBox_Pd.Enter += new EventHandler(this.textBox_Pd_Enter);
            this.textBox_Pd.Leave += new EventHandler(this.textBox_Pd_Leave);
            // 
            // textBox_PdConfirm
            // 
            this.textBox_PdConfirm.BackColor = SystemColors.WindowText;
            this.textBox_PdConfirm.BorderStyle = BorderStyle.None;
            this.textBox_PdConfirm.Font = new Font("微軟正黑體", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
            this.textBox_PdConfirm.ForeColor = SystemColors.Window;
            this.textBox_PdConfirm.Location = new Point(10, 3);
            this.textBox_PdConfirm.Name = "textBox_PdConfirm";
            this.textBox_PdConfirm.PasswordChar = '*';
            this.textBox_PdConfirm.Size = new Size(240, 18);
            this.textBox_PdConfirm.TabIndex = 9;
            this.textBox_PdConfirm.Enter += new EventHandler(this.textBox_PdConfirm_Enter);
            this.textBox_PdConfirm.Leave += new EventHandler(this.textBox_PdConfirm_Leave);
            // 
            // textBox_Name
            // 
            this.textBox_Name.BackColor = SystemColors.WindowText;
            this.textBox_Name.BorderStyle = BorderStyle.None;
            this.textBox_Name.Font = new Font("微軟正黑體", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
            this.textBox_Name.ForeColor = SystemColors.Window;
            this.textBox_Name.Location = new Point(10, 4);
            this.textBox_Name.Name = "textBox_Name";
            this.textBox_Name.Size = new Size(240, 18);
            this.textBox_Name.TabIndex = 10;
            // 
            // textBox_Note
            // 
            this.textBox_Note.BackColor = SystemColors.WindowText;
            this.textBox_Note.BorderStyle = BorderStyle.None;
            this.textBox_Note.Font = new Font("微軟正黑體", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
            this.textBox_Note.ForeColor = SystemColors.Window;
            this.textBox_Note.Location = new Point(10, 3);
            this.textBox_Note.Name = "textBox_Note";
            this.textBox_Note.Size = new Size(240, 18);
            this.textBox_Note.TabIndex = 11;
            // 
            // pictureBox_ProfileImage
            // 
            this.pictureBox_ProfileImage.BackgroundImage = Properties.Resources.pic_defauit_l;
            this.pictureBox_ProfileImage.Image = Properties.Resources.sticker_mask_l;
            this.pictureBox_ProfileImage.Location = new Point(31, 63);
            this.pictureBox_ProfileImage.Name = "pictureBox_ProfileImage";
            this.pictureBox_ProfileImage.Size = new Size(120, 120);
            this.pictureBox_ProfileImage.SizeMode = PictureBoxSizeMode.Zoom;
            this.pictureBox_ProfileImage.TabIndex = 13;
            this.pictureBox_ProfileImage.TabStop = false;
            // 
            // pictureBox_BackButton
            // 
            this.pictureBox_BackButton.Cursor = Cursors.Hand;
            this.pictureBox_BackButton.Image = Properties.Resources.btn_back_nor;
            this.pictureBox_BackButton.Location = new Point(20, 20);
            this.pictureBox_BackButton.Name = "pictureBox_BackButton";
            this.pictureBox_BackButton.Size = new Size(14, 12);
            this.pictureBox_BackButton.TabIndex = 32;
            this.pictureBox_BackButton.TabStop = false;
            this.pictureBox_BackButton.Click += new EventHandler(this.pictureBox_BackButton_Click);
            this.pictureBox_BackButton.MouseDown += new MouseEventHandler(this.pictureBox_BackButton_MouseDown);
            this.pictureBox_BackButton.MouseEnter += new EventHandler(this.pictureBox_BackButton_MouseEnter);
            this.pictureBox_BackButton.MouseLeave += new EventHandler(this.pictureBox_BackButton_MouseLeave);
            this.pictureBox_BackButton.MouseUp += new MouseEventHandler(this.pictureBox_BackButton_MouseUp);
            // 
            // panel_LabelName
            // 
            this.panel_LabelName.Controls.Add(this.label_Name);
            this.panel_LabelName.Controls.Add(this.label_Account);
            this.panel_LabelName.Controls.Add(this.label_Pd);
            this.panel_LabelName.Controls.Add(this.label_Note);
            this.panel_LabelName.Location = new Point(171, 63);
            this.panel_LabelName.Name = "panel_LabelName";
            this.panel_LabelName.Size = new Size(80, 352);
            this.panel_LabelName.TabIndex = 33;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label_CreateAccountButton);
            this.panel1.Controls.Add(this.panel_Note);
            this.panel1.Controls.Add(this.panel_Name);
            this.panel1.Controls.Add(this.panel_PdConfirm);
            this.panel1.Controls.Add(this.panel_Pd);
            this.panel1.Controls.Add(this.panel_Account);
            this.panel1.Location = new Point(259, 63);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(253, 352);
            this.panel1.TabIndex = 34;
            this.panel1.Paint += new PaintEventHandler(this.panel1_Paint);
            // 
            // label_CreateAccountButton
            // 
            this.label_CreateAccountButton.Cursor = Cursors.Hand;
            this.label_CreateAccountButton.Font = new Font("微軟正黑體", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
            this.label_CreateAccountButton.ForeColor = SystemColors.WindowText;
            this.label_CreateAccountButton.Image = Properties.Resources.btn_b4_normal;
            this.label_CreateAccountButton.Location = new Point(126, 300);
            this.label_CreateAccountButton.Name = "label_CreateAccountButton";
            this.label_CreateAccountButton.Size = new Size(120, 30);
            this.label_CreateAccountButton.TabIndex = 35;
            this.label_CreateAccountButton.Text = "Create";
            this.label_CreateAccountButton.TextAlign = ContentAlignment.MiddleCenter;
            this.label_CreateAccountButton.Click += new EventHandler(this.label_CreateAccountButton_Click);
            // 
            // panel_Note
            // 
            this.panel_Note.Controls.Add(this.textBox_Note);
            this.panel_Note.Location = new Point(0, 139);
            this.panel_Note.Name = "panel_Note";
            this.panel_Note.Size = new Size(250, 25);
            this.panel_Note.TabIndex = 39;
            // 
            // panel_Name
            // 
            this.panel_Name.Controls.Add(this.textBox_Name);
            this.panel_Name.Location = new Point(0, 103);
            this.panel_Name.Name = "panel_Name";
            this.panel_Name.Size = new Size(250, 25);
            this.panel_Name.TabIndex = 38;
            // 
            // panel_PdConfirm
            // 
            this.panel_PdConfirm.Controls.Add(this.label_PlaceholderConfirmPd);
            this.panel_PdConfirm.Controls.Add(this.textBox_PdConfirm);
            this.panel_PdConfirm.Location = new Point(0, 67);
            this.panel_PdConfirm.Name = "panel_PdConfirm";
            this.panel_PdConfirm.Size = new Size(250, 25);
            this.panel_PdConfirm.TabIndex = 37;
            // 
            // label_PlaceholderConfirmPd
            // 
            this.label_PlaceholderConfirmPd.AutoSize = true;
            this.label_PlaceholderConfirmPd.Cursor = Cursors.IBeam;
            this.label_PlaceholderConfirmPd.Font = new Font("微軟正黑體", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(136)));
            this.label_PlaceholderConfirmPd.ForeColor = SystemColors.ScrollBar;
            this.label_PlaceholderConfirmPd.Location = new Point(8, 4);
            this.label_PlaceholderConfirmPd.Name = "label_PlaceholderConfirmPd";
            this.label_PlaceholderConfirmPd.Size = new Size(181, 17);
            this.label_PlaceholderConfirmPd.TabIndex = 47;
            this.label_PlaceholderConfirmPd.Text = "Please enter password again";
            this.label_PlaceholderConfirmPd.Click += new EventHandler(this.label_PlaceholderConfirmPd_Click);
            // 
            // panel_Pd
            // 
            this.panel_Pd.Controls.Add(this.label_PlaceholderEnterPd);
            this.panel_Pd.Controls.Add(this.textBox_Pd);
            this.panel_Pd.Location = new Point(0, 35);
            this.panel_Pd.Name = "panel_Pd";
            this.panel_Pd.Size = new Size(250, 25);
            this.panel_Pd.TabIndex = 36;
            // 
            // label_PlaceholderEnterPd
            // 
            this.label_PlaceholderEnterPd.AutoSize = true;
            this.label_PlaceholderEnterPd.Cursor = Cursors.IBeam;
            this.label_PlaceholderEnterPd.Font = new Font("微軟正黑體", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(136)));
            this.label_PlaceholderEnterPd.ForeColor = SystemColors.ScrollBar;
            this.label_PlaceholderEnterPd.Location = new Point(8, 4);
            this.label_PlaceholderEnterPd.Name = "label_PlaceholderEnterPd";
            this.label_PlaceholderEnterPd.Size = new Size(144, 17);
            this.label_PlaceholderEnterPd.TabIndex = 46;
            this.label_PlaceholderEnterPd.Text = "Please enter password";
            this.label_PlaceholderEnterPd.Click += new EventHandler(this.label_PlaceholderEnterPd_Click);
            // 
            // panel_Account
            // 
            this.panel_Account.Controls.Add(this.textBox_Account);
            this.panel_Account.Location = new Point(0, -1);
            this.panel_Account.Name = "panel_Account";
            this.panel_Account.Size = new Size(250, 25);
            this.panel_Account.TabIndex = 35;
            // 
            // label_ProfileImgButton
            // 
            this.label_ProfileImgButton.Cursor = Cursors.Hand;
            this.label_ProfileImgButton.Font = new Font("微軟正黑體", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
            this.label_ProfileImgButton.ForeColor = SystemColors.WindowText;
            this.label_ProfileImgButton.Image = Properties.Resources.btn_b3_normal;
            this.label_ProfileImgButton.Location = new Point(31, 192);
            this.label_ProfileImgButton.Name = "label_ProfileImgButton";
            this.label_ProfileImgButton.Size = new Size(120, 30);
            this.label_ProfileImgButton.TabIndex = 40;
            this.label_ProfileImgButton.Text = "Profileimg";
            this.label_ProfileImgButton.TextAlign = ContentAlignment.MiddleCenter;
            this.label_ProfileImgButton.Click += new EventHandler(this.label_ProfileImgButton_Click);
            // 
            // AddAccountUserControl
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.Transparent;
            this.BackgroundImage = Properties.Resources.panel_bg;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.Controls.Add(this.label_ProfileImgButton);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel_LabelName);
            this.Controls.Add(this.pictureBox_BackButton);
            this.Controls.Add(this.pictureBox_ProfileImage);
            this.Controls.Add(this.label_Title);
            this.DoubleBuffered = true;
            this.Name = "AddAccountUserControl";
            this.Size = new Size(560, 420);
            this.Load += new EventHandler(this.AddAccountUserControl_Load);
            ((ISupportInitialize)(this.pictureBox_ProfileImage)).EndInit();
            ((ISupportInitialize)(this.pictureBox_BackButton)).EndInit();
            this.panel_LabelName.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel_Note.ResumeLayout(false);
            this.panel_Note.PerformLayout();
            this.panel_Name.ResumeLayout(false);
            this.panel_Name.PerformLayout();
            this.panel_PdConfirm.ResumeLayout(false);
            this.panel_PdConfirm.PerformLayout();
            this.panel_Pd.ResumeLayout(false);
            this.panel_Pd.PerformLayout();
            this.panel_Account.ResumeLayout(false);
            this.panel_Account.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
