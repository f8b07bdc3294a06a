using System;
using System.Runtime.InteropServices;

namespace TalbeRia.Shared.Utils
{
    /// <summary>
    /// The Win32 functions behind PrinterSettingsExtensions: global memory handles (kernel32)
    /// and the printer driver's device mode and default printer (winspool).
    /// </summary>
    internal static class PrinterNativeMethods
    {
        /// <summary>
        /// GlobalLock: the address of the memory behind a global handle.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GlobalLock")]
        internal static extern IntPtr GlobalLock(IntPtr hMem);

        /// <summary>
        /// GlobalUnlock.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GlobalUnlock")]
        internal static extern bool GlobalUnlock(IntPtr hMem);

        /// <summary>
        /// GlobalFree.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GlobalFree")]
        internal static extern IntPtr GlobalFree(IntPtr hMem);

        /// <summary>
        /// SetDefaultPrinter: makes the named queue the user's default printer.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "SetDefaultPrinterW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool SetDefaultPrinter(string printerName);

        /// <summary>
        /// DocumentPropertiesW: with mode 0 the size of the printer's device mode; with the
        /// buffer and prompt flags it shows the driver's dialog and returns 1 (IDOK) when the user
        /// confirmed it.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "DocumentPropertiesW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int DocumentProperties(IntPtr hWnd, IntPtr hPrinter, string pDeviceName, IntPtr pDevModeOutput, IntPtr pDevModeInput, DocumentPropertiesModes fMode);

        /// <summary>
        /// The DM_ flags of DocumentProperties.
        /// </summary>
        [Flags]
        internal enum DocumentPropertiesModes
        {
            DM_OUT_BUFFER = 2,
            DM_PROMPT = 4,
            DM_IN_BUFFER = 8
        }

        /// <summary>
        /// The start of DEVMODEW up to its two lengths: dmSize (the public part) and
        /// dmDriverExtra (the driver's private bytes that follow it).
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        internal struct DevModeSizes
        {
            [FieldOffset(68)]
            public ushort dmSize;

            [FieldOffset(70)]
            public ushort dmDriverExtra;
        }
    }
}
