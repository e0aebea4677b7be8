/*
 * Finds the game's install folders, reads the installed add-on version, compares it with the
 * published one, and downloads and installs add-on updates for the retail and classic editions,
 * optionally launching the game. Paths come from saved options or else from four machine-wide
 * registry keys. A download runs on a worker thread, the HTTP helper reports progress and
 * completion through callbacks, and the completion handler unpacks the zip into the AddOns folder.
 * Retail and classic are chained through queuedDownloadType, and only when nothing is queued is
 * the update time recorded.
 */
using JWebProtocols;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using System.Windows;
using JGeneral;
using Ionic.Zip;
using System.Diagnostics;

namespace LorlaDor
{
    public class WOWController
    {
        /// <summary>
        /// Tried by DetectInstallPath in the order x86, alt_x86, AMD64, alt_AMD64; the two alt keys
        /// are read through InstallLocation instead of InstallPath.
        /// </summary>
        public static string x86_INSTALL_PATH = @"SOFTWARE\Blizzard Entertainment\World of Warcraft";
        public static string AMD64_INSTALL_PATH = @"SOFTWARE\Wow6432Node\Blizzard Entertainment\World of Warcraft";
        public static string alt_x86_INSTALL_PATH = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\World of Warcraft";
        public static string alt_AMD64_INSTALL_PATH = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\World of Warcraft";        

        public enum PluginType
        {
            retail,
            classic,
            both,
            none
        }
        /// <summary>
        /// Edition to install once the current download completes: retail or classic starts another
        /// run from CheckQueuedInstallations, none ends the chain.
        /// </summary>
        private static PluginType queuedDownloadType = PluginType.retail;

        /// <summary>
        /// Edition of the download in progress; it picks the folder the completion handler extracts
        /// into and the suffix of the status text.
        /// </summary>
        public static PluginType currentDownloadType = PluginType.retail;

        /// <summary>
        /// Both readers query the local machine hive the same way; only the key passed in differs.
        /// </summary>
        public static string GetInstallPathx86(string key, string keyValueName)
        {
            return JRegistry.GetValue(Registry.LocalMachine, key, keyValueName);
        }

        public static string GetInstallPathx64(string key, string keyValueName)
        {
            return JRegistry.GetValue(Registry.LocalMachine, key, keyValueName);
        }

        /// <summary>
        /// Takes the first non-null value from the four keys, strips any edition folder name and
        /// backslashes at either end, then appends the retail or classic folder; both and none get
        /// the bare base. E.g. D:\Games\Client\_retail_\ becomes D:\Games\Client and, for classic,
        /// D:\Games\Client\_classic_. An empty value stops the search and yields null.
        /// </summary>
        public static string DetectInstallPath(PluginType pluginType)
        {
            var res = GetInstallPathx86(WOWController.x86_INSTALL_PATH, "InstallPath");

            if (res == null)
            {
                res = GetInstallPathx86(WOWController.alt_x86_INSTALL_PATH, "InstallLocation");
            }

            if (res == null)
            {
                res = GetInstallPathx64(WOWController.AMD64_INSTALL_PATH, "InstallPath");
            }
            if (res == null)
            {
                res = GetInstallPathx64(WOWController.alt_AMD64_INSTALL_PATH, "InstallLocation");
            }
            if (!string.IsNullOrEmpty(res))
            {
                res = res.Replace("_retail_", "").Replace("_classic_", "").Trim('\\');
                if (pluginType == PluginType.retail)
                {
                    res += "\\_retail_";
                }
                if (pluginType == PluginType.classic)
                {
                    res += "\\_classic_";
                }
                return res;
            }
            return null;
        }

        /// <summary>
        /// Appends the launcher's file name to the base install folder; with no install found the
        /// result is an empty string.
        /// </summary>
        public static string DetectLauncherPath()
        {
            var res = "";
            var wPath = DetectInstallPath(PluginType.none);
            
            if (!string.IsNullOrEmpty(wPath))
            {
                if (!wPath.Contains("\\World of Warcraft Launcher.exe")) {
                    res = wPath + "\\World of Warcraft Launcher.exe";
                }
            }
            return res;
        }

