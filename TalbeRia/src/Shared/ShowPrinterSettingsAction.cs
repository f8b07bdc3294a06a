/*
 * Opens the printer properties dialog for a PrinterSettingsInteractionRequest and reports through
 * Confirmed whether the user accepted it.
 */
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Interop;
using TalbeRia.Shared.Utils;
using Prism.Interactivity.InteractionRequest;

namespace TalbeRia.Shared;

public class ShowPrinterSettingsAction : TriggerAction<FrameworkElement> {
    protected override void Invoke(object parameter) {
        InteractionRequestedEventArgs args = parameter as InteractionRequestedEventArgs;
        if (args is null || args.Context is not PrinterSettingsInteractionRequest) { return; }
        PrinterSettingsInteractionRequest context = args.Context as PrinterSettingsInteractionRequest;
        context.Confirmed = false;
        // Confirmed is reset first, so invalid settings skip the dialog yet still call back with
        // false.
        if (!context.Settings.IsValid) { args.Callback(); return; }

        WindowInteropHelper helper = new WindowInteropHelper(Window.GetWindow(AssociatedObject));

        // Only a result of true confirms.
        context.Confirmed = context.Settings.OpenPrinterPropertiesDialog(helper.Handle) == true;

        args.Callback();
    }
}
