/*
 * Wraps one Windows print queue, with optional driver details, as a label printer. It reports
 * names, port and media limits, checks status and connection on background tasks, and builds
 * validated print tickets for a template. Ticket building starts from either the queue's user
 * ticket or the DEVMODE held in Settings. For non-continuous supplies it then patches a
 * sensor-mode byte, converts back, and merges in a custom page size. The DEVMODE converter is
 * created lazily and reused, and equality and hashing both use the queue's full name.
 */
namespace TalbeRia.Infrastructure.Model
{
    using TalbeRia.Infrastructure.Utils;
    using TalbeRia.Shared.Printing.Interfaces;
    using TalbeRia.Shared.Utils;
    using System;
    using System.Drawing.Printing;
    using System.Management;
    using System.Printing;
    using System.Printing.Interop;
    using System.Threading.Tasks;

    public class FentaVelPrinter : IxtaVexSuitePrinter
    {
        #region Fields

        /// <summary>
        /// Built through CreatePrintTicketConverter the first time a device ticket needs DEVMODE
        /// conversion, then reused for the life of the instance.
        /// </summary>
        private readonly Lazy<PrintTicketConverter> _ticketConverter;

        /// <summary>
        /// May be null; ModelName and the media limit properties then return null, and
        /// IsLabelWithinBounds accepts every label.
        /// </summary>
        private readonly PrinterInfo _printerDetails;

        private readonly PrintQueue _printer;

        /// <summary>
        /// When null, CreateDeviceTicket starts from the queue's user ticket; otherwise this
        /// object's DEVMODE data is the starting point.
        /// </summary>
        private PrinterSettings _printerSettings;

        #endregion

        #region Constructors

        public FentaVelPrinter(PrinterInfo printerDetails, PrintQueue printer)
        {
            this._printer = printer;
            this._printerDetails = printerDetails;
            this._ticketConverter = new Lazy<PrintTicketConverter>(CreatePrintTicketConverter);
        }
        #endregion

        #region Properties

        public string Name => _printer.FullName;

        /// <summary>
        /// Prefers the display name, falls back to the driver name, and is null when no details
        /// were given.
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

        public decimal? MinPageMediaWidth => _printerDetails?.MinPageMediaWidth;

        public decimal? MinPageMediaLength => _printerDetails?.MinPageMediaLength;

        public decimal? MaxPageMediaWidth => _printerDetails?.MaxPageMediaWidth;

        public decimal? MaxPageMediaLength => _printerDetails?.MaxPageMediaLength;

        #endregion

        #region Methods

        /// <summary>
        /// Runs on a thread-pool task; ClosePrinter runs in finally even when opening or the
        /// calibrate call throws, and such an exception faults the returned task.
        /// </summary>
        public Task Restart()
        {
            var printerName = _printer.Name;
            return Task.Run(() =>
            {
                try
                {
                    NativeMethods.OpenPrinter(printerName);
                    NativeMethods.IssuePrinterWarmCalibrate();
                }
                finally
                {
                    NativeMethods.ClosePrinter();
                }
            });
        }

        /// <summary>
        /// Returns OtherError when anything inside throws, because the empty catch swallows it. A
        /// port whose name starts with "usb" in any case yields only Normal or NotFound, depending
        /// on whether the printer opens; other ports use GetPrinterStatus.
        /// </summary>
        public Task<FentaVelPrinterStatus> QueryStatus()
        {
            // Name and port are read on the calling thread, before the task starts.
            var printerName = _printer.Name;
            var printerPort = Port;
            return Task.Run(() =>
            {
                var status = FentaVelPrinterStatus.OtherError;

                try
                {
                    if (printerPort.StartsWith("usb", StringComparison.InvariantCultureIgnoreCase))
                    {
                        status = NativeMethods.OpenPrinter(printerName) ? FentaVelPrinterStatus.Normal : FentaVelPrinterStatus.NotFound;
                        if (status == FentaVelPrinterStatus.Normal)
                        {
                            // Closed only when the open succeeded.
                            NativeMethods.ClosePrinter();
                        }
                    }
                    else
                    {
                        status = NativeMethods.GetPrinterStatus(printerName);
                    }
                }
                catch (Exception) { }

                return status;
            });
        }

