@echo off
chcp 65001 >nul
rem Page %1 (else 1) of the score site's newest scores, in the same two files as a search.
call "%~dp0PPDScore_Downloader_Search.bat" "%~1" recent
