/*
 * Tests the GoogleDriveFolderReader program by starting its built dll as a separate dotnet
 * process. Entry builds fake folder-page markup, and Run writes that page and a score name into a
 * fresh temporary folder, waits for the process, then returns its exit code and both output files.
 * The tests then check which entries are listed and which are chosen.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace GoogleDriveFolderReader.Tests
{
    /// <summary>
    /// Runs the built program as the download script does: the folder page and the score name in
    /// %TEMP%\PPDScore_Downloader/Download, then the two id files read back.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// For example, Entry("vid", "clip.mp4", "Video") gives a data-id of vid, an aria-label of
        /// "clip.mp4 Video", then one of "clip.mp4".
        /// </summary>
        private static string Entry(string id, string name, string kind)
        {
            return "<div data-id=\"" + id + "\"><div aria-label=\"" + name + " " + kind + "\"></div><div aria-label=\"" + name + "\"></div></div>";
        }

        private static (int exitCode, string ids, string chosen) Run(string page, string scoreName)
        {
            // A random folder name keeps each run's inputs and outputs apart.
            string temp = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // The program inherits TEMP; the tests of this class run one at a time.
            Environment.SetEnvironmentVariable("TEMP", temp);
            // The expansion sees the TEMP just set, so this path lies inside the fresh folder.
            string download = Environment.ExpandEnvironmentVariables(@"%TEMP%\PPDScore_Downloader") + "/Download";
            Directory.CreateDirectory(download);
            File.WriteAllText(download + "/google_drive_folder.txt", page);
            // The score name is written in quotes, followed by a newline.
            File.WriteAllText(download + "/score_name.txt", "\"" + scoreName + "\"\n");
            Process process = Process.Start("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "GoogleDriveFolderReader.dll") + "\"");
            process.WaitForExit();
            // If the program writes either file, ReadAllText throws and the test fails.
            return (process.ExitCode, File.ReadAllText(download + "/google_drive_id.txt"), File.ReadAllText(download + "/google_drive_id_chosen.txt"));
        }

        [Fact]
        public void WritesEveryEntryAndChoosesTheOnlyVideo()
        {
            // Two entries share a line here, yet ids lists all three in page order, one
            // id|name|kind per line.
            string page = Entry("aud", "song.mp3", "Audio") + Entry("vid", "clip.mp4", "Video") + "\n" + Entry("img", "cover.png", "Image") + "\n";
            var result = Run(page, "Some Score");
            Assert.Equal(0, result.exitCode);
            Assert.Equal("aud|song.mp3|Audio\nvid|clip.mp4|Video\nimg|cover.png|Image\n", result.ids);
            Assert.Equal("vid|Video\n", result.chosen);
        }

        [Fact]
        public void ChoosesAShortMovieNameAtOnceElseTheClosestName()
        {
            string close = Entry("other", "opening.mp4", "Video") + Entry("close", "night sky.mp4", "Video");
            // With no short movie name, the name closest to the score wins; in the second case,
            // Movie.mp4 is taken even after a closer name.
            Assert.Equal("close|Video\n", Run(close + Entry("long", "movie_long.mp4", "Video"), "Night Sky").chosen);
            Assert.Equal("movie|Video\n", Run(close + Entry("movie", "Movie.mp4", "Video"), "Night Sky").chosen);
        }

        [Fact]
        public void WithoutVideoChoosesTheFirstAudioAndTheFirstImage()
        {
            string page = Entry("img1", "a.png", "Image") + Entry("aud1", "a.mp3", "Audio") + Entry("aud2", "b.mp3", "Audio") + Entry("img2", "b.png", "Image");
            Assert.Equal("img1|Image\naud1|Audio\n", Run(page, "Some Score").chosen);
        }

        [Fact]
        public void AFolderWithoutEntriesEndsNormallyWithNothingChosen()
        {
            var result = Run("<html><body>No files</body></html>\n", "Some Score");
            Assert.Equal(0, result.exitCode);
            // With no entries, ids holds only "error", and the exit code is still 0.
            Assert.Equal("error\n", result.ids);
            Assert.Equal("", result.chosen);
        }
    }
}
