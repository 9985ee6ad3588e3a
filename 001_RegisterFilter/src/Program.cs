/*
 * Installs or removes an authentication filter for IIS web applications by editing their
 * web.config files and the Global Assembly Cache. Main reads the command line and chooses a
 * branch. Install shows a dialog for the site, central and security-token folders and the
 * membership provider details, puts three assemblies from the site's bin folder into the GAC, then
 * adds a membership provider and connection string to each config, plus SafeControl entries, an
 * HTTP module and default settings to the site's config. Uninstall stops IIS, strips those entries
 * and the assemblies, then restarts IIS. Config edits load files through ParseWebConfig, save only
 * when something changed, and report errors in message boxes instead of throwing.
 */
using System;
using com.cydalix.pinsafe;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Diagnostics;
using System.EnterpriseServices.Internal;

namespace RegisterFilter
{
    /// <summary>
    /// Static entry class with no fields; every value moves between methods through parameters, ref
    /// and out arguments.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Windows Forms dialogs such as FolderBrowserDialog need a single-threaded apartment, so
        /// Main must run in STA mode.
        /// </summary>
        [STAThreadAttribute]
        static int Main(string[] args)
        {
            // A null location means no folder was given on the command line; install is the
            // default action unless "-u" appears.
            string location = null;
            bool install = true;

            if (args != null && args.Length > 0)
            {
                // Up to two arguments are read in either order, and any beyond the second are
                // ignored. "-u" (any case) selects uninstall and anything else is a folder. For
                // example, "C:\site -u" and "-u C:\site" both give location C:\site with install
                // false. Two folder arguments leave the second one in place.
                if (String.Compare(args[0], "-u", true) == 0)
                    install = false;
                else
                    location = args[0];

                if (args.Length > 1)
                {
                    if (String.Compare(args[1], "-u", true) == 0)
                        install = false;
                    else
                        location = args[1];
                }
            }

            // A folder that was given but does not exist is replaced by the user's choice in a
            // folder browser, and cancelling leaves location null. With no folder argument this
            // step is skipped entirely.
            if (location != null && !Directory.Exists(location))
            {
                FolderBrowserDialog folderDlg = new FolderBrowserDialog();
                folderDlg.ShowNewFolderButton = false;
                location = (folderDlg.ShowDialog() == DialogResult.OK) ? folderDlg.SelectedPath : null;
            }

            if (install)
            {
                string centralLocation, secTokenLocation, providerName, connectionStringName, connectionString;
                // Cancelling the locations dialog ends the program with exit code 0, before any
                // assembly or config file is touched.
                if (!ShowLocations(ref location, out centralLocation, out secTokenLocation, out providerName, out connectionStringName, out connectionString))
                    return 0;

                // The trailing separator lets InstallGac append file names directly, so "C:\site"
                // becomes "C:\site\bin\PINsafeClient.dll".
                string binLocation = location + "\\bin\\";
                // The assemblies go into the GAC before any config edits, and the config edits
                // follow whether or not this step succeeded.
                InstallGac(binLocation);
                RegisterAll(location, centralLocation, secTokenLocation, providerName, connectionStringName, connectionString);
                return 1;
            }
            else
            {
                // With no folder given, the default is the folder two levels above the executable.
                // For example, C:\site\bin\RegisterFilter.exe is trimmed to C:\site\bin and then
                // to C:\site.
                if (location == null)
                {
                    location = Application.ExecutablePath;
                    int index = location.LastIndexOf('\\');
                    if (index > 0)
                    {
                        location = location.Substring(0, index);
                        index = location.LastIndexOf('\\');
                        if (index > 0)
                            location = location.Substring(0, index);
                    }

                    // The browser opens on the computed folder, and cancelling keeps that computed
                    // folder as the target.
                    FolderBrowserDialog folderDlg = new FolderBrowserDialog();
                    folderDlg.SelectedPath = location;
                    if (folderDlg.ShowDialog() == DialogResult.OK)
                        location = folderDlg.SelectedPath;
                }

                // The web server is stopped before the config and assemblies are touched, so the
                // worker processes release their hold on the cached libraries. It is restarted
                // after removal finishes, or fails, and each iisreset call blocks until it exits.
                Process iisReset = new Process();
                iisReset.StartInfo = new ProcessStartInfo("iisreset");
                iisReset.StartInfo.Arguments = "/stop";
                iisReset.Start();
                iisReset.WaitForExit();

                // Settings removal runs first, and its errors are swallowed by the empty catch so
                // that the filter and assemblies are still removed.
                PINsafeSettings settings = new PINsafeSettings(false);
                string file = location + "\\web.config";
                string binLocation = location + "\\bin\\";

                try { settings.RemoveSettings(file); }
                catch { }
                
                // The finally block restarts IIS even if UninstallGac throws, for example on an
                // exception other than SecurityException.
                try
                {
                    UnregisterFilter(file);
                    UninstallGac(binLocation);
                }
                finally
                {
                    // A fresh Process object is used for the second iisreset run.
                    iisReset = new Process();
                    iisReset.StartInfo = new ProcessStartInfo("iisreset");
                    iisReset.StartInfo.Arguments = "/start";
                    iisReset.Start();
                    iisReset.WaitForExit();
                }
                
                // Uninstall returns 1 whatever happened inside the removal steps.
                return 1;
            }
        }

