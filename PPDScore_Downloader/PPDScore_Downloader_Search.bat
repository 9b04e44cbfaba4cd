@echo off
chcp 65001 >nul
rem Page %1 (else 1) of the score site's search results for the first line of
rem %TEMP%\PPDScore_Downloader\PPDSearch, or of its newest scores when %2 is "recent". Writes
rem search_scores.txt, a score title a line in double quotes, and search_url.txt, the score pages
rem in the same order, at most 10; with no results both are empty.
setlocal
set "PPD_TEMP=%TEMP%\PPDScore_Downloader"
set "PAGE=%~1"
if "%PAGE%"=="" set "PAGE=1"
set "LIST=https://projectdxxx.me/score/index/page/%PAGE%"
if "%~2"=="recent" goto fetch
for /f "usebackq delims=" %%w in (`powershell -NoProfile -Command "[uri]::EscapeDataString((Get-Content -Encoding UTF8 -TotalCount 1 -LiteralPath ($env:PPD_TEMP + '\PPDSearch')))"`) do set "WORDS=%%w"
set "LIST=https://projectdxxx.me/score/search/page/%PAGE%?keyword=%WORDS%"
:fetch
del "%PPD_TEMP%\search.html" 2>nul
curl -s -L -o "%PPD_TEMP%\search.html" "%LIST%"
rem Each link to a score page with its text is a result; a score linked twice counts once.
powershell -NoProfile -Command "$h = '' + (Get-Content -Raw -Encoding UTF8 -LiteralPath ($env:PPD_TEMP + '\search.html') -ErrorAction SilentlyContinue); $ids = @(); $titles = @(); $urls = @();" ^
    "foreach ($m in [regex]::Matches($h, '(?s)href=.(?:https?://[^/]*)?/score/index/id/(\d+)[^>]*>(.*?)</a>')) {" ^
    "$t = [Net.WebUtility]::HtmlDecode(($m.Groups[2].Value -replace '<[^>]*>', '' -replace '\s+', ' ')).Trim();" ^
    "if ($t -and $ids.Count -lt 10 -and $ids -notcontains $m.Groups[1].Value) { $ids += $m.Groups[1].Value; $titles += [char]34 + $t + [char]34; $urls += [char]34 + 'https://projectdxxx.me/score/index/id/' + $m.Groups[1].Value + [char]34 } };" ^
    "[IO.File]::WriteAllLines($env:PPD_TEMP + '\search_scores.txt', [string[]]$titles); [IO.File]::WriteAllLines($env:PPD_TEMP + '\search_url.txt', [string[]]$urls)"
