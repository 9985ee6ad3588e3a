namespace ConfigApp
{
    partial class ConfigForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigForm));
            this.lblUrl = new System.Windows.Forms.Label();
            this.drpSecure = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtServer = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtPort = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtContext = new System.Windows.Forms.TextBox();
            this.lblSecret = new System.Windows.Forms.Label();
            this.txtSecret = new System.Windows.Forms.TextBox();
            this.chkShowImage = new System.Windows.Forms.CheckBox();
            this.lblLogonPath = new System.Windows.Forms.Label();
            this.txtLogonPath = new System.Windows.Forms.TextBox();
            this.lblAuthPath = new System.Windows.Forms.Label();
            this.txtAuthPath = new System.Windows.Forms.TextBox();
            this.lblLogoffPath = new System.Windows.Forms.Label();
            this.txtLogoffPath = new System.Windows.Forms.TextBox();
            this.lblExcPaths = new System.Windows.Forms.Label();
            this.txtExcPaths = new System.Windows.Forms.TextBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.chkSelfSigned = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtSecret2 = new System.Windows.Forms.TextBox();
            this.drpUnknownUsers = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.lblRedirectUrl = new System.Windows.Forms.Label();
            this.txtRedirectUrl = new System.Windows.Forms.TextBox();
            this.lblAuthDomain = new System.Windows.Forms.Label();
            this.txtAuthDomain = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.txtWebApp = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // lblUrl
            // 
            this.lblUrl.AutoSize = true;
            this.lblUrl.Location = new System.Drawing.Point(109, 17);
            this.lblUrl.Name = "lblUrl";
            this.lblUrl.Size = new System.Drawing.Size(73, 13);
            this.lblUrl.TabIndex = 0;
            this.lblUrl.Text = "PINsafe URL:";
            // 
            // drpSecure
            // 
            this.drpSecure.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.drpSecure.FormattingEnabled = true;
            this.drpSecure.Items.AddRange(new object[] {
            "http",
            "https"});
            this.drpSecure.Location = new System.Drawing.Point(188, 13);
            this.drpSecure.Name = "drpSecure";
            this.drpSecure.Size = new System.Drawing.Size(55, 21);
            this.drpSecure.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(243, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(20, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "://";
            // 
            // txtServer
            // 
            this.txtServer.Location = new System.Drawing.Point(263, 13);
            this.txtServer.Name = "txtServer";
            this.txtServer.Size = new System.Drawing.Size(120, 20);
            this.txtServer.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(389, 18);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(10, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = ":";
            // 
            // txtPort
            // 
            this.txtPort.Location = new System.Drawing.Point(399, 14);
            this.txtPort.Name = "txtPort";
            this.txtPort.Size = new System.Drawing.Size(49, 20);
            this.txtPort.TabIndex = 5;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(448, 18);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(12, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "/";
            // 
            // txtContext
            // 
            this.txtContext.Location = new System.Drawing.Point(460, 14);
            this.txtContext.Name = "txtContext";
            this.txtContext.Size = new System.Drawing.Size(84, 20);
            this.txtContext.TabIndex = 7;
            // 
            // lblSecret
            // 
            this.lblSecret.AutoSize = true;
            this.lblSecret.Location = new System.Drawing.Point(110, 67);
            this.lblSecret.Name = "lblSecret";
            this.lblSecret.Size = new System.Drawing.Size(72, 13);
            this.lblSecret.TabIndex = 9;
            this.lblSecret.Text = "Agent Secret:";
            // 
            // txtSecret
            // 
            this.txtSecret.Location = new System.Drawing.Point(188, 63);
            this.txtSecret.Name = "txtSecret";
            this.txtSecret.PasswordChar = '*';
            this.txtSecret.Size = new System.Drawing.Size(234, 20);
            this.txtSecret.TabIndex = 10;
            // 
            // chkShowImage
            // 
            this.chkShowImage.AutoSize = true;
            this.chkShowImage.Location = new System.Drawing.Point(188, 171);
            this.chkShowImage.Name = "chkShowImage";
            this.chkShowImage.Size = new System.Drawing.Size(124, 17);
            this.chkShowImage.TabIndex = 17;
            this.chkShowImage.Text = "Show TURing image";
            this.chkShowImage.UseVisualStyleBackColor = true;
            // 
            // lblLogonPath
            // 
            this.lblLogonPath.AutoSize = true;
            this.lblLogonPath.Location = new System.Drawing.Point(117, 251);
            this.lblLogonPath.Name = "lblLogonPath";
            this.lblLogonPath.Size = new System.Drawing.Size(65, 13);
            this.lblLogonPath.TabIndex = 22;
            this.lblLogonPath.Text = "Logon URL:";
            // 
            // txtLogonPath
            // 
            this.txtLogonPath.Location = new System.Drawing.Point(188, 247);
            this.txtLogonPath.Name = "txtLogonPath";
            this.txtLogonPath.Size = new System.Drawing.Size(234, 20);
            this.txtLogonPath.TabIndex = 23;
            // 
            // lblAuthPath
            // 
            this.lblAuthPath.AutoSize = true;
            this.lblAuthPath.Location = new System.Drawing.Point(25, 277);
            this.lblAuthPath.Name = "lblAuthPath";
            this.lblAuthPath.Size = new System.Drawing.Size(157, 13);
            this.lblAuthPath.TabIndex = 24;
            this.lblAuthPath.Text = "Sharepoint Authentication URL:";
            // 
            // txtAuthPath
            // 
            this.txtAuthPath.Location = new System.Drawing.Point(188, 273);
            this.txtAuthPath.Name = "txtAuthPath";
            this.txtAuthPath.Size = new System.Drawing.Size(234, 20);
            this.txtAuthPath.TabIndex = 25;
            // 
            // lblLogoffPath
            // 
            this.lblLogoffPath.AutoSize = true;
            this.lblLogoffPath.Location = new System.Drawing.Point(117, 303);
            this.lblLogoffPath.Name = "lblLogoffPath";
            this.lblLogoffPath.Size = new System.Drawing.Size(65, 13);
            this.lblLogoffPath.TabIndex = 26;
            this.lblLogoffPath.Text = "Logoff URL:";
            // 
            // txtLogoffPath
            // 
            this.txtLogoffPath.Location = new System.Drawing.Point(188, 299);
            this.txtLogoffPath.Name = "txtLogoffPath";
            this.txtLogoffPath.Size = new System.Drawing.Size(234, 20);
            this.txtLogoffPath.TabIndex = 27;
            // 
            // lblExcPaths
            // 
            this.lblExcPaths.AutoSize = true;
            this.lblExcPaths.Location = new System.Drawing.Point(98, 325);
            this.lblExcPaths.Name = "lblExcPaths";
            this.lblExcPaths.Size = new System.Drawing.Size(84, 13);
            this.lblExcPaths.TabIndex = 28;
            this.lblExcPaths.Text = "Excluded URLs:";
            // 
            // txtExcPaths
            // 
            this.txtExcPaths.Location = new System.Drawing.Point(188, 325);
            this.txtExcPaths.Multiline = true;
            this.txtExcPaths.Name = "txtExcPaths";
            this.txtExcPaths.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtExcPaths.Size = new System.Drawing.Size(234, 85);
            this.txtExcPaths.TabIndex = 29;
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(152, 425);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 30;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(297, 425);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 31;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // chkSelfSigned
            // 
            this.chkSelfSigned.AutoSize = true;
            this.chkSelfSigned.Location = new System.Drawing.Point(188, 40);
            this.chkSelfSigned.Name = "chkSelfSigned";
            this.chkSelfSigned.Size = new System.Drawing.Size(158, 17);
            this.chkSelfSigned.TabIndex = 8;
            this.chkSelfSigned.Text = "Allow self-signed certificates";
            this.chkSelfSigned.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(103, 96);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(79, 13);
            this.label4.TabIndex = 11;
            this.label4.Text = "Confirm Secret:";
            // 
            // txtSecret2
            // 
            this.txtSecret2.Location = new System.Drawing.Point(188, 92);
            this.txtSecret2.Name = "txtSecret2";
            this.txtSecret2.PasswordChar = '*';
            this.txtSecret2.Size = new System.Drawing.Size(234, 20);
            this.txtSecret2.TabIndex = 12;
            // 
            // drpUnknownUsers
            // 
            this.drpUnknownUsers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.drpUnknownUsers.FormattingEnabled = true;
            this.drpUnknownUsers.Items.AddRange(new object[] {
            "Do not allow",
            "Allow with password only",
            "Redirect to URL"});
            this.drpUnknownUsers.Location = new System.Drawing.Point(188, 118);
            this.drpUnknownUsers.Name = "drpUnknownUsers";
            this.drpUnknownUsers.Size = new System.Drawing.Size(234, 21);
            this.drpUnknownUsers.TabIndex = 14;
            this.drpUnknownUsers.SelectedIndexChanged += new System.EventHandler(this.drpUnknownUsers_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(81, 122);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(101, 13);
            this.label5.TabIndex = 13;
            this.label5.Text = "Non-PINsafe Users:";
            // 
            // lblRedirectUrl
            // 
            this.lblRedirectUrl.AutoSize = true;
            this.lblRedirectUrl.Enabled = false;
            this.lblRedirectUrl.Location = new System.Drawing.Point(110, 149);
            this.lblRedirectUrl.Name = "lblRedirectUrl";
            this.lblRedirectUrl.Size = new System.Drawing.Size(72, 13);
            this.lblRedirectUrl.TabIndex = 15;
            this.lblRedirectUrl.Text = "RedirectURL:";
            // 
            // txtRedirectUrl
            // 
            this.txtRedirectUrl.Enabled = false;
            this.txtRedirectUrl.Location = new System.Drawing.Point(188, 145);
            this.txtRedirectUrl.Name = "txtRedirectUrl";
            this.txtRedirectUrl.Size = new System.Drawing.Size(234, 20);
            this.txtRedirectUrl.TabIndex = 16;
            // 
            // lblAuthDomain
            // 
            this.lblAuthDomain.AutoSize = true;
            this.lblAuthDomain.Location = new System.Drawing.Point(65, 224);
            this.lblAuthDomain.Name = "lblAuthDomain";
            this.lblAuthDomain.Size = new System.Drawing.Size(117, 13);
            this.lblAuthDomain.TabIndex = 20;
            this.lblAuthDomain.Text = "Authentication Domain:";
            // 
            // txtAuthDomain
            // 
            this.txtAuthDomain.Location = new System.Drawing.Point(188, 221);
            this.txtAuthDomain.Name = "txtAuthDomain";
            this.txtAuthDomain.Size = new System.Drawing.Size(234, 20);
            this.txtAuthDomain.TabIndex = 21;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(73, 198);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(109, 13);
            this.label6.TabIndex = 18;
            this.label6.Text = "Sharepoint Web App:";
            // 
            // txtWebApp
            // 
            this.txtWebApp.Location = new System.Drawing.Point(188, 195);
            this.txtWebApp.Name = "txtWebApp";
            this.txtWebApp.Size = new System.Drawing.Size(234, 20);
            this.txtWebApp.TabIndex = 19;
            // 
            // ConfigForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(568, 465);
            this.ControlBox = false;
            this.Controls.Add(this.txtWebApp);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.txtAuthDomain);
            this.Controls.Add(this.lblAuthDomain);
            this.Controls.Add(this.txtRedirectUrl);
            this.Controls.Add(this.lblRedirectUrl);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.drpUnknownUsers);
            this.Controls.Add(this.txtSecret2);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.chkSelfSigned);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.txtExcPaths);
            this.Controls.Add(this.lblExcPaths);
            this.Controls.Add(this.txtLogoffPath);
            this.Controls.Add(this.lblLogoffPath);
            this.Controls.Add(this.txtAuthPath);
            this.Controls.Add(this.lblAuthPath);
            this.Controls.Add(this.txtLogonPath);
            this.Controls.Add(this.lblLogonPath);
            this.Controls.Add(this.chkShowImage);
            this.Controls.Add(this.txtSecret);
            this.Controls.Add(this.lblSecret);
            this.Controls.Add(this.txtContext);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtPort);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtServer);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.drpSecure);
            this.Controls.Add(this.lblUrl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "ConfigForm";
            this.Text = "PINsafe Sharepoint Filter Configuration";
            this.Load += new System.EventHandler(this.ConfigForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblUrl;
        private System.Windows.Forms.ComboBox drpSecure;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtServer;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtPort;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtContext;
        private System.Windows.Forms.Label lblSecret;
        private System.Windows.Forms.TextBox txtSecret;
        private System.Windows.Forms.CheckBox chkShowImage;
        private System.Windows.Forms.Label lblLogonPath;
        private System.Windows.Forms.TextBox txtLogonPath;
        private System.Windows.Forms.Label lblAuthPath;
        private System.Windows.Forms.TextBox txtAuthPath;
        private System.Windows.Forms.Label lblLogoffPath;
        private System.Windows.Forms.TextBox txtLogoffPath;
        private System.Windows.Forms.Label lblExcPaths;
        private System.Windows.Forms.TextBox txtExcPaths;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.CheckBox chkSelfSigned;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtSecret2;
        private System.Windows.Forms.ComboBox drpUnknownUsers;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label lblRedirectUrl;
        private System.Windows.Forms.TextBox txtRedirectUrl;
        private System.Windows.Forms.Label lblAuthDomain;
        private System.Windows.Forms.TextBox txtAuthDomain;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox txtWebApp;
    }
}
