/*
 * Describes one printer: its driver, manufacturer and display names, plus minimum, maximum and
 * default page media width and length, all as settable properties.
 */
using System;
using System.Diagnostics;

namespace TalbeRia.Infrastructure
{
    [DebuggerDisplay("{DriverName}")]
    public sealed class PrinterInfo
    {
        public String DriverName { get; set; }

        public string Manufacturer { get; set; }

        public String DisplayName { get; set; }

        /// <summary>
        /// Nothing here keeps the minimum, default and maximum sizes in order, so their consistency
        /// rests on whoever fills the object.
        /// </summary>
        public Decimal MinPageMediaWidth { get; set; }

        public Decimal MinPageMediaLength { get; set; }

        public Decimal MaxPageMediaWidth { get; set; }

        public Decimal MaxPageMediaLength { get; set; }

        public Decimal DefaultPageMediaWidth { get; set; }

        public Decimal DefaultPageMediaLength { get; set; }
    }
}
