/*
 * Shows a Windows API Code Pack file dialog when a Prism interaction request carries a
 * FileDialogInteractionRequest. The dialog kind follows the request's DialogType, and its filters,
 * default name, title and start folder are copied in. The dialog is shown owned by the element's
 * window, and Confirmed and Filename are written back. Requests with other contexts return without
 * calling the callback.
 */
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Interop;
using Microsoft.WindowsAPICodePack.Dialogs;
using Prism.Interactivity.InteractionRequest;

namespace TalbeRia.Shared;

public class ShowFileDialogAPIAction : TriggerAction<FrameworkElement> {
    protected override void Invoke(object parameter) {
        InteractionRequestedEventArgs args = parameter as InteractionRequestedEventArgs;
        if (args is null || args.Context is not FileDialogInteractionRequest) { return; }
        FileDialogInteractionRequest context = args.Context as FileDialogInteractionRequest;
        CommonFileDialog dialog = CreateDialogInstance(context);
        OnApplyRequestToDialog(context, dialog);
        Window? window = Window.GetWindow(AssociatedObject);
        // Passing the owning window keeps the dialog modal to it; only an Ok result counts as
        // confirmed.
        context.Confirmed = dialog.ShowDialog(window) == CommonFileDialogResult.Ok;

        if (context.Confirmed) {
            // Filename is replaced only on Ok, so a cancelled request keeps the name it came with.
            context.Filename = dialog.FileName;
        }

        args.Callback();
    }

    protected virtual void OnApplyRequestToDialog(FileDialogInteractionRequest request, CommonFileDialog dialog) {
        foreach (FileDialogFilter filter in request.Filters) {
            // A filter's extensions become one ';'-joined pattern, e.g. "csv" and "txt" give
            // "csv;txt".
            dialog.Filters.Add(new CommonFileDialogFilter(filter.DisplayName, string.Join(";", filter.Extensions)));
        }

        dialog.DefaultFileName = request.Filename;
        dialog.Title = request.Title;
        dialog.InitialDirectory = request.InitialDirectory;
    }

    protected virtual CommonFileDialog CreateDialogInstance(FileDialogInteractionRequest req) {
        return req.DialogType switch {
            FileDialogInteractionRequest.FileDialogType.Open => new CommonOpenFileDialog(),
            FileDialogInteractionRequest.FileDialogType.Save => new CommonSaveFileDialog(),
            FileDialogInteractionRequest.FileDialogType.DirectorySelect => new CommonOpenFileDialog { IsFolderPicker = true },
            _ => null,
        };
    }
}
