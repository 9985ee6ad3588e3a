/*
 * Drives the configuration form by reflection against a throwaway site folder, checking that it
 * shows the saved settings, writes edits back through PINsafeSettings and asks before exit. Each
 * test gets its own random temporary folder, whose web.config starts as a bare configuration
 * element and is deleted in Dispose. Private controls and handlers are reached by their field and
 * method names, so renaming them in the form breaks these tests. Message boxes that the form opens
 * during its exit check are answered by a timer that sets their DialogResult.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using com.cydalix.pinsafe;
using ConfigApp;
using Xunit;

// Windows Forms under Mono is not safe to use from parallel tests.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// ConfigApp's form as Program joins it: AppLocation, then Load, then its own save path.
    /// </summary>
    public class ConfigAppTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every fact, so each test gets its own random folder.
        /// </summary>
        private readonly string site = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public ConfigAppTests()
        {
            Directory.CreateDirectory(site);
            // An empty configuration root holds no setting, so LoadSettings on it returns false;
            // SiteWithoutSettingsIsNotValid relies on that.
            File.WriteAllText(Path.Combine(site, "web.config"), "<configuration />");
        }

        public void Dispose()
        {
            Directory.Delete(site, true);
        }

        private static T Control<T>(ConfigForm form, string name)
        {
            // A wrong name gives a null FieldInfo and a NullReferenceException; a wrong T gives an
            // InvalidCastException.
            return (T)typeof(ConfigForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private static object Call(ConfigForm form, string method, params object[] args)
        {
            // Exceptions thrown inside the invoked method arrive wrapped in a
            // TargetInvocationException.
            return typeof(ConfigForm).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }

        /// <summary>
        /// Runs the form's exit check and answers each message box it shows with the next answer.
        /// </summary>
        private static bool AllowExit(ConfigForm form, params DialogResult[] answers)
        {
            // Answers are used in order; if more boxes open than answers were given, Dequeue
            // throws InvalidOperationException.
            Queue<DialogResult> queue = new Queue<DialogResult>(answers);
            // A Windows Forms timer ticks on the message loop that a modal box keeps pumping, so
            // the ticks arrive while AllowExit is waiting.
            using (Timer timer = new Timer { Interval = 200 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (Form open in Application.OpenForms)
                    {
                        if (open != form)
                        {
                            // Setting DialogResult on a modal form closes it with that answer.
                            open.DialogResult = queue.Dequeue();
                            break;
                        }
                    }
                };
                timer.Start();
                // Returning inside the using disposes the timer, so no tick outlives the check.
                return (bool)Call(form, "AllowExit");
            }
        }

        private PINsafeSettings Saved()
        {
            // Built with load false, it takes nothing from the test process's own configuration
            // and reads only what the site's web.config holds.
            PINsafeSettings settings = new PINsafeSettings(false);
            Assert.True(settings.LoadSettings(Path.Combine(site, "web.config")));
            return settings;
        }

        [Fact]
        public void FormShowsAndSavesTheSiteSettings()
        {
            PINsafeSettings settings = new PINsafeSettings(false);
            settings.SetDefaults();
            settings.Server = "pinsafe.local";
            settings.Port = 8443;
            settings.Ssl = true;
            settings.AllowNonPINsafeUsers = true;
            settings.RedirectUrl = "/guests";
            // Ssl true should show as index 1 of drpSecure; AllowNonPINsafeUsers true with a
            // RedirectUrl should show as index 2 of drpUnknownUsers.
            settings.ExcludedPaths = new[] { "/public", "./_layouts/images" };
            Assert.True(settings.SaveSettings(Path.Combine(site, "web.config")));

            using (ConfigForm form = new ConfigForm { AppLocation = site })
            {
                Assert.True(form.SettingsValid);
                // The form is never shown, so its Load handler is invoked directly.
                Call(form, "ConfigForm_Load", form, EventArgs.Empty);
                Assert.Equal("pinsafe.local", Control<TextBox>(form, "txtServer").Text);
                Assert.Equal("8443", Control<TextBox>(form, "txtPort").Text);
                Assert.Equal(1, Control<ComboBox>(form, "drpSecure").SelectedIndex);
                Assert.Equal(2, Control<ComboBox>(form, "drpUnknownUsers").SelectedIndex);
                Assert.Equal("/guests", Control<TextBox>(form, "txtRedirectUrl").Text);
                // The excluded paths are expected one per line, in their saved order.
                Assert.Equal(settings.ExcludedPaths, Control<TextBox>(form, "txtExcPaths").Lines);

                Control<TextBox>(form, "txtServer").Text = "other.local";
                // The test expects a port that does not parse to leave the stored 8443 in place.
                Control<TextBox>(form, "txtPort").Text = "not a port";
                // Index 1 is expected to save AllowNonPINsafeUsers true and to clear the redirect
                // URL.
                Control<ComboBox>(form, "drpUnknownUsers").SelectedIndex = 1;
                Call(form, "SaveSettings");
                PINsafeSettings saved = Saved();
                Assert.Equal("other.local", saved.Server);
                Assert.Equal(8443, saved.Port);
                Assert.True(saved.AllowNonPINsafeUsers);
                Assert.Equal("", saved.RedirectUrl);

                // Index 0 is expected to save AllowNonPINsafeUsers false.
                Control<ComboBox>(form, "drpUnknownUsers").SelectedIndex = 0;
                Call(form, "SaveSettings");
                Assert.False(Saved().AllowNonPINsafeUsers);
                Assert.True(form.SettingsValid);

                // With the file gone, PINsafeSettings.SaveSettings catches the load failure and
                // returns false, and the form is expected to report that through SettingsValid.
                File.Delete(Path.Combine(site, "web.config"));
                Control<TextBox>(form, "txtServer").Text = "third.local";
                Call(form, "SaveSettings");
                Assert.False(form.SettingsValid);
            }
        }

        [Fact]
        public void CloseKeepsEditsAfterCancelAndSavesThemOnYes()
        {
            PINsafeSettings settings = new PINsafeSettings(false);
            settings.SetDefaults();
            Assert.True(settings.SaveSettings(Path.Combine(site, "web.config")));

            using (ConfigForm form = new ConfigForm { AppLocation = site })
            {
                Call(form, "ConfigForm_Load", form, EventArgs.Empty);
                Control<TextBox>(form, "txtServer").Text = "other.local";
                // Cancel must refuse the exit and write nothing, so the saved server is still the
                // default.
                Assert.False(AllowExit(form, DialogResult.Cancel));
                Assert.Equal("localhost", Saved().Server);
                // Yes to saving, then No to restarting IIS.
                Assert.True(AllowExit(form, DialogResult.Yes, DialogResult.No));
                Assert.Equal("other.local", Saved().Server);
            }
        }

        [Fact]
        public void SiteWithoutSettingsIsNotValid()
        {
            // The bare web.config holds no setting, so the form cannot load any.
            using (ConfigForm form = new ConfigForm { AppLocation = site })
            {
                Assert.False(form.SettingsValid);
            }
        }
    }
}
