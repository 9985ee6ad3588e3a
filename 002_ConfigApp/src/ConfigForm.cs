/*
 * Lets an administrator edit the PINsafe filter settings held in a Sharepoint application's
 * web.config through a Windows form. Setting AppLocation loads the file into one shared
 * PINsafeSettings object. The Load event loads it again and copies each value into the controls,
 * and CheckValues copies the controls back into that same object, returning whether anything
 * differed. Saving writes the object back to the file. The settingsValid and settingsChanged flags
 * carry the outcome of the last load or write to AllowExit, which decides whether the form may
 * close and whether to offer an IIS restart.
 */
using System;
using System.Windows.Forms;
using com.cydalix.pinsafe;

namespace ConfigApp
{
    public partial class ConfigForm : Form
    {
        /// <summary>
        /// The single settings object that every load, edit and save works on; CheckValues changes
        /// it directly, so it can hold unsaved edits until they are written or the file is
        /// reloaded.
        /// </summary>
        private readonly PINsafeSettings settings = new PINsafeSettings(false);
        /// <summary>
        /// Starts true and is overwritten by each load or save; Program reads it through
        /// SettingsValid before showing the form.
        /// </summary>
        private bool settingsValid = true;
        string appLocation;
        /// <summary>
        /// True once a write has succeeded and the restart prompt in AllowExit has not yet been
        /// shown.
        /// </summary>
        bool settingsChanged;
        string configFile;

        /// <summary>
        /// Must be set before the form loads: the setter derives configFile, e.g. C:\Sites\App
        /// gives C:\Sites\App\web.config, and loads it at once so that SettingsValid reflects
        /// whether the file could be read.
        /// </summary>
        public string AppLocation
        {
            get
            {
                return appLocation;
            }
            set
            {
                appLocation = value;
                configFile = appLocation + "\\web.config";
                settingsValid = settings.LoadSettings(configFile);
            }
        }

        public bool SettingsValid
        {
            get
            {
                return settingsValid;
            }
        }

        public ConfigForm()
        {
            InitializeComponent();
            settingsChanged = false;
        }

        /// <summary>
        /// settingsChanged is set only when something differed and the write succeeded; a failed
        /// write leaves it false, so no restart is offered, and clears settingsValid.
        /// </summary>
        private void SaveSettings()
        {
            if (CheckValues())
            {
                settingsValid = settings.SaveSettings(configFile);
                if (settingsValid)
                {
                    settingsChanged = true;
                }
            }
        }

        /// <summary>
        /// Reloads the file and fills every control from it; a failed load leaves the controls
        /// untouched. The confirm box gets the same secret, so an unchanged secret passes
        /// CheckSecret.
        /// </summary>
        private void SetValues()
        {
            settingsValid = settings.LoadSettings(configFile);
            if (settingsValid)
            {
                txtServer.Text = settings.Server;
                txtPort.Text = settings.Port.ToString();
                txtContext.Text = settings.Context;
                txtSecret.Text = settings.Secret;
                txtSecret2.Text = settings.Secret;
                // Item 1 of drpSecure is https and item 0 is http, so Ssl true selects 1.
                drpSecure.SelectedIndex = (settings.Ssl) ? 1 : 0;
                chkSelfSigned.Checked = settings.AcceptSelfSigned;
                chkShowImage.Checked = settings.ShowTURing;
                // Maps the two stored values onto the three choices: not allowed gives 0, allowed
                // with no redirect URL gives 1, and allowed with a URL gives 2 and shows the URL.
                if (settings.AllowNonPINsafeUsers)
                {
                    if (String.IsNullOrEmpty(settings.RedirectUrl))
                    {
                        drpUnknownUsers.SelectedIndex = 1;
                        lblRedirectUrl.Enabled = false;
                        txtRedirectUrl.Enabled = false;
                    }
                    else
                    {
                        drpUnknownUsers.SelectedIndex = 2;
                        lblRedirectUrl.Enabled = true;
                        txtRedirectUrl.Enabled = true;
                        txtRedirectUrl.Text = settings.RedirectUrl;
                    }
                }
                else
                {
                    drpUnknownUsers.SelectedIndex = 0;
                    lblRedirectUrl.Enabled = false;
                    txtRedirectUrl.Enabled = false;
                }
                txtAuthDomain.Text = settings.AuthenticationDomain;
                txtLogonPath.Text = settings.LogonUrl;
                txtLogoffPath.Text = settings.LogoffUrl;
                txtAuthPath.Text = settings.AuthUrl;
                txtWebApp.Text = settings.WebApplication;
                txtExcPaths.Lines = settings.ExcludedPaths;
            }
        }