        /// <summary>
        /// The dialog is seeded with the folder when one is known. On OK, all six values are copied
        /// out of the dialog and the method returns true. On cancel, empty strings are assigned
        /// because out parameters must be set on every path, and it returns false.
        /// </summary>
        private static bool ShowLocations(ref string location, out string centralLocation, out string secTokenLocation, out string providerName, out string connectionStringName, out string connectionString)
        {
            Locations locsDlg = (location != null) ? new Locations(location) : new Locations();
            if (locsDlg.ShowDialog() == DialogResult.OK)
            {
                location = locsDlg.SiteLocation;
                centralLocation = locsDlg.CentralLocation;
                secTokenLocation = locsDlg.SecurityTokenLocation;
                providerName = locsDlg.ProviderName;
                connectionStringName = locsDlg.ConnectionStringName;
                connectionString = locsDlg.ConnectionString;
                return true;
            }

            centralLocation = "";
            secTokenLocation = "";
            providerName = "";
            connectionStringName = "";
            connectionString = "";
            return false;
        }

        /// <summary>
        /// Expects a folder path ending in a separator. It installs the client, filter and login
        /// assemblies in that order. A SecurityException shows a message and skips the remaining
        /// installs, while any other exception propagates to Main.
        /// </summary>
        private static void InstallGac(string location)
        {
            try
            {
                Publish publish = new Publish();

                string file = location + "PINsafeClient.dll";
                                
                publish.GacInstall(file);

                file = location + "PINsafeSharepointFilter.dll";
                publish.GacInstall(file);

                file = location + "PINsafeLogin.dll";
                publish.GacInstall(file);
            }
            catch (System.Security.SecurityException)
            {
                MessageBox.Show("You do not have sufficient permissions to run this program");
            }
        }

        /// <summary>
        /// Mirrors InstallGac but removes the filter assembly first, then the client and login
        /// assemblies, using the same bin folder paths.
        /// </summary>
        private static void UninstallGac(string location)
        {
            try
            {
                Publish publish = new Publish();

                string file = location + "PINsafeSharepointFilter.dll";

                publish.GacRemove(file);

                file = location + "PINsafeClient.dll";
                                
                publish.GacRemove(file);

                file = location + "PINsafeLogin.dll";
                publish.GacRemove(file);
            }
            catch (System.Security.SecurityException)
            {
                MessageBox.Show("You do not have sufficient permissions to run this program");
            }
        }

