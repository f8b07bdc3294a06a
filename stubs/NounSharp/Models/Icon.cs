// Stand-in for NounSharp's icon model (see NounProjectService).
namespace NounSharp.Models
{
    /// <summary>
    /// An icon found by a search.
    /// </summary>
    public class Icon
    {
        /// <summary>
        /// Where the icon's SVG file is downloaded from.
        /// </summary>
        public string IconUrl { get; set; }
    }
}
