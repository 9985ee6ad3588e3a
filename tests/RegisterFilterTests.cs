/*
 * Calls RegisterFilter's private static register and unregister methods by reflection on three
 * web.config files in a temporary folder. The site file already has a module and an unrelated app
 * setting, the central file is bare, and the token file has an empty system.web. The tests check
 * that entries are written once even after a second run, that foreign entries survive, and that
 * unregistering together with RemoveSettings leaves the membership provider in place. A third test
 * drives the Locations dialog with its saved user settings.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using com.cydalix.pinsafe;
using RegisterFilter;
using Xunit;

namespace Tests
{
    /// <summary>
    /// RegisterFilter's register and uninstall paths, on web.config files in a temporary folder.
    /// </summary>
    public class RegisterFilterTests : IDisposable
    {
        /// <summary>
        /// Program is looked up by name in the assembly that holds Locations.
        /// </summary>
        private static readonly Type program = typeof(RegisterFilter.Locations).Assembly.GetType("RegisterFilter.Program");
        private readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string site, central, token;

        public RegisterFilterTests()
        {
            // The existing module and the Other app setting let the tests check where the filter
            // module is inserted and that foreign entries survive.
            site = Folder("80", "<configuration><system.webServer><modules><add name=\"FederatedAuthentication\" type=\"F\" /></modules></system.webServer>" +
                "<appSettings><add key=\"Other\" value=\"kept\" /></appSettings></configuration>");
            central = Folder("2010", "<configuration />");
            token = Folder("SecurityToken", "<configuration><system.web /></configuration>");
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        private string Folder(string name, string webConfig)
        {
            string folder = Path.Combine(root, name);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "web.config"), webConfig);
            return folder;
        }

        private static void Call(string method, params object[] args)
        {
            // The target is null because the method is static; a wrong name leaves GetMethod
            // returning null.
            program.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }

        private static XmlDocument Load(string folder)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(folder, "web.config"));
            return doc;
        }

        private void RegisterAll()
        {
            // Arguments, in order: the three folders, the provider name, the connection string
            // name and the connection string.
            Call("RegisterAll", site, central, token, "PINsafeMembership", "PINsafeAD", "LDAP://dc.local/dc=local");
        }

        [Fact]
        public void RegisterWritesAllThreeFilesOnce()
        {
            RegisterAll();
            // A second run checks that registering adds nothing twice, since Assert.Single fails
            // on a duplicate.
            RegisterAll();

            foreach (string folder in new[] { site, central, token })
            {
                XmlDocument doc = Load(folder);
                Assert.Single(doc.SelectNodes("/configuration/system.web/membership/providers/add[@name='PINsafeMembership' and @connectionStringName='PINsafeAD']"));
                Assert.Single(doc.SelectNodes("/configuration/connectionStrings/add[@name='PINsafeAD' and @connectionString='LDAP://dc.local/dc=local']"));
            }

            XmlDocument siteDoc = Load(site);
            XmlNodeList safeControls = siteDoc.SelectNodes("/configuration/SharePoint/SafeControls/SafeControl");
            // Only the site file gets safe controls, and PINsafeClient is expected before
            // PINsafeLogin.
            Assert.Equal(2, safeControls.Count);
            Assert.StartsWith("PINsafeClient,", ((XmlElement)safeControls[0]).GetAttribute("Assembly"));
            Assert.StartsWith("PINsafeLogin,", ((XmlElement)safeControls[1]).GetAttribute("Assembly"));
            XmlNodeList modules = siteDoc.SelectNodes("/configuration/system.webServer/modules/add/@name");
            // The filter module is expected to come before the module that was already there.
            Assert.Equal(new[] { "PINsafeSharepointFilter", "FederatedAuthentication" }, new[] { modules[0].Value, modules[1].Value });
            Assert.Equal(2, modules.Count);
            Assert.NotNull(siteDoc.SelectSingleNode("/configuration/appSettings/add[@key='Other' and @value='kept']"));
            // The central file is expected to get no such section.
            Assert.Null(Load(central).SelectSingleNode("//SharePoint"));

            // Registering also writes the filter settings, enabled and naming the membership
            // provider.
            PINsafeSettings settings = new PINsafeSettings(false);
            Assert.True(settings.LoadSettings(Path.Combine(site, "web.config")));
            Assert.True(settings.FilterEnabled);
            Assert.Equal("PINsafeMembership", settings.MembershipProvider);
        }

        [Fact]
        public void UninstallRemovesTheFilterAndKeepsTheRest()
        {
            RegisterAll();
            string file = Path.Combine(site, "web.config");

            // RemoveSettings drops the filter's app settings; UnregisterFilter is expected to
            // remove the module and safe controls but keep the membership provider.
            new PINsafeSettings(false).RemoveSettings(file);
            Call("UnregisterFilter", file);

            XmlDocument doc = Load(site);
            Assert.Empty(doc.SelectNodes("/configuration/appSettings/add[starts-with(@key, 'PINsafe')]"));
            Assert.NotNull(doc.SelectSingleNode("/configuration/appSettings/add[@key='Other' and @value='kept']"));
            Assert.Empty(doc.SelectNodes("/configuration/SharePoint/SafeControls/SafeControl"));
            Assert.Equal("FederatedAuthentication", doc.SelectSingleNode("/configuration/system.webServer/modules/add/@name").Value);
            Assert.Single(doc.SelectNodes("/configuration/system.webServer/modules/add"));
            Assert.NotNull(doc.SelectSingleNode("/configuration/system.web/membership/providers/add[@name='PINsafeMembership']"));
            // With no PINsafe key left, loading reports that nothing was found.
            Assert.False(new PINsafeSettings(false).LoadSettings(file));
        }

        [Fact]
        public void LocationsTakeSavedPathsLeaveOutUncheckedAndSaveOnRegister()
        {
            // Settings.Default is read through ApplicationSettingsBase, so values are reached by
            // name with the string indexer.
            ApplicationSettingsBase saved = (ApplicationSettingsBase)program.Assembly.GetType("RegisterFilter.Properties.Settings").GetProperty("Default").GetValue(null);
            // Starts from no saved user settings: Mono keeps them in <local data>/<company>/Tests_*.
            foreach (string company in Directory.GetDirectories(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)))
            {
                foreach (string folder in Directory.GetDirectories(company, "Tests_*"))
                    Directory.Delete(folder, true);
            }
            // Reload re-reads after the stored files are deleted, so every value starts from its
            // default.
            saved.Reload();
            // The saved central path should show up as the dialog's CentralLocation.
            saved["CentralAdminPath"] = central;
            try
            {
                using (Locations locations = new Locations(site))
                {
                    Func<string, object> field = name => typeof(Locations).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(locations);
                    ((CheckBox)field("chkToken")).Checked = false;
                    Assert.Equal(site, locations.SiteLocation);
                    Assert.Equal(central, locations.CentralLocation);
                    Assert.Null(locations.SecurityTokenLocation);
                    Assert.Equal("ADMembership", locations.ProviderName);

                    // Apply should close with OK and save the paths and the provider's strong
                    // name.
                    typeof(Locations).GetMethod("btnApply_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(locations, new object[] { null, EventArgs.Empty });
                    Assert.Equal(DialogResult.OK, locations.DialogResult);
                }
                // Reloading reads back from disk, which proves that the values were saved.
                saved.Reload();
                Assert.Equal(central, saved["CentralAdminPath"]);
                Assert.StartsWith("System.Web.Security.ActiveDirectoryMembershipProvider", (string)saved["ProviderStrongName"]);
            }
            finally
            {
                // Runs in finally, so the next run starts without a saved central path.
                saved["CentralAdminPath"] = "";
                saved.Save();
            }
        }
    }
}
