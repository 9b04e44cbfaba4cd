/*
 * Reads a saved Google Drive folder page from google_drive_folder.txt and writes one id|name|kind
 * row per file entry to google_drive_id.txt. It then reloads those rows and picks which to
 * download, matching against the score name in score_name.txt, and writes the picks to
 * google_drive_id_chosen.txt. Each file is closed before the next step reopens it, so the steps
 * must run in this order. The console window is hidden first, and the process exits after one
 * pass.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace GoogleDriveFolderReader
{
    class Program
    {
        /// <summary>
        /// All files used here sit in the Download subfolder of this directory, expanded from the
        /// user's %TEMP% variable.
        /// </summary>
        static string TEMP = Environment.ExpandEnvironmentVariables(@"%TEMP%\PPDScore_Downloader");

        [DllImport("user32.dll")]

        private static extern bool ShowWindow(System.IntPtr hWnd, int nCmdShow);

        static void Main(string[] args)
        {
            // Passing 0 to ShowWindow hides this process's main window, so the whole run happens
            // out of sight.
            var hWnd = Process.GetCurrentProcess().MainWindowHandle;
            ShowWindow(hWnd, 0);   //0 for hide

            // The loop body ends in Environment.Exit(0), so it never repeats.
            while(true)
            {
                try
                {
                    // Errors from the delete are swallowed, so a missing old id list does not stop
                    // the run.
                    File.Delete(TEMP + @"\Download\google_drive_id.txt");
                }
                catch { }
                StreamReader reader = new StreamReader(TEMP + @"/Download/google_drive_folder.txt"); //Reading HTML code
                StreamWriter writer = new StreamWriter(TEMP + @"/Download/google_drive_id.txt");
                int count = Int32.MaxValue;
                string line;
                string id;
                string name;
                string kind;

                int position; //Used to cut off code in order to get rest
                // This loop ends when ReadLine returns null at the end of the file, not through
                // count.
                for (int i = 0; i <= count; i++)
                {
                    line = reader.ReadLine();
                    if (line == null)
                    {
                        break;
                    }
                    if (line.Contains("data-id"))
                    {
                        // A single HTML line can hold several entries, so this loop keeps parsing
                        // until no data-id is left in the rest of the line.
                        do
                        {                                                  
                            // Adding 9 skips data-id=" so the id starts right after the opening
                            // quote; position ends up on the id's closing quote.
                            position = line.IndexOf("data-id") + 9;
                            id = line.Substring(line.IndexOf("data-id") + 9);
                            position += id.IndexOf("\"");
                            id = id.Substring(0, id.IndexOf("\""));
                            // Cutting the line at the closing quote makes the next IndexOf calls
                            // search only after this id.
                            line = line.Substring(position);

                            // Adding 12 skips aria-label=" in the same way; the first such value
                            // feeds kind, and a later one in the same text gives the bare name.
                            name = line.Substring(line.IndexOf("aria-label") + 12);
                            kind = name.Substring(0, name.IndexOf("\""));
                            name = name.Substring(name.IndexOf("aria-label") + 12);
                            name = name.Substring(0, name.IndexOf("\""));
                            // kind first holds the first aria-label value up to its closing
                            // quote; dropping the name and one more character leaves the kind.
                            // Example: "Song.mp3 Audio" gives name "Song.mp3" and kind
                            // "Audio".
                            kind = kind.Substring(name.Length + 1);

                            // Each row has the form id|name|kind.
                            writer.WriteLine(id + "|" + name + "|" + kind);
                        }
                        while (line.Contains("data-id"));
                    }
                }
                reader.Close();
                writer.Close();
                // The id file is reopened to test whether any row was written. If it is empty, its
                // only content becomes "error".
                reader = new StreamReader(TEMP + @"/Download/google_drive_id.txt");
                line = reader.ReadLine();
                reader.Close();
                if (line == null) //Error
                {
                    writer = new StreamWriter(TEMP + @"/Download/google_drive_id.txt");
                    writer.WriteLine("error");
                    writer.Close();
                }


                int count_v = 0; //Count number of different formats
                int count_a = 0;
                int count_i = 0;
                // This table holds up to 15 rows, with columns id, name and kind; rows past 15 are
                // skipped by the check below.
                string[,] named = new string[15, 3];
                string[] parts = new string[3];

                reader = new StreamReader(TEMP + @"/Download/score_name.txt");
                name = reader.ReadLine();
                // Drops the first and last character of the score name's first line, so "Ode"
                // wrapped in quotes becomes Ode.
                name = name.Substring(1, name.Length - 2);
                reader.Close();

                reader = new StreamReader(TEMP + @"/Download/google_drive_id.txt");
                writer = new StreamWriter(TEMP + @"/Download/google_drive_id_chosen.txt");
                for (int i = 0; i <= count; i++) //Reading all ids of google drive folder
                {
                    if (i >= named.GetLength(0))
                    {
                        break;
                    }
                    line = reader.ReadLine();
                    if (line == null)
                    {
                        break;
                    }
                    // Two empty fields are appended, so a row with fewer than three "|"-separated
                    // fields gets empty ones: an "error" row counts as no kind.
                    parts = (line + "||").Split("|");
                    named[i, 0] = parts[0];
                    named[i, 1] = parts[1];
                    named[i, 2] = parts[2];
                    if (parts[2] == "Video")
                    {
                        count_v++;
                    }
                    if (parts[2] == "Audio")
                    {
                        count_a++;
                    }
                    if (parts[2] == "Image")
                    {
                        count_i++;
                    }
                }
                // With no videos, the first Audio row and the first Image row are written, each at
                // most once and in folder order.
                if (count_v <= 0)
                {
                    bool audio = true;
                    bool image = true;
                    // named.Length / 3 is the row count, 15, because the table has three columns.
                    for (int i = 0; i < (named.Length / 3); i++)
                    {
                        if (named[i, 0] == null)
                        {
                            break;
                        }
                        if ((named[i, 2] == "Audio") && audio)
                        {
                            writer.WriteLine(named[i, 0] + "|Audio");
                            audio = false;
                        }
                        else if ((named[i, 2] == "Image") && image)
                        {
                            writer.WriteLine(named[i, 0] + "|Image");
                            image = false;
                        }
                        if (!audio && !image)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    if (count_v == 1) //Only one video -> download it
                    {
                        for (int i = 0; i < (named.Length / 3); i++)
                        {
                            if (named[i, 0] == null)
                            {
                                break;
                            }
                            if (named[i, 2] == "Video")
                            {
                                writer.WriteLine(named[i, 0] + "|Video");
                                break;
                            }
                        }
                    }
                    else //Search video similar to selected score name
                    {
                        string best_id = null;
                        int how_much = 0;
                        int best_score = 0;
                        int j = 0;
                        for (int i = 0; i < (named.Length / 3); i++)
                        {
                            if (named[i, 0] == null)
                            {
                                break;
                            }
                            // Once every counted video has been seen, the remaining rows cannot
                            // change the result.
                            if (j == count_v)
                            {
                                break;
                            }
                            if (named[i, 2] == "Video")
                            {
                                j++;
                                // A short name containing "movie" is taken at once without
                                // scoring. For example, "Movie.mp4" has 9 characters and
                                // qualifies.
                                if (named[i, 1].ToLower().Contains("movie") && (named[i, 1].Length <= 9))
                                {
                                    best_id = named[i, 0];
                                    break;
                                }
                                // Each start position k grows a substring of the video name for as
                                // long as the score name contains it. The count is the length of
                                // that run. Example: score "Ode to Joy" and video "Joy.mp4" at k=0
                                // give J, Jo, Joy, then stop at "Joy.", so the count is 3.
                                for (int k = 0; k <= named[i, 1].Length; k++) //All chars of the string  
                                {
                                    int contains = 0; 
                                    int substring_len = 1;
                                    if (k < named[i, 1].Length)
                                    {
                                        while (name.Contains(named[i, 1].Substring(k, substring_len))) //Checking if the string name includes chars of name of the video
                                        {
                                            contains++; //How many chars is the same in order to determine which one is closest
                                            substring_len++; //Rising char count
                                            // The growth stops before the substring reaches the
                                            // last character of the video name.
                                            if ((substring_len + k) >= named[i, 1].Length)
                                            {
                                                break;
                                            }
                                        }

                                        // Only a strictly longer run than the best so far moves
                                        // best_id to this video.
                                        if (contains > best_score) //If file has more chars the same as score file set that file as best so far
                                        {
                                            how_much = contains;
                                            best_score = contains;
                                            best_id = named[i, 0];
                                        }
                                        else if ((contains == best_score) && (how_much < contains))
                                        {
                                            how_much = contains;
                                            best_id = named[i, 0];
                                        }
                                    }
                                }
                            }
                        }
                        // If no video scored above zero, best_id is still null, which concatenates
                        // as empty, so the row is just "|Video".
                        writer.WriteLine(best_id + "|" + "Video");
                        writer.Close();
                    }
                }
                reader.Close();
                writer.Close();
                // Exit ends the process here, after both streams are closed.
                Environment.Exit(0);
            }
            
        }
    }
}
