using TalbeRia.Infrastructure.Hardware;
using TalbeRia.Infrastructure.Model;

namespace TalbeRia.Infrastructure
{
    /// <summary>
    /// Talks to the printer opened last through the printer library.
    /// </summary>
    public static class OpenPrintPrinter
    {
        /// <summary>
        /// Opens the printer, which takes it off line for other jobs.
        /// </summary>
        public static void SetOffline(string name)
        {
            TscLibNativeMethods.OpenPort(name);
        }

        /// <summary>
        /// Restarts the open printer, which brings it back on line.
        /// </summary>
        public static void SetOnline()
        {
            TscLibNativeMethods.Restart();
        }

        public static void Close()
        {
            TscLibNativeMethods.ClosePort();
        }

        /// <summary>
        /// The status of the printer on the USB port.
        /// </summary>
        public static FentaVelPrinterStatus GetStatus()
        {
            return TscLibNativeMethods.UsbPortQueryPrinter();
        }

        /// <summary>
        /// The status of the printer on the network port.
        /// </summary>
        public static FentaVelPrinterStatus GetStatusNet()
        {
            return TscLibNativeMethods.EthernetPrinterStatus();
        }
    }
}
