/*
 * Static helpers that read the application's config file and turn its settings into runtime
 * values: connection strings, the database file path, CRM page URLs, tray icon paths and help
 * links. Most lookups go through GetConfigValue, and each URL builder joins the CRM server setting
 * with a per-page template and fills the template's placeholders with string.Format. GetMdbFile
 * creates the database on first use by copying a template file kept beside the executable. Two
 * standalone routines run the system tcmsetup tool and normalize a dialled number. All members are
 * static, keep no state and read configuration on every call.
 */
using System;
using System.Data.SqlTypes;
using System.IO;
using System.Windows.Forms;
using System.Configuration;
using Microsoft.Win32;
using System.Diagnostics;
using System.Globalization;

namespace CTI
{
    public class Support
    {

        /// <summary>
        /// Keys of the appSettings entries holding the CRM server base address and the path
        /// templates appended to it.
        /// </summary>
        private const string SETTING_CRM_SERVER = "CRMserver";
        private const string SETTING_CRM_OPEN_PERSON_DETAIL_URL = "CRMOpenPersonDetailUrl";
        private const string SETTING_CRM_OPEN_FIRM_DETAIL_URL = "CRMOpenFirmDetailUrl";
        private const string SETTING_CRM_NEW_PERSON_URL = "CRMNewPersonUrl";
        private const string SETTING_CRM_NEW_FIRM_URL = "CRMNewFirmUrl";
        private const string SETTING_CRM_NEW_ACTIVITY_URL = "CRMNewActivityUrl";
        private const string SETTING_CRM_NEW_ACTIVITY_URL_CONTACT = "CRMNewActivityUrlWithContact";

        /// <summary>
        /// Both files are resolved against the executable's directory or the configured database
        /// folder.
        /// </summary>
        private const string DATABASE_MDB_FILE = "ctidb.mdb";
        private const string DATABASE_TEMPLATE_FILE = "DBTemplate.tpl";

        private const string SETTING_MDB_DATABASE_PATH = "MDBDatabasePath";
        /// <summary>
        /// Joined with a culture name such as en-GB to form the help setting key.
        /// </summary>
        private const string SETTING_HELP_URL_PREFIX = "HelpUrl:"; 

        /// <summary>
        /// Icon files looked up in the executable's directory by GetIconPath.
        /// </summary>
        private const string ICON_NORMAL = "icon_16x16.ico";
        private const string ICON_RINGING = "ringing.ico";
        private const string ICON_ACCEPTED = "accepted.ico";
        private const string ICON_STOPPED = "icon_off_16x16.ico";

        static public string GetConnectionString(string connKey)
        {
            // Get the app configuration file.            
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            ConnectionStringSettings cs = null;

            try
            {
                // Get the connectionStrings section.
                ConnectionStringsSection csSection = config.ConnectionStrings;
                // Get the ConnectionStringsCollection
                ConnectionStringSettingsCollection csc = csSection.ConnectionStrings;
                // Get the proper connection string by using the key
                cs = csc[connKey];
            }
            catch (Exception exc)
            {
                // Lookup errors are logged and swallowed, but OpenExeConfiguration above sits
                // outside the try, so a failure there still reaches the caller.
                CTIfrmTray.Log.Error("CTI error: appConfig, key " + connKey, exc);

            }
            // If the lookup failed or the key is absent, cs is still null here and so is the result.
            return cs == null ? null : cs.ConnectionString;
        }

        /// <summary>
        /// A key absent from appSettings yields null, while a configuration error is logged and
        /// leaves the initial empty string, so callers may get either.
        /// </summary>
        static public string GetConfigValue(string key)
        {
            string val = string.Empty;
            try
            {
                val = ConfigurationManager.AppSettings.Get(key);
            }
            catch (Exception exc)
            {
                CTIfrmTray.Log.Error("CTI error: appConfig, key " + key, exc);
            }
            return val;
        }