        /// <summary>
        /// Asks WMI for this queue's Win32_Printer row and reports connected when WorkOffline is
        /// false. With no matching row the result is false; if several rows match, the last one
        /// decides. A WorkOffline value that bool.Parse rejects faults the task.
        /// </summary>
        public Task<bool> QueryIsConnected()
        {
            return Task.Run(() =>
            {
                const string query = @"Select WorkOffline from Win32_Printer where Name = '{0}'";

                // Escapes backslashes first, then single quotes, for the WQL string literal:
                // srv\Lbl becomes srv\\Lbl and O'Neil becomes O\'Neil.
                var escapedName = _printer.Name.Replace("\\", "\\\\").Replace("'", "\\'");
                var objectSearcher = new ManagementObjectSearcher(string.Format(query, escapedName))
                {
                    Options =
                    {
                        ReturnImmediately = false
                    }
                };

                var isConnected = false;
                foreach (var printerObject in objectSearcher.Get())
                {
                    // Rechecks the returned name case-insensitively before using the row.
                    if (printerObject["Name"].ToString().Equals(_printer.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        isConnected = !bool.Parse(printerObject["WorkOffline"].ToString());
                    }
                }

                return isConnected;
            });
        }

        /// <summary>
        /// The device ticket carries the sensor setting for the supply type; the job ticket carries
        /// size, copies and orientation. MergeAndValidatePrintTicket lets the second (delta) ticket
        /// override the first, and the queue validates the merged result.
        /// </summary>
        public PrintTicket CreatePrintTicket(IxtaVexTemplate template, int copyCount)
        {
            var deviceTicket = CreateDeviceTicket(template.SupplyType);
            var jobTicket = PrintUtils.CreateCustomSizeTicket(template.ActualWidth, template.ActualLength, copyCount, template.Orientation);
            return _printer.MergeAndValidatePrintTicket(deviceTicket, jobTicket).ValidatedPrintTicket;
        }

        public PrinterSettings CreatePrinterSettings()
        {
            return new PrinterSettings()
            {
                PrinterName = _printer.Name
            };
        }

        /// <summary>
        /// In both branches the DEVMODE is patched only for non-continuous supplies; a continuous
        /// supply keeps its base settings unchanged.
        /// </summary>
        private PrintTicket CreateDeviceTicket(SupplyType type)
        {
            if (Settings == null)
            {
                var printTicket = _printer.CreateUserPrintTicket();
                if (type != SupplyType.Continuous) {
                    // The sensor setting sits in the DEVMODE bytes, so the ticket is converted to
                    // DEVMODE, patched, and converted back.
                    var devModeArray = _ticketConverter.Value.ConvertPrintTicketToDevMode(printTicket, BaseDevModeType.UserDefault);
                    
                    // Name returns the queue's full name, so only a queue named exactly clc4121r,
                    // in any letter case, takes the alternate layout.
                    if(Name.ToLower() == "clc4121r")
                    {
                        UpdateDevmodeForClc4121r(devModeArray, GetSensormodeForClc4121r(type));
                    }
                    else
                    {
                        UpdateDevModeForClc(devModeArray, GetSensorMode(type));
                    }
                    printTicket = _ticketConverter.Value.ConvertDevModeToPrintTicket(devModeArray);
                }

                return printTicket;
            }

            // Settings is set, so its stored DEVMODE replaces the user ticket as the base.
            var devModeData = _printerSettings.GetDevModeData();
            if (type != SupplyType.Continuous)
            {
                if(Name.ToLower() == "clc4121r")
                {
                    UpdateDevmodeForClc4121r(devModeData, GetSensormodeForClc4121r(type));
                }
                else
                {
                    UpdateDevModeForClc(devModeData, GetSensorMode(type));
                }
            }
            
            return _ticketConverter.Value.ConvertDevModeToPrintTicket(devModeData);
        }

        /// <summary>
        /// Supply types other than the three named ones map to auto detection;
        /// GetSensormodeForClc4121r maps the same way.
        /// </summary>
        private static SensorModeForClc GetSensorMode(SupplyType type)
        {
            switch(type)
            {
                case SupplyType.Continuous: return SensorModeForClc.ContinuousSensor;
                case SupplyType.Gap:        return SensorModeForClc.GapSensor;
                case SupplyType.BlackMark:  return SensorModeForClc.BlackStripSensor;
                default:                    return SensorModeForClc.AutoDetectSensor;
            }
        }

        private static SensorModeForClc4121r GetSensormodeForClc4121r(SupplyType type)
        {
            switch(type)
            {
                case SupplyType.Continuous: return SensorModeForClc4121r.ContinuousSensor;
                case SupplyType.Gap:        return SensorModeForClc4121r.GapSensor;
                case SupplyType.BlackMark:  return SensorModeForClc4121r.BlackStripSensor;
                default:                    return SensorModeForClc4121r.AutoDetectSensor;
            }
        }

        /// <summary>
        /// Writes the enum value as one byte at a fixed index; the buffer must hold at least 1457
        /// bytes or an IndexOutOfRangeException is thrown.
        /// </summary>
        private void UpdateDevModeForClc(byte[] devModeArray, SensorModeForClc sensorMode)
        {
            devModeArray[1456] = (byte)sensorMode;
        }

        /// <summary>
        /// Same as UpdateDevModeForClc but at index 1448 and with SensorModeForClc4121r byte
        /// values, so the buffer needs at least 1449 bytes.
        /// </summary>
        private void UpdateDevmodeForClc4121r(byte[] devModeArray, SensorModeForClc4121r sensorMode)
        {
            devModeArray[1448] = (byte)sensorMode;
        }

        private PrintTicketConverter CreatePrintTicketConverter()
        {
            // Bound to this queue's full name and to the print schema version its client supports.
            return new PrintTicketConverter(this._printer.FullName, this._printer.ClientPrintSchemaVersion);
        }

        /// <summary>
        /// Equality and GetHashCode both come from FullName, so two wrappers around the same queue
        /// match in hash sets and dictionaries.
        /// </summary>
        public override bool Equals(object obj)
        {
            if(!(obj is FentaVelPrinter printer))
            {
                return false;
            }
            else
            {
                return this.FullName == printer.FullName;
            }
        }

        public override int GetHashCode()
        {
            return this.FullName.GetHashCode();
        }

        /// <summary>
        /// The limits are nullable, so a missing limit makes its comparison false and the label is
        /// rejected. Example: width 50 and length 30 pass against width limits 25 to 104 and length
        /// limits 10 to 500. Without printer details every label passes.
        /// </summary>
        public bool IsLabelWithinBounds(IxtaVexTemplate template)
        {
            if (_printerDetails != null)
            {
                return template.ActualWidth >= MinPageMediaWidth && template.ActualWidth <= MaxPageMediaWidth &&
                    template.ActualLength >= MinPageMediaLength && template.ActualLength <= MaxPageMediaLength;
            }
            return true;
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Byte values for the general layout. One supply type can get different bytes in the two
        /// enums: Gap is 0 here and 1 in SensorModeForClc4121r; only AutoDetectSensor has the same
        /// value in both.
        /// </summary>
        private enum SensorModeForClc
        {
            GapSensor = 0,
            BlackStripSensor = 1,
            ContinuousSensor = 2,
            AutoDetectSensor = 3
        }

        private enum SensorModeForClc4121r
        {
            ContinuousSensor = 0,
            GapSensor = 1,
            BlackStripSensor = 2,
            AutoDetectSensor = 3
        }

        #endregion
    }
}
