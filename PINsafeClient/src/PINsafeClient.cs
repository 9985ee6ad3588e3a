using System;
using System.Security.Cryptography;
using System.Text;

namespace com.cydalix.pinsafe
{
    /// <summary>
    /// Checks and renews the PINSAFE cookie that the logon page issues. Its value is
    /// "user.time.signature": the user name as the hex of its UTF-8 bytes, the UTC time of issue
    /// in whole seconds since 1970-01-01, and the HMAC-SHA256 of "user.time" keyed by the UTF-8
    /// bytes of the agent secret, in lower-case hex.
    /// </summary>
    public class PINsafeClient
    {
        private const long IDLE_TIMEOUT_SECONDS = 20 * 60;
        private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private readonly PINsafeSettings settings;

        public PINsafeClient(PINsafeSettings settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// True when the value is well formed, its signature matches and it was issued no longer
        /// ago than the idle timeout.
        /// </summary>
        public bool CookieValid(String value)
        {
            String[] parts = (value == null) ? new String[0] : value.Split('.');
            long issued;
            if (parts.Length != 3 || !long.TryParse(parts[1], out issued))
                return false;

            return parts[2] == Sign(parts[0] + "." + parts[1]) && Now() - issued <= IDLE_TIMEOUT_SECONDS;
        }

        /// <summary>
        /// The same user stamped with the current time and signed again; null for a cookie that
        /// is not valid.
        /// </summary>
        public String UpdateCookie(String value)
        {
            if (!CookieValid(value))
                return null;

            String payload = value.Substring(0, value.IndexOf('.')) + "." + Now();
            return payload + "." + Sign(payload);
        }

        private String Sign(String payload)
        {
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(settings.Secret ?? "")))
            {
                byte[] hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(payload));
                return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
            }
        }

        private static long Now()
        {
            return (long)(DateTime.UtcNow - EPOCH).TotalSeconds;
        }
    }
}
