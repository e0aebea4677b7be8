/*
 * Runs the application's own lifecycle: startup housekeeping, the tray icon and main-window
 * toggling, single-instance enforcement, the per-user autostart registry entry and the check for a
 * newer release of the app itself. The update check and the update dialog move the shared status
 * away from Idle and back, and the check can hand over to the add-on update check when it finds
 * nothing. Startup deletes a leftover executable, syncs autostart and creates the tray icon in
 * that order; exit clears the icon and re-syncs autostart before shutdown.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using LorlaDor;

namespace LorlaDor
{
    public class InstalatorController
    {
        public static string getNewInstallerVersion()
        {
            return AppController.getVersion(AppModel.StaticConfig.INSTALLER_VER, "installer", "v0.0.0");
        }

        /// <summary>
        /// Does nothing unless the status is Idle, so overlapping checks are dropped, and the work
        /// runs on a new thread after a one-second pause. A release is flagged only when the fetch
        /// gave something other than 0.0.0 (the offline result), it differs as a string from the
        /// running version and CanInstallInstaller passes; any difference counts, not only a higher
        /// number. Flagging only records the version; nothing is downloaded here.
        /// </summary>
        public static void CheckForInstallerUpdatesAndInstallThem(bool checkForGuideUpdatesAtTheEnd)
        {
            JLog.LogToFile("InstalatorController->CheckForInstalerAndPluginUpdates");
            if (AppModel.State.status == StateModel.StatusOptions.Idle)
            {
                AppModel.State.Set("status", StateModel.StatusOptions.CheckingForInstallerUpdates);

                new System.Threading.Thread(() =>
                {
                    System.Threading.Thread.Sleep(1000);

                    var newInstallerVersion = getNewInstallerVersion().Replace("v","");
                    if (newInstallerVersion != "0.0.0" &&
                        newInstallerVersion != AppModel.StaticConfig.INSTALLER_VERSION && StateModel.CanInstallInstaller)
                    {                        
                        AppModel.State.Set("newestInstallerVersion", newInstallerVersion);
                        AppModel.State.newInstallerVersionAvailable = true;
                        AppModel.State.status = StateModel.StatusOptions.Idle;
                    }
                    else
                    {
                        // Idle has to be set before the call because CheckForGuideUpdates returns
                        // at once in any other status.
                        if (checkForGuideUpdatesAtTheEnd)
                        {
                            AppModel.State.Set("status", StateModel.StatusOptions.Idle);
                            WOWController.CheckForGuideUpdates();
                        }
                        else
                        {
                            AppModel.State.Set("status", StateModel.StatusOptions.Idle);
                        }
                    }
                }).Start();
            }
        }

        /// <summary>
        /// ShowDialog blocks until the update window closes, so the status stays
        /// InstallingNewInstaller for the whole download and returns to Idle only afterwards.
        /// </summary>
        public static void RunDownloadInstallerProcess(string installerVersion)
        {
            AppModel.State.Set("status", StateModel.StatusOptions.InstallingNewInstaller);

            AutoUpdateInstaller autoUpdateWindow = new AutoUpdateInstaller(installerVersion);
            autoUpdateWindow.ShowDialog();

            AppModel.State.Set("status", StateModel.StatusOptions.Idle);
        }

        /// <summary>
        /// The icon is stored on the main window so exit handling can clear it; left clicks toggle
        /// the window and the menu offers Show and Exit. Any exception is swallowed, so startup
        /// carries on without a tray icon.
        /// </summary>
        private static void CreateNotificationIcon()
        {
           
            try
            {
                AppModel.mainWindow.notifyIcon = new System.Windows.Forms.NotifyIcon();
                var notifyIcon = AppModel.mainWindow.notifyIcon;
                notifyIcon.Icon = JWPF.GetIconFromResource("Resources/LorlaDor.ico");
                notifyIcon.Text = AppModel.StaticConfig.NotifyIconTooltip;
                notifyIcon.Visible = true;

                notifyIcon.MouseClick += notifyIcon_MouseClick;

                System.Windows.Forms.ContextMenu cm = new System.Windows.Forms.ContextMenu();
                System.Windows.Forms.MenuItem mi = new System.Windows.Forms.MenuItem();

                mi.Text = "Show LorlaDor";
                mi.Click += showMenuItem_Click;
                cm.MenuItems.Add(mi);

                mi = new System.Windows.Forms.MenuItem();
                mi.Text = "Exit";
                mi.Click += exitMenuItem_Click;
                cm.MenuItems.Add(mi);

                notifyIcon.ContextMenu = cm;
            }
            catch (Exception)
            {
            }
        }

        public static void OnAppStart()
        {
            JLog.LogToFile("In InstalatorController->OnAppStart");

            DeleteOldExeFileFromArgument();
            UpdateAppAutostarting();
            CreateNotificationIcon();

            JLog.LogToFile("Finished InstalatorController->OnAppStart");
        }

        static void exitMenuItem_Click(object sender, EventArgs e)
        {
            ExitApplication();
        }

        static void showMenuItem_Click(object sender, EventArgs e)
        {
            RestoreMainWindow();
        }

        public static void RestoreMainWindow()
        {
            AppModel.mainWindow.ShowInTaskbar = true;
            AppModel.mainWindow.WindowState = WindowState.Normal;
            AppModel.mainWindow.Show();
        }

        /// <summary>
        /// With minimizeOnClose the window also leaves the taskbar, so the tray icon is the way
        /// back.
        /// </summary>
        public static void HideMainWindow()
        {
            AppModel.mainWindow.WindowState = WindowState.Minimized;
            if (AppModel.Options.minimizeOnClose)
            {
                AppModel.mainWindow.ShowInTaskbar = false;
            }
            else
            {
                
                AppModel.mainWindow.ShowInTaskbar = true;
            }
        }

        static void notifyIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // Only a visible window in normal state is hidden; a minimized or hidden one is
                // restored.
                if (AppModel.mainWindow.IsVisible && AppModel.mainWindow.WindowState == WindowState.Normal)
                {
                    HideMainWindow();
                }
                else
                {
                    RestoreMainWindow();                    
                }
            }
        }

        /// <summary>
        /// Autostart is re-synced here so the registry matches the option as it stands at exit.
        /// </summary>
        public static void OnApplicationExit()
        {
            AppModel.mainWindow.notifyIcon.Icon = null;
            UpdateAppAutostarting();
        }

        public static void ExitApplication()
        {
            OnApplicationExit();
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// Acts only when exactly one argument follows the executable path and it names an existing
        /// file, which is deleted after a two-second wait. Started from the autostart entry, the
        /// lone argument is -autostart, which is normally no file, so nothing is deleted.
        /// </summary>
        public static void DeleteOldExeFileFromArgument()
        {
            var args = Environment.GetCommandLineArgs();
            if (args.Length == 2)
            {
                if (System.IO.File.Exists(args[1]))
                {
                    System.Threading.Thread.Sleep(2000);
                    System.IO.File.Delete(args[1]);
                }
            }
        }

        /// <summary>
        /// Any other process whose name contains this one's (a longer name containing it matches
        /// too) makes this process bring that one's main window forward, when it has one, and then
        /// kill itself; the Id test keeps the current process from matching itself.
        /// </summary>
        public static void ExitIfAlreadyRunning()
        {
            JLog.LogToFile("Checking for already running installer (InstalatorController->ExitIfAlreadyRunning)");
            var procs = System.Diagnostics.Process.GetProcesses();
            var currentProc = System.Diagnostics.Process.GetCurrentProcess();
            foreach (var p in procs)
            {
                if (p.ProcessName.Contains(currentProc.ProcessName))
                {
                    if (currentProc.Id != p.Id)
                    {
                        JLog.LogToFile("Found installer already running. Already running process name: \"" + p.ProcessName + "\" Exiting....");
                        IntPtr mainWindowHandle = JWin32.GetMainWindow(p.Id);
                        if (mainWindowHandle != IntPtr.Zero)
                        {
                            JWin32.BringWindowToFront(mainWindowHandle);
                        }
                        System.Diagnostics.Process.GetCurrentProcess().Kill();
                    }
                }
            }
        }

        /// <summary>
        /// Writes or removes the current user's Run value; the stored command is the quoted
        /// executable path followed by -autostart, the flag CheckForGuideUpdates looks for to skip
        /// launching the game.
        /// </summary>
        public static void UpdateAppAutostarting()
        {
            if (AppModel.Options.autoStart)
            {
                var path = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
                JRegistry.SaveValue(Microsoft.Win32.Registry.CurrentUser,
                        "Software\\Microsoft\\Windows\\CurrentVersion\\Run",
                        "TelnovanInstaller", "\"" + path + "\" -autostart");
            }
            else
            {
                JRegistry.DeleteValue(Microsoft.Win32.Registry.CurrentUser,
                                "Software\\Microsoft\\Windows\\CurrentVersion\\Run",
                                "TelnovanInstaller");
            }
        }
    }
}
