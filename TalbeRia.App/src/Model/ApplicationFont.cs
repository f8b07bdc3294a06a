namespace TalbeRia.App.Model
{
    /// <summary>
    /// IsDefault has no setter and the constructor sets it to false, so every instance reports
    /// false.
    /// </summary>
    public class ApplicationFont
    {
        public ApplicationFont()
        {
            IsDefault = false;
        }

        /// <summary>
        /// Gets or sets the display name of the font.
        /// </summary>
        public string DisplayName { get; set; }
        
        /// <summary>
        /// Indicates whether or not this font is the default font.
        /// </summary>
        public bool IsDefault { get; }
    }
}
