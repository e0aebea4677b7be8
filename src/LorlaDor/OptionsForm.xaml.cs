/*
 * Settings window over the shared options object. Checkbox and picker handlers push each choice
 * through Set, which stores and saves it immediately; login and password are copied back only when
 * the form is accepted. Accepting falls back to a trial marker for blank credentials, saves
 * everything, hides the form and asks the main window to refresh login info and check for updates.
 * Path boxes are re-validated on text change, key up, theme refresh and one checkbox, and turn red
 * when a set folder has no Interface\AddOns subfolder.
 */
using System;

namespace LorlaDor
{
    using System.IO;
    using System.Windows;
    using System.Windows.Media;
    using TextBox = System.Windows.Controls.TextBox;

    public partial class OptionsForm : JWindow
    {
        public System.Windows.Forms.Timer timerGeneral = new System.Windows.Forms.Timer(){ Interval = 1000, Enabled = true };
     
        public OptionsForm()
        {
            JLog.LogToFile("OptionsForm constructor");
            InitializeComponent();
            JLog.LogToFile("OptionsForm initialized components");
            this.DataContext = new BindableWrapper<OptionsModel>(AppModel.Options);

            // "$$trial" marks a trial account, so the boxes stay empty rather than showing the
            // marker and its placeholder password.
            if (AppModel.Options.userLogin != "$$trial") { 
                editLogin.Text = AppModel.Options.userLogin;
                editPassword.Password = AppModel.Options.userPassword;
            }

            Title = textTitle.Text;
            timerGeneral.Tick += TimerGeneral_Tick;

        }

        private void TimerGeneral_Tick(object sender, EventArgs e)
        {
           
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            AppController.DetectPaths();
        }

        private void Accept()
        {
            // Credentials are assigned directly, not through Set, so no notification fires;
            // SaveValuesToRegistry below is what persists them.
            AppModel.Options.userLogin = editLogin.Text;
            AppModel.Options.userPassword = editPassword.Password;

               
            // A blank or all-space login or password, for example a filled login with a password
            // of two spaces, replaces both with the trial marker and placeholder, which the
            // constructor hides again next time.
            if (AppModel.Options.userLogin.Trim() == "" || AppModel.Options.userPassword.Trim() == "")
            {
                
                AppModel.Options.userLogin = "$$trial";
                AppModel.Options.userPassword = "--";
            }

            AppModel.Options.SaveValuesToRegistry();
            // Hide keeps the window object alive, so its Visibility can still be checked after a
            // theme change.
            Hide();
            AppModel.mainWindow.RefreshLoginInfo();
            AppModel.mainWindow.CheckForInstallerAndPluginUpdates();

        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Accept();
        }

        private void CheckAutostart_Checked(object sender, RoutedEventArgs e)
        {
            // Set finds the property by reflection and silently ignores a name that matches none,
            // so these strings must equal the OptionsModel property names exactly.
            AppModel.Options.Set("autoStart", CheckAutostart.IsChecked);
        }

        private void CheckAutoInstallGuide_Checked(object sender, RoutedEventArgs e)
        {
            AppModel.Options.Set("autoGuidesUpdate", CheckAutoInstallGuide.IsChecked);
        }

        private void CheckMinimizeOnClose_Checked(object sender, RoutedEventArgs e)
        {
            AppModel.Options.Set("minimizeOnClose", CheckMinimizeOnClose.IsChecked);
        }

      

        private void CheckDarkTheme_Checked(object sender, RoutedEventArgs e)
        {
            AppModel.Options.Set("darkTheme", CheckDarkTheme.IsChecked);
 
        }

