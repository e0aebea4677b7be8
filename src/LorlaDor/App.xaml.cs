/*
 * Startup sequence: refuse a second instance, create the main window before the installer start
 * hook runs, detect game paths only on a configured first run, then show the window and start its
 * login, news and update refreshes.
 */
using System.Windows;

namespace LorlaDor
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            InstalatorController.ExitIfAlreadyRunning();

            AppModel.mainWindow = new MainWindow();
            InstalatorController.OnAppStart();

            if (AppModel.StaticConfig.autodetectPathsOnFirstRun && AppModel.Options.firstTime)
            {
                AppController.DetectPaths();
            }

            AppModel.mainWindow.Show();
            AppModel.mainWindow.RefreshLoginInfo();
            AppModel.mainWindow.RefreshNews();
            AppModel.mainWindow.CheckForInstallerAndPluginUpdates();
        }
    }
}