        public static string GetOrDetectLauncherPath()
        {
            if (!string.IsNullOrEmpty(AppModel.Options.launcherPath))
            {
                return AppModel.Options.launcherPath;
            }
            else
            {
                return DetectLauncherPath();
            }
        }

        /// <summary>
        /// Only retail reads installPath; classic, both and none all read installPathWoWClassic,
        /// and an empty option falls back to detection for the requested type.
        /// </summary>
        public static string GetOrDetectInstallPath(PluginType pluginType)
        {
            var wPath = pluginType == PluginType.retail ?  AppModel.Options.installPath : AppModel.Options.installPathWoWClassic;
            if (string.IsNullOrEmpty(wPath))
            {
                wPath = DetectInstallPath(pluginType);
            }
            return wPath;
        }

        /// <summary>
        /// Removes the installed add-on folder under Interface\AddOns before a new copy is
        /// extracted; with no known install path nothing happens.
        /// </summary>
        public static void DeletePluginDirectory(PluginType pluginType)
        {

            var wPath = GetOrDetectInstallPath(pluginType);
            if (string.IsNullOrEmpty(wPath))
            {                
                return;
            }
            JIO.DeleteFolderWithContent(wPath.Trim('\\') + "\\Interface\\AddOns\\DugisGuideViewerZ");
        }

        /// <summary>
        /// After the add-on folder, files matching the two patterns are deleted anywhere under the
        /// WTF folder. The path-not-found message appears both when no install path is known and
        /// when it has no WTF folder.
        /// </summary>
        public static void DeleteTelnovanGuidesDirectoryAndCache(PluginType pluginType)
        {
            DeletePluginDirectory(pluginType);

            var wPath = GetOrDetectInstallPath(pluginType);
            
            if (!string.IsNullOrEmpty(wPath))
            {
                var wtfPath = wPath.Trim('\\') + "\\WTF";
                if (System.IO.Directory.Exists(wtfPath))
                {
                    JIO.SearchAndDeleteFiles(wtfPath, "DugisGuideViewerZ\\.lua");
                    JIO.SearchAndDeleteFiles(wtfPath, "DugisGuideViewerZ\\.lua\\.bak");
                    JMessageBox.Show(AppModel.StaticConfig.RepairSuccess);
                }
                else
                {
                    JMessageBox.Show(AppModel.StaticConfig.WowPathNotFound);
                }
            }
            else
            {
                JMessageBox.Show(AppModel.StaticConfig.WowPathNotFound);
            }
        }

        /// <summary>
        /// Retail and classic read the same published line, fields 2 and 3 respectively; an ignored
        /// edition returns the ignored text without fetching.
        /// </summary>
        public static string getNewVersion()
        {
            if (AppModel.Options.ignoreRetail)
            {
                return AppModel.StaticConfig.ignoredVersionText;
            }

            return AppController.getVersion(AppModel.StaticConfig.NEW_GUIDE_VER, "plugin", "none");
        }
        public static string getNewVersionClassic()
        {

            if (AppModel.Options.ignoreClassic)
            {
                return AppModel.StaticConfig.ignoredVersionText;
            }

            return AppController.getVersion(AppModel.StaticConfig.NEW_GUIDE_VER, "pluginClassic", "none");
        }

        /// <summary>
        /// An ignored edition returns the same text as getNewVersion, so current and newest compare
        /// equal and no update is flagged. Otherwise the first .toc line containing "## Version:"
        /// is cleaned, e.g. "## Version: 7.2.1" gives "7.2.1"; no path, no file or no such line
        /// gives "none".
        /// </summary>
        public static string currentVersion(PluginType pluginType)
        {
            if (pluginType == PluginType.retail && AppModel.Options.ignoreRetail)
            {
                return AppModel.StaticConfig.ignoredVersionText;
            }

            if (pluginType == PluginType.classic && AppModel.Options.ignoreClassic)
            {
                return AppModel.StaticConfig.ignoredVersionText;
            }
            
            var wPath = GetOrDetectInstallPath(pluginType);

            if (string.IsNullOrEmpty(wPath)) 
            {                
                return "none";
            }
            wPath = wPath.Trim('\\');            
            string fName = wPath + "\\Interface\\AddOns\\DugisGuideViewerZ\\DugisGuideViewerZ.toc";
            if (!System.IO.File.Exists(fName))
            {
                return "none";
            }

            foreach (string line in System.IO.File.ReadAllLines(fName))
            {
                if (line.Contains("## Version:"))
                {
                    return StateModel.clearVersion(line.Replace("## Version:", "").Trim());
                }
            }
            return "none";
        }

