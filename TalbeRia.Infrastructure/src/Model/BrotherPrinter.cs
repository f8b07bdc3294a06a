/*
 * Wraps a Windows print queue and optional driver details for a label printer. Names, port and
 * media size limits are read from the queue and the details. Restart and status queries go through
 * OpenPrintPrinter on background tasks. Connection state comes from a WMI Win32_Printer query. A
 * print ticket is built from a native ticket, with its supply-type byte patched in the DEVMODE,
 * merged with a custom page-size ticket.
 */
using TalbeRia.Infrastructure.Utils;
using TalbeRia.Shared.Utils;
using System;
using System.Drawing.Printing;
using System.Management;
using System.Printing;
using System.Printing.Interop;
using System.Threading.Tasks;

namespace TalbeRia.Infrastructure.Model
{
    public class BrotherPrinter : IxtaVexSuitePrinter
    {
        private readonly Lazy<PrintTicketConverter> _lazyTicketConverter;
        private readonly PrintQueue _printer;
        private readonly PrinterInfo _printerDetails;
        private PrinterSettings _printerSettings;

        public BrotherPrinter(PrinterInfo printerDetails, PrintQueue printer)
        {
            _printer = printer;
            _printerDetails = printerDetails;
            // Created on first use only, which happens for a non-continuous supply type or when
            // Settings is set.
            _lazyTicketConverter = new Lazy<PrintTicketConverter>(() => new PrintTicketConverter(_printer.FullName, _printer.ClientPrintSchemaVersion));
        }

        public string Name => _printer.FullName;

        /// <summary>
        /// Falls back to DriverName when DisplayName is null; null when no details were given.
        /// </summary>
        public string ModelName => _printerDetails?.DisplayName ?? _printerDetails?.DriverName;

        public string FullName => _printer.FullName;

        public string Port => _printer.QueuePort.Name;

        public PrinterSettings Settings
        {
            get => _printerSettings;
            set => _printerSettings = value;
        }

        public PrintQueue Printer => _printer;

        /// <summary>
        /// These limits are null when there are no details, and IsLabelWithinBounds then skips the
        /// check.
        /// </summary>
        public decimal? MinPageMediaWidth => _printerDetails?.MinPageMediaWidth;
        public decimal? MinPageMediaLength => _printerDetails?.MinPageMediaLength;
        public decimal? MaxPageMediaWidth => _printerDetails?.MaxPageMediaWidth;
        public decimal? MaxPageMediaLength => _printerDetails?.MaxPageMediaLength;

        public Task Restart()
        {
            // Name is read before the task starts, so the background work uses the name current at
            // the call.
            string name = _printer.Name;

            return Task.Run(() =>
            {
                try
                {
                    // Offline, then online; Close runs in the finally block even when either call
                    // throws.
                    OpenPrintPrinter.SetOffline(name);
                    OpenPrintPrinter.SetOnline();
                }
                finally
                {
                    OpenPrintPrinter.Close();
                }
            });
        }

        public Task<FentaVelPrinterStatus> QueryStatus()
        {
            string port = Port;

            return Task.Run(() =>
            {
                // Stays OtherError if the query throws, because the exception is swallowed.
                var status = FentaVelPrinterStatus.OtherError;

                try
                {
                    // A port such as "USB001" (case-insensitive prefix) uses GetStatus; any other
                    // port, for example a network port, uses GetStatusNet.
                    if (port.StartsWith("USB", StringComparison.InvariantCultureIgnoreCase))
                    {
                        status = OpenPrintPrinter.GetStatus();
                    }
                    else
                    {
                        status = OpenPrintPrinter.GetStatusNet();
                    }
                }
                catch (Exception)
                {
                }

                return status;
            });
        }

