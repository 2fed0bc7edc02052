/*
 * Reads and writes app settings as strings in Android shared preferences, using the app-wide
 * context. Two stores are used: the resource path type lives in the default preferences, while
 * other values sit in private named groups, and GetSettingValue/SetSettingValue use the "default"
 * group. Integer settings are stored as text and converted on read. An empty value deletes the
 * key, and the FreshSetup flag relies on that.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Preferences;
using Java.Text;
using PrayerTime;

namespace SharedResources.HelperTools
{
    public class SettingsHelper
    {
        #region Saved Settings

        public static ObjectRepository.SavedSettings GetSavedSettings()
        {
            ObjectRepository.SavedSettings savedSettings = new ObjectRepository.SavedSettings();
            ISharedPreferences pref = PreferenceManager.GetDefaultSharedPreferences(DefaultContext);
            // A missing key gives "0". A stored value that is not numeric throws from
            // Convert.ToInt32.
            savedSettings.Default.ResourcePathType = Convert.ToInt32(pref.GetString("resource_path_type", "0"));
            pref.Dispose();
            pref = null;

            return savedSettings;
        }

        public static void SaveSavedSettingsValue(string settingKey, string value)
        {
            ISharedPreferences pref = PreferenceManager.GetDefaultSharedPreferences(DefaultContext);
            ISharedPreferencesEditor editor = pref.Edit();
            // Commit writes synchronously before the editor is disposed.
            editor.PutString(settingKey, value).Commit();
            editor.Dispose();
            pref.Dispose();
        }

        public static void SetResourcePathType(string resourcePathType)
        {
            SaveSavedSettingsValue("resource_path_type", resourcePathType);
        }

        #endregion

        public static Context DefaultContext
        {
            get
            {
                return MainApp.Instance;
            }
        }

        private static ISharedPreferences GetPrivatePreferences(string paramGroup)
        {
            // Each group name is its own private preferences file, separate from the default
            // preferences used above.
            return DefaultContext.GetSharedPreferences(paramGroup, FileCreationMode.Private);
        }

        public static void SetSettingValue(string paramName, string paramValue)
        {
            SetParamValue("default", paramName, paramValue);
        }

        public static void SetSettingValue(string paramName, int paramValue)
        {
            SetSettingValue(paramName, paramValue.ToString());
        }

        public static void SetParamValue(string paramGroup, string paramName, string paramValue)
        {
            ISharedPreferences prefs = GetPrivatePreferences(paramGroup);
            ISharedPreferencesEditor editor = prefs.Edit();
            // A null or empty value removes the key rather than storing an empty string, so a
            // later read falls back to its default.
            if (!string.IsNullOrEmpty(paramValue))
            {
                editor.PutString(paramName, paramValue);
            }
            else
            {
                editor.Remove(paramName);
            }
            editor.Commit();

            editor.Dispose();
            editor = null;

            prefs.Dispose();
            prefs = null;
        }

        public static string GetSettingValue(string paramName, string defaultValue)
        {
            return GetParamValue("default", paramName, defaultValue);
        }

        public static int GetSettingValue(string paramName, int defaultValue)
        {
            // The default is round-tripped as text. A stored value that is not an integer makes
            // Convert.ToInt32 throw.
            return Convert.ToInt32(GetSettingValue(paramName, defaultValue.ToString()));
        }

        public static string GetParamValue(string paramGroup, string paramName, string defaultValue)
        {
            string value = defaultValue;

            ISharedPreferences privatePrefereces = GetPrivatePreferences(paramGroup);
            // Checking Contains first means a missing key always yields the caller's default.
            if (privatePrefereces.Contains(paramName))
            {
                value = privatePrefereces.GetString(paramName, defaultValue);
            }

            privatePrefereces.Dispose();
            privatePrefereces = null;

            return value;
        }

        public static Dictionary<string, string> GetParamValues(string paramGroup)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();

            ISharedPreferences privatePrefereces = GetPrivatePreferences(paramGroup);
            foreach (KeyValuePair<string, object> pair in privatePrefereces.All)
            {
                // Every stored value is turned into text with ToString, so numbers or booleans
                // written outside these helpers come back as strings.
                dictionary[pair.Key] = pair.Value.ToString();
            }

            privatePrefereces.Dispose();
            privatePrefereces = null;

            return dictionary;
        }

        public static SimpleDateFormat FileDateFormat
        {
            // These properties create a new SimpleDateFormat on each read, so no formatter
            // instance is shared.
            get { return new SimpleDateFormat("yyyyMMdd"); }
        }

        public static SimpleDateFormat FileDateTimeFormat
        {
            get { return new SimpleDateFormat("yyyyMMddHHmmss"); }
        }

        public static SimpleDateFormat DisplayDateFormat
        {
            get { return new SimpleDateFormat("dd.MM.yyyy"); }
        }

        public static SimpleDateFormat DisplayDateTimeFormat
        {
            get { return new SimpleDateFormat("dd.MM.yyyy HH:mm:ss"); }
        }

        public static bool IsFreshSetup()
        {
            // The key is absent on first run, and the -1 default marks that state.
            return GetSettingValue("FreshSetup", -1) == -1;
        }

        public static void SetFreshSetup(bool isFresh)
        {
            // Passing true stores an empty string, which SetParamValue turns into removing the
            // key, so IsFreshSetup is true again. Passing false stores "1".
            SetSettingValue("FreshSetup", isFresh ? string.Empty : "1");
        }
    }
}
