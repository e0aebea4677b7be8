/*
 * Holds the shared application state that the controllers read and update and the UI binds to:
 * status, login and online flags, installed and newest add-on versions per edition, and installer
 * update flags. Some values are derived on read, such as the status text, whether an add-on or
 * installer download is allowed yet and which edition needs updating. Version strings start as
 * "none".
 */
using JGeneral;
using System;

namespace LorlaDor
{
    public class StateModel : BindableBase
    {
        /// <summary>
        /// Time the last add-on update chain ended; DateTime.MinValue makes CanInstallPlugin true
        /// at once, which CheckForGuideUpdates uses to reset it when a new version is seen.
        /// </summary>
        public static DateTime lastPluginUpdateTimeUTC = DateTime.MinValue;

        public bool wasPerformedGameAutostart = false;
        public string playUpdateButtonMode = "";

        public StatusOptions status { get; set; }
        public bool isLoggedIn { get; set; }

        public int downloadInstaller_status = 0;
        public bool online { get; set; } = false;

        public double processProgress = 0;

        public bool applicationStarted = false;
        public bool waitingForConnection = false;
        public bool checkingForNewVersion = false;
        public bool updateStarted = false;
        public bool shouldShowNewVersionInfo = false;

        public static bool CanInstallPlugin
        {
            get
            {
                return (DateTime.UtcNow - lastPluginUpdateTimeUTC).TotalHours >= StaticConfigModel.minimumPluginDownloadInterval_hours;
            }
        }

        public static bool CanInstallInstaller
        {
            get
            {
                // Measures from the last access time of the running executable file, not from a
                // stored timestamp.
                var t = (new System.IO.FileInfo(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName)).LastAccessTimeUtc;
                return (DateTime.UtcNow - t).TotalHours >= StaticConfigModel.minimumInstallerDownloadInterval_hours;
            }
        }

        public string statusDisplay
        {
            get
            {
                // Idle shows the login or trial text plus the offline suffix when offline; other
                // statuses use their configured text, with an edition suffix while downloading or
                // installing (any download type but retail reads as classic), or the enum name
                // when no text is configured.
                if (status == StatusOptions.Idle)
                {
                    string statusText = (isLoggedIn ? AppModel.StaticConfig.loggedInText : AppModel.StaticConfig.trialUserText);

                    if (!online)
                    {
                        statusText = statusText + " " + StaticConfigModel.offlineText;
                    }
                    return statusText;
                }
                else
                {
                    if (AppModel.StaticConfig.status2text.ContainsKey(status))
                    {
                        string pluginText = WOWController.currentDownloadType == WOWController.PluginType.retail ? " (WoW Retail)" : " (WoW Classic)";
                        if ( status == StatusOptions.InstallingAddonInProgress || status == StatusOptions.DownloadingAddon)
                        {                            
                            return AppModel.StaticConfig.status2text[status] + pluginText;
                        }
                        else
                        {
                            return AppModel.StaticConfig.status2text[status];
                        }
                    }
                    else
                    {
                        return status.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Drops every character except digits and dots, e.g. "v1.2.3-beta" becomes "1.2.3".
        /// </summary>
        public static string clearVersion(string version)
        {
            return System.Text.RegularExpressions.Regex.Replace(version, "[^0-9\\.]", "");
        }

        public string currentVersion { get; set; }
        public string newestVersion { get; set; }

        public string currentVersionClassic { get; set; }
        public string newestVersionClassic { get; set; }
        public bool IsAvailableNewPluginVersionRetail
        {
            get
            {
                // Plain string comparison, so any difference counts as an update, while a newest
                // value still at "none" never does.
                return currentVersion != newestVersion
                    && newestVersion != "none";
            }
        }

        public bool IsAvailableNewPluginVersionClassic
        {
            get
            {
                return currentVersionClassic != newestVersionClassic
                    && newestVersionClassic != "none";
            }
        }

        public WOWController.PluginType PluginTypeToDownload
        {
            get
            {               
                // The checks run in order, so classic overrides retail and both overrides each;
                // with no update the result stays none.
                WOWController.PluginType pt = WOWController.PluginType.none;
                if (AppModel.State.IsAvailableNewPluginVersionRetail)
                {
                    pt = WOWController.PluginType.retail;
                }
                if (AppModel.State.IsAvailableNewPluginVersionClassic)
                {
                    pt = WOWController.PluginType.classic;
                }

                if (AppModel.State.IsAvailableNewPluginVersionRetail && AppModel.State.IsAvailableNewPluginVersionClassic)
                {
                    pt = WOWController.PluginType.both;
                }

                return pt;
            }
        }
            
        public string newestInstallerVersion { get; set; }
        public bool newInstallerVersionAvailable { get; set; }

        /// <summary>
        /// Idle is the only value in which the installer check, the add-on check and the add-on
        /// download start.
        /// </summary>
        public enum StatusOptions
        {
            Idle = -2,
            DownloadingAddonFailed = -1,
            DownloadingAddon = 0,
            InstallingAddonInProgress = 1,
            InstallingAddonDone = 2,
            CheckingForPluginUpdates = 3,
            InstallingNewInstaller = 4,
            CheckingForInstallerUpdates = 5,
            Done = 6,
            InstallingAddonFailed = 7,
            NoWOWInstallationFound = 8,
            StartingTheGame = 9,
            CannotStartTheGame = 10,
            NewPluginVersionAvailable = 11
        }

        /// <summary>
        /// A change of online also raises a notification for status, whose Idle text carries the
        /// offline suffix.
        /// </summary>
        public override void OnPropertyChange(string propertyName)
        {
            if (propertyName == "online")
            {
                Notify("status");
            }
        }

        /// <summary>
        /// Every version starts as "none", so no add-on update looks available until real versions
        /// are read.
        /// </summary>
        public StateModel()
        {
            isLoggedIn = false;            
            status = StatusOptions.Idle;
            currentVersion = "none";
            newestVersion = "none";

            currentVersionClassic = "none";
            newestVersionClassic = "none";

            newInstallerVersionAvailable = false;
            newestInstallerVersion = "";
            online = false;
        }
    }
}