        /// <summary>
        /// Newest versions are fetched on the calling thread, installed ones on a worker thread
        /// after a one-second pause. With no path for either edition, the not-found status is set
        /// and Idle restored without starting the thread.
        /// </summary>
        public static void CheckForGuideUpdates()
        {
            if (AppModel.State.status == StateModel.StatusOptions.Idle)
            {
                AppModel.State.Set("status", StateModel.StatusOptions.CheckingForPluginUpdates);
                AppModel.State.Set("newestVersion", getNewVersion());
                AppModel.State.Set("newestVersionClassic", getNewVersionClassic());

                var wPath = GetOrDetectInstallPath(PluginType.retail);
                var wPathClassic = GetOrDetectInstallPath(PluginType.classic);

                if (string.IsNullOrEmpty(wPath) && string.IsNullOrEmpty(wPathClassic))
                {
                    AppModel.State.Set("status", StateModel.StatusOptions.NoWOWInstallationFound, 4000);
                    AppModel.State.Set("status", StateModel.StatusOptions.Idle);
                }
                else
                {
                    new System.Threading.Thread(() =>
                    {
                        System.Threading.Thread.Sleep(1000);
                        AppModel.State.Set("currentVersion", currentVersion(PluginType.retail));
                        AppModel.State.Set("currentVersionClassic", currentVersion(PluginType.classic));
                        
                        // An update counts only for an edition whose path OptionsForm accepts;
                        // resetting lastPluginUpdateTimeUTC to MinValue makes CanInstallPlugin
                        // true right away.
                        if (AppModel.State.IsAvailableNewPluginVersionRetail && OptionsForm.IsPathValid(PluginType.retail)
                            || AppModel.State.IsAvailableNewPluginVersionClassic && OptionsForm.IsPathValid(PluginType.classic))
                        {
                            AppModel.State.Set("status", StateModel.StatusOptions.NewPluginVersionAvailable, 1500);
                            AppModel.State.status = StateModel.StatusOptions.Idle;
                            StateModel.lastPluginUpdateTimeUTC = DateTime.MinValue;
                        }
                        else
                        {
                            // The game is launched only when the app was not started with
                            // -autostart, the aupdate option is on and no check has passed here
                            // before; the flag is set afterwards either way, so later checks never
                            // launch it.
                            if (!JWPF.HasArgument("-autostart") && !AppModel.State.wasPerformedGameAutostart
                                && AppModel.Options.aupdate)
                            {
                                AppModel.State.Set("status", StateModel.StatusOptions.StartingTheGame, 5000);
                                WOWController.LaunchGame();
                                AppModel.State.Set("status", StateModel.StatusOptions.Idle);
                            }
                            AppModel.State.wasPerformedGameAutostart = true;
                            AppModel.State.Set("status", StateModel.StatusOptions.Idle);
                        }
                    }).Start();
                }
            }        
        }

        public static void OnDownloadingPluginProgress(double progress)
        {
            AppModel.State.processProgress = progress;
        }

