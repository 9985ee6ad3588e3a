/*
 * Checks which request paths the filter module lets through without a cookie, and how
 * PINsafeClient validates and renews cookies. MakeCookie builds cookies on its own rather than
 * through PINsafeClient, so a signer that drifts from the format fails these tests; FarmTests
 * reuses it. The module type is loaded by assembly-qualified name, and its private settings field
 * and check method are reached by reflection.
 */
using System;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using com.cydalix.pinsafe;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The filter module's exclusion rules and the PINSAFE cookie rules it relies on.
    /// </summary>
    public class FilterTests
    {
        /// <summary>
        /// A PINSAFE cookie as the logon page issues it (the format the README gives).
        /// </summary>
        public static string MakeCookie(string user, string secret, DateTime issuedUtc)
        {
            // BitConverter gives upper-case hex for the user part, while the signature is
            // lower-cased, as PINsafeClient does; an issue time of 1970-01-01 00:01:40 UTC gives
            // 100.
            string payload = BitConverter.ToString(Encoding.UTF8.GetBytes(user)).Replace("-", "") + "." +
                (long)(issuedUtc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret)))
            {
                return payload + "." + BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(payload))).Replace("-", "").ToLower();
            }
        }

        private static PINsafeSettings Settings(string secret)
        {
            PINsafeSettings settings = new PINsafeSettings(false);
            settings.SetDefaults();
            settings.Secret = secret;
            return settings;
        }

        [Fact]
        public void ExcludedPathsLogonLogoffAndAuthNeedNoCookie()
        {
            // throwOnError true fails at once if the assembly or type is missing; the true passed
            // to CreateInstance allows a non-public constructor.
            Type filterType = Type.GetType("com.cydalix.Sharepoint.SharepointFilter, PINsafeSharepointFilter", true);
            object filter = Activator.CreateInstance(filterType, true);
            PINsafeSettings settings = Settings("s");
            settings.ExcludedPaths = new[] { "/Public", "./_layouts/images" };
            filterType.GetField("settings", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(filter, settings);
            MethodInfo check = filterType.GetMethod("CheckAuthenticationRequired", BindingFlags.NonPublic | BindingFlags.Instance);
            Func<string, bool> required = path => (bool)check.Invoke(filter, new object[] { path });

            // "/Public" is expected to match case-insensitively at the start of the path.
            Assert.False(required("/public/page.aspx"));
            // "./_layouts/images" is expected to match that folder anywhere in the path, but not
            // the files below it (the first expected-true case) nor a bare "/images".
            Assert.False(required("/sites/a/_LAYOUTS/images"));
            // The logon URL passes even with a query string after it.
            Assert.False(required(settings.LogonUrl + "?Source=/"));
            Assert.False(required(settings.LogoffUrl));
            Assert.False(required(settings.AuthUrl));
            Assert.True(required("/sites/a/_layouts/images/logo.png"));
            Assert.True(required("/images"));
            Assert.True(required("/default.aspx"));
        }

        [Fact]
        public void CookieMustBeSignedWithTheSecretAndRecent()
        {
            PINsafeClient client = new PINsafeClient(Settings("secret"));
            // Nineteen minutes is 1140 seconds, inside the 1200-second timeout; the 21 minutes
            // further down is 1260 seconds, past it.
            string cookie = MakeCookie("alice", "secret", DateTime.UtcNow.AddMinutes(-19));

            Assert.True(client.CookieValid(cookie));
            Assert.False(new PINsafeClient(Settings("other")).CookieValid(cookie));
            // Another user part with the original time and signature fails, since the signature
            // covers the user part.
            Assert.False(client.CookieValid("626f62" + cookie.Substring(cookie.IndexOf('.'))));
            Assert.False(client.CookieValid(MakeCookie("alice", "secret", DateTime.UtcNow.AddMinutes(-21))));
            // A single part fails the three-part check, and null is turned into an empty array
            // rather than throwing.
            Assert.False(client.CookieValid("alice"));
            Assert.False(client.CookieValid(null));
        }

        [Fact]
        public void UpdateCookieRestampsAValidCookieOnly()
        {
            PINsafeClient client = new PINsafeClient(Settings("secret"));
            string old = MakeCookie("alice", "secret", DateTime.UtcNow.AddMinutes(-19));

            string renewed = client.UpdateCookie(old);
            Assert.True(client.CookieValid(renewed));
            Assert.Equal(old.Split('.')[0], renewed.Split('.')[0]);
            // The renewed time should be about 1140 seconds later; the two-second margin allows
            // for seconds ticking over between the two calls.
            Assert.InRange(long.Parse(renewed.Split('.')[1]) - long.Parse(old.Split('.')[1]), 19 * 60 - 2, 19 * 60 + 2);
            // A 30-minute-old cookie is invalid, so nothing is renewed.
            Assert.Null(client.UpdateCookie(MakeCookie("alice", "secret", DateTime.UtcNow.AddMinutes(-30))));
        }
    }
}
