/*
 * Reads and writes the thirteen-line settings file in the per-user application data folder, and
 * starts cmd.exe to run batch files or commands. Settings are stored one "key: value" pair per
 * line in a fixed order, so LoadConfig, SaveDefaultConfig and the settings window all find each
 * value by its line position, not by its key. The process helpers differ only in /C versus /K,
 * whether the window is hidden, whether the argument is quoted, and whether and how long they
 * wait.
 */
using System.IO;
using System.Diagnostics;
using System.Windows;

namespace PPDScore_Downloader
{
    public static class GlobalFunctions
    {
        private static readonly string APPDATA = GlobalVars.APPDATA;
        private static readonly string TEMP = GlobalVars.TEMP;
        private static readonly string PPDConfig = GlobalVars.PPDConfig;
        private static readonly string license = GlobalVars.license;

        #region "Common functions"
        /// <summary>
        /// Returns exactly 13 entries by position. If the file has fewer lines, the missing entries
        /// are null; extra lines are ignored; a missing file makes the StreamReader constructor
        /// throw.
        /// </summary>
        public static string[] LoadConfig()
        {
            StreamReader config = new StreamReader(PPDConfig);
            int CONFIGLINES = 13;
            string[] current_configurations = new string[CONFIGLINES];
            for (int i = 0; i < CONFIGLINES; i++)
            {
                current_configurations[i] = config.ReadLine();
            }
            config.Close();
            return current_configurations;
        }

        public static void SaveConfig(string[] configurations)
        {
            // The folder is created first so the first save on a new machine succeeds;
            // CreateDirectory does nothing if the folder already exists.
            Directory.CreateDirectory(APPDATA);
            // Overwrites the whole file and writes one line per array element, so the caller's
            // array decides both the order and the count.
            StreamWriter config = new StreamWriter(PPDConfig);
            for (int i = 0; i < configurations.Length; i++)
            {
                config.WriteLine(configurations[i]);
            }
            config.Close();
        }

        public static void SaveDefaultConfig()
        {
            // Order matters: readers find each setting by its line number, so this list must keep
            // the same 13 positions as the array built in settings_ok_Click.
            string[] DEFAULT_DATA =
{
                    "songs-folder: Downloads",
                    "replace: false",
                    "mute: false",
                    "video-quality: best",
                    "frame-rate: default",
                    "skip-video: false",
                    "mp4-convert: false",
                    "open-score: false",
                    "open-PPD-URL: false",
                    "name-score: false",
                    "volume: 30",
                    "width: 700",
                    "height: 700"
                };
            SaveConfig(DEFAULT_DATA);
        }
        #endregion
        #region "Linear Process Handler"
        public static void runBatch(string batch)
        {
            // The path is wrapped in quotes so a path with spaces reaches cmd as one argument. The
            // caller blocks until the hidden batch finishes.
            Process start = Process.Start(new ProcessStartInfo(@"cmd.exe", @"/C " + "\"" + batch + "\"") { WindowStyle = ProcessWindowStyle.Hidden });
            start.WaitForExit();
            start.Close();
        }

        public static void runBatchN(string batch)
        {
            Process start = Process.Start(new ProcessStartInfo(@"cmd.exe", @"/C " + "\"" + batch + "\"") { WindowStyle = ProcessWindowStyle.Normal });
            start.WaitForExit();
            start.Close();
        }

        public static void runBatchK(string batch)
        {
            // With /K the console stays open after the batch ends, so WaitForExit returns only
            // when the user closes that window.
            Process start = Process.Start(new ProcessStartInfo(@"cmd.exe", @"/K " + "\"" + batch + "\"") { WindowStyle = ProcessWindowStyle.Normal });
            start.WaitForExit();
            start.Close();
        }

        public static void cmdc(string command, double timeout, bool closeProcess) {
            // Timeout is given in seconds, so 2.5 becomes 2500 ms. Zero or less skips waiting, and
            // when a wait runs out the process keeps running.
            timeout *= 1000;
            Process start = Process.Start(new ProcessStartInfo(@"cmd.exe", @"/C " + command) { WindowStyle = ProcessWindowStyle.Hidden });
            if (timeout > 0)
            {
                start.WaitForExit((int)timeout);
            }
            // Close only releases this Process object; it does not end cmd.
            if (closeProcess)
            {
                start.Close();
            }
        }

        public static void cmdk(string command, double timeout, bool closeProcess)
        {
            timeout *= 1000;
            Process start = Process.Start(new ProcessStartInfo(@"cmd.exe", @"/K " + command) { WindowStyle = ProcessWindowStyle.Normal });
            if (timeout > 0)
            {
                start.WaitForExit((int)timeout);
            }
            if (closeProcess)
            {
                start.Close();
            }
        }

        /// <summary>
        /// Opens a visible console that stays open and returns at once without waiting.
        /// </summary>
        public static void cmd(string command)
        {
            Process start = Process.Start(new ProcessStartInfo(@"cmd.exe", @"/K " + command) { WindowStyle = ProcessWindowStyle.Normal });
            start.Close();
        }
        #endregion
    }
}
