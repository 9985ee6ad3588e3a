/*
 * Tests the filter module end to end: stubs/farm.sh starts a farm on a free loopback port, the
 * filter's settings go into its web.config, and raw HTTP requests check redirects, cookie renewal,
 * excluded paths and sign-out. The settings are then removed and the farm is stopped. Cookies come
 * from FilterTests.MakeCookie, signed with the same secret that is written to the config.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using com.cydalix.pinsafe;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The filter module in the stand-in farm that stubs/farm.sh serves, met over HTTP.
    /// </summary>
    public class FarmTests
    {
        private const string SECRET = "farm secret";

        /// <summary>
        /// Starts at the test binary's folder and climbs until one holds stubs/farm.sh; a non-zero
        /// exit of the script fails the test.
        /// </summary>
        private static void Farm(params string[] args)
        {
            string repo = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(repo, "stubs", "farm.sh")))
                repo = Path.GetDirectoryName(repo.TrimEnd('/'));

            // Each argument is wrapped in double quotes, so paths with spaces stay whole.
            ProcessStartInfo start = new ProcessStartInfo("bash", "\"" + Path.Combine(repo, "stubs", "farm.sh") + "\" \"" + String.Join("\" \"", args) + "\"");
            start.UseShellExecute = false;
            using (Process farm = Process.Start(start))
            {
                farm.WaitForExit();
                Assert.Equal(0, farm.ExitCode);
            }
        }

        private static HttpWebResponse Get(string url, string cookies)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            // Without following redirects, a 302 and its Location header are seen exactly as sent.
            request.AllowAutoRedirect = false;
            if (cookies != null)
                request.Headers.Add("Cookie", cookies);
            // HttpWebRequest throws WebException on error statuses; returning its Response lets
            // callers assert any status, while failures with no response still throw.
            try { return (HttpWebResponse)request.GetResponse(); }
            catch (WebException e) when (e.Response != null) { return (HttpWebResponse)e.Response; }
        }

        /// <summary>
        /// The site restarts after its web.config changes; waits until it answers with status.
        /// </summary>
        private static void WaitFor(string url, HttpStatusCode status)
        {
            // 120 tries 500 ms apart wait about one minute.
            for (int i = 0; i < 120; i++)
            {
                using (HttpWebResponse response = Get(url, null))
                {
                    if (response.StatusCode == status)
                        return;
                }
                Thread.Sleep(500);
            }
            Assert.Fail(url + " never answered " + status);
        }

        private static string PinsafeCookie(HttpWebResponse response)
        {
            // Only a PINSAFE cookie on path / matches; the value stops at ';' or ',', since
            // several Set-Cookie headers can be joined by commas.
            Match match = Regex.Match(response.Headers["Set-Cookie"] ?? "", "PINSAFE=([^;,]*); path=/");
            Assert.True(match.Success, "no PINSAFE cookie on path /");
            return match.Groups[1].Value;
        }

        [Fact]
        public void FilterGuardsTheSiteAsABrowserMeetsIt()
        {
            // Listening on port 0 makes the system pick a free port, which is released again for
            // the farm, which takes it through the PORT variable.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string farm = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string site = "http://127.0.0.1:" + port;
            string webConfig = Path.Combine(farm, "VirtualDirectories", "80", "web.config");

            Environment.SetEnvironmentVariable("PORT", port.ToString());
            Farm(farm);
            try
            {
                PINsafeSettings settings = new PINsafeSettings(false);
                settings.SetDefaults();
                settings.Secret = SECRET;
                settings.ExcludedPaths = new[] { "/_layouts/SignOut.aspx" };
                Assert.True(settings.SaveSettings(webConfig));
                // A redirect from default.aspx shows that the module has picked up the new
                // settings.
                WaitFor(site + "/default.aspx", HttpStatusCode.Found);

                // Five minutes old lies within the 20-minute idle timeout.
                string cookie = FilterTests.MakeCookie("alice", SECRET, DateTime.UtcNow.AddMinutes(-5));
                using (HttpWebResponse response = Get(site + "/default.aspx", null))
                    Assert.Equal(settings.LogonUrl + "?Source=/default.aspx", response.Headers["Location"]);
                // The test expects a valid cookie alone, without FedAuth, still to be redirected.
                using (HttpWebResponse response = Get(site + "/default.aspx", "PINSAFE=" + cookie))
                    Assert.Equal(HttpStatusCode.Found, response.StatusCode);
                using (HttpWebResponse response = Get(site + "/default.aspx", "PINSAFE=" + cookie + "; FedAuth=token"))
                {
                    Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                    string renewed = PinsafeCookie(response);
                    // The renewed cookie carries the current time, so it differs from the one
                    // sent.
                    Assert.NotEqual(cookie, renewed);
                    Assert.True(new PINsafeClient(settings).CookieValid(renewed));
                }
                // SignOut.aspx is in ExcludedPaths, so it answers without any cookie.
                using (HttpWebResponse response = Get(site + "/_layouts/SignOut.aspx", null))
                    Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                using (HttpWebResponse response = Get(site + "/_layouts/SignOut.aspx", "PINSAFE=" + cookie))
                {
                    Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                    PinsafeCookie(response);
                    // The cookie is cleared by setting an expiry at the 1970 epoch.
                    Assert.Contains("expires=Thu, 01 Jan 1970", response.Headers["Set-Cookie"]);
                }

                settings.RemoveSettings(webConfig);
                // After removal, the site is expected to answer directly instead of redirecting.
                WaitFor(site + "/default.aspx", HttpStatusCode.OK);
            }
            finally
            {
                // Runs in finally, so the farm stops even when an assert fails.
                Farm("--stop", farm);
                Directory.Delete(farm, true);
            }
        }
    }
}
