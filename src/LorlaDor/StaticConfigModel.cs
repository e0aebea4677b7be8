/*
 * Holds fixed settings: the version string, banner and service addresses, user-facing messages, a
 * status-to-message table, HTML and CSS fragments and timer periods. Only the version and the two
 * banner addresses are properties, set in the constructor, so they raise no notification unless
 * changed through Set. Everything else is a plain field or static, and several statics are built
 * from others above them.
 */
using System.Collections.Generic;

namespace LorlaDor
{
    //contains mostly default values
    public class StaticConfigModel : BindableBase
    {
        public string INSTALLER_VERSION { get; set; }

        public static string MainWindowTitle
        {
            get { return "ObbeVik Installer"; }
        }

        public StaticConfigModel()
        {
            INSTALLER_VERSION = "1.5.0";
            topPictureImage = "https://obbevik.com/installer/banners/small.png";
            bottomPictureImage = "https://obbevik.com/installer/banners/large.png";
        }

        public string topPictureImage
        { get; set; }
        public string bottomPictureImage
        { get; set; }
        
        //Urls:
        public string LOGIN_URL = @"https://obbevik.com/api/dlCheckUser";
        /// <summary>
        /// These three fields hold the same address; changing one leaves the others unchanged.
        /// </summary>
        public string INSTALLER_VER = @"https://obbevik.com/api/getVersion";
        public string NEW_GUIDE_VER = @"https://obbevik.com/api/getVersion";
        public string GET_CHANGELOG = @"https://obbevik.com/api/getVersion";
        public string DOWNLOAD_PLUGIN_URL = @"https://obbevik.com/api/dlGuide";
        public string DOWNLOAD_PLUGIN_CLASSIC_URL = @"https://obbevik.com/api/dlClassic";
        public string RSS_URL = @"https://obbevik.com/feed/";
       

        public string NotifyIconTooltip = @"LorlaDor";
        public string UnableConnectInfo = "Unable connect. Please try again later.";

        /// <summary>
        /// Looking up a status not listed here with the dictionary indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public Dictionary<StateModel.StatusOptions, string> status2text = new Dictionary<StateModel.StatusOptions, string>() {
            {StateModel.StatusOptions.CannotStartTheGame, "Cannot start the game."},
            { StateModel.StatusOptions.CheckingForInstallerUpdates, "Checking for installer updates."},
            { StateModel.StatusOptions.CheckingForPluginUpdates, "Checking for plugin updates."},
            {StateModel.StatusOptions.Done, "Done."},
            {StateModel.StatusOptions.DownloadingAddon, "Downloading addon."},
            { StateModel.StatusOptions.DownloadingAddonFailed, "Downloading addon failed."},
            { StateModel.StatusOptions.InstallingAddonDone, "Installing addon done."},
            { StateModel.StatusOptions.InstallingAddonFailed, "Installing addon failed."},
            {StateModel.StatusOptions.InstallingAddonInProgress, "Installing addon in progress."},
            { StateModel.StatusOptions.InstallingNewInstaller, "Installing new installer."},
            {StateModel.StatusOptions.NoWOWInstallationFound, "WOW installation was not found. Please check settings." },
            {StateModel.StatusOptions.StartingTheGame, "Starting the game."},
            { StateModel.StatusOptions.NewPluginVersionAvailable, "New addon version is available."},
            };

        public string loggedInText = "Ready to play";
        public string trialUserText = "Trial user";
        /// <summary>
        /// Built into one HTML string at field initialisation; the doubled quotes inside the
        /// verbatim parts become single quote characters in the markup.
        /// </summary>
        public string defaultReply = @"<html><head></head><body><div class='h2'><b>" + "Welcome, Trial User!</div>" + @"<div><b>Available:</b> </div><div>1-40 Retail Leveling <b>FREE</b></div><div>1-12 Classic Leveling <b>FREE</b></div><div>Seasonal Events Guide<b> FREE</b></div>" + @"<div><b>Products:</b></div><div><a href=""https://www.obbevik.com/wow-leveling-guides/"" >1-120 Leveling Guides</a></div>" + @"<div><a href =""https://www.obbevik.com/wow-loremaster-dungeon/"" >Loremaster & Dungeon Guides</a></div><div><a href =""https://www.obbevik.com/wow-dailies-events/"" >Dailies & Events Guides</a></div><div><a href =""https://www.obbevik.com/wow-profession-achievement/"" >Achievement & Profession Guides</a></div></body></html>";
        public string RepairSuccess = "Repair has been completed successfully.";
        public string WowPathNotFound = "WOW installation path not found. Please check settings.";
        public bool autodetectPathsOnFirstRun = true;

        /// <summary>
        /// Static initialisers run in textual order, so oneMinute_ms is 60,000 and oneHour_ms
        /// 3,600,000; declaring these below their users would leave those users computed from 0.
        /// </summary>
        static int oneSecond_ms = 1000;
        static int oneMinute_ms = oneSecond_ms * 60;
        static int oneHour_ms = oneMinute_ms * 60;

        /// <summary>
        /// Four hours is 14,400,000 ms and twelve hours 43,200,000 ms, both well inside int range;
        /// the missing-resources period is 10,000 ms and the general one 10 ms.
        /// </summary>
        public static int timerUpdateNewImages_ms =  oneHour_ms * 4;
        public static int timerUpdateRssAndLogin_ms = oneHour_ms * 4;
        public static int timerPluginAndInstallerUpdates_ms = oneHour_ms * 12;
        public static int timerLoadMissingResources_ms = oneSecond_ms * 10;
        public static int timerGeneral_ms = 10;

        /// <summary>
        /// These limits are in hours as doubles, unlike the millisecond periods above.
        /// </summary>
        public static double minimumPluginDownloadInterval_hours = 5;
        public static double minimumInstallerDownloadInterval_hours = 5;

        public static string offlineText = "(offline)";
        /// <summary>
        /// commonPart must be declared above the two default style strings: they are built in
        /// textual order, and a null commonPart would add nothing to the concatenation.
        /// </summary>
        public static string commonPart = "*{font-family: 'Times New Roman', Times, serif;} ";
        public static string defaultPartLogin = commonPart + "*{margin:0px; padding:0px;} div{ font-size:13px; padding-bottom:2px;} .date{font-size:11px;} body {padding:0px} .h2{font-size:16px;}";
        public static string defaultPartNews = commonPart + "*{margin:0px; padding:0px; font-size:16px; padding-bottom:3px;} .date {font-size:13px;}  body {padding:0px}";

        /// <summary>
        /// Dark variants force white text and set a separate link colour; the light variants are
        /// empty, so light mode adds no extra rules.
        /// </summary>
        public static string browserLoginDarkCSS = "body{color:#fff;} *{color:#fff;} a{color:#eedd99;}";
        public static string browserLoginLightCSS = "";
        public static string browserNewsDarkCSS = "*{color:#fff;} b{color:#fff;} a{color:#eedd99;}";
        public static string browserNewsLightCSS = "";
        internal string ignoredVersionText = "none";
    }



    
}
