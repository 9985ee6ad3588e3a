using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Reflection;
using System.Xml;

namespace com.cydalix.pinsafe
{
    /// <summary>
    /// The filter's settings. In a web.config they are entries of appSettings, one key per
    /// property named KEY_PREFIX + the property name; booleans and the port are kept as text and
    /// the excluded paths as one entry separated by ';'.
    /// </summary>
    public class PINsafeSettings
    {
        private const String KEY_PREFIX = "PINsafe.";
        private static readonly PropertyInfo[] PROPERTIES = typeof(PINsafeSettings).GetProperties();

        private String[] excludedPaths = new String[0];

        public bool FilterEnabled { get; set; }
        public String Server { get; set; }
        public int Port { get; set; }
        public String Context { get; set; }
        public bool Ssl { get; set; }
        public bool AcceptSelfSigned { get; set; }
        public String Secret { get; set; }
        public bool ShowTURing { get; set; }
        public bool AllowNonPINsafeUsers { get; set; }
        public String RedirectUrl { get; set; }
        public String AuthenticationDomain { get; set; }
        public String LogonUrl { get; set; }
        public String LogoffUrl { get; set; }
        public String AuthUrl { get; set; }
        public String WebApplication { get; set; }
        public String MembershipProvider { get; set; }

        public String[] ExcludedPaths
        {
            get { return excludedPaths; }
            set { excludedPaths = value ?? new String[0]; }
        }

        /// <summary>
        /// Loads the settings of the running web application.
        /// </summary>
        public PINsafeSettings() : this(true)
        {
        }

        /// <summary>
        /// With load true the settings come from the running application's configuration; with
        /// false nothing is loaded. Where nothing is loaded FilterEnabled stays false.
        /// </summary>
        public PINsafeSettings(bool load)
        {
            if (load)
                LoadSettings(ConfigurationManager.AppSettings);
        }

        public void SetDefaults()
        {
            FilterEnabled = true;
            Server = "localhost";
            Port = 8080;
            Context = "pinsafe";
            Ssl = false;
            AcceptSelfSigned = false;
            Secret = "";
            ShowTURing = true;
            AllowNonPINsafeUsers = false;
            RedirectUrl = "";
            AuthenticationDomain = "";
            LogonUrl = "/_layouts/PINsafe/Logon.aspx";
            LogoffUrl = "/_layouts/SignOut.aspx";
            AuthUrl = "/_layouts/PINsafe/Authenticate.aspx";
            WebApplication = "";
            MembershipProvider = "";
            ExcludedPaths = new String[0];
        }

        /// <summary>
        /// Returns false when the file is missing, is not XML or holds none of the settings.
        /// </summary>
        public bool LoadSettings(String file)
        {
            XmlElement appSettings;
            try { appSettings = LoadConfig(file).DocumentElement["appSettings"]; }
            catch (Exception) { return false; }

            NameValueCollection values = new NameValueCollection();
            if (appSettings != null)
            {
                foreach (XmlElement entry in appSettings.GetElementsByTagName("add"))
                    values[entry.GetAttribute("key")] = entry.GetAttribute("value");
            }
            return LoadSettings(values);
        }

        /// <summary>
        /// Replaces the entries of the same keys, or adds them, and keeps the rest of the file.
        /// </summary>
        public bool SaveSettings(String file)
        {
            try
            {
                XmlDocument doc = LoadConfig(file);
                XmlElement appSettings = doc.DocumentElement["appSettings"];
                if (appSettings == null)
                    appSettings = (XmlElement)doc.DocumentElement.AppendChild(doc.CreateElement("appSettings"));

                foreach (PropertyInfo property in PROPERTIES)
                {
                    XmlElement entry = (XmlElement)appSettings.SelectSingleNode(EntryPath(property));
                    if (entry == null)
                    {
                        entry = doc.CreateElement("add");
                        entry.SetAttribute("key", KEY_PREFIX + property.Name);
                        appSettings.AppendChild(entry);
                    }
                    object value = property.GetValue(this);
                    entry.SetAttribute("value", (value is String[]) ? String.Join(";", (String[])value) : Convert.ToString(value));
                }
                doc.Save(file);
                return true;
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Throws when the file is missing or is not XML.
        /// </summary>
        public void RemoveSettings(String file)
        {
            XmlDocument doc = LoadConfig(file);
            XmlElement appSettings = doc.DocumentElement["appSettings"];
            if (appSettings != null)
            {
                foreach (PropertyInfo property in PROPERTIES)
                {
                    XmlNode entry;
                    while ((entry = appSettings.SelectSingleNode(EntryPath(property))) != null)
                        appSettings.RemoveChild(entry);
                }
            }
            doc.Save(file);
        }

        /// <summary>
        /// Starts from the defaults when any setting is there; otherwise changes nothing and
        /// returns false. A boolean or port that does not parse keeps its default.
        /// </summary>
        private bool LoadSettings(NameValueCollection values)
        {
            if (!Array.Exists(PROPERTIES, p => values[KEY_PREFIX + p.Name] != null))
                return false;

            SetDefaults();
            foreach (PropertyInfo property in PROPERTIES)
            {
                String text = values[KEY_PREFIX + property.Name];
                if (text == null)
                    continue;

                bool flag;
                int number;
                if (property.PropertyType == typeof(String[]))
                    property.SetValue(this, text.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
                else if (property.PropertyType == typeof(bool) && bool.TryParse(text, out flag))
                    property.SetValue(this, flag);
                else if (property.PropertyType == typeof(int) && int.TryParse(text, out number))
                    property.SetValue(this, number);
                else if (property.PropertyType == typeof(String))
                    property.SetValue(this, text);
            }
            return true;
        }

        private static String EntryPath(PropertyInfo property)
        {
            return "add[@key='" + KEY_PREFIX + property.Name + "']";
        }

        private static XmlDocument LoadConfig(String file)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(file);
            return doc;
        }
    }
}