        /// <summary>
        /// An unchanged secret passes without looking at the confirm box; a changed one must match
        /// it exactly. For example, stored abc with typed xyz and confirm xyz passes, while typed
        /// xyz and confirm xy shows the error and focuses the confirm box.
        /// </summary>
        private bool CheckSecret()
        {
            bool result;
            if (txtSecret.Text == settings.Secret)
            {
                result = true;
            }
            else if (txtSecret.Text != txtSecret2.Text)
            {
                MessageBox.Show("Secrets do not match", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                txtSecret2.Focus();
                result = false;
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Copies each control value into settings as it compares, and returns true if any
        /// differed. The caller then decides whether those edits are written or discarded by
        /// reloading.
        /// </summary>
        private bool CheckValues()
        {
            bool changed = false;
            if (txtServer.Text != settings.Server)
            {
                settings.Server = txtServer.Text;
                changed = true;
            }
            int port;
            // Port text that does not parse as an integer is ignored, leaving the stored port as
            // it was.
            if ((int.TryParse(txtPort.Text, out port)) && (port != settings.Port))
            {
                settings.Port = port;
                changed = true;
            }
            if (txtContext.Text != settings.Context)
            {
                settings.Context = txtContext.Text;
                changed = true;
            }
            if (txtSecret.Text != settings.Secret)
            {
                settings.Secret = txtSecret.Text;
                changed = true;
            }
            // Changes Ssl only when the selected item disagrees with it; with nothing selected
            // (index -1) neither condition holds.
            if (((drpSecure.SelectedIndex == 0) && settings.Ssl) ||
                ((drpSecure.SelectedIndex == 1) && (!settings.Ssl)))
            {
                settings.Ssl = (drpSecure.SelectedIndex == 1);
                changed = true;
            }
            if (chkSelfSigned.Checked != settings.AcceptSelfSigned)
            {
                settings.AcceptSelfSigned = chkSelfSigned.Checked;
                changed = true;
            }
            if (chkShowImage.Checked != settings.ShowTURing)
            {
                settings.ShowTURing = chkShowImage.Checked;
                changed = true;
            }
            // Index 1 allows users without a redirect and clears any stored URL. Index 2 allows
            // them and stores the URL box. Index 0 or no selection turns them off and clears the
            // URL.
            switch (drpUnknownUsers.SelectedIndex)
            {
                case 1:
                    if (!settings.AllowNonPINsafeUsers) 
                    { 
                        settings.AllowNonPINsafeUsers = true; 
                        changed = true;
                    }
                    if (!String.IsNullOrEmpty(settings.RedirectUrl))
                    {
                        settings.RedirectUrl = "";
                        changed = true;
                    }
                    break;
                case 2:
                    if (!settings.AllowNonPINsafeUsers)
                    {
                        settings.AllowNonPINsafeUsers = true;
                        settings.RedirectUrl = txtRedirectUrl.Text;
                        changed = true;
                    }
                    else if ((settings.RedirectUrl == null) ||
                            (String.Compare(settings.RedirectUrl, txtRedirectUrl.Text, true) != 0))
                    {
                        // The URL is compared ignoring case, so an edit that only changes letter
                        // case, e.g. /Login to /login, is not recorded.
                        settings.RedirectUrl = txtRedirectUrl.Text;
                        changed = true;
                    }
                    break;
                default:
                    if (settings.AllowNonPINsafeUsers)
                    {
                        settings.AllowNonPINsafeUsers = false;
                        settings.RedirectUrl = "";
                        changed = true;
                    }
                    break;
            }
            if (txtAuthDomain.Text != settings.AuthenticationDomain)
            {
                settings.AuthenticationDomain = txtAuthDomain.Text;
                changed = true;
            }
            if (txtLogonPath.Text != settings.LogonUrl)
            {
                settings.LogonUrl = txtLogonPath.Text;
                changed = true;
            }
            if (txtLogoffPath.Text != settings.LogoffUrl)
            {
                settings.LogoffUrl = txtLogoffPath.Text;
                changed = true;
            }
            if (txtAuthPath.Text != settings.AuthUrl)
            {
                settings.AuthUrl = txtAuthPath.Text;
                changed = true;
            }
            if (txtWebApp.Text != settings.WebApplication)
            {
                settings.WebApplication = txtWebApp.Text;
                changed = true;
            }
            // Excluded paths are compared line by line with exact string equality; a different
            // line count replaces the whole list without comparing entries.
            string[] updPaths = txtExcPaths.Lines;
            string[] curPaths = settings.ExcludedPaths;
            if (updPaths.Length != curPaths.Length)
            {
                settings.ExcludedPaths = updPaths;
                changed = true;
            }
            else
            {
                for (int i = 0; i < updPaths.Length; i++)
                {
                    if (updPaths[i] != curPaths[i])
                    {
                        settings.ExcludedPaths = updPaths;
                        changed = true;
                        break;
                    }
                }
            }
            return changed;
        }

        /// <summary>
        /// Returns whether the form may close, and a secret mismatch keeps it open. Remaining
        /// differences prompt Yes to write, No to close without writing or offering a restart, or
        /// Cancel to reload and stay open. A failed load or write is reported but still lets the
        /// form close. A successful write leads to the restart offer and clears settingsChanged, so
        /// it is asked only once.
        /// </summary>
        private bool AllowExit()
        {
            bool result;
            if (CheckSecret())
            {
                // After Save the values are already in settings, so this finds nothing different.
                if (CheckValues())
                {
                    var res = MessageBox.Show("Save your changes before exiting?", "Program Closing", MessageBoxButtons.YesNoCancel);
                    switch (res)
                    {
                        case DialogResult.Yes:
                            // CheckValues has already copied the values, so write them as they are.
                            settingsValid = settingsChanged = settings.SaveSettings(configFile);
                            break;
                        case DialogResult.No:
                            return true;
                        case DialogResult.Cancel:
                            // Put back what the file holds, so the edits still count as unsaved.
                            settings.LoadSettings(configFile);
                            return false;
                    }
                }
                // settingsValid is false when the last load or save failed.
                if (!settingsValid)
                {
                    MessageBox.Show("Unable to save settings changes to \"" + configFile + "\"", "Error saving changes", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    result = true;
                }
                else if (settingsChanged)
                {
                    var res = MessageBox.Show("Some configuration settings have been changed. You must restart IIS to implement these changes. Restart Now?", "Restart IIS", MessageBoxButtons.YesNo);
                    if (res == DialogResult.Yes)
                    {
                        // Send notification to IIS to force reload of settings
                        ResetIIS();
                    }
                    settingsChanged = false;
                    result = true;
                }
                else
                {
                    result = true;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Runs iisreset with /noforce and blocks the form until it exits; an exit code of 0 is
        /// reported as a successful restart.
        /// </summary>
        private static void ResetIIS()
        {
            // Send notification to IIS to force reload of settings
            var p = System.Diagnostics.Process.Start("iisreset", "/noforce");
            p.WaitForExit();
            if (p.ExitCode == 0)
            {
                MessageBox.Show("IIS has been restarted", "Restart IIS", MessageBoxButtons.OK);
            }
            else
            {
                MessageBox.Show("IIS could not be restarted", "Restart IIS", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Once the secrets match, this writes only if something differed, then goes through
        /// AllowExit. AllowExit finds nothing unsaved and, after a failed write, reports it again
        /// and allows closing, so Save closes the form whenever the secret check passes.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            if (CheckSecret())
            {
                SaveSettings();
                if (!settingsValid)
                {
                    MessageBox.Show("Unable to save settings changes to \"" + configFile + "\"", "Error saving changes", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                if (AllowExit())
                {
                    Close();
                }
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            if (AllowExit())
            {
                Close();
            }
        }

        private void ConfigForm_Load(object sender, EventArgs e)
        {
            SetValues();
        }

        /// <summary>
        /// Only the text box is switched here; item 2 is Redirect to URL.
        /// </summary>
        private void drpUnknownUsers_SelectedIndexChanged(object sender, EventArgs e)
        {
            txtRedirectUrl.Enabled = (drpUnknownUsers.SelectedIndex == 2);
        }
    }
}
