@echo off
chcp 65001 >nul
rem Empties %TEMP%\PPDScore_Downloader and leaves it and its Download folder in place.
set "PPD_TEMP=%TEMP%\PPDScore_Downloader"
if exist "%PPD_TEMP%" rd /s /q "%PPD_TEMP%"
mkdir "%PPD_TEMP%\Download"
