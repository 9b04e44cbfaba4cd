/* Stand-in for user32.dll's ShowWindow, built only off Windows so that
   GoogleDriveFolderReader runs there: no window exists to show or hide. */
int ShowWindow(void *hWnd, int nCmdShow)
{
    return 0;
}