        /// <summary>
        /// A fixed subfolder of the user's Pictures folder holds update.zip; the download thread
        /// deletes any old copy before each download.
        /// </summary>
        public static string TempZipFilePath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.MyPictures).Trim('\\') + "\\TelnovanInstaller\\update.zip";
        }        

        /// <summary>
        /// A queued retail or classic edition starts an automatic run, which proceeds only if the
        /// status is Idle; otherwise the chain is over and its end time is stored for
        /// CanInstallPlugin.
        /// </summary>
        private static void CheckQueuedInstallations()
        {
            if (queuedDownloadType == PluginType.classic || queuedDownloadType == PluginType.retail)
            {
                RunDownloadAndInstallPluginProcess(false, queuedDownloadType);
            }
            else
            {               
                StateModel.lastPluginUpdateTimeUTC = DateTime.UtcNow;
            }
        }
    
        /// <summary>
        /// A transport error resets progress, marks the app offline and moves on to the queued
        /// edition. Otherwise responses under 1000 bytes are decoded as UTF-8 and searched for an
        /// "Error|" marker, longer ones skip that check, and the old add-on is replaced only when
        /// the zip file exists and no marker is found.
        /// </summary>
        public static void OnDownloadingPluginCompleted(object sender, UploadValuesCompletedEventArgs e)
        {
            AppModel.State.Set("status", StateModel.StatusOptions.InstallingAddonInProgress);
            if (e.Error != null)
            {
                AppModel.State.processProgress = 0;
                AppModel.State.Set("status", StateModel.StatusOptions.DownloadingAddonFailed, 20000);
                AppModel.State.Set("online", false);
                // Idle must be restored before CheckQueuedInstallations, or the queued run would
                // refuse to start.
                AppModel.State.Set("status", StateModel.StatusOptions.Idle);
                CheckQueuedInstallations();
            }
            else
            {
                string errorFromServer = "";
                if (e.Result.Length < 1000)
                {
                    errorFromServer = Encoding.UTF8.GetString(e.Result);
                }

                AppModel.State.Set("online", true);
                var zipFilePath = TempZipFilePath();

                if (File.Exists(zipFilePath) && !errorFromServer.Contains("Error|"))
                {
                    DeletePluginDirectory(currentDownloadType);

                    // Here DeletePluginDirectory found no path either, so nothing was removed; the
                    // handler restores Idle, continues the queue and stops.
                    var wPath = GetOrDetectInstallPath(currentDownloadType);
                    if (string.IsNullOrEmpty(wPath)) 
                    {
                        AppModel.State.processProgress = 0;
                        AppModel.State.Set("status", StateModel.StatusOptions.Idle);
                        CheckQueuedInstallations();
                        return;
                    }
                    string path = wPath.Trim('\\') + "\\Interface\\AddOns";

                    ZipFile zf = ZipFile.Read(zipFilePath);
                    double extractedEntries = 0;            
                    // Each entry overwrites existing files and is then marked read-only, file or
                    // folder alike; a failing entry shows a message and the loop goes on.
                    foreach (ZipEntry entry in zf)
                    {
                        try
                        {
                            var filePath = path + "\\" + entry.FileName.Replace("/", "\\");

                            entry.Extract(path, ExtractExistingFileAction.OverwriteSilently);
                            // The counter is read before it is incremented, so four entries report
                            // 0, 25, 50 and 75 percent.
                            AppModel.State.processProgress = 100 * (extractedEntries++ / zf.Count);

                            if (File.Exists(filePath))
                            {
                                File.SetAttributes(filePath, FileAttributes.ReadOnly);
                            }
                            if (Directory.Exists(filePath))
                            {
                                DirectoryInfo di = new DirectoryInfo(filePath);
                                di.Attributes = FileAttributes.ReadOnly;
                            }
                        }
                        catch (Exception)
                        {
                            System.Windows.MessageBox.Show("Cannot extract files. Please try again or restart your PC.");
                        }
                    }
                    zf.Dispose();
                   
                    // Both editions are re-read so the state shows what was just installed.
                    AppModel.State.Set("currentVersion", currentVersion(PluginType.retail));
                    AppModel.State.Set("newestVersion", getNewVersion());
                    AppModel.State.Set("currentVersionClassic", currentVersion(PluginType.classic));
                    AppModel.State.Set("newestVersionClassic", getNewVersionClassic());
                }
                AppModel.State.processProgress = 0;
                // Done is also shown when no zip was present or the server reported an error.
                AppModel.State.Set("status", StateModel.StatusOptions.Done, 2000);
                AppModel.State.Set("status", StateModel.StatusOptions.Idle);
                CheckQueuedInstallations();
            }
        }

        /// <summary>
        /// Returns whether the launcher file existed, though Process.Start is called either way; a
        /// start failure sets CannotStartTheGame and returns false, as does an unknown path.
        /// </summary>
        public static bool LaunchGame()
        {
            string path = GetOrDetectLauncherPath();
            if (!string.IsNullOrEmpty(path))
            {
                try
                {
                    var success = File.Exists(path);
                    Process.Start(path);
                    return success;                             
                }
                catch (Exception)
                {
                    AppModel.State.Set("status", StateModel.StatusOptions.CannotStartTheGame, 3000);
                }
            }
            return false;
        }

        public static void RunDownloadAndInstallPluginProcess(bool manualRun, PluginType pluginType)
        {
            if (AppModel.State.status == StateModel.StatusOptions.Idle)
            {
                // Both is handled as retail first, matching the folder check and URL choice below.
                currentDownloadType = pluginType == PluginType.retail || pluginType == PluginType.both ? PluginType.retail : PluginType.classic;
                AppModel.State.Set("status", StateModel.StatusOptions.CheckingForPluginUpdates);
                if (!System.IO.Directory.Exists(GetOrDetectInstallPath(pluginType == PluginType.retail || pluginType == PluginType.both 
                    ? PluginType.retail : PluginType.classic)))
                {
                    if (manualRun)
                    {
                        new System.Threading.Thread(() =>
                        {
                            AppModel.State.Set("status", StateModel.StatusOptions.NoWOWInstallationFound, 3000);
                            AppModel.State.Set("status", StateModel.StatusOptions.Idle);
                        }).Start();
                    }
                    else
                    {
                        AppModel.State.Set("status", StateModel.StatusOptions.Idle);
                    }
                    // With both, classic is tried directly because retail cannot be installed.
                    if (pluginType == PluginType.both)
                    {
                        RunDownloadAndInstallPluginProcess(false, PluginType.classic);
                    }
                }
                else
                {
                    new System.Threading.Thread(() =>
                    {
                        var tempFilePath = TempZipFilePath();
                        if (File.Exists(tempFilePath))
                        {
                            try
                            {
                                File.Delete(tempFilePath);
                            }
                            catch (Exception)
                            {
                            }
                        }

                        NameValueCollection headers = new NameValueCollection();
                        // The user and pass headers are sent only for a real login; the $$trial
                        // marker or an empty login downloads without them.
                        if (AppModel.Options.userLogin != "$$trial" && !string.IsNullOrEmpty(AppModel.Options.userLogin))
                        {                            
                            headers.Add("user", AppModel.Options.userLogin);
                            headers.Add("pass", AppModel.Options.userPassword);
                        }
                        System.Threading.Thread.Sleep(4000);
                        bool retail = pluginType == PluginType.retail || pluginType == PluginType.both;
                        var downloadUrl = retail ?  AppModel.StaticConfig.DOWNLOAD_PLUGIN_URL : AppModel.StaticConfig.DOWNLOAD_PLUGIN_CLASSIC_URL;

                        if (retail && !AppModel.Options.ignoreRetail || !retail && !AppModel.Options.ignoreClassic)
                        {
                            AppModel.State.Set("status", StateModel.StatusOptions.DownloadingAddon);
                            JHttp.DownloadFileAsync(downloadUrl, OnDownloadingPluginProgress, OnDownloadingPluginCompleted, tempFilePath, headers);
                        }
                        else
                        {                            
                            AppModel.State.Set("status", StateModel.StatusOptions.Idle);
                        }

                        // While the retail download holds a non-Idle status, the inner call
                        // returns at once and classic waits for the completion handler; when
                        // retail is ignored the status is already Idle and classic starts now. A
                        // classic run queues none, so its completion records the update time.
                        if (retail)
                        {
                            queuedDownloadType = PluginType.classic;
                            CheckQueuedInstallations();
                        }
                        else
                        {
                            queuedDownloadType = PluginType.none;
                        }
                    }).Start();
                }
            }
        }
    }
    
}
