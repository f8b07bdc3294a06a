using System.Globalization;

namespace TalbeRia.App.Model
{
    /// <summary>
    /// Wraps a culture for the language list; DisplayName is the culture's own native name, e.g.
    /// "Deutsch" for de-DE.
    /// </summary>
    public class Language
    {
        public Language(CultureInfo culture)
        {
            Culture = culture;
        }

        public Language(CultureInfo culture, bool isDefault) : this(culture)
        {
            IsDefault = isDefault;
        }

        /// <summary>
        /// Gets the display name of the culture from the native perspective.
        /// </summary>
        public string DisplayName
        {
            get { return Culture.NativeName; }
        }
        
        /// <summary>
        /// Gets the culture.
        /// </summary>
        public CultureInfo Culture { get; }
        
        /// <summary>
        /// Indicates whether or not this languag is the default language of the assembly to which the caller belongs.
        /// </summary>
        public bool IsDefault { get; }
    }
}
