/*
 * Window that downloads a new installer executable next to the running program and launches it.
 * The constructor stores the version text and immediately starts the download through
 * JHttp.DownloadFileAsync. Progress updates move a progress bar and recolor it along JColor's
 * gradient. On completion the window closes after an error or a cancel; otherwise it starts the
 * downloaded file with the current executable's path as its argument and calls
 * InstalatorController.ExitApplication.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using JGeneral;
using JWebProtocols;

namespace LorlaDor
{
    /// <summary>
    /// Interaction logic for AutoUpdateInstaller.xaml
    /// </summary>
    public partial class AutoUpdateInstaller : JWindow
    {
        private string installerVersion = "";
        private string newInstallatorFileName = "";

        /// <summary>
        /// Stays null when the download call failed before creating its client, in which case the
        /// cancel button does nothing.
        /// </summary>
        WebClient currentWebClient = null;

        public AutoUpdateInstaller(string installerVersion)
        {
            this.installerVersion = installerVersion;
            this.InitializeComponent();
            this.StartDownloadingAndInstallingProcess();
            
        }

        private void OnProgress(double progress)
        {
            this.progressProcess.Value= progress;
            // Progress runs from 0 to 100 and is divided down to the 0..1 range that ColorGradient
            // expects.
            this.progressProcess.Foreground = new SolidColorBrush(JColor.ColorGradient(progress/100.0));
        }

        private void OnCompleted(object sender, AsyncCompletedEventArgs e)
        {
         

            if (e.Cancelled)
            {
                System.Threading.Thread.Sleep(2000);

                // After a two-second wait, any file at the installer path is deleted, and a failed
                // delete is ignored.
                if (File.Exists(this.newInstallatorFileName))
                {
                    try {
                        File.Delete(this.newInstallatorFileName);
                    }
                    catch(Exception)
                    {
                        //file already in use, so can not delete
                    }
                }
            }


            if (e.Error != null || e.Cancelled)
            {
                this.Close();
                return;
            }

            this.progressProcess.Value = 100;

            // The downloaded installer receives this program's executable path as its command-line
            // argument.
            System.Diagnostics.Process.Start(this.newInstallatorFileName, System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            InstalatorController.ExitApplication();
        }
        


        public void StartDownloadingAndInstallingProcess()
        {
            textVersion.Content = this.installerVersion;
            progressProcess.Value = 0;

            var currentProcessLocation = new FileInfo(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            var currentWorkingDir = currentProcessLocation.Directory.FullName;
            // Removes every 'v', so 'v1.2' becomes '1.2' and the file is saved as
            // TelnovanGuides_1.2.exe in the executable's folder.
            this.installerVersion = this.installerVersion.Replace("v", "");
            newInstallatorFileName = currentWorkingDir.Trim('\\') + "\\TelnovanGuides_" + this.installerVersion + ".exe";
            
            var response=JHttp.DownloadFileAsync("https://download.example/TelnovanGuides_"+ this.installerVersion+".exe", OnProgress, OnCompleted, this.newInstallatorFileName);

            this.currentWebClient = response.Value2;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            JWPF.StartDragWindow(this, e);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (currentWebClient != null)
            {
                currentWebClient.CancelAsync();
                this.Close();
            }
        }
    }
}
