/*
 * Declares P/Invoke entry points into the native library loaded from the relative path
 * x86\TSCLIB.dll, each bound by EntryPoint to a lowercase export. Calls pass straight through: no
 * state, checking or result handling is kept here.
 */
using System.Runtime.InteropServices;

namespace TalbeRia.Infrastructure.Hardware
{
    /// <summary>
    /// Only static extern declarations; being internal, the raw native surface stays inside this
    /// assembly.
    /// </summary>
    internal class TscLibNativeMethods
    {
        /// <summary>
        /// Every declaration keeps the default DllImport settings, so string arguments are
        /// marshalled as ANSI character pointers and the int results come back unchanged for
        /// callers to interpret.
        /// </summary>
        [DllImport("x86\\TSCLIB.dll", EntryPoint = "about")]
        public static extern int About();
        [DllImport("x86\\TSCLIB.dll", EntryPoint = "openport")]
        public static extern int OpenPort(string p0);
        /// <summary>
        /// The string parameters are positional and unnamed, so callers must supply them in the
        /// order the native export expects, with numeric settings passed as text.
        /// </summary>
        [DllImport("x86\\TSCLIB.dll", EntryPoint = "barcode")]
        public static extern int Barcode(string p0, string p1, string p2, string p3, string p4, string p5, string p6, string p7, string p8);
        [DllImport("x86\\TSCLIB.dll", EntryPoint = "clearbuffer")]
        public static extern int ClearBuffer();
        [DllImport("x86\\TSCLIB.dll", EntryPoint = "closeport")]
        public static extern int ClosePort();
        /// <summary>
        /// Both status queries return the Model type by value, so its layout must match what the
        /// native export returns.
        /// </summary>
        [DllImport("x86\\TSCLIB.dll", EntryPoint = "usbportqueryprinter")]
        public static extern TalbeRia.Infrastructure.Model.FentaVelPrinterStatus UsbPortQueryPrinter();
        [DllImport("x86\\TSCLIB.dll", EntryPoint = "ethernetprinterstatus")]
        public static extern TalbeRia.Infrastructure.Model.FentaVelPrinterStatus EthernetPrinterStatus();
        [DllImport("x86\\TSCLIB.dll", EntryPoint = "restart")]
        public static extern int Restart();
        [DllImport("x86\\TSCLIB.dll", EntryPoint = "downloadpcx")]
        public static extern int DownloadPcx(string p0, string p1);
        [DllImport("x86\\TSCLIB.dll", EntryPoint = "formfeed")]
        public static extern int FormFeed();
        [DllImport("x86\\TSCLIB.dll", EntryPoint = "nobackfeed")]
        public static extern int NoBackFeed();
        [DllImport("x86\\TSCLIB.dll", EntryPoint = "printerfont")]
        public static extern int PrinterFont(string p0, string p1, string p2, string p3, string p4, string p5, string p6);
        [DllImport("x86\\TSCLIB.dll", EntryPoint = "printlabel")]
        public static extern int PrintLabel(string p0, string p1);
        [DllImport("x86\\TSCLIB.dll", EntryPoint = "sendcommand")]
        public static extern int SendCommand(string p0);
        [DllImport("x86\\TSCLIB.dll", EntryPoint = "setup")]
        public static extern int Setup(string p0, string p1, string p2, string p3, string p4, string p5, string p6);
        /// <summary>
        /// Unlike the other calls, the first six arguments here go out as native ints, and only the
        /// last two are strings.
        /// </summary>
        [DllImport("x86\\TSCLIB.dll", EntryPoint = "windowsfont")]
        public static extern int WindowsFont(int p0, int p1, int p2, int p3, int p4, int p5, string p6, string p7);
    }
}
