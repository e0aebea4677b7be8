/*
 * Main launcher window whose controls bind to the shared StateModel through BindableWrapper, while
 * three WinForms timers drive the rest. The general timer polls state on each tick to redraw
 * progress, set the Play/Update mode and start installer or automatic plugin downloads; the other
 * two rerun the update check and the login and news refreshes. Login and news are fetched on
 * worker threads, then stored in loginHtml or newsHtml inside a JThreading.StartSafeThread call
 * and rendered with the current theme's CSS, so a theme change restyles the last pages without
 * fetching again.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using JRss;
using JWebProtocols;

namespace LorlaDor
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : JWindow
    {
        public System.Windows.Forms.NotifyIcon notifyIcon;
        public OptionsForm options;

        /// <summary>
        /// Enabled in their initializers, so all three timers run from the moment the window object
        /// is built, before App shows it; the Tick handlers are attached in the constructor.
        /// </summary>
        public System.Windows.Forms.Timer timerGeneral = new System.Windows.Forms.Timer() { Interval = StaticConfigModel.timerGeneral_ms, Enabled = true };
        public System.Windows.Forms.Timer timerPluginAndInstallerUpdates = new System.Windows.Forms.Timer() { Interval = StaticConfigModel.timerPluginAndInstallerUpdates_ms, Enabled = true };
        public System.Windows.Forms.Timer timerUpdateRssAndLogin = new System.Windows.Forms.Timer() { Interval = StaticConfigModel.timerUpdateRssAndLogin_ms, Enabled = true };

        //last pages shown in the panes, without their style
        private string loginHtml;
        /// <summary>
        /// Both stay null until the first fetch finishes, and ShowPage skips a null page, so an
        /// early theme change leaves that pane as it is.
        /// </summary>
        private string newsHtml;

        public MainWindow()
        {
            InitializeComponent();
            // Bindings read StateModel properties by name through the wrapper and refresh when the
            // model raises PropertyChanged.
            this.DataContext = new BindableWrapper<StateModel>(AppModel.State);

            textTitle.Text = StaticConfigModel.MainWindowTitle;
            // The configured image strings must be absolute URIs; the Uri constructor throws on a
            // relative one, failing window creation.
            pictureTop.Source = new BitmapImage(new Uri(AppModel.StaticConfig.topPictureImage));
            pictureBottom.Source = new BitmapImage(new Uri(AppModel.StaticConfig.bottomPictureImage));

            timerGeneral.Tick += TimerGeneral_Tick;
            timerPluginAndInstallerUpdates.Tick += (sender, e) => CheckForInstallerAndPluginUpdates();
            timerUpdateRssAndLogin.Tick += (sender, e) =>
            {
                RefreshNews();
                RefreshLoginInfo();
            };
        }

        private void TimerGeneral_Tick(object sender, EventArgs e)
        {
            progressProcess.Value = AppModel.State.processProgress;
            // Dividing by 100.0 keeps the fraction even if progress is an integer: 50 gives 0.5
            // for the gradient, where 50 / 100 would give 0.
            progressProcess.Foreground = new SolidColorBrush(JColor.ColorGradient(AppModel.State.processProgress / 100.0));

            var pluginType = AppModel.State.PluginTypeToDownload;
            // Any plugin type other than none means update; the mode is stored in State so
            // ButtonPlayUpdate_Click acts on what the last tick showed.
            AppModel.State.playUpdateButtonMode = pluginType != WOWController.PluginType.none ? "update" : "play";
            buttonPlayUpdate.Content = AppModel.State.playUpdateButtonMode == "update" ? "Update" : "Play";

            if (AppModel.State.newInstallerVersionAvailable)
            {
                // The flag is cleared before the download starts so the next tick does not start
                // it a second time.
                AppModel.State.newInstallerVersionAvailable = false;
                InstalatorController.RunDownloadInstallerProcess(AppModel.State.newestInstallerVersion);
            }

            // All four conditions are checked on every tick, so an automatic install starts on the
            // first tick where the option is on, installing is allowed, status is Idle and a
            // plugin type is pending.
            if (AppModel.Options.autoGuidesUpdate && StateModel.CanInstallPlugin
                && AppModel.State.status == StateModel.StatusOptions.Idle
                && pluginType != WOWController.PluginType.none)
            {
                WOWController.RunDownloadAndInstallPluginProcess(false, pluginType);
            }
        }

        public void CheckForInstallerAndPluginUpdates()
        {
            InstalatorController.CheckForInstallerUpdatesAndInstallThem(true);
        }

        public void RefreshLoginInfo()
        {
            // Worker thread, because GetPagePOST returns only after the server answers and would
            // otherwise block the window.
            new System.Threading.Thread(() =>
            {
                string reply = AppModel.StaticConfig.defaultReply;
                bool loggedIn = false;
                // The $$trial login and an empty login skip the request, leaving isLoggedIn false
                // and the default reply shown.
                if (AppModel.Options.userLogin != "$$trial" && !string.IsNullOrEmpty(AppModel.Options.userLogin))
                {
                    NameValueCollection postParams = new NameValueCollection();
                    postParams.Add("user", AppModel.Options.userLogin);
                    postParams.Add("pass", AppModel.Options.userPassword);
                    var response = JHttp.GetPagePOST(AppModel.StaticConfig.LOGIN_URL, postParams);
                    if (response.Success)
                    {
                        reply = response.Value1;
                        // A successful request is not yet a login: a reply containing Error| keeps
                        // loggedIn false but is still shown in the pane.
                        loggedIn = !reply.Contains("Error|");
                    }
                }
                AppModel.State.Set("isLoggedIn", loggedIn);
                JThreading.StartSafeThread(this, () =>
                {
                    loginHtml = reply;
                    ShowLoginPane();
                });
            }).Start();
        }

        public void RefreshNews()
        {
            new System.Threading.Thread(() =>
            {
                var response = JHttp.GetPage(AppModel.StaticConfig.RSS_URL);
                // A failed fetch shows the configured UnableConnectInfo text in place of the feed.
                string html = response.Success ? JRssParser.Rss2HTML(response.Value1) : AppModel.StaticConfig.UnableConnectInfo;
                JThreading.StartSafeThread(this, () =>
                {
                    newsHtml = html;
                    ShowNewsPane();
                });
            }).Start();
        }

        //each pane shows its page with the style of the current theme in its <head></head>
        private void ShowLoginPane()
        {
            ShowPage(browserLogin, loginHtml, StaticConfigModel.defaultPartLogin + (AppModel.Options.darkTheme ? StaticConfigModel.browserLoginDarkCSS : StaticConfigModel.browserLoginLightCSS));
        }

        private void ShowNewsPane()
        {
            ShowPage(browserNews, newsHtml, StaticConfigModel.defaultPartNews + (AppModel.Options.darkTheme ? StaticConfigModel.browserNewsDarkCSS : StaticConfigModel.browserNewsLightCSS));
        }

        private void ShowPage(WebBrowser browser, string html, string css)
        {
            if (html != null)
            {
                // Styling only takes effect when the page holds the literal <head></head>, as
                // Rss2HTML output does; any other page is shown unstyled.
                browser.NavigateToString(html.Replace("<head></head>", "<head><style>" + css + "</style></head>"));
            }
        }

        /// <summary>
        /// Declared with new, so it hides rather than overrides the base method: a call through a
        /// JWindow reference runs only base.UpdateTheme and skips the pane restyle.
        /// </summary>
        public new void UpdateTheme()
        {
            base.UpdateTheme();
            ShowLoginPane();
            ShowNewsPane();
        }

        private void ButtonPlayUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (AppModel.State.playUpdateButtonMode == "update")
            {
                WOWController.RunDownloadAndInstallPluginProcess(true, AppModel.State.PluginTypeToDownload);
            }
            else
            {
                WOWController.LaunchGame();
            }
        }

        private void ButtonChangeLog_Click(object sender, RoutedEventArgs e)
        {
            new ChangeLog().Show();
        }

        private void ButtonOptions_Click(object sender, RoutedEventArgs e)
        {
            if (options == null)
            {
                options = new OptionsForm();
            }
            options.Show();
        }

        private void CloseBox_OnCloseClicked(object sender, EventArgs e)
        {
            if (AppModel.Options.minimizeOnClose)
            {
                InstalatorController.HideMainWindow();
            }
            else
            {
                InstalatorController.ExitApplication();
            }
        }

        private void CloseBox_OnMinimizeClicked(object sender, EventArgs e)
        {
            InstalatorController.HideMainWindow();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            JWPF.StartDragWindow(this, e);
        }
    }
}
