// Stand-in for Microsoft.WindowsAPICodePack.Dialogs, which no registry here serves and which calls
// the Windows shell: only the members that the Subject Labeler calls, shown as Windows Forms'
// FolderBrowserDialog.
using System;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        Ok,
        Cancel
    }

    public class CommonOpenFileDialog : IDisposable
    {
        private readonly FolderBrowserDialog m_folderBrowserDialog = new FolderBrowserDialog();

        public string InitialDirectory { get; set; }

        /// <summary>
        /// Only folder picking is stood in for, so this setting changes nothing.
        /// </summary>
        public bool IsFolderPicker { get; set; }

        public string Title { get; set; }

        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            m_folderBrowserDialog.SelectedPath = InitialDirectory ?? string.Empty;
            m_folderBrowserDialog.Description = Title;
            if (m_folderBrowserDialog.ShowDialog() != DialogResult.OK)
            {
                return CommonFileDialogResult.Cancel;
            }
            FileName = m_folderBrowserDialog.SelectedPath;
            return CommonFileDialogResult.Ok;
        }

        public void Dispose()
        {
            m_folderBrowserDialog.Dispose();
        }
    }
}
