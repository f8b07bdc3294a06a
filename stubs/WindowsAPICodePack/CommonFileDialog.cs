// Stand-in for the Windows API Code Pack's common file dialogs (Microsoft.WindowsAPICodePack.
// Dialogs), written from this project's callers. There is no Windows shell dialog here: the
// open and save dialogs are shown as the framework's Win32 file dialogs and the folder picker
// as the Windows Forms folder browser, with the same title, folder, file name and filters.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel
    }

    /// <summary>
    /// One filter: a display name and its extensions, given as "*.png;*.jpg", ".png,.jpg" or
    /// "png"; the "*." and "." prefixes are dropped.
    /// </summary>
    public class CommonFileDialogFilter
    {
        public CommonFileDialogFilter(string rawDisplayName, string extensionList)
        {
            if (string.IsNullOrEmpty(extensionList))
            {
                throw new ArgumentNullException(nameof(extensionList));
            }

            DisplayName = rawDisplayName;
            Extensions = new Collection<string>(extensionList.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(e => e.Trim())
                .Select(e => e.StartsWith("*.") ? e.Substring(2) : e.StartsWith(".") ? e.Substring(1) : e)
                .ToList());
        }

        public string DisplayName { get; set; }

        public Collection<string> Extensions { get; }

        /// <summary>
        /// The Win32 filter pair, "name (*.a;*.b)|*.a;*.b".
        /// </summary>
        internal string ToFilterString()
        {
            var patterns = string.Join(";", Extensions.Select(e => "*." + e));
            return $"{DisplayName} ({patterns})|{patterns}";
        }
    }

    public abstract class CommonFileDialog
    {
        public Collection<CommonFileDialogFilter> Filters { get; } = new Collection<CommonFileDialogFilter>();

        public string DefaultFileName { get; set; }

        public string Title { get; set; }

        public string InitialDirectory { get; set; }

        /// <summary>
        /// The path chosen by the user, once the dialog was confirmed.
        /// </summary>
        public string FileName { get; protected set; }

        public CommonFileDialogResult ShowDialog(Window ownerWindow)
        {
            var chosen = Show(ownerWindow);
            if (chosen == null)
            {
                return CommonFileDialogResult.Cancel;
            }

            FileName = chosen;
            return CommonFileDialogResult.Ok;
        }

        /// <summary>
        /// Shows the dialog and gives the chosen path, or null when it was cancelled.
        /// </summary>
        internal abstract string Show(Window ownerWindow);

        internal string Show(Microsoft.Win32.FileDialog dialog, Window ownerWindow)
        {
            dialog.Title = Title;
            dialog.InitialDirectory = InitialDirectory;
            dialog.FileName = DefaultFileName;
            dialog.Filter = string.Join("|", Filters.Select(f => f.ToFilterString()));
            return dialog.ShowDialog(ownerWindow) == true ? dialog.FileName : null;
        }
    }

    public class CommonOpenFileDialog : CommonFileDialog
    {
        public bool IsFolderPicker { get; set; }

        internal override string Show(Window ownerWindow)
        {
            if (!IsFolderPicker)
            {
                return Show(new Microsoft.Win32.OpenFileDialog(), ownerWindow);
            }

            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { Description = Title, SelectedPath = InitialDirectory ?? string.Empty })
            {
                return dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dialog.SelectedPath : null;
            }
        }
    }

    public class CommonSaveFileDialog : CommonFileDialog
    {
        internal override string Show(Window ownerWindow)
        {
            return Show(new Microsoft.Win32.SaveFileDialog(), ownerWindow);
        }
    }
}