        private void CheckAutoLaunchWoW_Checked(object sender, RoutedEventArgs e)
        {
            // The auto-launch checkbox is stored in the aupdate property.
            AppModel.Options.Set("aupdate", CheckAutoLaunchWoW.IsChecked);

        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            //cancel
            this.Hide();

        }

        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            JWPF.StartDragWindow(this, e);
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog uiDialog = new System.Windows.Forms.FolderBrowserDialog();
            // Only an OK result stores the path; cancelling leaves the saved value untouched.
            if (uiDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                AppModel.Options.Set("installPath", uiDialog.SelectedPath);
            }
        }
        private void Button_Click_x(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog uiDialog = new System.Windows.Forms.FolderBrowserDialog();
            if (uiDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                AppModel.Options.Set("installPathWoWClassic", uiDialog.SelectedPath);
            }
      
        }
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog uiDialog = new System.Windows.Forms.OpenFileDialog();
            uiDialog.DefaultExt = "*.exe|*.exe";
            uiDialog.Filter = "*.exe|*.exe";
            // The filter limits the picker to .exe files; the full path goes to launcherPath,
            // which is saved under the registry name launchPath.
            if (uiDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                AppModel.Options.Set("launcherPath", uiDialog.FileName);
            }
        }

        /// <summary>
        /// Removes the plugin for both editions, retail first, then classic.
        /// </summary>
        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            //uninstall plugin
            WOWController.DeleteTelnovanGuidesDirectoryAndCache(WOWController.PluginType.retail);
            WOWController.DeleteTelnovanGuidesDirectoryAndCache(WOWController.PluginType.classic);
        }

        private void Window_MouseDown_1(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            JWPF.StartDragWindow(this, e);
        }
        /// <summary>
        /// Backslashes are trimmed from both ends before the suffix is added, so "C:\Games\" and
        /// "C:\Games" both check C:\Games\Interface\AddOns\. An empty or all-space path counts as
        /// valid, so an unset path is never flagged.
        /// </summary>
        public static bool IsPathValid(string wowRootPath)
        {
            string path = wowRootPath.Trim(new char[] { '\\' }) + @"\Interface\AddOns\";
            return wowRootPath.Trim() == "" || Directory.Exists(path);
        }
        /// <summary>
        /// Unlike the string overload, an empty detected path is not treated as valid; it becomes
        /// \Interface\AddOns\, checked against the current drive root.
        /// </summary>
        public static bool IsPathValid(WOWController.PluginType pluginType)
        {
            string path = WOWController.GetOrDetectInstallPath(pluginType).Trim(new char[] { '\\' }) + @"\Interface\AddOns\";
            return Directory.Exists(path);
        }

        #region ======HANDLING INVALID PATH==============
        /// <summary>
        /// Both boxes get a translucent red (alpha 99) when their path is set but invalid and that
        /// edition is not ignored; otherwise they copy the launcher box's background so they follow
        /// the current skin. The retail test repeats IsPathValid(string) inline.
        /// </summary>
        public void ValidatePaths() {
            //default installation path
            string path = m_installPathtext.Text;
            string addonsPath = path.Trim(new char[] { '\\' }) + @"\Interface\AddOns\";
            
            if (
                path.Trim() != ""
                && !Directory.Exists(addonsPath)
                && !AppModel.Options.ignoreRetail)
            {
                m_installPathtext.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#99ff0000");
            }
            else
            {
                m_installPathtext.Background = m_launchPathtext.Background;
            }

            //classic WoW installation path
            if (!IsPathValid(m_installPathtextWoWClassic.Text) && !AppModel.Options.ignoreClassic)
            {
                m_installPathtextWoWClassic.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#99ff0000");
            }
            else
            {
                m_installPathtextWoWClassic.Background = m_launchPathtext.Background;
            }

            // Ignored editions get read-only boxes and disabled buttons and labels, in step with
            // their red marking being skipped above.
            m_installPathtext.IsReadOnly = AppModel.Options.ignoreRetail;
            m_installPathtextWoWClassic.IsReadOnly = AppModel.Options.ignoreClassic;
            buttonFolderRetail.IsEnabled = !AppModel.Options.ignoreRetail;
            buttonFolderClassic.IsEnabled = !AppModel.Options.ignoreClassic;
            labelRetail.IsEnabled = !AppModel.Options.ignoreRetail;
            labelClassic.IsEnabled = !AppModel.Options.ignoreClassic;
        }
        private void m_installPathtext_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {

            ValidatePaths();
        }

        #endregion
        /// <summary>
        /// new hides JWindow.UpdateTheme rather than overriding it, so the base OnRender still
        /// calls only the base version; path validation runs here only when called through an
        /// OptionsForm-typed reference.
        /// </summary>
        public new void UpdateTheme()
        {
            base.UpdateTheme();
            ValidatePaths();
        }

      

     

        /// <summary>
        /// The close box accepts like the accept button, so typed credentials are saved; only the
        /// cancel button hides without storing them.
        /// </summary>
        private void CloseBox_OnCloseClicked(object sender, EventArgs e)
        {
            Accept();
        }

        private void ChecktransparencyEffect_Click(object sender, RoutedEventArgs e)
        {
            AppModel.Options.Set("transparencyEffect", ChecktransparencyEffect.IsChecked);
        }

        private void m_installPathtext_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            ValidatePaths();
        }

        private void CheckAutoLaunchWoW_Copy_Checked(object sender, System.Windows.GiveFeedbackEventArgs e)
        {

        }

        private void CheckAutoLaunchWoW_Copy_Checked_1(object sender, RoutedEventArgs e)
        {
            // ValidatePaths rereads the ignore flags and path boxes each time, so calling it here
            // brings the marking up to date.
            ValidatePaths();
        }
    }
}
