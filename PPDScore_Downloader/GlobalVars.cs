/*
 * Holds the paths and brushes shared across windows. The paths are built from the user's %APPDATA%
 * and %TEMP% folders, and PPDConfig is the file that GlobalFunctions and Settings read and write.
 */
using System;
using System.Windows.Media;

namespace PPDScore_Downloader
{
    public static class GlobalVars
    {
        /// <summary>
        /// Holds the songs folder, read from the config at start and changed in the settings
        /// window.
        /// </summary>
        public static string songs_folder = null;
        public static readonly string APPDATA = Environment.ExpandEnvironmentVariables(@"%APPDATA%\PPDScore Downloader");
        public static readonly string TEMP = Environment.ExpandEnvironmentVariables(@"%TEMP%\PPDScore_Downloader");
        public static readonly string PPDConfig = APPDATA + @"\PPDScore_Downloader.conf";
        public static readonly string license = APPDATA + @"\license";

        /// <summary>
        /// Colours use the #AARRGGBB form, so the first two hex digits set transparency.
        /// </summary>
        public static readonly SolidColorBrush ButtonHighLight = (SolidColorBrush)new BrushConverter().ConvertFromString("#50612787");
        public static readonly SolidColorBrush ButtonUnHighLight = (SolidColorBrush)new BrushConverter().ConvertFromString("#10AAB1BB");
    }
}
