namespace TalbeRia.Infrastructure.Model
{
    /// <summary>
    /// The sensor types a supply is printed with, as <see cref="SupplyType"/> values.
    /// </summary>
    public static class SensorType
    {
        /// <summary>
        /// Supply whose labels are cut at the length the label itself sets, so that the gap
        /// between them is common to every length: continuous supply.
        /// </summary>
        public const SupplyType CommonGap = SupplyType.Continuous;

        /// <summary>
        /// Continuous supply, cut at the label length.
        /// </summary>
        public const SupplyType Continuous = SupplyType.Continuous;
    }

    /// <summary>
    /// The sensor a supply needs, as <see cref="SupplyType"/> values.
    /// </summary>
    public static class SupplySensorType
    {
        /// <summary>
        /// No sensor: continuous supply, whose length the label sets.
        /// </summary>
        public const SupplyType None = SupplyType.Continuous;
    }
}
