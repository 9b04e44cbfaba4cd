/*
 * Lets the user edit download options and writes them to the settings file. On opening, setToggle
 * fills the checkboxes and combo boxes from the file by line position, and setBackground loads an
 * optional image. Choosing a folder only stores the path until OK is clicked. OK rebuilds all 13
 * lines from these controls plus the parent window's volume, mute state and size, saves them
 * through SaveConfig, and closes. Cancel closes without writing. Each button plays a sound through
 * the parent's players unless the parent's mute box is checked.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using System.IO;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using static PPDScore_Downloader.GlobalFunctions;

namespace PPDScore_Downloader
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : Window
    {
        private static readonly string APPDATA = GlobalVars.APPDATA;
        private static readonly string TEMP = GlobalVars.TEMP;
        private static readonly string PPDConfig = GlobalVars.PPDConfig;
        private static readonly string license = GlobalVars.license;
        /// <summary>
        /// Static, so a folder picked in one Settings window stays set for later windows in the
        /// same run, even if that window was cancelled.
        /// </summary>
        private static string song_folder_dialog_name = null;
        /// <summary>
        /// Relative path, resolved against the application's site of origin, the folder it was
        /// started from.
        /// </summary>
        private static string backgroundImageSource = @"Resources\Image\background-settings.png";
        /// <summary>
        /// Supplies the sound players, mute box, volume slider and window size used by the handlers
        /// below.
        /// </summary>
        MainWindow parent;

        public Settings(MainWindow parent)
        {
            this.parent = parent;
            // InitializeComponent must run first, because setToggle writes to named controls that
            // it creates.
            InitializeComponent();
            start_process();
        }

        private void start_process() {
            setToggle();
            setBackground();
        }

        private void setToggle()
        {
            StreamReader config = new StreamReader(PPDConfig);
            int CONFIGLINES = 10;
            string parsedLine = "";
            for (int i = 1; i <= CONFIGLINES; i++)
            {
                parsedLine = config.ReadLine();
                if (i == 2)
                {
                    // "replace: " is 9 characters, so "replace: true" becomes "true". Any other
                    // value, including "True", unchecks the box.
                    parsedLine = parsedLine.Substring(9);
                    if (parsedLine == "true")
                    {
                        replace.IsChecked = true;
                    }
                    else
                    {
                        replace.IsChecked = false;
                    }
                }
                else if (i == 4)
                {
                    // "video-quality: " is 15 characters. These indices must stay in step with the
                    // index-to-label mapping in settings_ok_Click.
                    parsedLine = parsedLine.Substring(15);
                    if (parsedLine == "4K")
                    {
                        qualityBox.SelectedIndex = 1;
                    }
                    else if (parsedLine == "1440p")
                    {
                        qualityBox.SelectedIndex = 2;
                    }
                    else if (parsedLine == "1080p")
                    {
                        qualityBox.SelectedIndex = 3;
                    }
                    else if (parsedLine == "720p")
                    {
                        qualityBox.SelectedIndex = 4;
                    }
                    else if (parsedLine == "480p")
                    {
                        qualityBox.SelectedIndex = 5;
                    }
                    else if (parsedLine == "360p")
                    {
                        qualityBox.SelectedIndex = 6;
                    }
                    else if (parsedLine == "240p")
                    {
                        qualityBox.SelectedIndex = 7;
                    }
                    else if (parsedLine == "144p")
                    {
                        qualityBox.SelectedIndex = 8;
                    }
                    else
                    {
                        // Unknown values, including "best", select index 0.
                        qualityBox.SelectedIndex = 0;
                    }
                }
                else if (i == 5) {
                    parsedLine = parsedLine.Substring(12);
                    if (parsedLine == "60-fps")
                    {
                        fpsBox.SelectedIndex = 1;
                    }
                    else if (parsedLine == "30-fps")
                    {
                        fpsBox.SelectedIndex = 2;
                    }
                    else if (parsedLine == "15-fps")
                    {
                        fpsBox.SelectedIndex = 3;
                    }
                    else
                    {
                        fpsBox.SelectedIndex = 0;
                    }
                }
                else if (i == 6) {
                    parsedLine = parsedLine.Substring(12);
                    if (parsedLine == "true")
                    {
                        skip_video.IsChecked = true;
                    }
                    else
                    {
                        skip_video.IsChecked = false;
                    }
                }
                else if (i == 7) { 
                    // "mp4-convert: " is 13 characters, one more than the other 12-character keys.
                    parsedLine = parsedLine.Substring(13);
                    if (parsedLine == "true")
                    {
                        mp4_convert.IsChecked = true;
                    }
                    else
                    {
                        mp4_convert.IsChecked = false;
                    }
                }
                else if (i == 8)
                {
                    parsedLine = parsedLine.Substring(12);
                    if (parsedLine == "true")
                    {
                        open_score.IsChecked = true;
                    }
                    else
                    {
                        open_score.IsChecked = false;
                    }
                }
                else if (i == 9)
                {
                    // "open-PPD-URL: " is 14 characters.
                    parsedLine = parsedLine.Substring(14);
                    if (parsedLine == "true")
                    {
                        open_PPD_URL.IsChecked = true;
                    }
                    else
                    {
                        open_PPD_URL.IsChecked = false;
                    }
                }
                else if (i == 10)
                {
                    parsedLine = parsedLine.Substring(12);
                    if (parsedLine == "true")
                    {
                        name_score.IsChecked = true;
                    }
                    else
                    {
                        name_score.IsChecked = false;
                    }
                }
            }
            config.Close();
        }

        private void setBackground()
        { 
            // Any exception while building the bitmap gives null, and setBackground then leaves
            // the background as it is.
            BitmapImage GetImage(string imageUri)
            {
                try
                {
                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri(@"pack://siteoforigin:,,,/" + imageUri, UriKind.RelativeOrAbsolute);
                    bitmap.EndInit();
                    return bitmap;
                }
                catch {
                    return null;
                }
            }

            BitmapImage image = GetImage(backgroundImageSource);
            if (image != null)
            {
                backgroundImage.Source = image;
            }
        }

        /// <summary>
        /// The control states are read only in settings_ok_Click, so toggling a box has no effect
        /// until OK is clicked.
        /// </summary>
        private void skip_video_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void skip_video_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        private void mp4_convert_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void mp4_convert_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        private void config_songs_folder_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate mute box counts as muted. The
            // empty catch means a sound that fails to play does not stop the dialog.
            if (parent.muteMusic.IsChecked == false)
            {
                try
                {
                    parent.ButtonConfigSFXPlayer.Play();
                }
                catch { };
            }
            CommonOpenFileDialog dialog = new CommonOpenFileDialog();
            dialog.IsFolderPicker = true;
            // Cancelling the picker keeps any earlier choice.
            if (dialog.ShowDialog(this) == CommonFileDialogResult.Ok)
            {
                song_folder_dialog_name = dialog.FileName;
            }
        }

        private void open_score_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void open_score_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        private void open_PPD_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void open_PPD_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        private void name_score_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void name_score_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        private void replace_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void replace_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        private void settings_ok_Click(object sender, RoutedEventArgs e)
        {
            if (parent.muteMusic.IsChecked == false)
            {
                try
                {
                    parent.ButtonSFXPlayer.Play();
                }
                catch { };
            }

            // For a nullable bool, ToString gives "True" or "False", lowered here to "true" or
            // "false" to match what setToggle compares against. A null state gives an empty value,
            // which setToggle reads as unchecked.
            string skip_video = this.skip_video.IsChecked.ToString().ToLower();
            string mp4_convert = this.mp4_convert.IsChecked.ToString().ToLower();
            string open_score = this.open_score.IsChecked.ToString().ToLower();
            string open_PPD_URL = this.open_PPD_URL.IsChecked.ToString().ToLower();
            string name_score = this.name_score.IsChecked.ToString().ToLower();
            string replace = this.replace.IsChecked.ToString().ToLower();
            // The cast drops any fraction, e.g. 30.7 is saved as 30.
            int volume = (int)parent.volumeSlider.Value;
            // The window size is kept as it is, fractions too (e.g. "700.5"), as Window_Closing
            // saves it; setToggle reads it back as a double.
            double width = parent.Width;
            double height = parent.Height;
            string mute = parent.muteMusic.IsChecked.ToString().ToLower();
            string song_folder = null;
            // If no folder was picked in this run, the current global value is kept. If that is
            // null as well, the line is written as "songs-folder: " with nothing after it.
            if (song_folder_dialog_name == null)
            {
                song_folder = GlobalVars.songs_folder;
            }
            else {
                song_folder = song_folder_dialog_name;
                GlobalVars.songs_folder = song_folder;
            }
            // Index to label: for example, index 3 becomes "1080p", which setToggle maps back to
            // 3. Index 0, or -1 when nothing is selected, becomes "best".
            string quality = qualityBox.SelectedIndex.ToString();
            string frame_rate = fpsBox.SelectedIndex.ToString();
            if (quality == "1")
            {
                quality = "4K";
            }
            else if (quality == "2")
            {
                quality = "1440p";
            }
            else if (quality == "3")
            {
                quality = "1080p";
            }
            else if (quality == "4")
            {
                quality = "720p";
            }
            else if (quality == "5")
            {
                quality = "480p";
            }
            else if (quality == "6")
            {
                quality = "360p";
            }
            else if (quality == "7")
            {
                quality = "240p";
            }
            else if (quality == "8")
            {
                quality = "144p";
            }
            else
            {
                quality = "best";
            }
            // Same idea for frame rate: 1 to 3 become labels, and anything else becomes "default".
            if (frame_rate == "1")
            {
                frame_rate = "60-fps";
            }
            else if (frame_rate == "2")
            {
                frame_rate = "30-fps";
            }
            else if (frame_rate == "3")
            {
                frame_rate = "15-fps";
            }
            else {
                frame_rate = "default";
            }

            // Thirteen lines in the same order as SaveDefaultConfig, so LoadConfig and setToggle
            // find each value at its usual line.
            string[] configurations =
            {
                "songs-folder: " + song_folder,
                "replace: " + replace,
                "mute: " + mute,
                "video-quality: " + quality,
                "frame-rate: " + frame_rate,
                "skip-video: " + skip_video,
                "mp4-convert: " + mp4_convert,
                "open-score: " + open_score,
                "open-PPD-URL: " + open_PPD_URL,
                "name-score: " + name_score,
                "volume: " + volume,
                "width: " + width,
                "height: " + height
            };
            GlobalFunctions.SaveConfig(configurations);
            // Closes only after the file is written; if SaveConfig throws, the window stays open.
            Close();
        }

        /// <summary>
        /// Discards edits to the controls, but a folder picked earlier stays stored in the static
        /// field for later windows.
        /// </summary>
        private void settings_cancel_Click(object sender, RoutedEventArgs e)
        {
            if (parent.muteMusic.IsChecked == false)
            {
                try
                {
                    parent.ButtonPageSFXPlayer.Play();
                }
                catch { };
            }
            Close();
        }

        /// <summary>
        /// Selecting an item changes nothing right away; settings_ok_Click reads SelectedIndex when
        /// OK is clicked.
        /// </summary>
        private void qualityBox_best_Selected(object sender, RoutedEventArgs e)
        {

        }

        private void qualityBox_4k_Selected(object sender, RoutedEventArgs e)
        {

        }

        private void qualityBox_1440p_Selected(object sender, RoutedEventArgs e)
        {

        }

        private void qualityBox_1080p_Selected(object sender, RoutedEventArgs e)
        {

        }

        private void qualityBox_720p_Selected(object sender, RoutedEventArgs e)
        {

        }

        private void qualityBox_480p_Selected(object sender, RoutedEventArgs e)
        {

        }

        private void qualityBox_360p_Selected(object sender, RoutedEventArgs e)
        {

        }

        private void qualityBox_240p_Selected(object sender, RoutedEventArgs e)
        {

        }

        private void qualityBox_144p_Selected(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Frame-rate selection is likewise read only when OK is clicked.
        /// </summary>
        private void fpsBox_default_Selected(object sender, RoutedEventArgs e)
        {

        }

        private void fpsBox_60fps_Selected(object sender, RoutedEventArgs e)
        {

        }

        private void fpsBox_30fps_Selected(object sender, RoutedEventArgs e)
        {

        }

        private void fpsBox_15fps_Selected(object sender, RoutedEventArgs e)
        {

        }
    }
}
