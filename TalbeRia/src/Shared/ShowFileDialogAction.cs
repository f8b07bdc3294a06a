/*
 * A trigger action that shows an open or save file dialog for a FileDialogInteractionRequest. It
 * creates the dialog from DialogType and copies the request's settings into it. It shows the
 * dialog modally over the window that contains AssociatedObject, writes the result back, and then
 * calls the callback. Subclasses can override dialog creation or how the settings are applied.
 */
using Microsoft.Win32;
using Prism.Interactivity.InteractionRequest;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;

namespace TalbeRia.Shared
{
    public class ShowFileDialogAction : TriggerAction<FrameworkElement>
    {

        protected override void Invoke(object parameter)
        {
            if (parameter is InteractionRequestedEventArgs args && args.Context is FileDialogInteractionRequest)
            {
                var req = args.Context as FileDialogInteractionRequest;
                var dialog = CreateDialogInstance(req);

                OnApplyRequestToDialog(req, dialog);

                var parentWindow = Window.GetWindow(AssociatedObject);
                // ShowDialog returns a nullable bool, and .Value turns it into Confirmed. The
                // Filename is copied back even when the user cancels.
                req.Confirmed = dialog.ShowDialog(parentWindow).Value;
                req.Filename = dialog.FileName;

                args.Callback();
            }
        }

        protected virtual void OnApplyRequestToDialog(FileDialogInteractionRequest request, FileDialog dialog)
        {
            // Each filter's ToString supplies one entry, and joining the entries with a pipe forms
            // the combined filter string that FileDialog expects.
            dialog.Filter = string.Join("|",
                request.Filters.Select(c => c.ToString()).ToArray());
            // FileDialog.FilterIndex is one-based, while the request's index is zero-based.
            dialog.FilterIndex = request.FilterIndex + 1;
            dialog.Title = request.Title;
            dialog.InitialDirectory = request.InitialDirectory;
            dialog.FileName = request.Filename;
        }

        protected virtual FileDialog CreateDialogInstance(FileDialogInteractionRequest req)
        {
            switch (req.DialogType)
            {
                case FileDialogInteractionRequest.FileDialogType.Open:
                    return new OpenFileDialog();
                case FileDialogInteractionRequest.FileDialogType.Save:
                    return new SaveFileDialog();
                // DirectorySelect and any other value reach this branch and get null. An override
                // can return a dialog for them.
                default:
                    return null;
            }
        }
    }
}
