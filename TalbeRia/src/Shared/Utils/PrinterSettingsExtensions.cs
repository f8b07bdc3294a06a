/*
 * Printer helpers for the Win32 DEVMODE block behind System.Drawing PrinterSettings and for WPF
 * print tickets. GetDevModeData copies the settings' DEVMODE from a global memory handle into a
 * byte array. CreateUserPrintTicket gets a PrintTicket for a given queue through a PrintDialog.
 * OpenPrinterPropertiesDialog shows the driver's properties dialog and writes the user's result
 * back into the settings. Native handles are locked, used and released within the same method.
 */
using System.Drawing.Printing;
using System.Printing;
using System.Runtime.InteropServices;
using System;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Windows;

namespace TalbeRia.Shared.Utils {
    public static class PrinterSettingsExtensions {
        public static byte[] GetDevModeData(this PrinterSettings settings) {
            byte[] buffer;
            RuntimeHelpers.PrepareConstrainedRegions();
            // The work sits in the finally block of an empty try after PrepareConstrainedRegions.
            // That makes it a constrained execution region, so a thread abort cannot interrupt it
            // between getting the handle and freeing it.
            try {
            } finally {
                nint p = settings.GetHdevmode();
                try {
                    nint pDevMode = PrinterNativeMethods.GlobalLock(p);
                    try {
                        var devMode = (PrinterNativeMethods.DevModeSizes) Marshal.PtrToStructure(pDevMode, typeof(PrinterNativeMethods.DevModeSizes));
                        // The length is the public DEVMODE size plus the driver's private bytes
                        // that follow it, so the array holds the full driver data.
                        int size    = devMode.dmSize + devMode.dmDriverExtra;
                        buffer = new byte[size];
                        Marshal.Copy(pDevMode, buffer, 0, size);
                    } finally {
                        PrinterNativeMethods.GlobalUnlock(p);
                    }
                } finally {
                    // The handle from GetHdevmode belongs to this method and is released only
                    // after it is unlocked.
                    Marshal.FreeHGlobal(p);
                }
            }

            return buffer;
        }

        public static System.Printing.PrintTicket CreateUserPrintTicket(this PrintQueue printer) {
            try {
                var dialog       = new System.Windows.Controls.PrintDialog();
                var currentQueue = printer.FullName;
                var defaultQueue = dialog.PrintQueue?.FullName;
                // PrintDialog takes its ticket from the default queue. When the requested queue is
                // not the default, it is made the default briefly, a new dialog reads its ticket,
                // and finally restores the previous default even if that read throws.
                if (defaultQueue != currentQueue) {
                    PrinterNativeMethods.SetDefaultPrinter(currentQueue);
                    PrintTicket tic;
                    try {
                        dialog = new System.Windows.Controls.PrintDialog();
                        tic = dialog.PrintTicket;
                    } finally {
                        PrinterNativeMethods.SetDefaultPrinter(defaultQueue);
                    }
                    // A clone is returned rather than the dialog's own ticket.
                    return tic.Clone();
                }

                return dialog.PrintTicket.Clone();
            } catch {
                // Any exception on the path above falls back to the queue's current job ticket.
                return printer.CurrentJobSettings.CurrentPrintTicket.Clone();
            }
        }

        public static bool? OpenPrinterPropertiesDialog(this PrinterSettings printerSettings, IntPtr pHandle) {
            bool? dialogResult = null;
            nint initDevMode   = printerSettings.GetHdevmode();
            nint pInitDevMode  = PrinterNativeMethods.GlobalLock(initDevMode);
            PrinterNativeMethods.DocumentPropertiesModes mode = 0;
            // With mode 0, DocumentProperties returns the buffer size the driver needs, and that
            // size is allocated for the output DEVMODE.
            nint outDevMode    = Marshal.AllocHGlobal(PrinterNativeMethods.DocumentProperties(pHandle, IntPtr.Zero
                                                                                              , printerSettings.PrinterName, System.IntPtr.Zero, pInitDevMode
                                                                                               , mode));
            // The second call takes the input DEVMODE, shows the driver's dialog and writes the
            // result into the output buffer.
            mode = PrinterNativeMethods.DocumentPropertiesModes.DM_OUT_BUFFER |
                     PrinterNativeMethods
                                      .DocumentPropertiesModes.DM_PROMPT |
                     PrinterNativeMethods
                                      .DocumentPropertiesModes.DM_IN_BUFFER;
            // A return of 1 means the user confirmed, and the new DEVMODE is then applied to both
            // the printer settings and the default page settings. Otherwise the result stays null;
            // it is never false.
            if (PrinterNativeMethods.DocumentProperties(pHandle, IntPtr.Zero, printerSettings.PrinterName, outDevMode, pInitDevMode, mode) == 1) {
                dialogResult = true;
                printerSettings.SetHdevmode(outDevMode);
                printerSettings.DefaultPageSettings.SetHdevmode(outDevMode);
            }

            // The input handle is unlocked and freed, and the output buffer released, only after
            // the output buffer has been applied to the settings.
            PrinterNativeMethods.GlobalUnlock(initDevMode);
            PrinterNativeMethods.GlobalFree(initDevMode);
            Marshal.FreeHGlobal(outDevMode);
            return dialogResult;
        }
    }
}
