/*
 * Fetches a remote version line and reduces it to a bare version string, and seeds the saved
 * install and launcher paths from registry detection, recording in the shared state whether the
 * server answered.
 */
using JGeneral;
using System;
using System.Linq;
using System.Windows;

namespace LorlaDor
{
    public class AppController
    {
        /// <summary>
        /// Only the first line of the response counts: when it splits on '|' into exactly four
        /// fields, field 1, 2 or 3 is returned for installer, plugin or pluginClassic, and any
        /// other shape or type returns the whole line, cleaned. E.g. "a|v2.1.0|5.3|1.4" with
        /// installer gives "2.1.0"; offline, a default of "v0.0.0" comes back as "0.0.0".
        /// </summary>
        public static string getVersion(string url, string type, string defaultValue)
        {
            Result<string> res = JWebProtocols.JHttp.GetPage(url);
            if (res.Success)
            {
                AppModel.State.Set("online", true);
                string txt = res.Value1.Trim();
                if (txt.Contains("\n"))
                {
                   txt = txt.Split('\n')[0];
                }

                var arr = txt.Split('|');
                if (arr.Length == 4)
                {
                    if (type == "installer")
                    {
                        return StateModel.clearVersion(arr[1].Trim());
                    }
                    else
                        if (type == "plugin")
                        {
                            return StateModel.clearVersion(arr[2].Trim());
                        }
                        else
                            if (type == "pluginClassic")
                            {
                                return StateModel.clearVersion(arr[3].Trim());
                            }
                }
                return StateModel.clearVersion(txt);
            }
            else
            {
                AppModel.State.Set("online", false);
                return StateModel.clearVersion(defaultValue);
            }
        }

        public static void DetectPaths()
        {            
            var retailPath = WOWController.DetectInstallPath(WOWController.PluginType.retail);            
            var classicPath = WOWController.DetectInstallPath(WOWController.PluginType.classic);

            // Empty detections leave previously saved paths untouched, while the launcher path
            // below is stored even when empty.
            if (!string.IsNullOrEmpty(retailPath))
            {
                AppModel.Options.Set("installPath", retailPath);
            }
            if (!string.IsNullOrEmpty(classicPath))
            {
                AppModel.Options.Set("installPathWoWClassic", classicPath);
            }

            var launcherPath = WOWController.DetectLauncherPath();
            AppModel.Options.Set("launcherPath", launcherPath);
        }
    }
}
