@echo off
chcp 65001 >nul
rem Updates the video downloader, yt-dlp.exe beside the app.
"%~dp0yt-dlp.exe" -U
