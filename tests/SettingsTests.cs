/*
 * Checks that PINsafeSettings returns false when loading or saving a missing or non-XML file,
 * reads an appSettings file, and keeps values through a save and a fresh load.
 */
using System.IO;
using System.Xml;
using com.cydalix.pinsafe;
using Xunit;

namespace Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsFileRules()
        {
            string file = Path.GetTempFileName();
            try
            {
                PINsafeSettings settings = new PINsafeSettings(false);
                // The suffix makes a path that does not exist, so both calls must report failure.
                Assert.False(settings.LoadSettings(file + ".missing"));
                Assert.False(settings.SaveSettings(file + ".missing"));
                File.WriteAllText(file, "not xml");
                Assert.False(settings.LoadSettings(file));
                Assert.False(settings.SaveSettings(file));

                File.WriteAllText(file, "<configuration><appSettings><add key=\"PINsafe.Port\" value=\"x\" />" +
                    "<add key=\"PINsafe.ExcludedPaths\" value=\";/a;;./b/c;\" /><add key=\"PINsafe.Server\" value=\"pinsafe.local\" /></appSettings></configuration>");
                Assert.True(settings.LoadSettings(file));
                // Empty segments between semicolons are dropped, so ";/a;;./b/c;" yields two
                // paths.
                Assert.Equal(new[] { "/a", "./b/c" }, settings.ExcludedPaths);
                Assert.Equal("pinsafe.local", settings.Server);
                Assert.True(settings.FilterEnabled);
                // Whatever Port holds after the non-numeric "x" is kept to compare after the round
                // trip.
                int defaultPort = settings.Port;

                settings.Ssl = true;
                Assert.True(settings.SaveSettings(file));
                PINsafeSettings reread = new PINsafeSettings(false);
                Assert.True(reread.LoadSettings(file));
                Assert.True(reread.Ssl);
                Assert.Equal(defaultPort, reread.Port);
                Assert.Equal(new[] { "/a", "./b/c" }, reread.ExcludedPaths);
                XmlDocument doc = new XmlDocument();
                doc.Load(file);
                // Saving must update the existing Server entry, not add a second one.
                Assert.Single(doc.SelectNodes("//add[@key='PINsafe.Server']"));
            }
            finally
            {
                // Runs even when an assertion fails, so the temp file is always removed.
                File.Delete(file);
            }
        }
    }
}
