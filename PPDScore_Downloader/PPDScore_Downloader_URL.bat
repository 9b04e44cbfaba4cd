@echo off
chcp 65001 >nul
rem Downloads the score at %1, else at the first line of %TEMP%\PPDScore_Downloader\PPDURL, into
rem the songs folder, then its video, as the config asks.
setlocal
set "PPD_TEMP=%TEMP%\PPDScore_Downloader"
set "DL=%PPD_TEMP%\Download"
if not exist "%DL%" mkdir "%DL%"
set "URL=%~1"
if "%URL%"=="" set /p URL=<"%PPD_TEMP%\PPDURL"
for /f "usebackq tokens=1,* delims=: " %%a in ("%APPDATA%\PPDScore Downloader\PPDScore_Downloader.conf") do set "conf_%%a=%%b"
set "SONGS=%conf_songs-folder%"
if "%SONGS%"=="Downloads" set "SONGS=%USERPROFILE%\Downloads"

rem The score page gives the title (written in double quotes to score_name.txt, and as a folder
rem name, else the id, to score_info.txt), then the id, the score archive and the video link.
curl -s -L -o "%DL%\score.html" "%URL%"
powershell -NoProfile -Command "$h = '' + (Get-Content -Raw -Encoding UTF8 -LiteralPath ($env:DL + '\score.html') -ErrorAction SilentlyContinue); $id = $env:URL -replace '^.*/id/(\d+).*$', '$1'; $t = '';" ^
    "if ($h -match '(?s)<h1[^>]*>(.*?)</h1>' -or $h -match '(?s)<title[^>]*>(.*?)</title>') { $t = [Net.WebUtility]::HtmlDecode(($matches[1] -replace '<[^>]*>', '' -replace '\s+', ' ')).Trim() };" ^
    "$a = ''; if ($h -match ('href=.([^\x22\x27]*download[^\x22\x27]*' + $id + '[^\x22\x27]*)')) { $a = [string][uri]::new([uri]$env:URL, [Net.WebUtility]::HtmlDecode($matches[1])) };" ^
    "$v = ''; if ($h -match 'https?://(?:www\.|m\.)?(?:youtube\.com/watch\?v=|youtu\.be/|drive\.google\.com/drive/(?:u/\d+/)?folders/)[\w-]+') { $v = $matches[0] };" ^
    "$n = ($t -replace '[\x00-\x1f\\/:*?\x22<>|]', '_').TrimEnd('. '); if (-not $n) { $n = $id };" ^
    "[IO.File]::WriteAllText($env:DL + '\score_name.txt', [char]34 + $t + [char]34); [IO.File]::WriteAllLines($env:DL + '\score_info.txt', [string[]]@($n, $id, $a, $v))"
set "NAME=" & set "ID=" & set "ARCHIVE=" & set "VIDEO="
< "%DL%\score_info.txt" (set /p NAME=& set /p ID=& set /p ARCHIVE=& set /p VIDEO=)
if "%ARCHIVE%"=="" goto :eof

set "TARGET=%SONGS%\%ID%"
if /i "%conf_name-score%"=="true" set "TARGET=%SONGS%\%NAME%"
if exist "%TARGET%" if /i not "%conf_replace%"=="true" goto :eof
if exist "%TARGET%" rd /s /q "%TARGET%"
mkdir "%TARGET%"
curl -s -L -o "%DL%\score.zip" "%ARCHIVE%"
tar -xf "%DL%\score.zip" -C "%TARGET%"

if /i "%conf_skip-video%"=="true" goto open
if "%VIDEO%"=="" goto open
if not "%VIDEO:drive.google.com=%"=="%VIDEO%" goto drive
rem YouTube: the best video and audio within the chosen height and frame rate.
set "QUALITY=%conf_video-quality%"
if /i "%QUALITY%"=="4K" set "QUALITY=2160p"
set "FILTER="
if /i not "%QUALITY%"=="best" set "FILTER=[height<=%QUALITY:p=%]"
if /i not "%conf_frame-rate%"=="default" set "FILTER=%FILTER%[fps<=%conf_frame-rate:-fps=%]"
"%~dp0yt-dlp.exe" -f "bv*%FILTER%+ba/b%FILTER%" -o "%TARGET%\movie.%%(ext)s" "%VIDEO%"
goto convert

:drive
rem A Google Drive folder: GoogleDriveFolderReader picks its files from the folder's page.
curl -s -L -o "%DL%\google_drive_folder.txt" "%VIDEO%"
"%~dp0GoogleDriveFolderReader.exe"
for /f "usebackq tokens=1,2 delims=|" %%a in ("%DL%\google_drive_id_chosen.txt") do call :fetch "%%a" "%%b"

:convert
if /i not "%conf_mp4-convert%"=="true" goto open
for %%f in ("%TARGET%\movie.*") do if /i not "%%~xf"==".mp4" ("%~dp0ffmpeg.exe" -y -i "%%~f" "%TARGET%\movie.mp4" && del "%%~f")

:open
if /i "%conf_open-score%"=="true" start "" explorer "%TARGET%"
if /i "%conf_open-PPD-URL%"=="true" start "" "%URL%"
goto :eof

:fetch
rem %1 is a Google Drive id and %2 its kind: a video becomes movie.<ext>, an audio or image file
rem keeps its name from google_drive_id.txt. A line without an id is passed over.
if "%~2"=="" goto :eof
set "FILE="
for /f "usebackq tokens=1,2 delims=|" %%c in ("%DL%\google_drive_id.txt") do if "%%c"=="%~1" set "FILE=%%d"
if "%~2"=="Video" for %%x in ("%FILE%") do set "FILE=movie%%~xx"
curl -s -L -o "%TARGET%\%FILE%" "https://drive.usercontent.google.com/download?id=%~1&export=download&confirm=t"
goto :eof
