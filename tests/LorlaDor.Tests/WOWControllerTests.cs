/*
 * Tests registry-based path detection by writing its keys under HKEY_LOCAL_MACHINE, which needs
 * write access there, and clearing them before and after so earlier runs or a failure leave
 * nothing behind.
 */
using Microsoft.Win32;
using Xunit;

namespace LorlaDor.Tests
{
    public class WOWControllerTests
    {
        static void RemoveKeys()
        {
            // Passing false makes the delete a no-op when the key is absent.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Blizzard Entertainment", false);
            Registry.LocalMachine.DeleteSubKeyTree(WOWController.alt_x86_INSTALL_PATH, false);
        }

        static void SetValue(string key, string name, string value)
        {
            using (var rk = Registry.LocalMachine.CreateSubKey(key))
            {
                rk.SetValue(name, value);
            }
        }

        [Fact]
        public void DetectPathsFromInstallPathThenUninstallKey()
        {
            RemoveKeys();
            try
            {
                SetValue(WOWController.x86_INSTALL_PATH, "InstallPath", @"C:\Games\World of Warcraft\_retail_\");
                // From an InstallPath ending in _retail_\ the retail path drops the trailing
                // backslash, the classic path swaps the last folder for _classic_, and the
                // launcher is looked for in the parent folder.
                Assert.Equal(@"C:\Games\World of Warcraft\_retail_", WOWController.DetectInstallPath(WOWController.PluginType.retail));
                Assert.Equal(@"C:\Games\World of Warcraft\_classic_", WOWController.DetectInstallPath(WOWController.PluginType.classic));
                Assert.Equal(@"C:\Games\World of Warcraft\World of Warcraft Launcher.exe", WOWController.DetectLauncherPath());

                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Blizzard Entertainment");
                // With the first key gone, detection falls back to InstallLocation under the
                // second key and appends _retail_.
                SetValue(WOWController.alt_x86_INSTALL_PATH, "InstallLocation", @"D:\World of Warcraft");
                Assert.Equal(@"D:\World of Warcraft\_retail_", WOWController.DetectInstallPath(WOWController.PluginType.retail));

                Registry.LocalMachine.DeleteSubKeyTree(WOWController.alt_x86_INSTALL_PATH);
                // With neither key, the install path is null but the launcher path is an empty
                // string.
                Assert.Null(WOWController.DetectInstallPath(WOWController.PluginType.retail));
                Assert.Equal("", WOWController.DetectLauncherPath());
            }
            finally
            {
                RemoveKeys();
            }
        }
    }
}
