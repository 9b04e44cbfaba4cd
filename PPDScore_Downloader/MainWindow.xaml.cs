/*
 * Runs the main window of a score downloader that does its work through external batch scripts and
 * trades data with them through text files in the temp folder. The constructor enforces a single
 * instance and then calls start_process, which clears the temp folder, applies the line-based
 * config to the controls and music, loads the background and starts an update script. Each button
 * handler checks its input and may write it to a temp file. It then runs a batch script on a
 * background Task through runBatch, reads the script's result files and updates the UI through the
 * Dispatcher. The flags inProcess (downloads) and inProcessPage (search page) let only one job of
 * each kind run at a time. A Windows Forms timer calling timer_Tick animates the shared progress
 * bar while a job runs.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace PPDScore_Downloader
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The three global paths are copied once, when the class is first used. The resource paths
        /// below are relative, so they resolve against the process's current directory.
        /// </summary>
        private static string APPDATA = GlobalVars.APPDATA;
        private static string TEMP    = GlobalVars.TEMP;
        private static string PPDConfig = GlobalVars.PPDConfig;
        private static string musicName = @"Resources\Music\music.wav";
        private static string successSFX = @"Resources\SFX\success.wav";
        private static string errorSFX  = @"Resources\SFX\error.wav";
        private static string buttonSFX = @"Resources\SFX\button.wav";
        private static string buttonPageSFX   = @"Resources\SFX\page.wav";
        private static string buttonConfigSFX = @"Resources\SFX\button config.wav";
        private static string checkSFX  = @"Resources\SFX\toggle on.wav";
        private static string uncheckSFX  = @"Resources\SFX\toggle off.wav";
        private static string backgroundImageSource = @"Resources\Image\background.png";
        /// <summary>
        /// One SoundPlayer is built per effect. These field initializers run before the constructor
        /// body, so they run even in an instance that the single-instance check then shuts down.
        /// </summary>
        public System.Media.SoundPlayer music = new System.Media.SoundPlayer(musicName);
        public System.Media.SoundPlayer successPlayer = new System.Media.SoundPlayer(successSFX);
        public System.Media.SoundPlayer errorPlayer = new System.Media.SoundPlayer(errorSFX);
        public System.Media.SoundPlayer ButtonSFXPlayer = new System.Media.SoundPlayer(buttonSFX);
        public System.Media.SoundPlayer ButtonPageSFXPlayer   = new System.Media.SoundPlayer(buttonPageSFX);
        public System.Media.SoundPlayer ButtonConfigSFXPlayer = new System.Media.SoundPlayer(buttonConfigSFX);
        public System.Media.SoundPlayer CheckSFXPlayer  = new System.Media.SoundPlayer(checkSFX);
        public System.Media.SoundPlayer UncheckSFXPlayer  = new System.Media.SoundPlayer(uncheckSFX);
        /// <summary>
        /// Background music goes through this media player object rather than a SoundPlayer.
        /// setToggle sets it to loop, and its volume follows volumeSlider.
        /// </summary>
        public WMPLib.WindowsMediaPlayer WMPmusic = new WMPLib.WindowsMediaPlayer();
        private static string license = GlobalVars.license;
        
        public MainWindow()
        {
            // The lookup by process name includes the current process, so a count above one means
            // another copy with the same name is already running.
            if (System.Diagnostics.Process.GetProcessesByName(System.Diagnostics.Process.GetCurrentProcess().ProcessName).Length > 1)
            {
                MessageBox.Show("PPDScore Downloader is already running. Only one instance of this application is allowed.");
                // The return skips InitializeComponent, so the duplicate window never loads its
                // controls before the shutdown takes effect.
                Application.Current.Shutdown();
                return;
            }
                InitializeComponent();
                start_process();
                // The flag is cleared only after start_process. When setToggle sets
                // muteMusic.IsChecked, the Checked and Unchecked handlers fire, and this flag
                // makes them return without stopping music or rewriting the config.
                inStartProcess = false;
        }

        /// <summary>
        /// This stays true while the constructor's startup sequence runs. Mute_Checked and
        /// Mute_Unchecked read it to ignore changes made by code.
        /// </summary>
        private bool inStartProcess = true;

        private void checkActivation()
        {
            string batch = "checkLicense.bat";
            Task t1 = new Task
            (
                () => runBatch(batch)
            );
            // Start followed by Wait makes the script run synchronously on the calling thread's
            // timeline, so the license file is read only after the script has exited.
            t1.Start();
            t1.Wait();

            StreamReader s = new StreamReader(license);
            int x = 12;
            string line = "";
            for (int i = 1; i <= x; i++)
            {
                line = s.ReadLine();
                if (i == 12)
                {
                    // For example, a 12th line of "XXXXXXXXtrue..." becomes "true..." and sets
                    // isActive. A line shorter than twelve characters would make these Substring
                    // calls throw.
                    line = line.Substring(8);
                    if (line.Substring(0, 4) == "true")
                    {
                        isActive = true;
                    }
                }
            }
            s.Close();
            if (isActive == false)
            {
                MessageBox.Show("You need to activate the program.");
                batch = "updateLicense.bat";
                // runBatchN shows the console window, so the user can interact with the license
                // update script.
                Task t2 = new Task
                (
                    () => runBatchN(batch)
                );
                t2.Start();
                t2.Wait();
                StreamReader s1 = new StreamReader(license);
                x = 12;
                for (int i = 1; i <= x; i++)
                {
                    line = s1.ReadLine();
                    if (i == 12)
                    {
                        line = line.Substring(8);
                        if (line.Substring(0, 4) == "true")
                        {
                            isActive = true;
                        }
                    }
                }
                s1.Close();
                if (isActive == false)
                {
                    Application.Current.Shutdown();
                }
                MessageBox.Show("Activated.");
            }
        }

        /// <summary>
        /// The order matters: the temp cleaner is started first, then the config is applied,
        /// because setToggle both reads the config and starts the music.
        /// </summary>
        private void start_process()
        {
            refresh_temp();
            setToggle();
            setBackground();
            ytdl_update();
        }

        private void setBackground()
        {
            // This local function builds a siteoforigin pack URI, which resolves against the
            // folder the application was launched from. Any exception becomes null, so a missing
            // image keeps whatever background the XAML sets.
            BitmapImage GetImage(string imageUri)
            {
                try
                {
                    var bi = new BitmapImage();
                    bi.BeginInit();
                    bi.UriSource = new Uri($@"pack://siteoforigin:,,,/{imageUri}", UriKind.RelativeOrAbsolute);
                    bi.EndInit();
                    return bi;
                }
                catch { return null; }
            };
            BitmapImage tmp = GetImage(backgroundImageSource);
            if (tmp is not null)
            {
                backgroundImage.Source = tmp;
            }
        }

        private void setToggle()
        {
            // A default config is written first if none exists, so the reader below always has a
            // file to open.
            if (!File.Exists(PPDConfig))
            {
                GlobalFunctions.SaveDefaultConfig();
            }
            StreamReader s = new StreamReader(PPDConfig);
            int x = 13;
            string line = "";
            for (int i = 1; i <= x; i++)
            {
                line = s.ReadLine();
                if (i == 1 && line is null)
                {
                    s.Close();
                    GlobalFunctions.SaveDefaultConfig();
                    s = new StreamReader(PPDConfig);
                    i = 0;
                    continue;
                }
                else if (i == 1)
                {
                    line = line.Substring(14);
                    GlobalVars.songs_folder = line;
                }
                else if (i == 3)
                {
                    line = line.Substring(6);
                    if (line == "true")
                    {
                        // Setting IsChecked raises Checked or Unchecked. Those handlers return
                        // early because inStartProcess is still true.
                        muteMusic.IsChecked=true;
                    }
                    else
                    {
                        muteMusic.IsChecked=false;
                    }
                }
                else if (i == 11)
                {
                    line = line.Substring(8);
                    // The volume falls back to 30 when the text after the label is not an integer.
                    // For example, "volume: 45" gives 45, and "volume: abc" gives 30.
                    int volume = 30;
                    if (Int32.TryParse(line, out _))
                    {
                        volume = Int32.Parse(line);
                    }
                    WMPmusic.URL = musicName;
                    WMPmusic.settings.setMode("loop", true);
                    // Setting the slider raises volumeSlider_ValueChanged, which also writes the
                    // player volume. The explicit assignment on the next line sets the same value.
                    this.volumeSlider.Value = volume;
                    WMPmusic.settings.volume = volume;
                    WMPmusic.controls.stop();

                    if (muteMusic.IsChecked.Equals(false))
                    {
                        startMusic();
                    }
                }
                else if (i == 12)
                {
                    line = line.Substring(7);
                    this.Width = double.Parse(line);
                }
                else if (i == 13)
                {
                    line = line.Substring(8);
                    this.Height = double.Parse(line);
                }
            }
            s.Close();
        }

        private void startMusic()
        {
            // Stopping before playing restarts the looped track from its beginning rather than
            // resuming it.
            WMPmusic.controls.stop();
            WMPmusic.controls.play();
        }

        private bool isActive = false;
        /// <summary>
        /// recentScores runs the recent-scores script synchronously and writes up to ten numbered
        /// lines from search_scores.txt, with quotes removed, into the results panel. It sets
        /// isRecentSearch so that the paging buttons request recent pages.
        /// </summary>
        private void recentScores()
        {
            isRecentSearch=true;
            string batch = "PPDScore_Downloader_Recent.bat";
            Task t1 = new Task
            (
                () => runBatch(batch)
            );
            t1.Start();
            t1.Wait();
            StreamReader s = new StreamReader(TEMP + "\\search_scores.txt");
            int score_num = 10;
            string line = "";
            string scores = "";
            for (int i = 1; i <= score_num; i++)
            {
                line = s.ReadLine();
                if (line is not null)
                {
                    line = line.Replace("\"", "");
                    scores += String.Format("{0}) {1}\n", i, line);
                }
            }
            s.Close();
            scoreSearchTextBlock.Text = scores;
        }

        /// <summary>
        /// The download handler rejects a second download while inProcess is set, then puts the URL
        /// into a single canonical form and checks its prefix. It writes the URL to TEMP\PPDURL for
        /// the URL script to read and runs that script on a background Task while the timer
        /// animates progress.
        /// </summary>
        private void download_score_button_Click(object sender, RoutedEventArgs e)
        {
            if (inProcess is true)
            {
                if (muteMusic.IsChecked == false)
                {
                    // Sound playback is wrapped in an empty catch on every path, so a missing or
                    // unreadable sound file never stops the handler.
                    try { errorPlayer.Play(); } catch { }
                }
                MessageBox.Show("You can only download one score at a time. Please wait for the current download to complete.");
                return;
            }
            if (PPDURL.Text == "")
            {
                if (muteMusic.IsChecked == false)
                {
                    try { errorPlayer.Play(); } catch { }
                }
                MessageBox.Show("You need to provide a URL.");
                return;
            }
            else if (PPDURL.Text.Length <= 30)
            {
                if (muteMusic.IsChecked == false)
                {
                    try { errorPlayer.Play(); } catch { }
                }
                MessageBox.Show("Invalid URL. the url should start with \"https://projectdxxx.me/score/index/id/\"");
                return;
            }
            else
            {
                if (PPDURL.Text.Substring(0,30) == "projectdxxx.me/score/index/id/")
                {
                    PPDURL.Text = "https://" + PPDURL.Text;
                }
                if (PPDURL.Text.Substring(0,7) == "http://")
                {
                    PPDURL.Text = "https://" + PPDURL.Text.Substring(7);
                }
                if (PPDURL.Text.Substring(0,4) == "www.")
                {
                    PPDURL.Text = "https://" + PPDURL.Text.Substring(4);
                }
                if (PPDURL.Text.Substring(0,12) == "https://www.")
                {
                    PPDURL.Text = "https://" + PPDURL.Text.Substring(12);
                }

                // The expected prefix is 38 characters long, so at least one character, the score
                // id, must follow it.
                if (PPDURL.Text.Length <= 38)
                {
                    if (muteMusic.IsChecked == false)
                    {
                        try { errorPlayer.Play(); } catch { }
                    }
                    MessageBox.Show("Invalid URL. the url should start with \"https://projectdxxx.me/score/index/id/\"");
                    return;
                }
                else if (PPDURL.Text.Substring(0,38) != "https://projectdxxx.me/score/index/id/")
                {
                    if (muteMusic.IsChecked == false)
                    {
                        try { errorPlayer.Play(); } catch { }
                    }
                    MessageBox.Show("Invalid URL. the url should start with \"https://projectdxxx.me/score/index/id/\"");
                    return;
                }
            }

            if (muteMusic.IsChecked == false)
            {
                try { ButtonSFXPlayer.Play(); } catch { }
            }
            inProcess = true;
            processText.Text = "Processing...";
            progressbar.Value = 0;
            string url = PPDURL.Text;
            string batch = "PPDScore_Downloader_URL.bat";
            // The URL is handed to the batch script through this temp file rather than as a
            // command-line argument.
            StreamWriter sw = new StreamWriter(TEMP + "\\PPDURL");
            sw.WriteLine(url);
            sw.Close();
            // A Windows Forms timer raises Tick on the thread that created it, here the UI thread,
            // so timer_Tick can update the progress bar directly. A 200 ms interval with a maximum
            // of 200 lets the bar climb one step per tick, reaching 195 after about 39 seconds and
            // holding there.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 200;
            progressbar.Maximum = 200; timer.Tick += new EventHandler(timer_Tick);
            timer.Start();

            Task t1 = new Task
            (
                () =>
                {
                    runBatch(batch);
                    // firstRun is set again so that the next job's first tick resets the bar to
                    // zero. inProcess is cleared here, after the script exits, so another download
                    // is blocked until then.
                    firstRun=true; inTimeProcess = true; timer.Stop(); inProcess = false;
                    // UI elements belong to the UI thread, so the background task updates the
                    // label, the bar and the sound through Dispatcher.Invoke.
                    this.Dispatcher.Invoke(() => { processText.Text = "Complete!"; progressbar.Value=progressbar.Maximum; if (muteMusic.IsChecked == false) { try {successPlayer.Play();} catch {} } });
                }
            );
            t1.Start();
        }

        /// <summary>
        /// The search handler takes the search text from the URL box, writes it to TEMP\PPDSearch,
        /// switches the panel to search mode at page 0, and runs the search script on a background
        /// Task. It then lists up to ten results.
        /// </summary>
        private void search_button_Click(object sender, RoutedEventArgs e)
        {
            if (inProcessPage is true)
            {
                if (muteMusic.IsChecked == false)
                {
                    try { errorPlayer.Play(); } catch { }
                }
                MessageBox.Show("The search page is updating. Please wait for it to complete.");
                return;
            }
            if (PPDURL.Text == "")
            {
                if (muteMusic.IsChecked == false)
                {
                    try { errorPlayer.Play(); } catch { }
                }
                MessageBox.Show("You need to provide something to search for. Enter it in the URL section.");
                return;
            }

            if (muteMusic.IsChecked == false)
            {
                try { ButtonPageSFXPlayer.Play(); } catch { }
            }
            inProcessPage = true;
            isRecentSearch = false;
            recentSearchPage = 0;
            scoreSearchTextBlock.Text = "Loading...";
            processText.Text = "Processing...";
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            bool doTimer = false;
            // The progress bar is shared with downloads. A search animates it only when no
            // download is running, and doTimer records that choice so the completion code touches
            // the bar only in that case.
            if (inProcess is false)
            {
                doTimer=true;
                progressbar.Maximum = 50; timer.Interval = 50; timer.Tick += new EventHandler(timer_Tick);
                timer.Start();
            }
            String search = PPDURL.Text;
            string batch = "PPDScore_Downloader_Search.bat";
            StreamWriter sw = new StreamWriter(TEMP + "\\PPDSearch");
            sw.WriteLine(search);
            sw.Close();
            Task t1 = new Task
            (
                () =>
                {
                    runBatch(batch);
                    StreamReader s = new StreamReader(TEMP + "\\search_scores.txt");
                    int max_x = 10;
                    string line = null;
                    string scores = "";
                    // Up to ten lines are read. A missing line or a line that is exactly two
                    // double quotes sets max_x to 0, which ends the loop. Each kept line has its
                    // quotes removed and is numbered, for example "1) title".
                    for (int i = 1; i <= max_x; i++)
                    {
                        line = s.ReadLine();
                        if (line is not null && line != "\"\"")
                        {
                            line = line.Replace("\"", "");
                            scores += String.Format("{0}) {1}\n", i, line);
                        }
                        else
                        {
                         max_x = 0;
                        }
                    }
                    s.Close();
                    
                    this.Dispatcher.Invoke(() => 
                    { 
                        if (scores != "")                      
                        {
                            this.scoreSearchTextBlock.Text = scores;
                        }
                        else
                        {
                            // This exact text acts as a marker. next_page_button_Click,
                            // option_download_button_Click and preview_Click compare against it to
                            // tell that there are no results.
                            this.scoreSearchTextBlock.Text = "No search results.";
                        }
                    });
                    if (doTimer is true) { firstRun=true; inTimeProcess = true; timer.Stop(); }
                    inProcessPage = false;
                    this.Dispatcher.Invoke(() => { if (doTimer is true) {processText.Text = "Complete!"; progressbar.Value=progressbar.Maximum;} if (muteMusic.IsChecked == false) { try {successPlayer.Play();} catch {} } });
                }
            );
            t1.Start();
        }

        /// <summary>
        /// The recent button reloads the first page of recent scores. It does the same work as the
        /// search handler but uses the recent script, which takes no input file.
        /// </summary>
        private void recent_button_Click(object sender, RoutedEventArgs e)
        {
            if (inProcessPage is true)
            {
                if (muteMusic.IsChecked == false)
                {
                    try { errorPlayer.Play(); } catch { }
                }
                MessageBox.Show("The search page is updating. Please wait for it to complete.");
                return;
            }
            // The request is refused only when the panel already shows recent scores at page 0.
            // From a later recent page, it returns to the first page.
            if (isRecentSearch is true && recentSearchPage <= 0)
            {
                if (muteMusic.IsChecked == false)
                {
                    try { errorPlayer.Play(); } catch { }
                }
                MessageBox.Show("The search page is already set to recent.");
                return;
            }
            
            if (muteMusic.IsChecked == false)
            {
                try { ButtonPageSFXPlayer.Play(); } catch { }
            }
            inProcessPage = true;
            isRecentSearch = true;
            recentSearchPage = 0;
            string batch = "PPDScore_Downloader_Recent.bat";
            scoreSearchTextBlock.Text = "Loading...";
            processText.Text = "Processing...";
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            bool doTimer = false;
            if (inProcess is false)
            {
                doTimer=true;
                progressbar.Maximum = 50; timer.Interval = 50; timer.Tick += new EventHandler(timer_Tick);
                timer.Start();
            }
            Task t1 = new Task
            (
                () =>
                {
                    runBatch(batch);
                    StreamReader s = new StreamReader(TEMP + "\\search_scores.txt");
                    int max_x = 10;
                    string line = null;
                    string scores = "";
                    for (int i = 1; i <= max_x; i++)
                    {
                        line = s.ReadLine();
                        if (line is not null && line != "\"\"")
                        {
                            line = line.Replace("\"", "");
                            scores += String.Format("{0}) {1}\n", i, line);
                        }
                        else
                        {
                         max_x = 0;
                        }
                    }
                    s.Close();
                    
                    this.Dispatcher.Invoke(() => 
                    { 
                        if (scores != "")                      
                        {
                            this.scoreSearchTextBlock.Text = scores;
                        }
                        else
                        {
                            this.scoreSearchTextBlock.Text = "No search results.";
                        }
                    });
                    if (doTimer is true) { firstRun=true; inTimeProcess = true; timer.Stop(); }
                    inProcessPage = false;
                    this.Dispatcher.Invoke(() => { if (doTimer is true) {processText.Text = "Complete!"; progressbar.Value=progressbar.Maximum;} if (muteMusic.IsChecked == false) { try {successPlayer.Play();} catch {} } });
                }
            );
            t1.Start();
        }
        
        /// <summary>
        /// This scans every open window of the application for one of type Settings, so only one
        /// settings window can exist at a time.
        /// </summary>
        private bool SettingsWindowExists()
        {
                foreach (Window window in System.Windows.Application.Current.Windows)
                {
                    if (window.GetType() == typeof(Settings))
                    {
                        return true;
                    }
                }
            return false;
        }

        private void settings_window_click(object sender, RoutedEventArgs e)
        {
            if (!SettingsWindowExists())
            {
                if (muteMusic.IsChecked == false)
                {
                    try { ButtonPageSFXPlayer.Play(); } catch { }
                }
                // The settings window receives this window as its constructor argument.
                Settings settings = new Settings(this);
                settings.Show();
            }
            else
            {
                if (muteMusic.IsChecked == false)
                {
                    try { errorPlayer.Play(); } catch { }
                }
                MessageBox.Show("The settings window is already running.");
                return;
            }
        }

        private void open_songs_click(object sender, RoutedEventArgs e)
        {
            string songs_folder;
            if (muteMusic.IsChecked == false)
            {
                try { ButtonConfigSFXPlayer.Play(); } catch { }
            }
            StreamReader s = new StreamReader(PPDConfig);
            songs_folder = s.ReadLine(); s.Close();
            songs_folder = songs_folder.Substring(14);
            
            if (songs_folder == "Downloads")
            {
                songs_folder = Environment.ExpandEnvironmentVariables("%USERPROFILE%\\Downloads");
            }
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(songs_folder) { UseShellExecute = true });
        }

        /// <summary>
        /// Runs a script through cmd.exe /C in a hidden window and blocks until it exits. Callers
        /// run it inside a Task so the UI thread keeps running. Callers also pass page numbers or
        /// URLs after the script name inside the same quoted string.
        /// </summary>
        public void runBatch(string batch)
        {
            System.Diagnostics.Process proc  = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("cmd.exe", "/C \"" + batch + "\"") { WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden });
            proc.WaitForExit();
            proc.Close();
            inTimeProcess = false;
        }

        /// <summary>
        /// runBatchN does the same as runBatch but with a visible console window.
        /// </summary>
        public void runBatchN(string batch)
        {
            System.Diagnostics.Process proc  = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("cmd.exe", "/C \"" + batch + "\"") { WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal });
            proc.WaitForExit();
            proc.Close();
            inTimeProcess = false;
        }

        /// <summary>
        /// With /K, cmd keeps its window open after the script ends, so WaitForExit returns only
        /// when that console is closed.
        /// </summary>
        public void runBatchK(string batch)
        {
            System.Diagnostics.Process proc  = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("cmd.exe", "/K \"" + batch + "\"") { WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal });
            proc.WaitForExit();
            proc.Close();
            inTimeProcess = false;
        }

        /// <summary>
        /// The timeout is given in seconds and converted to milliseconds, so 1.5 waits at most 1500
        /// ms. A timeout of 0 or less skips waiting. Close only releases the process handle, and
        /// the command keeps running.
        /// </summary>
        public void cmdc(string command, double timeout, bool closeProcess) //Command and Close
        {
            timeout=timeout*1000;
            System.Diagnostics.Process proc  = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("cmd.exe", "/C " + command) { WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden });
            if (timeout>0) { proc.WaitForExit((int)timeout); } if (closeProcess is true) { proc.Close(); };
        }

        /// <summary>
        /// cmdk is like cmdc but uses /K and a visible window, so the console stays open after the
        /// command finishes.
        /// </summary>
        public void cmdk(string command, double timeout, bool closeProcess) //Command and Keep
        {
            timeout=timeout*1000;
            System.Diagnostics.Process proc  = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("cmd.exe", "/K " + command) { WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal }); 
            if (timeout>0) { proc.WaitForExit((int)timeout); } if (closeProcess is true) { proc.Close(); }
        }

        /// <summary>
        /// This method starts the command in a visible console that stays open and returns at once
        /// without waiting.
        /// </summary>
        public void cmd(string command) {
            System.Diagnostics.Process proc  = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("cmd.exe", "/K " + command) { WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal });
            proc.Close();
        }

        /// <summary>
        /// ytdl_update and refresh_temp both start their scripts without waiting. Close releases
        /// the handle and leaves the script running alongside startup.
        /// </summary>
        private void ytdl_update()
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("ytdl_update.bat") { WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden }).Close();
        }
        
        private void refresh_temp()
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("cleaner.bat") { WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden }).Close();
        }
        private void Mute_Checked(object sender, RoutedEventArgs e) {
            if (inStartProcess is true) { return; }
            WMPmusic.controls.stop();
            string[] temp_data = GlobalFunctions.LoadConfig();
            temp_data[2] = "mute: " + muteMusic.IsChecked.Value.ToString().ToLower();
            GlobalFunctions.SaveConfig(temp_data);
        }
        private void Mute_Unchecked(object sender, RoutedEventArgs e) {
            if (inStartProcess is true) { return; }
            startMusic();
            string[] temp_data = GlobalFunctions.LoadConfig();
            temp_data[2] = "mute: " + muteMusic.IsChecked.Value.ToString().ToLower();
            GlobalFunctions.SaveConfig(temp_data);
        }


        /// <summary>
        /// The previous-page handler moves the zero-based recentSearchPage back by one and passes
        /// the one-based page number to the search or recent script, depending on isRecentSearch.
        /// It then redraws the results the same way the search handler does.
        /// </summary>
        private void previous_page_button_Click(object sender, RoutedEventArgs e)
        {
            if (inProcessPage is true)
            {
                if (muteMusic.IsChecked == false)
                {
                    try { errorPlayer.Play(); } catch { }
                }
                MessageBox.Show("The search page is updating. Please wait for it to complete.");
                return;
            }
            // Page 0 is the first page, so there is nothing before it. For example, going back
            // from page index 2 gives index 1, and the script receives "2".
            if (recentSearchPage <= 0)
            {
                if (muteMusic.IsChecked == false)
                {
                    try { errorPlayer.Play(); } catch { }
                }
                MessageBox.Show("There isn't a previous page.");
                return;
            }
            if (muteMusic.IsChecked == false)
            {
                try { ButtonPageSFXPlayer.Play(); } catch { }
            }
            recentSearchPage--;
            int page = recentSearchPage+1;
            inProcessPage = true;
            scoreSearchTextBlock.Text = "Loading...";
            processText.Text = "Processing...";
            string batch = "";
            if (isRecentSearch is false)
            {
                batch = String.Format("PPDScore_Downloader_Search.bat {0}", page);
            }
            else
            {
                batch = String.Format("PPDScore_Downloader_Recent.bat {0}", page);
            }
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            bool doTimer = false;
            if (inProcess is false)
            {
                doTimer=true;
                progressbar.Maximum = 50; timer.Interval = 50; timer.Tick += new EventHandler(timer_Tick);
                timer.Start();
            }
            Task t1 = new Task
            (
                () =>
                {
                    runBatch(batch);
                    StreamReader s = new StreamReader(TEMP + "\\search_scores.txt");
                    int max_x = 10;
                    string line = null;
                    string scores = "";
                    for (int i = 1; i <= max_x; i++)
                    {
                        line = s.ReadLine();
                        if (line is not null && line != "\"\"")
                        {
                            line = line.Replace("\"", "");
                            scores += String.Format("{0}) {1}\n", i, line);
                        }
                        else
                        {
                         max_x = 0;
                        }
                    }
                    s.Close();
                    
                    this.Dispatcher.Invoke(() => 
                    { 
                        if (scores != "")                      
                        {
                            this.scoreSearchTextBlock.Text = scores;
                        }
                        else
                        {
                            this.scoreSearchTextBlock.Text = "No search results.";
                        }
                    });
                    if (doTimer is true) { firstRun=true; inTimeProcess = true; timer.Stop(); }
                    inProcessPage = false;
                    this.Dispatcher.Invoke(() => { if (doTimer is true) {processText.Text = "Complete!"; progressbar.Value=progressbar.Maximum;} if (muteMusic.IsChecked == false) { try {successPlayer.Play();} catch {} } });
                }
            );
            t1.Start();
        }

        /// <summary>
        /// The next-page handler is refused when the panel shows the no-results marker or is empty.
        /// Otherwise it moves one page forward. From index 0 this gives index 1, and the script
        /// receives "2".
        /// </summary>
        private void next_page_button_Click(object sender, RoutedEventArgs e)
        {
            if (inProcessPage is true)
            {
                if (muteMusic.IsChecked == false)
                {
                    try { errorPlayer.Play(); } catch { }
                }
                MessageBox.Show("The search page is updating. Please wait for it to complete.");
                return;
            }
            // An empty or no-results panel means the current page already had nothing, so there
            // cannot be a following page.
            if (scoreSearchTextBlock.Text == "No search results." || scoreSearchTextBlock.Text == "")
            {
                if (muteMusic.IsChecked == false)
                {
                    try { errorPlayer.Play(); } catch { }
                }
                MessageBox.Show("There isn't a next page.");
                return;
            }
            if (muteMusic.IsChecked == false)
            {
                try { ButtonPageSFXPlayer.Play(); } catch { }
            }
            recentSearchPage++;
            int page = recentSearchPage+1;
            inProcessPage = true;
            scoreSearchTextBlock.Text = "Loading...";
            processText.Text = "Processing...";
            string batch = "";
            if (isRecentSearch is false)
            {
                batch = String.Format("PPDScore_Downloader_Search.bat {0}", page);
            }
            else
            {
                batch = String.Format("PPDScore_Downloader_Recent.bat {0}", page);
            }
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            bool doTimer = false;
            if (inProcess is false)
            {
                doTimer = true;
                progressbar.Maximum = 50; timer.Interval = 50; timer.Tick += new EventHandler(timer_Tick);
                timer.Start();
            }
            Task t1 = new Task
            (
                () =>
                {
                    runBatch(batch);
                    StreamReader s = new StreamReader(TEMP + "\\search_scores.txt");
                    int max_x = 10;
                    string line = null;
                    string scores = "";
                    for (int i = 1; i <= max_x; i++)
                    {
                        line = s.ReadLine();
                        if (line is not null && line != "\"\"")
                        {
                            line = line.Replace("\"", "");
                            scores += String.Format("{0}) {1}\n", i, line);
                        }
                        else
                        {
                         max_x = 0;
                        }
                    }
                    s.Close();
                    
                    this.Dispatcher.Invoke(() => 
                    { 
                        if (scores != "")                      
                        {
                            this.scoreSearchTextBlock.Text = scores;
                        }
                        else
                        {
                            this.scoreSearchTextBlock.Text = "No search results.";
                        }
                    });
                    if (doTimer is true) { firstRun=true; inTimeProcess = true; timer.Stop(); }
                    inProcessPage = false;
                    this.Dispatcher.Invoke(() => { if (doTimer is true) {processText.Text = "Complete!"; progressbar.Value=progressbar.Maximum;} if (muteMusic.IsChecked == false) { try {successPlayer.Play();} catch {} } });
                }
            );
            t1.Start();
        }

        /// <summary>
        /// Downloads one listed result. The option typed in SearchText picks a line from
        /// TEMP\search_url.txt, and that line is passed as an argument to the URL script.
        /// </summary>
        private void option_download_button_Click(object sender, RoutedEventArgs e)
        {
            if (inProcess is true)
            {
                if (muteMusic.IsChecked == false)
                {
                    try { errorPlayer.Play(); } catch { }
                }
                MessageBox.Show("You can only download one score at a time. Please wait for the current download to complete.");
                return;
            }
            if (inProcessPage is true)
            {
                if (muteMusic.IsChecked == false)
                {
                    try { errorPlayer.Play(); } catch { }
                }
                MessageBox.Show("The search page is updating. Please wait for it to complete.");
                return;
            }
            if (scoreSearchTextBlock.Text == "No search results.")
            {
                if (muteMusic.IsChecked == false)
                {
                    try { errorPlayer.Play(); } catch { }
                }
                MessageBox.Show("Invalid option. There isn't any results in the search page.");
                return;
            }
            if (SearchText.Text == "")
            {
                if (muteMusic.IsChecked == false)
                {
                    try { errorPlayer.Play(); } catch { }
                }
                MessageBox.Show("Please enter an option in the textbox.");
                return;
            }
            // Spaces, ")" and "." are removed so that "3)", "3." and " 3 " all become "3". If
            // parsing fails, x stays 0, which later routes to the invalid-option message.
            string num = SearchText.Text.Replace(" ","").Replace(")","").Replace(".","");
            inProcessPage = true;
            int x = 0;
            try
            {
                x = (int)double.Parse(num);
            }
            catch{}
            string result = "";
            
            int max_x = 10;
            string line = null;
            StreamReader s = new StreamReader(TEMP + "\\search_url.txt");
            for (int i = 1; i <= max_x; i++)
            {
                line = s.ReadLine();
                // Reaching the end of the file before the chosen line is found sets max_x to the
                // number of lines read, which ends the loop and sets x to 0. max_x then feeds the
                // range shown in the message. For example, with four URL lines and an option of 7,
                // the loop stops at i = 5 and the message offers 1-4.
                if (line is null && result == "")
                {
                    max_x = i - 1;
                    x = 0;
                }
                else if (i == x)
                {
                    line = line.Replace("\"", "");
                    result = line;
                }
            }
            s.Close();
            // If the chosen URL contains any character that cmd.exe treats specially, x is set to
            // 0 and the request goes down the invalid-option path instead of reaching the command
            // line.
            if (result.IndexOfAny(new char[] { '&', '|', '<', '>', '^', '%', '(', ')' }) >= 0)
            {
                x = 0;
            }
            string url = result;
            string batch = "PPDScore_Downloader_URL.bat " + url;
            inProcessPage = false;
            // The cleaned text must be exactly one of "1" to "10". Text such as "3.5" becomes "35"
            // after the dots are removed, which fails this check even though it parses.
            if (x == 0 || (num != "1" && num != "2" && num != "3" && num != "4" && num != "5" && num != "6" && num != "7" && num != "8" && num != "9" && num != "10"))
            {
                if (muteMusic.IsChecked == false)
                {
                    try { errorPlayer.Play(); } catch {}
                }
                if (max_x == 1)
                {
                    MessageBox.Show("Invalid option. There is only one result in the search page. Enter '1' to download it.");
                    return;
                }
                else
                {
                    MessageBox.Show(String.Format("Invalid option. Enter a number between 1 and {0} inclusively (1-{1}).", max_x, max_x));
                    return;
                }
            }
            
            inProcess = true;
            if (muteMusic.IsChecked == false)
            {
                try { ButtonSFXPlayer.Play(); } catch { }
            }
            processText.Text = "Processing...";
            
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            progressbar.Maximum = 200; timer.Interval = 200; timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
            Task t1 = new Task
            (
                () =>
                {
                    runBatch(batch);
                    firstRun=true; inTimeProcess = true; timer.Stop(); inProcess = false;
                    this.Dispatcher.Invoke(() => { processText.Text = "Complete!"; progressbar.Value=progressbar.Maximum; if (muteMusic.IsChecked == false) { try {successPlayer.Play();} catch {} } });
                }
            );
            t1.Start();
        }

        /// <summary>
        /// Preview picks a result line the same way as option download. It accepts the line only if
        /// it parses as an absolute http or https URI, and then opens that URI through the shell in
        /// the default handler.
        /// </summary>
        private void preview_Click(object sender, EventArgs e)
        {
            if (inProcessPage is true)
            {
                if (muteMusic.IsChecked == false)
                {
                    try { errorPlayer.Play(); } catch { }
                }
                MessageBox.Show("The search page is updating. Please wait for it to complete.");
                return;
            }
            if (scoreSearchTextBlock.Text == "No search results.")
            {
                if (muteMusic.IsChecked == false)
                {
                    try { errorPlayer.Play(); } catch { }
                }
                MessageBox.Show("Invalid option. There isn't any results in the search page.");
                return;
            }
            if (SearchText.Text == "")
            {
                if (muteMusic.IsChecked == false)
                {
                    try { errorPlayer.Play(); } catch { }
                }
                MessageBox.Show("Please enter an option in the textbox.");
                return;
            }
            inProcessPage = true;
            string num2 = SearchText.Text.Replace(" ","").Replace(")","").Replace(".","");
            int num = 0;
            try
            {
                num = (int)double.Parse(num2);
            }
            catch{}
            string result = "";
            
            int max_x = 10;
            string line = null;
            StreamReader s = new StreamReader(TEMP + "\\search_url.txt");
            for (int i = 1; i <= max_x; i++)
            {
                line = s.ReadLine();
                if (line is null && result == "")
                {
                    max_x = i - 1;
                    num = 0;
                }
                else if (i == num)
                {
                    line = line.Replace("\"", "");
                    result = line;
                }
            }
            s.Close();
            // When the result is not a valid web URI, num is set to 0 and the request is rejected
            // below. The rejection path always returns, so resultUri is only used after TryCreate
            // has succeeded.
            if (!Uri.TryCreate(result, UriKind.Absolute, out Uri resultUri) || (resultUri.Scheme != Uri.UriSchemeHttp && resultUri.Scheme != Uri.UriSchemeHttps))
            {
                num = 0;
            }
            inProcessPage = false;
            if (num == 0 || (num2 != "1" && num2 != "2" && num2 != "3" && num2 != "4" && num2 != "5" && num2 != "6" && num2 != "7" && num2 != "8" && num2 != "9" && num2 != "10"))
            {
                if (muteMusic.IsChecked == false)
                {
                    try { errorPlayer.Play(); } catch {}
                }
                if (max_x == 1)
                {
                    MessageBox.Show("Invalid option. There is only one result in the search page. Enter '1' to download it.");
                    return;
                }
                else
                {
                    MessageBox.Show(String.Format("Invalid option. Enter a number between 1 and {0} inclusively (1-{1}).", max_x, max_x));
                    return;
                }
            }
            if (muteMusic.IsChecked == false)
            {
                try { ButtonSFXPlayer.Play(); } catch { }
            }
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(resultUri.AbsoluteUri) { UseShellExecute = true });
        }

        /// <summary>
        /// Every job end sets firstRun back to true. The first tick of the next job then clears the
        /// bar.
        /// </summary>
        private bool inTimeProcess = true;
        private bool firstRun = true;

        /// <summary>
        /// Each tick moves the bar up by one until Maximum minus 5 and then holds it there, so the
        /// bar never shows full before the job ends. For example, with Maximum 50 it climbs to 45
        /// and waits. The completion code sets it to 50, and since neither branch matches at 50,
        /// the bar stays full.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (firstRun is true)
            {
                this.progressbar.Value = 0;
                firstRun = false;
            }
            if (this.progressbar.Value < this.progressbar.Maximum-5)
            {
                this.progressbar.Value++;
            }
            else if (this.progressbar.Value >= this.progressbar.Maximum-5 && this.progressbar.Value < this.progressbar.Maximum)
            {
                this.progressbar.Value = this.progressbar.Maximum-5;
            }
        }

        private bool fastBoot = false;
        /// <summary>
        /// inProcess covers downloads and inProcessPage covers changes to the results panel. The
        /// two are checked separately, so a search can run during a download.
        /// </summary>
        private bool inProcess = false;
        private bool inProcessPage = false;
        
        private bool isRecentSearch = false;
        /// <summary>
        /// recentSearchPage is the zero-based page index for the results panel, and isRecentSearch
        /// chooses the recent script or the search script when paging.
        /// </summary>
        private int recentSearchPage = 0;

        /// <summary>
        /// The media player volume follows the slider live while it is being dragged.
        /// </summary>
        private void volumeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            WMPmusic.settings.volume = (int)volumeSlider.Value;
        }

        private void volumeSlider_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            int volumeValue = (int)volumeSlider.Value;
            string[] temp_data = GlobalFunctions.LoadConfig();
            temp_data[10] = String.Format("volume: {0}", volumeValue);
            GlobalFunctions.SaveConfig(temp_data);
        }
        /// <summary>
        /// test_Click runs do.bat with a 100 ms timer against the bar's current Maximum and resets
        /// the progress flags when the script exits.
        /// </summary>
        private void test_Click(object sender, RoutedEventArgs e)
        {
            string batch = "do.bat";
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
            Task t1 = new Task
            (
                () =>
                {
                    runBatch(batch);
                    inProcess = false; firstRun=true; inTimeProcess = true; timer.Stop();
                }
            );

            t1.Start();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            string[] temp_data = GlobalFunctions.LoadConfig();
            temp_data[11] = String.Format("width: {0}", this.Width);
            temp_data[12] = String.Format("height: {0}", this.Height);
            GlobalFunctions.SaveConfig(temp_data);
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Scans TEMP\Download\drive.txt and writes each data-id attribute value to
        /// TEMP\Download\data.txt, one per line. A line can contain several attributes.
        /// </summary>
        private void drive(object sender, EventArgs e) 
        {
            StreamWriter data_text = new StreamWriter(TEMP + "\\Download\\data.txt");
            StreamReader drive_text = new StreamReader(TEMP + "\\Download\\drive.txt");
            int max_x = Int32.MaxValue;
            string line = "";
            string find = "";
            int index = 0;
            for (int i = 1; i <= max_x; i++)
            {
                line = drive_text.ReadLine();
                if (line is null)
                {break;}
                if (line.Contains("data-id"))
                {
                    do
                    {
                        // Trace for `data-id="abc123" x`: find starts at "data-id" and its first
                        // space is at 16. Substring(9, 6) skips the nine characters `data-id="`
                        // and drops the closing quote, giving abc123. The line is then cut after
                        // that space, and the loop looks for the next attribute, so each value
                        // must be followed by a space.
                        index = line.IndexOf("data-id");
                        find = line.Substring(line.IndexOf("data-id"));
                        index += find.IndexOf(" ") + 1;
                        find = find.Substring(9, find.IndexOf(" ") - 10);
                        line = line.Substring(index);
                        data_text.WriteLine(find);
                    }
                    while (line.Contains("data-id"));
                }
            }
            drive_text.Close();
            data_text.Close();
        }
    }
}
