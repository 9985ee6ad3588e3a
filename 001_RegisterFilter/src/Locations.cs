/*
 * A Windows Forms dialog gathers three folder paths (authenticated site, Central Administration
 * site, security token service) plus a provider name, a connection string name and a connection
 * string. It keeps each choice in the application settings. The constructors seed the site path
 * from the settings or from the executable's location. SetPaths then fills the other two paths
 * from the settings, or else from registry values. Change buttons and Validated handlers write to
 * the in-memory settings. Register saves them and closes with OK, while Cancel closes without
 * saving.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;

namespace RegisterFilter
{
	public class Locations : Form
	{
        private System.ComponentModel.IContainer components;
        private Label lblLocal;
		private Label lblLocalPath;
		private Button btnSetLocal;
		private Label lblCentral;
		private Label lblCentralPath;
		private Button btnSetCentral;
        private Label lblToken;
        private Label lblTokenPath;
        private Button btnSetToken;
        private Button btnApply;
        private Button btnCancel;
        private Label lblProviderName;
        private TextBox txtProviderName;
        private Label lblConnStringName;
        private TextBox txtConnectionStringName;
        private Label lblConnString;
        private TextBox txtConnectionString;
        private CheckBox chkLocal;
        private CheckBox chkCentral;
        private CheckBox chkToken;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblLocal = new System.Windows.Forms.Label();
            this.lblLocalPath = new System.Windows.Forms.Label();
            this.btnSetLocal = new System.Windows.Forms.Button();
            this.lblCentral = new System.Windows.Forms.Label();
            this.lblCentralPath = new System.Windows.Forms.Label();
            this.btnSetCentral = new System.Windows.Forms.Button();
            this.lblToken = new System.Windows.Forms.Label();
            this.lblTokenPath = new System.Windows.Forms.Label();
            this.btnSetToken = new System.Windows.Forms.Button();
            this.btnApply = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblProviderName = new System.Windows.Forms.Label();
            this.txtProviderName = new System.Windows.Forms.TextBox();
            this.lblConnStringName = new System.Windows.Forms.Label();
            this.txtConnectionStringName = new System.Windows.Forms.TextBox();
            this.lblConnString = new System.Windows.Forms.Label();
            this.txtConnectionString = new System.Windows.Forms.TextBox();
            this.chkLocal = new System.Windows.Forms.CheckBox();
            this.chkCentral = new System.Windows.Forms.CheckBox();
            this.chkToken = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // lblLocal
            // 
            this.lblLocal.AutoSize = true;
            this.lblLocal.Location = new System.Drawing.Point(27, 13);
            this.lblLocal.Name = "lblLocal";
            this.lblLocal.Size = new System.Drawing.Size(138, 13);
            this.lblLocal.TabIndex = 0;
            this.lblLocal.Text = "PINsafe Authenticated Site:";
            // 
            // lblLocalPath
            // 
            this.lblLocalPath.AutoSize = true;
            this.lblLocalPath.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLocalPath.Location = new System.Drawing.Point(135, 33);
            this.lblLocalPath.Name = "lblLocalPath";
            this.lblLocalPath.Size = new System.Drawing.Size(308, 17);
            this.lblLocalPath.TabIndex = 3;
            this.lblLocalPath.Text = "C:\\inetpub\\wwwroot\\wss\\VirtualDirectories";
            // 
            // btnSetLocal
            // 
            this.btnSetLocal.Location = new System.Drawing.Point(54, 30);
            this.btnSetLocal.Name = "btnSetLocal";
            this.btnSetLocal.Size = new System.Drawing.Size(75, 23);
            this.btnSetLocal.TabIndex = 2;
            this.btnSetLocal.Text = "Change...";
            this.btnSetLocal.UseVisualStyleBackColor = true;
            this.btnSetLocal.Click += new System.EventHandler(this.btnSetLocal_Click);
            // 
            // lblCentral
            // 
            this.lblCentral.AutoSize = true;
            this.lblCentral.Location = new System.Drawing.Point(30, 85);
            this.lblCentral.Name = "lblCentral";
            this.lblCentral.Size = new System.Drawing.Size(132, 13);
            this.lblCentral.TabIndex = 4;
            this.lblCentral.Text = "Central Administration Site:";
            // 
            // lblCentralPath
            // 
            this.lblCentralPath.AutoSize = true;
            this.lblCentralPath.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCentralPath.Location = new System.Drawing.Point(135, 107);
            this.lblCentralPath.Name = "lblCentralPath";
            this.lblCentralPath.Size = new System.Drawing.Size(308, 17);
            this.lblCentralPath.TabIndex = 7;
            this.lblCentralPath.Text = "C:\\inetpub\\wwwroot\\wss\\VirtualDirectories";
            // 
            // btnSetCentral
            // 
            this.btnSetCentral.Location = new System.Drawing.Point(54, 107);
            this.btnSetCentral.Name = "btnSetCentral";
            this.btnSetCentral.Size = new System.Drawing.Size(75, 23);
            this.btnSetCentral.TabIndex = 6;
            this.btnSetCentral.Text = "Change...";
            this.btnSetCentral.UseVisualStyleBackColor = true;
            this.btnSetCentral.Click += new System.EventHandler(this.btnSetCentral_Click);
            // 
            // lblToken
            // 
            this.lblToken.AutoSize = true;
            this.lblToken.Location = new System.Drawing.Point(30, 161);
            this.lblToken.Name = "lblToken";
            this.lblToken.Size = new System.Drawing.Size(165, 13);
            this.lblToken.TabIndex = 8;
            this.lblToken.Text = "Security Token Service Location:";
            // 
            // lblTokenPath
            // 
            this.lblTokenPath.AutoSize = true;
            this.lblTokenPath.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTokenPath.Location = new System.Drawing.Point(135, 185);
            this.lblTokenPath.Name = "lblTokenPath";
            this.lblTokenPath.Size = new System.Drawing.Size(773, 17);
            this.lblTokenPath.TabIndex = 11;
            this.lblTokenPath.Text = "C:\\Program Files\\Common Files\\Microsoft Shared\\Web Server Extensions\\v14\\WebSer" +
                "vices\\SecurityToken";
            // 
            // btnSetToken
            // 
            this.btnSetToken.Location = new System.Drawing.Point(54, 185);
            this.btnSetToken.Name = "btnSetToken";
            this.btnSetToken.Size = new System.Drawing.Size(75, 23);
            this.btnSetToken.TabIndex = 10;
            this.btnSetToken.Text = "Change...";
            this.btnSetToken.UseVisualStyleBackColor = true;
            this.btnSetToken.Click += new System.EventHandler(this.btnSetToken_Click);
            // 
            // btnApply
            // 
            this.btnApply.Location = new System.Drawing.Point(304, 369);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(75, 23);
            this.btnApply.TabIndex = 18;
            this.btnApply.Text = "Register";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(525, 368);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 19;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblProviderName
            // 
            this.lblProviderName.AutoSize = true;
            this.lblProviderName.Location = new System.Drawing.Point(33, 243);
            this.lblProviderName.Name = "lblProviderName";
            this.lblProviderName.Size = new System.Drawing.Size(80, 13);
            this.lblProviderName.TabIndex = 12;
            this.lblProviderName.Text = "Provider Name:";
            // 
            // txtProviderName
            // 
            this.txtProviderName.Location = new System.Drawing.Point(174, 236);
            this.txtProviderName.Name = "txtProviderName";
            this.txtProviderName.Size = new System.Drawing.Size(155, 20);
            this.txtProviderName.TabIndex = 13;
            this.txtProviderName.Validated += new System.EventHandler(this.txtProviderName_Validated);
            // 
            // lblConnStringName
            // 
            this.lblConnStringName.AutoSize = true;
            this.lblConnStringName.Location = new System.Drawing.Point(36, 282);
            this.lblConnStringName.Name = "lblConnStringName";
            this.lblConnStringName.Size = new System.Drawing.Size(125, 13);
            this.lblConnStringName.TabIndex = 14;
            this.lblConnStringName.Text = "Connection String Name:";
            // 
            // txtConnectionStringName
            // 
            this.txtConnectionStringName.Location = new System.Drawing.Point(174, 282);
            this.txtConnectionStringName.Name = "txtConnectionStringName";
            this.txtConnectionStringName.Size = new System.Drawing.Size(155, 20);
            this.txtConnectionStringName.TabIndex = 15;
            this.txtConnectionStringName.Validated += new System.EventHandler(this.txtConnectionStringName_Validated);
            // 
            // lblConnString
            // 
            this.lblConnString.AutoSize = true;
            this.lblConnString.Location = new System.Drawing.Point(39, 328);
            this.lblConnString.Name = "lblConnString";
            this.lblConnString.Size = new System.Drawing.Size(94, 13);
            this.lblConnString.TabIndex = 16;
            this.lblConnString.Text = "Connection String:";
            // 
            // txtConnectionString
            // 
            this.txtConnectionString.Location = new System.Drawing.Point(174, 328);
            this.txtConnectionString.Name = "txtConnectionString";
            this.txtConnectionString.Size = new System.Drawing.Size(473, 20);
            this.txtConnectionString.TabIndex = 17;
            this.txtConnectionString.Text = "LDAP://server/dc=domain,dc=local";
            this.txtConnectionString.Validating += new System.ComponentModel.CancelEventHandler(this.txtConnectionString_Validating);
            this.txtConnectionString.Validated += new System.EventHandler(this.txtConnectionString_Validated);
            // 
            // chkLocal
            // 
            this.chkLocal.AutoSize = true;
            this.chkLocal.Checked = true;
            this.chkLocal.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkLocal.Location = new System.Drawing.Point(30, 36);
            this.chkLocal.Name = "chkLocal";
            this.chkLocal.Size = new System.Drawing.Size(15, 14);
            this.chkLocal.TabIndex = 1;
            this.chkLocal.UseVisualStyleBackColor = true;
            this.chkLocal.CheckedChanged += new System.EventHandler(this.chkLocal_CheckedChanged);
            // 
            // chkCentral
            // 
            this.chkCentral.AutoSize = true;
            this.chkCentral.Checked = true;
            this.chkCentral.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkCentral.Location = new System.Drawing.Point(33, 112);
            this.chkCentral.Name = "chkCentral";
            this.chkCentral.Size = new System.Drawing.Size(15, 14);
            this.chkCentral.TabIndex = 5;
            this.chkCentral.UseVisualStyleBackColor = true;
            this.chkCentral.CheckedChanged += new System.EventHandler(this.chkCentral_CheckedChanged);
            // 
            // chkToken
            // 
            this.chkToken.AutoSize = true;
            this.chkToken.Checked = true;
            this.chkToken.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkToken.Location = new System.Drawing.Point(33, 190);
            this.chkToken.Name = "chkToken";
            this.chkToken.Size = new System.Drawing.Size(15, 14);
            this.chkToken.TabIndex = 9;
            this.chkToken.UseVisualStyleBackColor = true;
            this.chkToken.CheckedChanged += new System.EventHandler(this.chkToken_CheckedChanged);
            // 
            // Locations
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(974, 422);
            this.Controls.Add(this.chkToken);
            this.Controls.Add(this.chkCentral);
            this.Controls.Add(this.chkLocal);
            this.Controls.Add(this.txtConnectionString);
            this.Controls.Add(this.lblConnString);
            this.Controls.Add(this.txtConnectionStringName);
            this.Controls.Add(this.lblConnStringName);
            this.Controls.Add(this.txtProviderName);
            this.Controls.Add(this.lblProviderName);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.btnSetToken);
            this.Controls.Add(this.lblTokenPath);
            this.Controls.Add(this.lblToken);
            this.Controls.Add(this.btnSetCentral);
            this.Controls.Add(this.lblCentralPath);
            this.Controls.Add(this.lblCentral);
            this.Controls.Add(this.btnSetLocal);
            this.Controls.Add(this.lblLocalPath);
            this.Controls.Add(this.lblLocal);
            this.Name = "Locations";
            this.Text = "Configure Sharepoint Locations";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

		/// <summary>
		/// Unlike the other constructor, this one leaves the three text boxes at their designer
		/// values instead of loading them from the settings.
		/// </summary>
		public Locations()
		{
            InitializeComponent();
            string location = Properties.Settings.Default.LocalPath;
            if (String.IsNullOrEmpty(location))
            {
                // Guess path from location of executable
                GuessLocations();
            }
            else
            {
                SetPaths(location);
            }
		}

        /// <summary>
        /// The given location takes precedence over any saved LocalPath, and the text boxes are
        /// loaded from the settings.
        /// </summary>
        public Locations(string location)
        {
            InitializeComponent();
            SetPaths(location);
            txtProviderName.Text = Properties.Settings.Default.ProviderName;
            txtConnectionStringName.Text = Properties.Settings.Default.ConnectionStringName;
            txtConnectionString.Text = Properties.Settings.Default.ConnectionString;
        }

		/// <summary>
		/// Drops the exe name and then one more folder, e.g. C:\a\b\app.exe becomes C:\a\b and then
		/// C:\a. The path must hold at least two backslashes, since Substring is given
		/// LastIndexOf's result directly.
		/// </summary>
		private void GuessLocations()
		{
			string locn = Application.ExecutablePath;		// Path of this executable
			locn = locn.Substring(0, locn.LastIndexOf('\\'));		// Remove exe name
			locn = locn.Substring(0, locn.LastIndexOf('\\'));

            SetPaths(locn);
		}

        private void btnSetLocal_Click(object sender, EventArgs e)
        {
            lblLocalPath.Text = SetPath(lblLocalPath.Text, "LocalPath");
        }

        private void btnSetCentral_Click(object sender, EventArgs e)
        {
            lblCentralPath.Text = SetPath(lblCentralPath.Text, "CentralAdminPath");
        }

        private void btnSetToken_Click(object sender, EventArgs e)
        {
            lblTokenPath.Text = SetPath(lblTokenPath.Text, "SecurityTokenPath");
        }

        /// <summary>
        /// Starts the folder browser at the nearest existing ancestor of the current path, e.g.
        /// C:\x\y\z becomes C:\x when only C:\x exists. Settings are touched only when the user
        /// confirms a different folder. Otherwise the original text comes back unchanged.
        /// </summary>
        private static string SetPath(string text, string configName)
        {
            string orig = text == null ? "" : text;
            while (!Directory.Exists(orig))
            {
                int pos = orig.LastIndexOf('\\');
                // With no backslash past the first character there is nothing left to trim, so
                // orig is kept even if it does not exist.
                if (pos <= 0)
                {
                    break;
                }
                orig = orig.Substring(0, pos);
            }
            var dlg = new FolderBrowserDialog { SelectedPath = orig };
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                var location = dlg.SelectedPath;
                // The comparison ignores case, so choosing the same folder with different casing
                // stores nothing.
                if (String.Compare(location, text, true) != 0)
                {
                    Properties.Settings.Default[configName] = location;
                    return location;
                }
            }
            return text;
        }

        /// <summary>
        /// Returns null while the site checkbox is cleared. Setting it re-derives all three paths,
        /// not just the site label.
        /// </summary>
        public string SiteLocation
        {
            get { return chkLocal.Checked ? lblLocalPath.Text : null; }
			set { SetPaths(value); }
		}

		/// <summary>
		/// If neither a saved setting nor the registry value is found, the central and token labels
		/// keep their previous text.
		/// </summary>
		private void SetPaths(string location)
		{
            lblLocalPath.Text = location;
            var central = Properties.Settings.Default.CentralAdminPath;
            if (String.IsNullOrEmpty(central))
            {
                // Keeps the parent folder with its trailing backslash. For example,
                // C:\inetpub\wwwroot\wss\VirtualDirectories\80 becomes
                // C:\inetpub\wwwroot\wss\VirtualDirectories\.
                location = location.Substring(0, location.LastIndexOf('\\') + 1);		// Remove the local site path
                using (RegistryKey rkey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Shared Tools\Web Server Extensions\14.0\wss"))
                {
                    if (rkey != null)
                    {
                        object o = rkey.GetValue("CentralAdministrationUrl");
                        if (o != null)
                        {
                            location = location + o.ToString().Substring(o.ToString().LastIndexOf(':') + 1);		// Keep text after last ':' of admin url
                            // Trims the final character, turning ...\2000/ into ...\2000.
                            lblCentralPath.Text = location.Substring(0, location.Length - 1);		// Remove last character
                        }
                    }
                }
            }
            else
            {
                lblCentralPath.Text = central;
            }

            var token = Properties.Settings.Default.SecurityTokenPath;
            if (String.IsNullOrEmpty(token))
            {
                using (RegistryKey rkey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Shared Tools\Web Server Extensions\14.0"))
                {
                    if (rkey != null)
                    {
                        object o = rkey.GetValue("Location");
                        if (o != null)
                        {
                            // No separator is added, so the registry value is used exactly as
                            // stored before the suffix.
                            lblTokenPath.Text = o + @"WebServices\SecurityToken";
                        }
                    }
                }
            }
            else
            {
                lblTokenPath.Text = token;
            }
        }

		/// <summary>
		/// Null while the checkbox is cleared, so callers can tell that this location was
		/// deselected.
		/// </summary>
		public string CentralLocation
		{
            get { return chkCentral.Checked ? lblCentralPath.Text : null; }
		}

        public string SecurityTokenLocation
        {
            get { return chkToken.Checked ? lblTokenPath.Text : null; }
        }

        public string ProviderName
        {
            get { return txtProviderName.Text; }
        }

        public string ConnectionStringName
        {
            get { return txtConnectionStringName.Text; }
        }

        public string ConnectionString
        {
            get { return txtConnectionString.Text; }
        }

        /// <summary>
        /// Values already written into Settings.Default by the Change buttons or Validated handlers
        /// stay in memory, but are not saved here.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Save persists everything the Change buttons and Validated handlers have written into the
        /// settings.
        /// </summary>
        private void btnApply_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            Properties.Settings.Default.Save();
            this.Close();
        }

        /// <summary>
        /// Validated fires only after focus leaves and validation succeeds. The value sits in
        /// memory until Register saves it.
        /// </summary>
        private void txtProviderName_Validated(object sender, EventArgs e)
        {
            Properties.Settings.Default["ProviderName"] = txtProviderName.Text;
        }

        private void txtConnectionString_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void txtConnectionStringName_Validated(object sender, EventArgs e)
        {
            Properties.Settings.Default["ConnectionStringName"] = txtConnectionStringName.Text;
        }

        private void txtConnectionString_Validated(object sender, EventArgs e)
        {
            Properties.Settings.Default["ConnectionString"] = txtConnectionString.Text;
        }

        /// <summary>
        /// Only the Change button and caption are toggled, and the path label stays enabled;
        /// SiteLocation still returns null while cleared.
        /// </summary>
        private void chkLocal_CheckedChanged(object sender, EventArgs e)
        {
            btnSetLocal.Enabled = chkLocal.Checked;
            lblLocal.Enabled = chkLocal.Checked;
        }

        private void chkCentral_CheckedChanged(object sender, EventArgs e)
        {
            btnSetCentral.Enabled = chkCentral.Checked;
            lblCentral.Enabled = chkCentral.Checked;
        }

        private void chkToken_CheckedChanged(object sender, EventArgs e)
        {
            btnSetToken.Enabled = chkToken.Checked;
            lblToken.Enabled = chkToken.Checked;
        }
    }
}
