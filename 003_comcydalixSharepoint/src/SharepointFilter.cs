using System;
using System.Collections.Generic;
using System.Web;
using com.cydalix.pinsafe;

namespace com.cydalix.Sharepoint
{
    class SharepointFilter : IHttpModule
    {
        private const String COOKIE_NAME = "PINSAFE";
        private const String FEDAUTH_COOKIE_NAME = "FedAuth";

        private PINsafeSettings settings;

        /* (non-Javadoc)
	    * @see System.Web.IHttpModule#Init(System.Web.HttpApplication)
	    */
        public void Init(HttpApplication context)
        {
            // Settings are read once, when the module is created, and reused for every request.
            settings = new PINsafeSettings();
            context.BeginRequest += BeginRequest;
        }

        private void BeginRequest(object sender, EventArgs e)
        {
            if (!settings.FilterEnabled)
                return;

            HttpApplication app = (HttpApplication)sender;
            HttpContext context = app.Context;
            HttpRequest request = context.Request;

            String logonUrl = settings.LogonUrl;
            String reqPath = request.Path;

            bool authRequired = CheckAuthenticationRequired(reqPath);
            if (authRequired)
            {
                HttpCookie c = request.Cookies[COOKIE_NAME];
                bool authenticated = false;
                PINsafeClient pinsafeClient = new PINsafeClient(settings);
                if (c != null)
                {
                    // Check the PINSAFE cookie is valid
                    authenticated = pinsafeClient.CookieValid(c.Value);
                    if (authenticated)
                    {
                        // Check that the active directory cookie is still valid in case the user has been logged out
                        // of the active directory manually sometime after logging on through PINsafe.
                        if (request.Cookies[FEDAUTH_COOKIE_NAME] == null)
                            authenticated = false;
                    }
                }

                if (!authenticated)
                {
                    // Response.Redirect(string) ends the response, so the cookie refresh below
                    // does not run for this request.
                    context.Response.Redirect(logonUrl + "?Source=" + reqPath);
                }
                else
                {
                    // Update the cookie with the current time.
                    String cookieValue = pinsafeClient.UpdateCookie(c.Value);
                    // When UpdateCookie returns null, the existing cookie is left unchanged.
                    if (cookieValue != null)
                    {
                        // The request cookie carries only its value and name, so this domain is
                        // whatever the request cookie object holds. The refreshed cookie is set on
                        // path "/" so it covers every page.
                        String domain = c.Domain;
                        c = new HttpCookie(COOKIE_NAME, cookieValue);
                        c.Path = "/";
                        c.Domain = domain;
                        context.Response.Cookies.Add(c);
                    }
                }
            }

            // This runs whether or not authentication was required. The logoff URL is itself
            // excluded, so the sign-off request always gets here. Like the exclusion, it is matched
            // against the request's path.
            String logoffUrl = settings.LogoffUrl.ToLower();
            if (reqPath.ToLower().StartsWith(logoffUrl))
            {
                // In order to logoff we need to remove the cookie and set the PINsafe cookie expiry to a date in the past
                HttpCookie pinsafeCookie = request.Cookies[COOKIE_NAME];
                if (pinsafeCookie != null)
                {
                    // A date in the past makes the browser delete the cookie.
                    pinsafeCookie.Expires = new DateTime(1970, 1, 1);
                    // Removing first leaves a single PINSAFE entry in the response.
                    context.Response.Cookies.Remove(COOKIE_NAME);
                    context.Response.Cookies.Add(pinsafeCookie);
                }
            }
        }

        /* (non-Javadoc)
	    * @see System.Web.IHttpModule#Dispose()
	    */
        public void Dispose()
        {
        }

        /// <summary>
        /// The logon, logoff and auth pages are always excluded, so a user without the cookie can
        /// reach the logon page instead of being redirected to it again.
        /// </summary>
        private bool CheckAuthenticationRequired(String requestUrl)
        {
            requestUrl = requestUrl.ToLower();
            String[] ignoredUrls = settings.ExcludedPaths;
            foreach (String path in ignoredUrls)
            {
                bool authRequired = CheckPath(requestUrl, path);
                if (!authRequired)
                {
                    return false;
                }
            }

            bool result = CheckPath(requestUrl, settings.LogonUrl);
            if (!result)
                return false;

            result = CheckPath(requestUrl, settings.LogoffUrl);
            if (!result)
                return false;

            result = CheckPath(requestUrl, settings.AuthUrl);
            if (!result)
                return false;

            return true;
        }

        /// <summary>
        /// Returns false when the request matches the path, so "false" means "excluded". Matching
        /// ignores case. Paths starting with "./" match trailing segments anywhere in the URL;
        /// other paths match as a URL prefix.
        /// </summary>
        private static bool CheckPath(String requestUrl, String path)
        {
            String checkPath = path.ToLower();
            if (checkPath.StartsWith("./"))
            {
                String[] requestPathElements = requestUrl.Split('/');
                String[] ignorePathElements = checkPath.Split('/');

                // Walks both segment lists from the end. For "./a/b" and "/x/a/b": "b" matches
                // "b", "a" matches "a", then ignPos reaches 0 (the "." segment), so the request is
                // excluded.
                for (int reqPos = requestPathElements.Length - 1, ignPos = ignorePathElements.Length - 1;
                    reqPos >= 0 && ignPos >= 0;
                    reqPos--, ignPos--)
                {
                    // All segments after "./" have matched.
                    if (ignPos == 0)
                        return false;

                    if (!requestPathElements[reqPos].Equals(ignorePathElements[ignPos]))
                        break;
                }
            }
            else if (requestUrl.StartsWith(checkPath))
            {
                return false;
            }
            return true;
        }
    }
}