        /// <summary>
        /// Updates the security-token config, then the central config, then the site config, and
        /// skips any location that is null. Only the site gets RegisterFilter, which also registers
        /// the provider there.
        /// </summary>
        private static void RegisterAll(string location, string centralLoc, string secTokLoc, string providerName, string connectionStringName, string connectionString)
        {
            string file;

            if (secTokLoc != null)
            {
                file = secTokLoc + "\\web.config";
                RegisterProvider(file, providerName, connectionStringName, connectionString);
            }

            if (centralLoc != null)
            {
                file = centralLoc + "\\web.config";
                RegisterProvider(file, providerName, connectionStringName, connectionString);
            }

            if (location != null)
            {
                file = location + "\\web.config";
                RegisterFilter(file, providerName, connectionStringName, connectionString);
            }
        }

        /// <summary>
        /// Loads one config, adds the provider and connection string, and saves. A missing file
        /// leaves doc null, so editing is skipped and only the error is shown. An XML parse failure
        /// leaves root null, with the same result.
        /// </summary>
        private static void RegisterProvider(string location, string providerName, string connectionStringName, string connectionString)
        {
            XmlDocument doc;
            XmlElement root;
            string errorMessage;

            try
            {
                bool modified = ParseWebConfig(location, out doc, out root, out errorMessage);

                if (doc != null && root != null)
                {
                    // The |= keeps a change made by ParseWebConfig (a newly created root) even
                    // when the provider entries already exist.
                    modified |= RegisterProvider(doc, root, providerName, connectionStringName, connectionString);

                    if (modified && errorMessage == null)
                    {
                        // Save failures get their own message naming the file; nothing is retried.
                        try { doc.Save(location); }
                        catch (Exception e1) { MessageBox.Show(e1.ToString(), "An error occurred saving the changes to \"" + location + "\"", MessageBoxButtons.OK, MessageBoxIcon.Error); }
                    }
                }

                if (errorMessage != null)
                    MessageBox.Show(errorMessage, "An error occurred registering a provider", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception e) { MessageBox.Show(e.ToString(), "An error occurred registering a provider", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        /// <summary>
        /// Ensures that system.web/membership/providers exists and that provider and
        /// connection-string entries with the given names are present. Returns true if any element
        /// was added. A second run on the same document adds nothing and returns false.
        /// </summary>
        private static bool RegisterProvider(XmlDocument doc, XmlElement root, string providerName, string connectionStringName, string connectionString)
        {
            bool modified = false;

            XmlElement systemWeb = root["system.web"];
            if (systemWeb == null)
            {
                systemWeb = doc.CreateElement("system.web");
                root.AppendChild(systemWeb);
                modified = true;
            }

            XmlElement membership = systemWeb["membership"];
            if (membership == null)
            {
                membership = doc.CreateElement("membership");
                systemWeb.AppendChild(membership);
                modified = true;
            }

            XmlElement providers = membership["providers"];
            if (providers == null)
            {
                providers = doc.CreateElement("providers");
                membership.AppendChild(providers);
                modified = true;
            }

            // GetElementsByTagName matches "add" elements at any depth under providers, not only
            // direct children. Names are compared case-insensitively, so an existing
            // "admembership" blocks adding "ADMembership".
            XmlNodeList providerList = providers.GetElementsByTagName("add");
            bool exists = false;
            foreach (XmlElement elem in providerList)
            {
                string name = elem.GetAttribute("name");

                if (String.Compare(name, providerName, true) == 0)
                {
                    exists = true;
                    break;
                }
            }

            if (!exists)
            {
                // The provider type and username attribute come from the user-scoped application
                // settings. enableSearchMethods is always written as "true".
                string provider = Properties.Settings.Default.ProviderStrongName;
                string usernameAttr = Properties.Settings.Default.UsernameAttr;
                XmlElement provElem = doc.CreateElement("add");
                provElem.SetAttribute("name", providerName);
                provElem.SetAttribute("type", provider);
                provElem.SetAttribute("connectionStringName", connectionStringName);
                provElem.SetAttribute("enableSearchMethods", "true");
                provElem.SetAttribute("attributeMapUsername", usernameAttr);
                providers.AppendChild(provElem);
                modified = true;
            }

            // A missing connectionStrings element is inserted before system.web instead of being
            // appended after it.
            XmlElement connStrings = root["connectionStrings"];
            if (connStrings == null)
            {
                connStrings = doc.CreateElement("connectionStrings");
                root.InsertBefore(connStrings, systemWeb);
                modified = true;
            }

            // Matching is by name only, so an existing entry with the same name keeps its own
            // connectionString even if the new value differs.
            XmlNodeList connStringList = connStrings.GetElementsByTagName("add");
            exists = false;
            foreach (XmlElement elem in connStringList)
            {
                string name = elem.GetAttribute("name");

                if (String.Compare(name, connectionStringName, true) == 0)
                {
                    exists = true;
                    break;
                }
            }

            if (!exists)
            {
                XmlElement connStringInfo = doc.CreateElement("add");
                connStringInfo.SetAttribute("name", connectionStringName);
                connStringInfo.SetAttribute("connectionString", connectionString);
                connStrings.AppendChild(connStringInfo);
                modified = true;
            }

            return modified;
        }

        /// <summary>
        /// Registers the site config. It parses the file, adds the provider, SafeControl entries,
        /// the HTTP module and appSettings, saves if anything changed, then writes default settings
        /// through a separate settings object.
        /// </summary>
        private static void RegisterFilter(string location, string providerName, string connectionStringName, string connectionString)
        {
            XmlDocument doc;
            XmlElement root;
            string errorMessage;

            try 
            {
                // parse the config file
                bool modified = ParseWebConfig(location, out doc, out root, out errorMessage);
                // A missing or unparsable file stops here, before any edit or settings write.
                if (errorMessage != null)
                {
                    MessageBox.Show(errorMessage, "An error occurred registering the filter", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // The site's own config also receives the provider and connection string, through
                // the same helper used for the other locations.
                modified |= RegisterProvider(doc, root, providerName, connectionStringName, connectionString);
                XmlElement elem = root["SharePoint"];
                if (elem == null)
                {
                    elem = doc.CreateElement("SharePoint");
                    root.AppendChild(elem);
                    modified = true;
                }

                XmlElement safeControls = elem["SafeControls"];
                if (safeControls == null)
                {
                    safeControls = doc.CreateElement("SafeControls");
                    elem.AppendChild(safeControls);
                    modified = true;
                }

                // Check if client and login dlls are already there
                XmlNodeList safeControlsList = safeControls.GetElementsByTagName("SafeControl");
                bool found = false, foundLogin = false;
                // Assembly attributes are matched by case-insensitive prefix, so "PINsafeClient,
                // Version=..." counts as the client. The loop stops once both assemblies are
                // found.
                foreach (XmlElement safeControl in safeControlsList)
                {
                    string value = safeControl.GetAttribute("Assembly");
                    if (value != null)
                    {
                        if (value.ToLower().StartsWith("pinsafeclient"))
                            found = true;
                        else if (value.ToLower().StartsWith("pinsafelogin"))
                            foundLogin = true;
                        if (found && foundLogin)
                            break;
                    }
                }

                // Only a missing entry is added, with fixed strong-name strings, so an existing
                // entry of another version is left as it is.
                if (!found)
                {
                    XmlElement safeControl = doc.CreateElement("SafeControl");
                    safeControl.SetAttribute("Assembly", "PINsafeClient, Version=1.0.0.0, Culture=neutral, PublicKeyToken=7410363c6f9a59d4");
                    safeControl.SetAttribute("Namespace", "com.cydalix.pinsafe");
                    safeControl.SetAttribute("TypeName", "*");
                    safeControl.SetAttribute("Safe", "True");
                    safeControls.AppendChild(safeControl);
                    modified = true;
                }

                if (!foundLogin)
                {
                    XmlElement safeControl = doc.CreateElement("SafeControl");
                    safeControl.SetAttribute("Assembly", "PINsafeLogin, Version=1.0.0.0, Culture=neutral, PublicKeyToken=7410363c6f9a59d4");
                    safeControl.SetAttribute("Namespace", "com.cydalix.pinsafe");
                    safeControl.SetAttribute("TypeName", "*");
                    safeControl.SetAttribute("Safe", "True");
                    safeControls.AppendChild(safeControl);
                    modified = true;
                }

                    // system.webServer elements
                    elem = root["system.webServer"];
                    if (elem == null)
                    {
                        elem = doc.CreateElement("system.webServer");
                        root.AppendChild(elem);
                        modified = true;
                    }

                    XmlElement modules = elem["modules"];
                    if (modules == null)
                    {
                        modules = doc.CreateElement("modules");
                        elem.AppendChild(modules);
                        modified = true;
                    }

                    // Looks for an existing filter module by name, case-insensitively. It also
                    // remembers a FederatedAuthentication entry as the insertion point.
                    XmlNodeList modulesList = modules.GetElementsByTagName("add");
                    found = false;
                    XmlElement fedAuth = null;
                    foreach (XmlElement module in modulesList)
                    {
                        string value = module.GetAttribute("name");
                        if (value != null)
                        {
                            // The break ends the scan, so fedAuth only reflects entries seen
                            // before the match; in that case no module is inserted, so it is not
                            // used.
                            if (String.Compare(value, "pinsafesharepointfilter", true) == 0)
                            {
                                found = true;
                                break;
                            }
                            else if (value != null && String.Compare(value, "FederatedAuthentication", true) == 0)
                                fedAuth = module;
                        }
                    }

                    if (!found)
                    {
                        XmlElement module = doc.CreateElement("add");
                        module.SetAttribute("name", "PINsafeSharepointFilter");
                        module.SetAttribute("type", "com.cydalix.Sharepoint.SharepointFilter");
                        // When a FederatedAuthentication entry exists, the new module is placed
                        // ahead of it in the list; otherwise it is appended at the end. If several
                        // such entries exist, the last one seen is used.
                        if (fedAuth == null)
                            modules.AppendChild(module);
                        else
                            modules.InsertBefore(module, fedAuth);
                        modified = true;
                    }

                // appSettings elems
                elem = root["appSettings"];
                // An appSettings element is created if absent, though this method puts nothing
                // inside it.
                if (elem == null)
                {
                    elem = doc.CreateElement("appSettings");
                    root.AppendChild(elem);
                    modified = true;
                }

                // The XML edits are saved before the settings object writes to the same path. A
                // failed save returns early, so the defaults are not written.
                if (modified)
                {
                    try { doc.Save(location); }
                    catch (Exception e1) { MessageBox.Show(e1.ToString(), "An error occurred saving the changes to \"" + location + "\"", MessageBoxButtons.OK, MessageBoxIcon.Error); return; }
                }

                // write the settings to web.config
                PINsafeSettings psSettings = new PINsafeSettings(false);
                // Defaults are applied first, and then the provider name overrides the membership
                // provider value. A false return from SaveSettings is reported rather than thrown.
                psSettings.SetDefaults();
                psSettings.MembershipProvider = providerName;

                if (!psSettings.SaveSettings(location))
                    MessageBox.Show("An error occurred saving default PINsafe settings to \"" + location + "\"", "Unable to save changes", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception e) { MessageBox.Show(e.ToString(), "An error occurred registering the filter", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        /// <summary>
        /// Loads a config file into doc and root. It returns true only when it had to create the
        /// root element. A missing file leaves doc and root null, and a parse error leaves root
        /// null; both cases set errorMessage and return false.
        /// </summary>
        private static bool ParseWebConfig(string location, out XmlDocument doc, out XmlElement root, out string errorMessage)
        {
            doc = null;
            root = null;
            errorMessage = null;
            if (File.Exists(location))
            {
                bool modified = false;
                doc = new XmlDocument();
                // With no resolver, loading does not fetch external resources such as DTDs or
                // external entities.
                doc.XmlResolver = null;
                // Only XmlException is caught here; other load errors such as access denied
                // propagate to the caller's catch.
                try { doc.Load(location); }
                catch (XmlException) { errorMessage = "\"" + location + "\" is not a valid XML file"; return false; }

                root = doc.DocumentElement;
                // If the document has no element root, an empty configuration element is added so
                // that callers always get a root to edit.
                if (root == null)
                {
                    root = doc.CreateElement("configuration");
                    doc.AppendChild(root);
                    modified = true;
                }

                return modified;
            }
            else
            {
                errorMessage = "The file \"" + location + "\" does not exist";
                return false;
            }
        }

        /// <summary>
        /// Removes the SafeControl entries and the module entry that RegisterFilter added. A
        /// missing file is a silent no-op. Provider, connection string and appSettings entries are
        /// left in place.
        /// </summary>
        private static void UnregisterFilter(string location)
        {
            if (File.Exists(location))
            {
                bool found = false;
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                try
                {
                    doc.Load(location);

                    XmlElement root = doc.DocumentElement;
                    if (root != null)
                    {
                        XmlElement elem = root["SharePoint"];
                        if (elem != null)
                        {
                            XmlElement safeControls = elem["SafeControls"];
                            if (safeControls != null)
                            {
                                // Find the client and login dlls
                                XmlNodeList safeControlsList = safeControls.GetElementsByTagName("SafeControl");
                                // Only the first matching SafeControl for each assembly is
                                // removed; any further duplicates remain.
                                XmlElement pinClient = null, pinLogin = null;
                                foreach (XmlElement safeControl in safeControlsList)
                                {
                                    string value = safeControl.GetAttribute("Assembly");
                                    if (value != null)
                                    {
                                        if (value.ToLower().StartsWith("pinsafeclient"))
                                        {
                                            pinClient = safeControl;
                                            found = true;
                                            if (pinLogin != null)
                                                break;
                                        }
                                        else if (value.ToLower().StartsWith("pinsafelogin"))
                                        {
                                            pinLogin = safeControl;
                                            found = true;
                                            if (pinClient != null)
                                                break;
                                        }
                                    }
                                }

                                // Removal happens after the loop because the node list from
                                // GetElementsByTagName is live, and removing during enumeration
                                // would change it.
                                if (pinClient != null)
                                    safeControls.RemoveChild(pinClient);
                                if (pinLogin != null)
                                    safeControls.RemoveChild(pinLogin);
                            }
                        }

                        elem = root["system.webServer"];
                        if (elem != null)
                        {
                            XmlElement modules = elem["modules"];
                            if (modules != null)
                            {
                                XmlNodeList moduleList = modules.GetElementsByTagName("add");
                                XmlElement module = null;
                                foreach (XmlElement aModule in moduleList)
                                {
                                    string name = aModule.GetAttribute("name");
                                    // The name is matched case-insensitively, and only the first
                                    // matching module is removed.
                                    if (name != null && String.Compare(name, "pinsafesharepointfilter", true) == 0)
                                    {
                                        module = aModule;
                                        found = true;
                                        break;
                                    }
                                }

                                if (module != null)
                                    modules.RemoveChild(module);
                            }
                        }
                    }

                    // The file is rewritten only if at least one entry was found, so an untouched
                    // config keeps its original bytes.
                    if (found)
                        doc.Save(location);
                }
                catch (Exception e) { MessageBox.Show(e.ToString(), "An error occurred uninstalling the filter", MessageBoxButtons.OK, MessageBoxIcon.Error); }
            }
        }
    }
}
