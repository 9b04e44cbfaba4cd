// Stand-in for the Windows API Code Pack's CommonOpenFileDialog, with only the members the
// settings window calls. It hands on to WPF's Microsoft.Win32.OpenFolderDialog.
using System.Windows;
using Microsoft.Win32;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        Ok,
        Cancel
    }

    public class CommonOpenFileDialog
    {
        public bool IsFolderPicker { get; set; }
        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog(Window owner)
        {
            OpenFolderDialog dialog = new OpenFolderDialog();
            if (dialog.ShowDialog(owner) == true)
            {
                FileName = dialog.FolderName;
                return CommonFileDialogResult.Ok;
            }
            return CommonFileDialogResult.Cancel;
        }
    }
}
