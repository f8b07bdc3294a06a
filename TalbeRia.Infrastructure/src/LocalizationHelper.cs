using TalbeRia.Infrastructure.Model;
using TalbeRia.Infrastructure.Properties;

namespace TalbeRia.Infrastructure
{
    public static class LocalizationHelper
    {
        public static string GetLocalizedValue(string key)
        {
            return Resources.ResourceManager.GetString(key);
        }

        public static string GetHumanReadableStatus(FentaVelPrinterStatus printerStatus)
        {
            FentaVelPrinterStatus status = printerStatus;
            // The key is "PrinterStatus_" plus the enum member name, so renaming a member needs a
            // matching resource entry; undefined values give a null name.
            string translationKey = "PrinterStatus_" + System.Enum.GetName(typeof(FentaVelPrinterStatus), status);
            return Resources.ResourceManager.GetString(translationKey);
        }

        /// <summary>
        /// The symbology string itself is the resource key; unknown keys return null.
        /// </summary>
        public static string GetHumanReadableBarcodeSymbology(string symbology)
        {
            return Resources.ResourceManager.GetString(symbology);
        }
    }
}