        /// <summary>
        /// Returns the database path and creates the file from the template when it is absent. With
        /// localVersion the file sits in the executable's directory; otherwise it goes in the
        /// folder named by the MDBDatabasePath setting. A missing template makes File.Copy throw.
        /// </summary>
        static public string GetMdbFile(bool localVersion)
        {
            String result = string.Empty;

            if (localVersion)
            {
                result = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DATABASE_MDB_FILE);
                if (!File.Exists(result))
                {
                    File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DATABASE_TEMPLATE_FILE), result);
                }
            }
            else
            {
                result = Path.Combine(CTI.Support.GetConfigValue(SETTING_MDB_DATABASE_PATH), DATABASE_MDB_FILE);
                if (!File.Exists(result))
                {
                    // The configured folder may not exist yet, and the copy below needs it.
                    Directory.CreateDirectory(CTI.Support.GetConfigValue(SETTING_MDB_DATABASE_PATH));
                    File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DATABASE_TEMPLATE_FILE), result);
                }
            }
            return result;
        }

        static public string GetCRMOpenPersonDetailUrl(string userId)
        {
            string url = TrimTrailingSlashes(CTI.Support.GetConfigValue(SETTING_CRM_SERVER)) + "/" + TrimLeadingSlashes(CTI.Support.GetConfigValue(SETTING_CRM_OPEN_PERSON_DETAIL_URL));
            return string.Format(url, userId);
        }

        static public string GetCRMNewPersonUrl(string phoneNumber)
        {
            string url = TrimTrailingSlashes(CTI.Support.GetConfigValue(SETTING_CRM_SERVER)) + "/" + TrimLeadingSlashes(CTI.Support.GetConfigValue(SETTING_CRM_NEW_PERSON_URL));
            return string.Format(url, phoneNumber);
        }

        static public string GetCRMOpenFirmDetailUrl(string userId)
        {
            string url = TrimTrailingSlashes(CTI.Support.GetConfigValue(SETTING_CRM_SERVER)) + "/" + TrimLeadingSlashes(CTI.Support.GetConfigValue(SETTING_CRM_OPEN_FIRM_DETAIL_URL));
            return string.Format(url, userId);
        }

        static public string GetCRMNewFirmUrl()
        {
             // No string.Format here, so any braces in this template stay as written.
             string url = TrimTrailingSlashes(CTI.Support.GetConfigValue(SETTING_CRM_SERVER)) + "/" + TrimLeadingSlashes(CTI.Support.GetConfigValue(SETTING_CRM_NEW_FIRM_URL));
             return url;
        }

        static public string GetCRMNewActivityUrl(string activityType)
        {
            string url = TrimTrailingSlashes(CTI.Support.GetConfigValue(SETTING_CRM_SERVER)) + "/" + TrimLeadingSlashes(CTI.Support.GetConfigValue(SETTING_CRM_NEW_ACTIVITY_URL));
            return string.Format(url, activityType);
        }

        static public string GetCRMNewActivityUrlWithContact(string userId, string activityType)
        {
            string url = TrimTrailingSlashes(CTI.Support.GetConfigValue(SETTING_CRM_SERVER)) + "/" + TrimLeadingSlashes(CTI.Support.GetConfigValue(SETTING_CRM_NEW_ACTIVITY_URL_CONTACT));
            // Placeholder {0} receives userId and {1} receives activityType.
            return string.Format(url, userId, activityType);
        }

        /// <summary>
        /// A null setting throws here.
        /// </summary>
        static private string TrimTrailingSlashes(string value)
        {
            return value.TrimEnd('/');
        }

        /// <summary>
        /// Like TrimTrailingSlashes, this throws on a setting that is missing and therefore null.
        /// </summary>
        static private string TrimLeadingSlashes(string value)
        {
            return value.TrimStart('/');
        }

        /// <summary>
        /// A state not matched by the switch returns the bare executable directory.
        /// </summary>
        static public string GetIconPath(IconState state)
        {
            string path = AppDomain.CurrentDomain.BaseDirectory;
           
            switch (state)
            {
                case IconState.Accepted :
                    path = Path.Combine(path, ICON_ACCEPTED);
                    break;
                case IconState.Ringing:
                    path = Path.Combine(path, ICON_RINGING);
                    break;
                case IconState.Normal:
                    path = Path.Combine(path, ICON_NORMAL);
                    break;
                case IconState.Stopped:
                    path = Path.Combine(path, ICON_STOPPED);
                    break;
            }

            return path;
        }

        /// <summary>
        /// Runs tcmsetup.exe from the Windows system directory for the given server and blocks
        /// until it exits.
        /// </summary>
        public static bool RestartTapiLine(string tapiServer)
        {
            try
            {
                Process p = new Process();
                p.StartInfo.FileName = Path.Combine(Environment.SystemDirectory, "tcmsetup.exe");
                // Quotes are stripped so the server name stays one quoted argument: tapi"srv
                // becomes /Q /c "tapisrv", and null becomes /Q /c "".
                p.StartInfo.Arguments = string.Format("/Q /c \"{0}\"", (tapiServer ?? string.Empty).Replace("\"", ""));
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.RedirectStandardOutput = false;
                p.Start();
                p.WaitForExit();
                p.Dispose();
            }
            catch (Exception exc)
            {
                // The original exception is wrapped with the same message, so callers get either
                // true or an exception; false is never returned.
                throw new Exception(exc.Message, exc);
            }
            return true;
        }

        /// <summary>
        /// Strips separators and converts + to 00, then drops the international prefix if the
        /// number starts with it. Example: "+421 (2) 123/456" with prefix "+421" becomes
        /// "004212123456", loses "00421" and returns "2123456". A null number or prefix throws.
        /// </summary>
        public static string ValidatePhoneNumber(string phoneNumber, string internationalPrefix)
        {
            string result = phoneNumber;
            string prefix = internationalPrefix;

            // Both values get the same + to 00 conversion, so the prefix comparison matches
            // whichever notation each one used.
            prefix = prefix.Replace("+", "00");
           
            result = result.Replace(" ", "");
            result = result.Replace("/", "");
            result = result.Replace(".", "");
            result = result.Replace(",", "");
            result = result.Replace("(", "");
            result = result.Replace(")", "");
            result = result.Replace("+", "00");
            if (result.StartsWith(prefix))  //odstrani prefix ak bol pridany
            {
                result = result.Substring(prefix.Length);
            }
          
            return result;
        }

        /// <summary>
        /// Falls back to the en-GB entry when the culture has no help URL; if that is missing too,
        /// the result is null or empty.
        /// </summary>
        public static string GetHelpUrl(CultureInfo culture)
        {
            string url = GetConfigValue(SETTING_HELP_URL_PREFIX + culture.Name);
            if (string.IsNullOrEmpty(url))
            {
                url = GetConfigValue(SETTING_HELP_URL_PREFIX + "en-GB");
            }
            return url;
        }
    }
}