        public Task<bool> QueryIsConnected()
        {
            return Task.Run(() =>
            {
                // Escapes the name for a quoted WQL literal: backslashes are doubled and quotes
                // escaped, so \\srv\P'1 becomes \\\\srv\\P\'1.
                string escapedName = _printer.Name.Replace("\\", "\\\\").Replace("'", "\\'");
                ManagementObjectSearcher searcher =
                    new ManagementObjectSearcher("SELECT * FROM Win32_Printer WHERE Name = '" + escapedName + "'");

                // Makes Get wait until all results are collected before enumeration.
                searcher.Options.ReturnImmediately = false;
                bool returnValue = false;
                // Returns false when no printer matches; otherwise connected means WorkOffline is
                // false, with the last matching object deciding.
                foreach (ManagementObject printer in searcher.Get())
                {
                    if (printer["Name"].ToString().Equals(_printer.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        returnValue = !Boolean.Parse(printer["WorkOffline"].ToString());
                    }
                }
                return returnValue;
            });
        }

        public PrintTicket CreatePrintTicket(IxtaVexTemplate template, int copyCount)
        {
            var nativeTicket = CreateNativeTicket(template.SupplyType);
            // Size, copy count and orientation come from the template; supply type comes from the
            // native ticket.
            var pageTicket = PrintUtils.CreateCustomSizeTicket(template.ActualWidth, template.ActualLength, copyCount, template.Orientation);

            // The page ticket is passed as the delta, so where both tickets set the same option
            // the page ticket's value wins after validation by the queue.
            return _printer.MergeAndValidatePrintTicket(nativeTicket, pageTicket).ValidatedPrintTicket;
        }

        public System.Drawing.Printing.PrinterSettings CreatePrinterSettings()
        {
            return new System.Drawing.Printing.PrinterSettings
            {
                PrinterName = _printer.Name
            };
        }

        public override bool Equals(object obj)
        {
            // Equal to another BrotherPrinter of the same FullName.
            var other = obj as BrotherPrinter;
            if (other == null) return false;

            return FullName == other.FullName;
        }

        public override int GetHashCode()
        {
            // Hashes the same FullName that Equals compares, so equal printers share a hash code.
            return FullName.GetHashCode();
        }

        public bool IsLabelWithinBounds(IxtaVexTemplate template)
        {
            if (_printerDetails != null)
            {
                // The limits are nullable, so if any limit is null its comparison is false and the
                // whole result is false.
                return
                    template.ActualWidth >= MinPageMediaWidth &&
                    template.ActualWidth <= MaxPageMediaWidth &&
                    template.ActualLength >= MinPageMediaLength &&
                    template.ActualLength <= MaxPageMediaLength;
            }

            return true;
        }

        private PrintTicket CreateNativeTicket(SupplyType supplyType)
        {
            PrintTicket nativeTicket;

            // Without Settings the user's default ticket is the base; with Settings their DEVMODE
            // bytes are the base.
            if (Settings == null)
            {
                nativeTicket = _printer.CreateUserPrintTicket();

                // A continuous supply leaves the user ticket untouched; other types round-trip
                // through DEVMODE so the supply byte can be written.
                if (supplyType != SupplyType.Continuous)
                {
                    byte[] nativePrintTicket = _lazyTicketConverter.Value.ConvertPrintTicketToDevMode(nativeTicket, BaseDevModeType.UserDefault);

                    SetPaperType(nativePrintTicket, ConvertSupplyTypeToNative(supplyType));
                    nativeTicket = _lazyTicketConverter.Value.ConvertDevModeToPrintTicket(nativePrintTicket);
                }

                return nativeTicket;
            }
            else
            {
                byte[] nativePrintTicket = Settings.GetDevModeData();
                if (supplyType != SupplyType.Continuous)
                {
                    // The byte array from Settings is patched in place before conversion.
                    SetPaperType(nativePrintTicket, ConvertSupplyTypeToNative(supplyType));
                }

                return _lazyTicketConverter.Value.ConvertDevModeToPrintTicket(nativePrintTicket);
            }
        }

        /// <summary>
        /// Any supply type not listed maps to Undefined.
        /// </summary>
        private static BrotherPrinterSettings ConvertSupplyTypeToNative(SupplyType supplyType)
        {
            switch (supplyType)
            {
                case SupplyType.BlackMark:
                    return BrotherPrinterSettings.BlackMark;
                case SupplyType.Continuous:
                    return BrotherPrinterSettings.Continuous;
                case SupplyType.Gap:
                    return BrotherPrinterSettings.Gap;
                default:
                    return BrotherPrinterSettings.Undefined;
            }
        }

        /// <summary>
        /// Writes one byte, so the DEVMODE array must be longer than the offset or the write
        /// throws.
        /// </summary>
        private void SetPaperType(byte[] devmode, BrotherPrinterSettings paperType)
        {
            // offset 1456 overrides the option label supply type
            devmode[1456] = (byte)paperType;
        }

        /// <summary>
        /// Each value is the raw byte written into the DEVMODE.
        /// </summary>
        private enum BrotherPrinterSettings
        {
            Gap = 0x00,
            BlackMark = 0x01,
            Continuous = 0x02,
            Undefined = 0x03,
        }
    }
}
