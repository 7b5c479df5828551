namespace welvitec.PublicFolderMigrationWizard
{
	partial class WizardForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardForm));
			this.lblIntroduction = new System.Windows.Forms.Label();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnNext = new System.Windows.Forms.Button();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.btnBack = new System.Windows.Forms.Button();
			this.lblCopyright = new System.Windows.Forms.Label();
			this.tabStep5 = new System.Windows.Forms.TabPage();
			this.btnShowConnectionStringStep5 = new System.Windows.Forms.Button();
			this.progressBarMigration = new System.Windows.Forms.ProgressBar();
			this.btnStartMigration = new System.Windows.Forms.Button();
			this.lblResult = new System.Windows.Forms.Label();
			this.tabStep4 = new System.Windows.Forms.TabPage();
			this.treeFolders = new System.Windows.Forms.TreeView();
			this.lblIntroductionStep4 = new System.Windows.Forms.Label();
			this.tabStep3 = new System.Windows.Forms.TabPage();
			this.txtFenreliaServerName = new System.Windows.Forms.TextBox();
			this.txtFenreliaUserName = new System.Windows.Forms.TextBox();
			this.txtFenreliaHostName = new System.Windows.Forms.TextBox();
			this.lblFenreliaServerName = new System.Windows.Forms.Label();
			this.lblFenreliaUserName = new System.Windows.Forms.Label();
			this.txtFenreliaPort3 = new System.Windows.Forms.MaskedTextBox();
			this.txtFenreliaPort2 = new System.Windows.Forms.MaskedTextBox();
			this.txtFenreliaPort1 = new System.Windows.Forms.MaskedTextBox();
			this.txtFenreliaBinPort = new System.Windows.Forms.MaskedTextBox();
			this.lblFenreliaPort3 = new System.Windows.Forms.Label();
			this.lblFenreliaPort2 = new System.Windows.Forms.Label();
			this.lblFenreliaHostName = new System.Windows.Forms.Label();
			this.lblFenreliaPort1 = new System.Windows.Forms.Label();
			this.lblFenreliaBinPort = new System.Windows.Forms.Label();
			this.groupLoginWith = new System.Windows.Forms.GroupBox();
			this.cbProfiles = new System.Windows.Forms.ComboBox();
			this.radioAliasAndName = new System.Windows.Forms.RadioButton();
			this.radioProfile = new System.Windows.Forms.RadioButton();
			this.lblUserName = new System.Windows.Forms.Label();
			this.lblServerName = new System.Windows.Forms.Label();
			this.txtUserName = new System.Windows.Forms.TextBox();
			this.txtServerName = new System.Windows.Forms.TextBox();
			this.radioFENRELIA = new System.Windows.Forms.RadioButton();
			this.radioRDO = new System.Windows.Forms.RadioButton();
			this.lblAccessVia = new System.Windows.Forms.Label();
			this.lblIntroductionStep3 = new System.Windows.Forms.Label();
			this.tabStep2 = new System.Windows.Forms.TabPage();
			this.txtTcpPort = new System.Windows.Forms.MaskedTextBox();
			this.lblPortNumber = new System.Windows.Forms.Label();
			this.cbConnectWithTcp = new System.Windows.Forms.CheckBox();
			this.btnShowConnectionString = new System.Windows.Forms.Button();
			this.groupDatabase = new System.Windows.Forms.GroupBox();
			this.radioExisting = new System.Windows.Forms.RadioButton();
			this.radioNew = new System.Windows.Forms.RadioButton();
			this.txtDbName = new System.Windows.Forms.TextBox();
			this.cbAvailableDatabases = new System.Windows.Forms.ComboBox();
			this.lblDbName = new System.Windows.Forms.Label();
			this.lblIntroductionStep1 = new System.Windows.Forms.Label();
			this.btnRefreshServers = new System.Windows.Forms.Button();
			this.cbAvailableServers = new System.Windows.Forms.ComboBox();
			this.lblServers = new System.Windows.Forms.Label();
			this.groupSqlAuthenticationMode = new System.Windows.Forms.GroupBox();
			this.txtSqlServerPassword = new System.Windows.Forms.TextBox();
			this.lblSqlServerPassword = new System.Windows.Forms.Label();
			this.txtSqlServerLogin = new System.Windows.Forms.TextBox();
			this.lblSqlServerLogin = new System.Windows.Forms.Label();
			this.radioSqlServerAuth = new System.Windows.Forms.RadioButton();
			this.radioWindowsAuth = new System.Windows.Forms.RadioButton();
			this.tabStep1 = new System.Windows.Forms.TabPage();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.radioB_Update = new System.Windows.Forms.RadioButton();
			this.radioB_Migration = new System.Windows.Forms.RadioButton();
			this.radioB_Create = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabInit = new System.Windows.Forms.TabPage();
			this.label2 = new System.Windows.Forms.Label();
			this.tabStep6 = new System.Windows.Forms.TabPage();
			this.textBoxCreateUpdate = new System.Windows.Forms.TextBox();
			this.progressBarCreateUpdate = new System.Windows.Forms.ProgressBar();
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.tabStep5.SuspendLayout();
			this.tabStep4.SuspendLayout();
			this.tabStep3.SuspendLayout();
			this.groupLoginWith.SuspendLayout();
			this.tabStep2.SuspendLayout();
			this.groupDatabase.SuspendLayout();
			this.groupSqlAuthenticationMode.SuspendLayout();
			this.tabStep1.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.tabControl.SuspendLayout();
			this.tabInit.SuspendLayout();
			this.tabStep6.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblIntroduction
			// 
			this.lblIntroduction.AutoSize = true;
			this.lblIntroduction.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblIntroduction.Location = new System.Drawing.Point(12, 9);
			this.lblIntroduction.Name = "lblIntroduction";
			this.lblIntroduction.Size = new System.Drawing.Size(314, 20);
			this.lblIntroduction.TabIndex = 0;
			this.lblIntroduction.Text = "Welcome to Public Folder Migration Wizard!";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(669, 458);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 10;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnNext
			// 
			this.btnNext.Location = new System.Drawing.Point(588, 458);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new System.Drawing.Size(75, 23);
			this.btnNext.TabIndex = 11;
			this.btnNext.Text = "Next >>";
			this.btnNext.UseVisualStyleBackColor = true;
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList.Images.SetKeyName(0, "folder_calendar_icon.png");
			this.imageList.Images.SetKeyName(1, "folder_conflicts_icon.png");
			this.imageList.Images.SetKeyName(2, "folder_contact_icon16b.png");
			this.imageList.Images.SetKeyName(3, "folder_failures_icon.png");
			this.imageList.Images.SetKeyName(4, "folder_icon.png");
			this.imageList.Images.SetKeyName(5, "folder_inbox_icon.png");
			this.imageList.Images.SetKeyName(6, "folder_journal_icon.png");
			this.imageList.Images.SetKeyName(7, "folder_junk_icon.png");
			this.imageList.Images.SetKeyName(8, "folder_notes_icon.png");
			this.imageList.Images.SetKeyName(9, "folder_outbox_icon.png");
			this.imageList.Images.SetKeyName(10, "folder_recycle_icon.png");
			this.imageList.Images.SetKeyName(11, "folder_rss_icon.png");
			this.imageList.Images.SetKeyName(12, "folder_sent_icon.png");
			this.imageList.Images.SetKeyName(13, "folder_tasks_icon.png");
			// 
			// btnBack
			// 
			this.btnBack.Enabled = false;
			this.btnBack.Location = new System.Drawing.Point(507, 458);
			this.btnBack.Name = "btnBack";
			this.btnBack.Size = new System.Drawing.Size(75, 23);
			this.btnBack.TabIndex = 17;
			this.btnBack.Text = "<< Back";
			this.btnBack.UseVisualStyleBackColor = true;
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			// 
			// lblCopyright
			// 
			this.lblCopyright.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.lblCopyright.AutoSize = true;
			this.lblCopyright.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblCopyright.Location = new System.Drawing.Point(351, 484);
			this.lblCopyright.Name = "lblCopyright";
			this.lblCopyright.Size = new System.Drawing.Size(0, 12);
			this.lblCopyright.TabIndex = 18;
			// 
			// tabStep5
			// 
			this.tabStep5.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
			this.tabStep5.Controls.Add(this.richTextBox1);
			this.tabStep5.Controls.Add(this.btnShowConnectionStringStep5);
			this.tabStep5.Controls.Add(this.progressBarMigration);
			this.tabStep5.Controls.Add(this.btnStartMigration);
			this.tabStep5.Controls.Add(this.lblResult);
			this.tabStep5.Location = new System.Drawing.Point(4, 22);
			this.tabStep5.Name = "tabStep5";
			this.tabStep5.Padding = new System.Windows.Forms.Padding(3);
			this.tabStep5.Size = new System.Drawing.Size(721, 394);
			this.tabStep5.TabIndex = 4;
			this.tabStep5.Text = "Step 5";
			// 
			// btnShowConnectionStringStep5
			// 
			this.btnShowConnectionStringStep5.Location = new System.Drawing.Point(22, 366);
			this.btnShowConnectionStringStep5.Name = "btnShowConnectionStringStep5";
			this.btnShowConnectionStringStep5.Size = new System.Drawing.Size(158, 23);
			this.btnShowConnectionStringStep5.TabIndex = 32;
			this.btnShowConnectionStringStep5.Text = "Show Db Connection String";
			this.btnShowConnectionStringStep5.UseVisualStyleBackColor = true;
			this.btnShowConnectionStringStep5.Click += new System.EventHandler(this.btnShowConnectionStringStep5_Click);
			// 
			// progressBarMigration
			// 
			this.progressBarMigration.Location = new System.Drawing.Point(113, 235);
			this.progressBarMigration.MarqueeAnimationSpeed = 0;
			this.progressBarMigration.Name = "progressBarMigration";
			this.progressBarMigration.Size = new System.Drawing.Size(496, 23);
			this.progressBarMigration.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			this.progressBarMigration.TabIndex = 26;
			this.progressBarMigration.Visible = false;
			// 
			// btnStartMigration
			// 
			this.btnStartMigration.Location = new System.Drawing.Point(22, 230);
			this.btnStartMigration.Name = "btnStartMigration";
			this.btnStartMigration.Size = new System.Drawing.Size(85, 32);
			this.btnStartMigration.TabIndex = 25;
			this.btnStartMigration.Text = "Start migration";
			this.btnStartMigration.UseVisualStyleBackColor = true;
			this.btnStartMigration.Click += new System.EventHandler(this.btnStartMigration_Click);
			// 
			// lblResult
			// 
			this.lblResult.Font = new System.Drawing.Font("Microsoft Sans Serif", 20.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblResult.Location = new System.Drawing.Point(22, 225);
			this.lblResult.Name = "lblResult";
			this.lblResult.Size = new System.Drawing.Size(659, 65);
			this.lblResult.TabIndex = 27;
			this.lblResult.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lblResult.Visible = false;
			// 
			// tabStep4
			// 
			this.tabStep4.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
			this.tabStep4.Controls.Add(this.treeFolders);
			this.tabStep4.Controls.Add(this.lblIntroductionStep4);
			this.tabStep4.Location = new System.Drawing.Point(4, 22);
			this.tabStep4.Name = "tabStep4";
			this.tabStep4.Padding = new System.Windows.Forms.Padding(3);
			this.tabStep4.Size = new System.Drawing.Size(721, 394);
			this.tabStep4.TabIndex = 3;
			this.tabStep4.Text = "Step 4";
			// 
			// treeFolders
			// 
			this.treeFolders.ImageIndex = 0;
			this.treeFolders.ImageList = this.imageList;
			this.treeFolders.Location = new System.Drawing.Point(22, 42);
			this.treeFolders.Name = "treeFolders";
			this.treeFolders.SelectedImageIndex = 0;
			this.treeFolders.Size = new System.Drawing.Size(302, 333);
			this.treeFolders.TabIndex = 24;
			this.treeFolders.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeFolders_BeforeExpand);
			// 
			// lblIntroductionStep4
			// 
			this.lblIntroductionStep4.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblIntroductionStep4.Location = new System.Drawing.Point(18, 12);
			this.lblIntroductionStep4.Name = "lblIntroductionStep4";
			this.lblIntroductionStep4.Size = new System.Drawing.Size(591, 33);
			this.lblIntroductionStep4.TabIndex = 23;
			this.lblIntroductionStep4.Text = "Step 4. Please choose public folder to import contacts from.";
			// 
			// tabStep3
			// 
			this.tabStep3.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
			this.tabStep3.Controls.Add(this.txtFenreliaServerName);
			this.tabStep3.Controls.Add(this.txtFenreliaUserName);
			this.tabStep3.Controls.Add(this.txtFenreliaHostName);
			this.tabStep3.Controls.Add(this.lblFenreliaServerName);
			this.tabStep3.Controls.Add(this.lblFenreliaUserName);
			this.tabStep3.Controls.Add(this.txtFenreliaPort3);
			this.tabStep3.Controls.Add(this.txtFenreliaPort2);
			this.tabStep3.Controls.Add(this.txtFenreliaPort1);
			this.tabStep3.Controls.Add(this.txtFenreliaBinPort);
			this.tabStep3.Controls.Add(this.lblFenreliaPort3);
			this.tabStep3.Controls.Add(this.lblFenreliaPort2);
			this.tabStep3.Controls.Add(this.lblFenreliaHostName);
			this.tabStep3.Controls.Add(this.lblFenreliaPort1);
			this.tabStep3.Controls.Add(this.lblFenreliaBinPort);
			this.tabStep3.Controls.Add(this.groupLoginWith);
			this.tabStep3.Controls.Add(this.radioFENRELIA);
			this.tabStep3.Controls.Add(this.radioRDO);
			this.tabStep3.Controls.Add(this.lblAccessVia);
			this.tabStep3.Controls.Add(this.lblIntroductionStep3);
			this.tabStep3.Location = new System.Drawing.Point(4, 22);
			this.tabStep3.Name = "tabStep3";
			this.tabStep3.Padding = new System.Windows.Forms.Padding(3);
			this.tabStep3.Size = new System.Drawing.Size(721, 394);
			this.tabStep3.TabIndex = 2;
			this.tabStep3.Text = "Step 3";
			// 
			// txtFenreliaServerName
			// 
			this.txtFenreliaServerName.Enabled = false;
			this.txtFenreliaServerName.Location = new System.Drawing.Point(509, 320);
			this.txtFenreliaServerName.Name = "txtFenreliaServerName";
			this.txtFenreliaServerName.Size = new System.Drawing.Size(140, 20);
			this.txtFenreliaServerName.TabIndex = 52;
			// 
			// txtFenreliaUserName
			// 
			this.txtFenreliaUserName.Enabled = false;
			this.txtFenreliaUserName.Location = new System.Drawing.Point(260, 320);
			this.txtFenreliaUserName.Name = "txtFenreliaUserName";
			this.txtFenreliaUserName.Size = new System.Drawing.Size(140, 20);
			this.txtFenreliaUserName.TabIndex = 50;
			// 
			// txtFenreliaHostName
			// 
			this.txtFenreliaHostName.Enabled = false;
			this.txtFenreliaHostName.Location = new System.Drawing.Point(260, 293);
			this.txtFenreliaHostName.Name = "txtFenreliaHostName";
			this.txtFenreliaHostName.Size = new System.Drawing.Size(140, 20);
			this.txtFenreliaHostName.TabIndex = 40;
			// 
			// lblFenreliaServerName
			// 
			this.lblFenreliaServerName.AutoSize = true;
			this.lblFenreliaServerName.Location = new System.Drawing.Point(411, 323);
			this.lblFenreliaServerName.Name = "lblFenreliaServerName";
			this.lblFenreliaServerName.Size = new System.Drawing.Size(92, 13);
			this.lblFenreliaServerName.TabIndex = 51;
			this.lblFenreliaServerName.Text = "FENRELIA server name:";
			// 
			// lblFenreliaUserName
			// 
			this.lblFenreliaUserName.AutoSize = true;
			this.lblFenreliaUserName.Location = new System.Drawing.Point(169, 323);
			this.lblFenreliaUserName.Name = "lblFenreliaUserName";
			this.lblFenreliaUserName.Size = new System.Drawing.Size(85, 13);
			this.lblFenreliaUserName.TabIndex = 49;
			this.lblFenreliaUserName.Text = "FENRELIA User name:";
			// 
			// txtFenreliaPort3
			// 
			this.txtFenreliaPort3.Enabled = false;
			this.txtFenreliaPort3.Location = new System.Drawing.Point(581, 264);
			this.txtFenreliaPort3.Mask = "00000";
			this.txtFenreliaPort3.Name = "txtFenreliaPort3";
			this.txtFenreliaPort3.Size = new System.Drawing.Size(86, 20);
			this.txtFenreliaPort3.TabIndex = 48;
			this.txtFenreliaPort3.ValidatingType = typeof(int);
			// 
			// txtFenreliaPort2
			// 
			this.txtFenreliaPort2.Enabled = false;
			this.txtFenreliaPort2.Location = new System.Drawing.Point(421, 264);
			this.txtFenreliaPort2.Mask = "00000";
			this.txtFenreliaPort2.Name = "txtFenreliaPort2";
			this.txtFenreliaPort2.Size = new System.Drawing.Size(86, 20);
			this.txtFenreliaPort2.TabIndex = 47;
			this.txtFenreliaPort2.ValidatingType = typeof(int);
			// 
			// txtFenreliaPort1
			// 
			this.txtFenreliaPort1.Enabled = false;
			this.txtFenreliaPort1.Location = new System.Drawing.Point(260, 264);
			this.txtFenreliaPort1.Mask = "00000";
			this.txtFenreliaPort1.Name = "txtFenreliaPort1";
			this.txtFenreliaPort1.Size = new System.Drawing.Size(86, 20);
			this.txtFenreliaPort1.TabIndex = 46;
			this.txtFenreliaPort1.ValidatingType = typeof(int);
			// 
			// txtFenreliaBinPort
			// 
			this.txtFenreliaBinPort.Enabled = false;
			this.txtFenreliaBinPort.Location = new System.Drawing.Point(260, 238);
			this.txtFenreliaBinPort.Mask = "00000";
			this.txtFenreliaBinPort.Name = "txtFenreliaBinPort";
			this.txtFenreliaBinPort.Size = new System.Drawing.Size(86, 20);
			this.txtFenreliaBinPort.TabIndex = 45;
			this.txtFenreliaBinPort.ValidatingType = typeof(int);
			// 
			// lblFenreliaPort3
			// 
			this.lblFenreliaPort3.AutoSize = true;
			this.lblFenreliaPort3.Location = new System.Drawing.Point(513, 267);
			this.lblFenreliaPort3.Name = "lblFenreliaPort3";
			this.lblFenreliaPort3.Size = new System.Drawing.Size(62, 13);
			this.lblFenreliaPort3.TabIndex = 43;
			this.lblFenreliaPort3.Text = "FENRELIA Port 3:";
			// 
			// lblFenreliaPort2
			// 
			this.lblFenreliaPort2.AutoSize = true;
			this.lblFenreliaPort2.Location = new System.Drawing.Point(353, 267);
			this.lblFenreliaPort2.Name = "lblFenreliaPort2";
			this.lblFenreliaPort2.Size = new System.Drawing.Size(62, 13);
			this.lblFenreliaPort2.TabIndex = 41;
			this.lblFenreliaPort2.Text = "FENRELIA Port 2:";
			// 
			// lblFenreliaHostName
			// 
			this.lblFenreliaHostName.AutoSize = true;
			this.lblFenreliaHostName.Location = new System.Drawing.Point(169, 296);
			this.lblFenreliaHostName.Name = "lblFenreliaHostName";
			this.lblFenreliaHostName.Size = new System.Drawing.Size(85, 13);
			this.lblFenreliaHostName.TabIndex = 39;
			this.lblFenreliaHostName.Text = "FENRELIA Host name:";
			// 
			// lblFenreliaPort1
			// 
			this.lblFenreliaPort1.AutoSize = true;
			this.lblFenreliaPort1.Location = new System.Drawing.Point(170, 267);
			this.lblFenreliaPort1.Name = "lblFenreliaPort1";
			this.lblFenreliaPort1.Size = new System.Drawing.Size(62, 13);
			this.lblFenreliaPort1.TabIndex = 37;
			this.lblFenreliaPort1.Text = "FENRELIA Port 1:";
			// 
			// lblFenreliaBinPort
			// 
			this.lblFenreliaBinPort.AutoSize = true;
			this.lblFenreliaBinPort.Location = new System.Drawing.Point(169, 241);
			this.lblFenreliaBinPort.Name = "lblFenreliaBinPort";
			this.lblFenreliaBinPort.Size = new System.Drawing.Size(71, 13);
			this.lblFenreliaBinPort.TabIndex = 35;
			this.lblFenreliaBinPort.Text = "FENRELIA Bin Port:";
			// 
			// groupLoginWith
			// 
			this.groupLoginWith.Controls.Add(this.cbProfiles);
			this.groupLoginWith.Controls.Add(this.radioAliasAndName);
			this.groupLoginWith.Controls.Add(this.radioProfile);
			this.groupLoginWith.Controls.Add(this.lblUserName);
			this.groupLoginWith.Controls.Add(this.lblServerName);
			this.groupLoginWith.Controls.Add(this.txtUserName);
			this.groupLoginWith.Controls.Add(this.txtServerName);
			this.groupLoginWith.Location = new System.Drawing.Point(158, 66);
			this.groupLoginWith.Name = "groupLoginWith";
			this.groupLoginWith.Size = new System.Drawing.Size(333, 149);
			this.groupLoginWith.TabIndex = 34;
			this.groupLoginWith.TabStop = false;
			this.groupLoginWith.Text = "Login to exchange server with:";
			// 
			// cbProfiles
			// 
			this.cbProfiles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbProfiles.Enabled = false;
			this.cbProfiles.FormattingEnabled = true;
			this.cbProfiles.Location = new System.Drawing.Point(36, 118);
			this.cbProfiles.Name = "cbProfiles";
			this.cbProfiles.Size = new System.Drawing.Size(264, 21);
			this.cbProfiles.TabIndex = 30;
			// 
			// radioAliasAndName
			// 
			this.radioAliasAndName.AutoSize = true;
			this.radioAliasAndName.Checked = true;
			this.radioAliasAndName.Location = new System.Drawing.Point(15, 19);
			this.radioAliasAndName.Name = "radioAliasAndName";
			this.radioAliasAndName.Size = new System.Drawing.Size(129, 17);
			this.radioAliasAndName.TabIndex = 28;
			this.radioAliasAndName.TabStop = true;
			this.radioAliasAndName.Text = "Alias and server name";
			this.radioAliasAndName.UseVisualStyleBackColor = true;
			// 
			// radioProfile
			// 
			this.radioProfile.AutoSize = true;
			this.radioProfile.Location = new System.Drawing.Point(15, 95);
			this.radioProfile.Name = "radioProfile";
			this.radioProfile.Size = new System.Drawing.Size(115, 17);
			this.radioProfile.TabIndex = 29;
			this.radioProfile.Text = "Existing user profile";
			this.radioProfile.UseVisualStyleBackColor = true;
			this.radioProfile.CheckedChanged += new System.EventHandler(this.radioProfile_CheckedChanged);
			// 
			// lblUserName
			// 
			this.lblUserName.AutoSize = true;
			this.lblUserName.Location = new System.Drawing.Point(33, 48);
			this.lblUserName.Name = "lblUserName";
			this.lblUserName.Size = new System.Drawing.Size(61, 13);
			this.lblUserName.TabIndex = 2;
			this.lblUserName.Text = "User name:";
			// 
			// lblServerName
			// 
			this.lblServerName.AutoSize = true;
			this.lblServerName.Location = new System.Drawing.Point(34, 73);
			this.lblServerName.Name = "lblServerName";
			this.lblServerName.Size = new System.Drawing.Size(70, 13);
			this.lblServerName.TabIndex = 3;
			this.lblServerName.Text = "Server name:";
			// 
			// txtUserName
			// 
			this.txtUserName.Location = new System.Drawing.Point(110, 45);
			this.txtUserName.Name = "txtUserName";
			this.txtUserName.Size = new System.Drawing.Size(190, 20);
			this.txtUserName.TabIndex = 4;
			// 
			// txtServerName
			// 
			this.txtServerName.Location = new System.Drawing.Point(110, 70);
			this.txtServerName.Name = "txtServerName";
			this.txtServerName.Size = new System.Drawing.Size(190, 20);
			this.txtServerName.TabIndex = 5;
			// 
			// radioFENRELIA
			// 
			this.radioFENRELIA.AutoSize = true;
			this.radioFENRELIA.Location = new System.Drawing.Point(141, 221);
			this.radioFENRELIA.Name = "radioFENRELIA";
			this.radioFENRELIA.Size = new System.Drawing.Size(128, 17);
			this.radioFENRELIA.TabIndex = 33;
			this.radioFENRELIA.Text = "Exchange Data Layer";
			this.radioFENRELIA.UseVisualStyleBackColor = true;
			this.radioFENRELIA.CheckedChanged += new System.EventHandler(this.radioFENRELIA_CheckedChanged);
			// 
			// radioRDO
			// 
			this.radioRDO.AutoSize = true;
			this.radioRDO.Checked = true;
			this.radioRDO.Location = new System.Drawing.Point(141, 43);
			this.radioRDO.Name = "radioRDO";
			this.radioRDO.Size = new System.Drawing.Size(82, 17);
			this.radioRDO.TabIndex = 32;
			this.radioRDO.TabStop = true;
			this.radioRDO.Text = "Redemption";
			this.radioRDO.UseVisualStyleBackColor = true;
			// 
			// lblAccessVia
			// 
			this.lblAccessVia.AutoSize = true;
			this.lblAccessVia.Location = new System.Drawing.Point(19, 45);
			this.lblAccessVia.Name = "lblAccessVia";
			this.lblAccessVia.Size = new System.Drawing.Size(125, 13);
			this.lblAccessVia.TabIndex = 31;
			this.lblAccessVia.Text = "Access public folder via: ";
			// 
			// lblIntroductionStep3
			// 
			this.lblIntroductionStep3.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblIntroductionStep3.Location = new System.Drawing.Point(18, 12);
			this.lblIntroductionStep3.Name = "lblIntroductionStep3";
			this.lblIntroductionStep3.Size = new System.Drawing.Size(591, 33);
			this.lblIntroductionStep3.TabIndex = 22;
			this.lblIntroductionStep3.Text = "Step 3. Please choose Exchange server parameters.";
			// 
			// tabStep2
			// 
			this.tabStep2.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
			this.tabStep2.Controls.Add(this.txtTcpPort);
			this.tabStep2.Controls.Add(this.lblPortNumber);
			this.tabStep2.Controls.Add(this.cbConnectWithTcp);
			this.tabStep2.Controls.Add(this.btnShowConnectionString);
			this.tabStep2.Controls.Add(this.groupDatabase);
			this.tabStep2.Controls.Add(this.lblIntroductionStep1);
			this.tabStep2.Controls.Add(this.btnRefreshServers);
			this.tabStep2.Controls.Add(this.cbAvailableServers);
			this.tabStep2.Controls.Add(this.lblServers);
			this.tabStep2.Controls.Add(this.groupSqlAuthenticationMode);
			this.tabStep2.Location = new System.Drawing.Point(4, 22);
			this.tabStep2.Name = "tabStep2";
			this.tabStep2.Padding = new System.Windows.Forms.Padding(3);
			this.tabStep2.Size = new System.Drawing.Size(721, 394);
			this.tabStep2.TabIndex = 0;
			this.tabStep2.Text = "Step 2";
			// 
			// txtTcpPort
			// 
			this.txtTcpPort.Enabled = false;
			this.txtTcpPort.Location = new System.Drawing.Point(218, 83);
			this.txtTcpPort.Mask = "00000";
			this.txtTcpPort.Name = "txtTcpPort";
			this.txtTcpPort.Size = new System.Drawing.Size(100, 20);
			this.txtTcpPort.TabIndex = 35;
			this.txtTcpPort.Text = "1433";
			this.txtTcpPort.ValidatingType = typeof(int);
			// 
			// lblPortNumber
			// 
			this.lblPortNumber.AutoSize = true;
			this.lblPortNumber.Location = new System.Drawing.Point(140, 87);
			this.lblPortNumber.Name = "lblPortNumber";
			this.lblPortNumber.Size = new System.Drawing.Size(72, 13);
			this.lblPortNumber.TabIndex = 33;
			this.lblPortNumber.Text = "Port Number: ";
			// 
			// cbConnectWithTcp
			// 
			this.cbConnectWithTcp.AutoSize = true;
			this.cbConnectWithTcp.Location = new System.Drawing.Point(23, 86);
			this.cbConnectWithTcp.Name = "cbConnectWithTcp";
			this.cbConnectWithTcp.Size = new System.Drawing.Size(112, 17);
			this.cbConnectWithTcp.TabIndex = 32;
			this.cbConnectWithTcp.Text = "Connect with TCP";
			this.cbConnectWithTcp.UseVisualStyleBackColor = true;
			this.cbConnectWithTcp.CheckedChanged += new System.EventHandler(this.cbConnectWithTcp_CheckedChanged);
			// 
			// btnShowConnectionString
			// 
			this.btnShowConnectionString.Location = new System.Drawing.Point(22, 366);
			this.btnShowConnectionString.Name = "btnShowConnectionString";
			this.btnShowConnectionString.Size = new System.Drawing.Size(158, 23);
			this.btnShowConnectionString.TabIndex = 31;
			this.btnShowConnectionString.Text = "Show Db Connection String";
			this.btnShowConnectionString.UseVisualStyleBackColor = true;
			this.btnShowConnectionString.Click += new System.EventHandler(this.btnShowConnectionString_Click);
			// 
			// groupDatabase
			// 
			this.groupDatabase.Controls.Add(this.radioExisting);
			this.groupDatabase.Controls.Add(this.radioNew);
			this.groupDatabase.Controls.Add(this.txtDbName);
			this.groupDatabase.Controls.Add(this.cbAvailableDatabases);
			this.groupDatabase.Controls.Add(this.lblDbName);
			this.groupDatabase.Location = new System.Drawing.Point(23, 235);
			this.groupDatabase.Name = "groupDatabase";
			this.groupDatabase.Size = new System.Drawing.Size(671, 125);
			this.groupDatabase.TabIndex = 30;
			this.groupDatabase.TabStop = false;
			this.groupDatabase.Text = "Choose database:";
			// 
			// radioExisting
			// 
			this.radioExisting.AutoSize = true;
			this.radioExisting.Checked = true;
			this.radioExisting.Location = new System.Drawing.Point(20, 19);
			this.radioExisting.Name = "radioExisting";
			this.radioExisting.Size = new System.Drawing.Size(135, 17);
			this.radioExisting.TabIndex = 19;
			this.radioExisting.TabStop = true;
			this.radioExisting.Text = "Use existing database: ";
			this.radioExisting.UseVisualStyleBackColor = true;
			// 
			// radioNew
			// 
			this.radioNew.AutoSize = true;
			this.radioNew.Location = new System.Drawing.Point(20, 55);
			this.radioNew.Name = "radioNew";
			this.radioNew.Size = new System.Drawing.Size(132, 17);
			this.radioNew.TabIndex = 20;
			this.radioNew.TabStop = true;
			this.radioNew.Text = "Create new database: ";
			this.radioNew.UseVisualStyleBackColor = true;
			this.radioNew.CheckedChanged += new System.EventHandler(this.radioNew_CheckedChanged);
			// 
			// txtDbName
			// 
			this.txtDbName.Enabled = false;
			this.txtDbName.Location = new System.Drawing.Point(86, 78);
			this.txtDbName.Name = "txtDbName";
			this.txtDbName.Size = new System.Drawing.Size(237, 20);
			this.txtDbName.TabIndex = 24;
			// 
			// cbAvailableDatabases
			// 
			this.cbAvailableDatabases.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbAvailableDatabases.FormattingEnabled = true;
			this.cbAvailableDatabases.Location = new System.Drawing.Point(178, 15);
			this.cbAvailableDatabases.Name = "cbAvailableDatabases";
			this.cbAvailableDatabases.Size = new System.Drawing.Size(233, 21);
			this.cbAvailableDatabases.TabIndex = 21;
			this.cbAvailableDatabases.DropDown += new System.EventHandler(this.cbAvailableDatabases_DropDown);
			// 
			// lblDbName
			// 
			this.lblDbName.AutoSize = true;
			this.lblDbName.Location = new System.Drawing.Point(39, 81);
			this.lblDbName.Name = "lblDbName";
			this.lblDbName.Size = new System.Drawing.Size(41, 13);
			this.lblDbName.TabIndex = 23;
			this.lblDbName.Text = "Name: ";
			// 
			// lblIntroductionStep1
			// 
			this.lblIntroductionStep1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblIntroductionStep1.Location = new System.Drawing.Point(18, 12);
			this.lblIntroductionStep1.Name = "lblIntroductionStep1";
			this.lblIntroductionStep1.Size = new System.Drawing.Size(656, 42);
			this.lblIntroductionStep1.TabIndex = 28;
			this.lblIntroductionStep1.Text = "Step 2. Please choose SQL Server and either choose existing database or create new one.";
			// 
			// btnRefreshServers
			// 
			this.btnRefreshServers.Location = new System.Drawing.Point(382, 54);
			this.btnRefreshServers.Name = "btnRefreshServers";
			this.btnRefreshServers.Size = new System.Drawing.Size(75, 23);
			this.btnRefreshServers.TabIndex = 18;
			this.btnRefreshServers.Text = "Refresh";
			this.btnRefreshServers.UseVisualStyleBackColor = true;
			this.btnRefreshServers.Click += new System.EventHandler(this.btnRefreshServers_Click);
			// 
			// cbAvailableServers
			// 
			this.cbAvailableServers.FormattingEnabled = true;
			this.cbAvailableServers.Location = new System.Drawing.Point(143, 55);
			this.cbAvailableServers.Name = "cbAvailableServers";
			this.cbAvailableServers.Size = new System.Drawing.Size(233, 21);
			this.cbAvailableServers.TabIndex = 17;
			this.cbAvailableServers.DropDown += new System.EventHandler(this.cbAvailableServers_DropDown);
			this.cbAvailableServers.TextChanged += new System.EventHandler(this.cbAvailableServers_TextChanged);
			// 
			// lblServers
			// 
			this.lblServers.AutoSize = true;
			this.lblServers.Location = new System.Drawing.Point(20, 60);
			this.lblServers.Name = "lblServers";
			this.lblServers.Size = new System.Drawing.Size(117, 13);
			this.lblServers.TabIndex = 16;
			this.lblServers.Text = "Available SQL servers: ";
			// 
			// groupSqlAuthenticationMode
			// 
			this.groupSqlAuthenticationMode.Controls.Add(this.txtSqlServerPassword);
			this.groupSqlAuthenticationMode.Controls.Add(this.lblSqlServerPassword);
			this.groupSqlAuthenticationMode.Controls.Add(this.txtSqlServerLogin);
			this.groupSqlAuthenticationMode.Controls.Add(this.lblSqlServerLogin);
			this.groupSqlAuthenticationMode.Controls.Add(this.radioSqlServerAuth);
			this.groupSqlAuthenticationMode.Controls.Add(this.radioWindowsAuth);
			this.groupSqlAuthenticationMode.Location = new System.Drawing.Point(23, 109);
			this.groupSqlAuthenticationMode.Name = "groupSqlAuthenticationMode";
			this.groupSqlAuthenticationMode.Size = new System.Drawing.Size(671, 120);
			this.groupSqlAuthenticationMode.TabIndex = 29;
			this.groupSqlAuthenticationMode.TabStop = false;
			this.groupSqlAuthenticationMode.Text = "Sql Server Authentication:";
			// 
			// txtSqlServerPassword
			// 
			this.txtSqlServerPassword.Enabled = false;
			this.txtSqlServerPassword.Location = new System.Drawing.Point(99, 91);
			this.txtSqlServerPassword.Name = "txtSqlServerPassword";
			this.txtSqlServerPassword.PasswordChar = '*';
			this.txtSqlServerPassword.Size = new System.Drawing.Size(237, 20);
			this.txtSqlServerPassword.TabIndex = 33;
			// 
			// lblSqlServerPassword
			// 
			this.lblSqlServerPassword.AutoSize = true;
			this.lblSqlServerPassword.Location = new System.Drawing.Point(36, 94);
			this.lblSqlServerPassword.Name = "lblSqlServerPassword";
			this.lblSqlServerPassword.Size = new System.Drawing.Size(56, 13);
			this.lblSqlServerPassword.TabIndex = 32;
			this.lblSqlServerPassword.Text = "Password:";
			// 
			// txtSqlServerLogin
			// 
			this.txtSqlServerLogin.Enabled = false;
			this.txtSqlServerLogin.Location = new System.Drawing.Point(99, 65);
			this.txtSqlServerLogin.Name = "txtSqlServerLogin";
			this.txtSqlServerLogin.Size = new System.Drawing.Size(237, 20);
			this.txtSqlServerLogin.TabIndex = 31;
			// 
			// lblSqlServerLogin
			// 
			this.lblSqlServerLogin.AutoSize = true;
			this.lblSqlServerLogin.Location = new System.Drawing.Point(36, 68);
			this.lblSqlServerLogin.Name = "lblSqlServerLogin";
			this.lblSqlServerLogin.Size = new System.Drawing.Size(36, 13);
			this.lblSqlServerLogin.TabIndex = 30;
			this.lblSqlServerLogin.Text = "Login:";
			// 
			// radioSqlServerAuth
			// 
			this.radioSqlServerAuth.AutoSize = true;
			this.radioSqlServerAuth.Location = new System.Drawing.Point(17, 42);
			this.radioSqlServerAuth.Name = "radioSqlServerAuth";
			this.radioSqlServerAuth.Size = new System.Drawing.Size(145, 17);
			this.radioSqlServerAuth.TabIndex = 1;
			this.radioSqlServerAuth.Text = "Sql Server Authentication";
			this.radioSqlServerAuth.UseVisualStyleBackColor = true;
			this.radioSqlServerAuth.CheckedChanged += new System.EventHandler(this.radioSqlServerAuth_CheckedChanged);
			// 
			// radioWindowsAuth
			// 
			this.radioWindowsAuth.AutoSize = true;
			this.radioWindowsAuth.Checked = true;
			this.radioWindowsAuth.Location = new System.Drawing.Point(17, 19);
			this.radioWindowsAuth.Name = "radioWindowsAuth";
			this.radioWindowsAuth.Size = new System.Drawing.Size(140, 17);
			this.radioWindowsAuth.TabIndex = 0;
			this.radioWindowsAuth.TabStop = true;
			this.radioWindowsAuth.Text = "Windows Authentication";
			this.radioWindowsAuth.UseVisualStyleBackColor = true;
			// 
			// tabStep1
			// 
			this.tabStep1.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
			this.tabStep1.Controls.Add(this.groupBox1);
			this.tabStep1.Controls.Add(this.label1);
			this.tabStep1.Location = new System.Drawing.Point(4, 22);
			this.tabStep1.Name = "tabStep1";
			this.tabStep1.Size = new System.Drawing.Size(721, 394);
			this.tabStep1.TabIndex = 5;
			this.tabStep1.Text = "Step 1";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.radioB_Update);
			this.groupBox1.Controls.Add(this.radioB_Migration);
			this.groupBox1.Controls.Add(this.radioB_Create);
			this.groupBox1.Location = new System.Drawing.Point(22, 57);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(671, 90);
			this.groupBox1.TabIndex = 30;
			this.groupBox1.TabStop = false;
			// 
			// radioB_Update
			// 
			this.radioB_Update.AutoSize = true;
			this.radioB_Update.Location = new System.Drawing.Point(17, 39);
			this.radioB_Update.Name = "radioB_Update";
			this.radioB_Update.Size = new System.Drawing.Size(63, 17);
			this.radioB_Update.TabIndex = 2;
			this.radioB_Update.Text = "Update ";
			this.radioB_Update.UseVisualStyleBackColor = true;
			// 
			// radioB_Migration
			// 
			this.radioB_Migration.AutoSize = true;
			this.radioB_Migration.Location = new System.Drawing.Point(17, 62);
			this.radioB_Migration.Name = "radioB_Migration";
			this.radioB_Migration.Size = new System.Drawing.Size(68, 17);
			this.radioB_Migration.TabIndex = 1;
			this.radioB_Migration.Text = "Migration";
			this.radioB_Migration.UseVisualStyleBackColor = true;
			// 
			// radioB_Create
			// 
			this.radioB_Create.AutoSize = true;
			this.radioB_Create.Checked = true;
			this.radioB_Create.Location = new System.Drawing.Point(17, 19);
			this.radioB_Create.Name = "radioB_Create";
			this.radioB_Create.Size = new System.Drawing.Size(56, 17);
			this.radioB_Create.TabIndex = 0;
			this.radioB_Create.TabStop = true;
			this.radioB_Create.Text = "Create";
			this.radioB_Create.UseVisualStyleBackColor = true;
			this.radioB_Create.CheckedChanged += new System.EventHandler(this.radioB_CreateUpdate_CheckedChanged);
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.label1.Location = new System.Drawing.Point(18, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(656, 42);
			this.label1.TabIndex = 29;
			this.label1.Text = "Step 1. Choose action.";
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.tabInit);
			this.tabControl.Controls.Add(this.tabStep1);
			this.tabControl.Controls.Add(this.tabStep2);
			this.tabControl.Controls.Add(this.tabStep3);
			this.tabControl.Controls.Add(this.tabStep4);
			this.tabControl.Controls.Add(this.tabStep5);
			this.tabControl.Controls.Add(this.tabStep6);
			this.tabControl.Location = new System.Drawing.Point(16, 32);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(729, 420);
			this.tabControl.TabIndex = 16;
			this.tabControl.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabControl_Selecting);
			// 
			// tabInit
			// 
			this.tabInit.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
			this.tabInit.Controls.Add(this.label2);
			this.tabInit.Location = new System.Drawing.Point(4, 22);
			this.tabInit.Name = "tabInit";
			this.tabInit.Size = new System.Drawing.Size(721, 394);
			this.tabInit.TabIndex = 6;
			this.tabInit.Text = "Initialization";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label2.Location = new System.Drawing.Point(32, 38);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(134, 31);
			this.label2.TabIndex = 0;
			this.label2.Text = "Loading...";
			// 
			// tabStep6
			// 
			this.tabStep6.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
			this.tabStep6.Controls.Add(this.textBoxCreateUpdate);
			this.tabStep6.Controls.Add(this.progressBarCreateUpdate);
			this.tabStep6.Location = new System.Drawing.Point(4, 22);
			this.tabStep6.Name = "tabStep6";
			this.tabStep6.Size = new System.Drawing.Size(721, 394);
			this.tabStep6.TabIndex = 7;
			this.tabStep6.Text = "Step 3";
			// 
			// textBoxCreateUpdate
			// 
			this.textBoxCreateUpdate.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
			this.textBoxCreateUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.textBoxCreateUpdate.Location = new System.Drawing.Point(26, 15);
			this.textBoxCreateUpdate.Multiline = true;
			this.textBoxCreateUpdate.Name = "textBoxCreateUpdate";
			this.textBoxCreateUpdate.ReadOnly = true;
			this.textBoxCreateUpdate.Size = new System.Drawing.Size(677, 103);
			this.textBoxCreateUpdate.TabIndex = 29;
			// 
			// progressBarCreateUpdate
			// 
			this.progressBarCreateUpdate.Location = new System.Drawing.Point(26, 139);
			this.progressBarCreateUpdate.MarqueeAnimationSpeed = 0;
			this.progressBarCreateUpdate.Name = "progressBarCreateUpdate";
			this.progressBarCreateUpdate.Size = new System.Drawing.Size(677, 44);
			this.progressBarCreateUpdate.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			this.progressBarCreateUpdate.TabIndex = 27;
			this.progressBarCreateUpdate.Visible = false;
			// 
			// richTextBox1
			// 
			this.richTextBox1.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
			this.richTextBox1.Location = new System.Drawing.Point(22, 18);
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.ReadOnly = true;
			this.richTextBox1.Size = new System.Drawing.Size(677, 204);
			this.richTextBox1.TabIndex = 33;
			this.richTextBox1.Text = "";
			// 
			// WizardForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(757, 501);
			this.Controls.Add(this.lblCopyright);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.btnNext);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.lblIntroduction);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WizardForm";
			this.Text = "Public Folder Migration Wizard";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.WizardForm_FormClosed);
			this.Load += new System.EventHandler(this.WizardForm_Load);
			this.tabStep5.ResumeLayout(false);
			this.tabStep4.ResumeLayout(false);
			this.tabStep3.ResumeLayout(false);
			this.tabStep3.PerformLayout();
			this.groupLoginWith.ResumeLayout(false);
			this.groupLoginWith.PerformLayout();
			this.tabStep2.ResumeLayout(false);
			this.tabStep2.PerformLayout();
			this.groupDatabase.ResumeLayout(false);
			this.groupDatabase.PerformLayout();
			this.groupSqlAuthenticationMode.ResumeLayout(false);
			this.groupSqlAuthenticationMode.PerformLayout();
			this.tabStep1.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.tabControl.ResumeLayout(false);
			this.tabInit.ResumeLayout(false);
			this.tabInit.PerformLayout();
			this.tabStep6.ResumeLayout(false);
			this.tabStep6.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Label lblIntroduction;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnNext;
		private System.Windows.Forms.Button btnBack;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.Label lblCopyright;
		private System.Windows.Forms.TabPage tabStep5;
		private System.Windows.Forms.Button btnShowConnectionStringStep5;
		private System.Windows.Forms.ProgressBar progressBarMigration;
		private System.Windows.Forms.Button btnStartMigration;
		private System.Windows.Forms.Label lblResult;
		private System.Windows.Forms.TabPage tabStep4;
		private System.Windows.Forms.TreeView treeFolders;
		private System.Windows.Forms.Label lblIntroductionStep4;
		private System.Windows.Forms.TabPage tabStep3;
		private System.Windows.Forms.TextBox txtFenreliaServerName;
		private System.Windows.Forms.TextBox txtFenreliaUserName;
		private System.Windows.Forms.TextBox txtFenreliaHostName;
		private System.Windows.Forms.Label lblFenreliaServerName;
		private System.Windows.Forms.Label lblFenreliaUserName;
		private System.Windows.Forms.MaskedTextBox txtFenreliaPort3;
		private System.Windows.Forms.MaskedTextBox txtFenreliaPort2;
		private System.Windows.Forms.MaskedTextBox txtFenreliaPort1;
		private System.Windows.Forms.MaskedTextBox txtFenreliaBinPort;
		private System.Windows.Forms.Label lblFenreliaPort3;
		private System.Windows.Forms.Label lblFenreliaPort2;
		private System.Windows.Forms.Label lblFenreliaHostName;
		private System.Windows.Forms.Label lblFenreliaPort1;
		private System.Windows.Forms.Label lblFenreliaBinPort;
		private System.Windows.Forms.GroupBox groupLoginWith;
		private System.Windows.Forms.ComboBox cbProfiles;
		private System.Windows.Forms.RadioButton radioAliasAndName;
		private System.Windows.Forms.RadioButton radioProfile;
		private System.Windows.Forms.Label lblUserName;
		private System.Windows.Forms.Label lblServerName;
		private System.Windows.Forms.TextBox txtUserName;
		private System.Windows.Forms.TextBox txtServerName;
		private System.Windows.Forms.RadioButton radioFENRELIA;
		private System.Windows.Forms.RadioButton radioRDO;
		private System.Windows.Forms.Label lblAccessVia;
		private System.Windows.Forms.Label lblIntroductionStep3;
		private System.Windows.Forms.TabPage tabStep2;
		private System.Windows.Forms.MaskedTextBox txtTcpPort;
		private System.Windows.Forms.Label lblPortNumber;
		private System.Windows.Forms.CheckBox cbConnectWithTcp;
		private System.Windows.Forms.Button btnShowConnectionString;
		private System.Windows.Forms.GroupBox groupDatabase;
		private System.Windows.Forms.RadioButton radioExisting;
		private System.Windows.Forms.RadioButton radioNew;
		private System.Windows.Forms.TextBox txtDbName;
		private System.Windows.Forms.ComboBox cbAvailableDatabases;
		private System.Windows.Forms.Label lblDbName;
		private System.Windows.Forms.Label lblIntroductionStep1;
		private System.Windows.Forms.Button btnRefreshServers;
		private System.Windows.Forms.ComboBox cbAvailableServers;
		private System.Windows.Forms.Label lblServers;
		private System.Windows.Forms.GroupBox groupSqlAuthenticationMode;
		private System.Windows.Forms.TextBox txtSqlServerPassword;
		private System.Windows.Forms.Label lblSqlServerPassword;
		private System.Windows.Forms.TextBox txtSqlServerLogin;
		private System.Windows.Forms.Label lblSqlServerLogin;
		private System.Windows.Forms.RadioButton radioSqlServerAuth;
		private System.Windows.Forms.RadioButton radioWindowsAuth;
		private System.Windows.Forms.TabPage tabStep1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton radioB_Migration;
		private System.Windows.Forms.RadioButton radioB_Create;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tabInit;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TabPage tabStep6;
		private System.Windows.Forms.ProgressBar progressBarCreateUpdate;
		private System.Windows.Forms.TextBox textBoxCreateUpdate;
		private System.Windows.Forms.RadioButton radioB_Update;
		private System.Windows.Forms.RichTextBox richTextBox1;
	}
}
