/*
 * Holds the user's settings: it loads each from the current user's registry key on construction
 * and writes the whole set back whenever one changes through Set. Booleans are stored as "1"/"0"
 * strings. The password is encrypted with Windows DPAPI for the current user and stored as Base64.
 * A theme or transparency change also restyles the main window and, if visible, the options
 * window.
 */
using Microsoft.Win32;
using System;
using System.Security.Cryptography;
using System.Text;

namespace LorlaDor
{
    public class OptionsModel : BindableBase
    {
        public static AppModel obj = new AppModel();

        public string userLogin { get; set; }
        public string userPassword { get; set; }
        public string launcherPath { get; set; }
        public string installPath { get; set; }
        public string installPathWoWClassic { get; set; }
        public bool aupdate { get; set; }
        public bool autoStart { get; set; }
        public bool autoGuidesUpdate { get; set; }
        public bool minimizeOnClose { get; set; }
        public bool darkTheme { get; set; }

        public bool transparencyEffect { get; set; }
        
        public bool firstTime { get; set; }

        //editions left out of checks and updates
        public bool ignoreRetail { get; set; }
        public bool ignoreClassic { get; set; }

        public string GetOptionFromRegistry(string optionName, string defaultValue)
        {
            return JRegistry.GetValue(Registry.CurrentUser, "TelnovanInstaller", optionName, defaultValue);
        }

        /// <summary>
        /// Any stored string other than "1" reads as false; a missing value falls back to the
        /// default turned into "1" or "0".
        /// </summary>
        public bool GetBoolOptionFromRegistry(string optionName, bool defaultValue)
        {
            return JRegistry.GetValue(Registry.CurrentUser, "TelnovanInstaller", optionName, defaultValue ? "1": "0") == "1";
        }

        public void SetOptionToRegistry(string optionName, string value)
        {
            JRegistry.SaveValue(Registry.CurrentUser, "TelnovanInstaller", optionName, value);
        }
        public void SetBoolOptionToRegistry(string optionName, bool value)
        {
            JRegistry.SaveValue(Registry.CurrentUser, "TelnovanInstaller", optionName, value ? "1" : "0");
        }

        /// <summary>
        /// Several registry names differ from the property names (autoStart_v3, minimizeOnClose_v3,
        /// launchPath, user, pass); SaveValuesToRegistry must use the same names for values to
        /// round-trip.
        /// </summary>
        public OptionsModel()
        {
            aupdate = GetBoolOptionFromRegistry("aupdate", defaultValue: true);
            autoStart = GetBoolOptionFromRegistry("autoStart_v3", defaultValue: false);
            autoGuidesUpdate = GetBoolOptionFromRegistry("autoGuidesUpdate", defaultValue: true);
            minimizeOnClose = GetBoolOptionFromRegistry("minimizeOnClose_v3", defaultValue: false);
            darkTheme = GetBoolOptionFromRegistry("darkTheme", defaultValue: true);
            transparencyEffect = GetBoolOptionFromRegistry("transparencyEffect", defaultValue: true);
            firstTime = GetBoolOptionFromRegistry("firstTime", defaultValue: true);
            ignoreRetail = GetBoolOptionFromRegistry("ignoreRetail", defaultValue: false);
            ignoreClassic = GetBoolOptionFromRegistry("ignoreClassic", defaultValue: false);

            installPath = GetOptionFromRegistry("installPath", "");
            installPathWoWClassic = GetOptionFromRegistry("installPathWoWClassic", "");
            launcherPath = GetOptionFromRegistry("launchPath", "");
            userLogin = GetOptionFromRegistry("user", "");
            userPassword = GetOptionFromRegistry("pass", "") ;
            try
            {
                // Reverses SaveValuesToRegistry step by step: Base64 decode, DPAPI unprotect in
                // the current user's scope, then UTF-8 decode.
                userPassword = Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(userPassword), null, DataProtectionScope.CurrentUser));
            }
            catch (Exception)
            {
                //a password saved before it was encrypted is read as it is
            }

            // firstTime was read above before this write, so it stays true only until this write
            // has happened once; SaveValuesToRegistry never writes it.
            SetOptionToRegistry("firstTime", "0");
        }

        /// <summary>
        /// Runs after every Notify, so each single change rewrites all settings, including
        /// re-encrypting the password.
        /// </summary>
        public override void OnPropertyChange(string propertyName)
        {

            SaveValuesToRegistry();
            if (propertyName == "autoStart")
            {
                InstalatorController.UpdateAppAutostarting();
            }

            //------------
            //Styling
            //------------
            if ((propertyName == "darkTheme") || (propertyName == "transparencyEffect"))
            {

                AppModel.mainWindow.UpdateTheme();
                // "is object" is a null check, as the options window may not exist yet.
                if (AppModel.mainWindow.options is object) 
                { 
                    if (AppModel.mainWindow.options.Visibility == System.Windows.Visibility.Visible)
                        AppModel.mainWindow.options.UpdateTheme();
                }
            }
            
            //------------
        }
         /// <summary>
         /// userPassword must be non-null here, because Encoding.GetBytes throws on null.
         /// </summary>
         public void SaveValuesToRegistry()
        {

            //Save value in local configuration registry
            SetBoolOptionToRegistry("aupdate", aupdate);
            SetBoolOptionToRegistry("autoStart_v3", autoStart);
            SetBoolOptionToRegistry("autoGuidesUpdate", autoGuidesUpdate);
            SetBoolOptionToRegistry("minimizeOnClose_v3", minimizeOnClose);
            SetBoolOptionToRegistry("darkTheme", darkTheme);
            SetBoolOptionToRegistry("transparencyEffect", transparencyEffect);
            SetBoolOptionToRegistry("ignoreRetail", ignoreRetail);
            SetBoolOptionToRegistry("ignoreClassic", ignoreClassic);
            SetOptionToRegistry("installPath", installPath);
            SetOptionToRegistry("installPathWoWClassic", installPathWoWClassic);
            SetOptionToRegistry("launchPath", launcherPath);
            SetOptionToRegistry("user", userLogin);
            SetOptionToRegistry("pass", Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(userPassword), null, DataProtectionScope.CurrentUser)));
        }

        
    }
}
