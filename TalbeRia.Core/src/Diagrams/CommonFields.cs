/*
 * Exposes three fixed uppercase field-name strings through static get-only properties, so callers
 * cannot reassign them.
 */
namespace TalbeRia.Core.Diagrams
{
    public static class CommonFields
    {
        public static string RibbonField { get { return "RIBBON"; } }
        public static string SupplyBackgroundField { get { return "SUPPLY"; } }
        public static string OversetIndicatorsField { get { return "OVERSET"; } }
    }
}
