using TalbeRia.Infrastructure.Hardware;
using TalbeRia.Infrastructure.Model;

namespace TalbeRia.Shared.Printing.Interfaces
{
    /// <summary>
    /// Talks to a label printer through the printer library: one printer at a time is opened by
    /// its queue name, used and closed again.
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// Opens the printer; true when the library could open it.
        /// </summary>
        public static bool OpenPrinter(string name)
        {
            return TscLibNativeMethods.OpenPort(name) == 1;
        }

        /// <summary>
        /// Restarts the open printer, which calibrates it to the loaded supply.
        /// </summary>
        public static void IssuePrinterWarmCalibrate()
        {
            TscLibNativeMethods.Restart();
        }

        public static void ClosePrinter()
        {
            TscLibNativeMethods.ClosePort();
        }

        /// <summary>
        /// Opens the printer, reads its status over the network and closes it again.
        /// </summary>
        public static FentaVelPrinterStatus GetPrinterStatus(string name)
        {
            if (!OpenPrinter(name))
            {
                return FentaVelPrinterStatus.NotFound;
            }

            try
            {
                return TscLibNativeMethods.EthernetPrinterStatus();
            }
            finally
            {
                ClosePrinter();
            }
        }
    }
}
