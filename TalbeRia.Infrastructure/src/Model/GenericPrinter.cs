/*
 * Wraps a print queue together with optional printer details so the rest of the program can query,
 * configure and print to it. Print tickets are built in two layers: a base ticket, from the
 * DevMode data of Settings when it is set or else the queue's user ticket, is merged with a
 * custom-size ticket for the template and validated by the queue. Connection state is read from
 * WMI, status is mapped from the queue status, and media limits come from the details, with
 * missing details treated as no limits.
 */
using TalbeRia.Infrastructure.Utils;
using TalbeRia.Shared.Utils;
using System;
using System.Linq;
using System.Printing;
using System.Printing.Interop;
using System.Threading.Tasks;

namespace TalbeRia.Infrastructure.Model
{
    public class GenericPrinter : IxtaVexSuitePrinter
    {        
        /// <summary>
        /// Lazy so the converter, which is bound to the queue's full name and client schema
        /// version, is only built when Settings supplies DevMode data to convert.
        /// </summary>
        private readonly Lazy<PrintTicketConverter> printTicketConverter;
        private readonly PrintQueue printer;
        private readonly PrinterInfo details;
        /// <summary>
        /// When set, its DevMode data is the base of every ticket made by CreatePrintTicket; when
        /// null, the queue's user print ticket is used instead.
        /// </summary>
        private System.Drawing.Printing.PrinterSettings talbeRiaSettings;

        /// <summary>
        /// printerDetails may be null, as the single-argument constructor passes; then ModelName
        /// and the media limits are null and IsLabelWithinBounds accepts any size.
        /// </summary>
        public GenericPrinter(PrinterInfo printerDetails, PrintQueue printer) 
        {
            this.printer = printer;
            this.details = printerDetails;
            printTicketConverter = new Lazy<PrintTicketConverter>(() => new PrintTicketConverter(this.printer.FullName, this.printer.ClientPrintSchemaVersion));
        }

        public GenericPrinter(PrintQueue printer)
            : this(null, printer)
        {
        }

        public string Name => this.printer.FullName;
        /// <summary>
        /// Prefers DisplayName and falls back to DriverName; null when no details were given.
        /// </summary>
        public string ModelName => this.details?.DisplayName ?? this.details?.DriverName;

        public string FullName => this.printer.FullName;
        public string Port => printer.QueuePort.Name;

        public System.Drawing.Printing.PrinterSettings Settings
        {
            get { return this.talbeRiaSettings; }
            set { this.talbeRiaSettings = value; }
        }

        public PrintQueue Printer => this.printer;

        public decimal? MinPageMediaWidth => this.details?.MinPageMediaWidth;
        public decimal? MinPageMediaLength => this.details?.MinPageMediaLength;

        public decimal? MaxPageMediaWidth => this.details?.MaxPageMediaWidth;
        public decimal? MaxPageMediaLength => this.details?.MaxPageMediaLength;

        public Task Restart()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Only an exact match of one of the three listed values changes the result; any other
        /// status, including a combination of flags, reports Normal.
        /// </summary>
        public Task<FentaVelPrinterStatus> QueryStatus()
        {
            FentaVelPrinterStatus status = FentaVelPrinterStatus.Normal;
            switch (printer.QueueStatus)
            {
                case PrintQueueStatus.Error:
                    status = FentaVelPrinterStatus.OtherError;
                    break;
                case PrintQueueStatus.PaperOut:
                    status = FentaVelPrinterStatus.OutOfPaper;
                    break;
                case PrintQueueStatus.Printing:
                    status = FentaVelPrinterStatus.Printing;
                    break;
            }
            return Task.FromResult(status);
        }

        /// <summary>
        /// Runs the WMI query on the thread pool; the query matches only network printers, so a
        /// local queue always reports false.
        /// </summary>
        public Task<bool> QueryIsConnected()
        {
            return Task.Run(() =>
            {
                // The name sits inside a single-quoted WQL literal, so backslashes and quotes are
                // escaped; for example \\srv\lbl becomes \\\\srv\\lbl.
                string escapedName = (this.printer.Name ?? string.Empty).Replace(@"\", @"\\").Replace("'", @"\'");
                string searchTerm = $@"Select * from Win32_Printer WHERE Network = 'TRUE' AND Name = '{escapedName}'";
                var searcher = new System.Management.ManagementObjectSearcher(searchTerm);
                // Makes the query finish collecting results before enumeration starts.
                searcher.Options.ReturnImmediately = false;
                bool connected = false;
                foreach (var printerInfo in searcher.Get().OfType<System.Management.ManagementObject>())
                {
                    // Connected is the inverse of WorkOffline; if several entries match, the last
                    // one decides.
                    if (printerInfo["Name"].ToString().Equals(this.printer.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        connected = !bool.Parse(printerInfo[@"WorkOffline"].ToString());
                    }
                }
                return connected;
            });
        }

        /// <summary>
        /// Settings in the custom-size ticket (width, length, copies, orientation) take priority
        /// over the base ticket during the merge, and validation may then adjust values the driver
        /// does not support.
        /// </summary>
        public PrintTicket CreatePrintTicket(IxtaVexTemplate template, int copyCount)
        {
            PrintTicket systemPrinterTicket = CreateSystemPrinterTicket(template.SupplyType);

            var additionalOptions = PrintUtils.CreateCustomSizeTicket(template.ActualWidth, template.ActualLength, copyCount, template.Orientation);

            return printer.MergeAndValidatePrintTicket(systemPrinterTicket, additionalOptions).ValidatedPrintTicket;
        }

        public System.Drawing.Printing.PrinterSettings CreatePrinterSettings()
        {
            return new System.Drawing.Printing.PrinterSettings {PrinterName = printer.Name}; 
        }

        public override bool Equals(object obj)
        {
            // Equality is by FullName against another GenericPrinter; GetHashCode uses the same
            // FullName.
            var otherPrinter = obj as GenericPrinter;
            if (otherPrinter == null)
            {
                return false;
            }
            return this.FullName == otherPrinter.FullName;
        }

        public override int GetHashCode()
        {
            return this.FullName.GetHashCode();
        }

        public bool IsLabelWithinBounds(IxtaVexTemplate template)
        {
            if (this.details != null)
            {
                // The range is inclusive; with details present but a limit null, the lifted
                // comparison is false and the label is rejected.
                if (template.ActualWidth >= this.MinPageMediaWidth &&
                    template.ActualWidth <= this.MaxPageMediaWidth &&
                    template.ActualLength >= this.MinPageMediaLength &&
                    template.ActualLength <= this.MaxPageMediaLength)
                {
                    return true;
                }
                return false;
            }
            return true;
        }

        private PrintTicket CreateSystemPrinterTicket(SupplyType supplyType)
        {
            if (this.Settings == null)
            {
                return this.printer.CreateUserPrintTicket();
            }

            // The System.Drawing settings are turned into a PrintTicket through their DevMode
            // bytes, so driver choices the user made are carried into the ticket.
            byte[] userSelections = this.Settings.GetDevModeData();
            return this.printTicketConverter.Value.ConvertDevModeToPrintTicket(userSelections);
        }
    }
}
