/*
 * Finds the Sharepoint application folder, from the first command-line argument when it names an
 * existing folder or else from a folder picker, then opens the configuration form on that folder's
 * web.config. Declining either the not-found warning or the picker ends the program. A settings
 * file that cannot be loaded is reported instead of showing the form.
 */
using System;
using System.Windows.Forms;

namespace ConfigApp
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            string location = null;
            // Check command line args
            if ((args != null) && (args.Length > 0))
            {
                // An existing folder is used as given and further arguments are ignored. For a
                // missing one, OK falls through to the folder picker and Cancel exits.
                if (System.IO.Directory.Exists(args[0]))
                {
                    location = args[0];
                }
                else
                {
                    // Prompt for correct location
                    if (MessageBox.Show(string.Format("Folder '{0}' does not exist. Please select a folder.", args[0]), "Folder not found", MessageBoxButtons.OKCancel, MessageBoxIcon.Error) == DialogResult.Cancel)
                    {
                        return;
                    }
                }
            }
            if (location == null)
            {
                var dlg = new FolderBrowserDialog
                {
                    Description = "Please select the root folder for the Sharepoint application",
                    ShowNewFolderButton = false
                };
                // Cancelling the dialog ends the program.
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    location = dlg.SelectedPath;
                }
                else
                {
                    return;
                }
            }
            // Setting AppLocation loads the settings immediately, so SettingsValid can be checked
            // before the message loop starts.
            var cDlg = new ConfigForm
                           {
                               AppLocation = location,
                           };
            if (cDlg.SettingsValid)
            {
                Application.Run(cDlg);
            }
            else
            {
                MessageBox.Show("Unable to load the settings from \"" + location + "\"", "Error loading PINsafe settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
