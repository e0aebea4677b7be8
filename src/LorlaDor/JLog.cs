/*
 * Appends a timestamped line to a per-day log file in the current working directory, but only
 * while AppModel.debugMode is true.
 */
using System;
using System.IO;

namespace LorlaDor
{
    class JLog
    {
        public static void LogToFile(string line)
        {

            if (AppModel.debugMode == false)
                return;
            // The month and day are not zero-padded in the file name.
            var dateStr = DateTime.Now.Year + "-" + DateTime.Now.Month + "-" + DateTime.Now.Day;
            var timestamp = DateTime.Now.ToString();
            var logPath = "Telnovan Guides Log " + dateStr + ".txt";
            if (!File.Exists(logPath))
            {
                File.WriteAllText(logPath, "");
            }

            File.AppendAllText(logPath, timestamp + ": " + line + "...\n");

        }
    }
}
