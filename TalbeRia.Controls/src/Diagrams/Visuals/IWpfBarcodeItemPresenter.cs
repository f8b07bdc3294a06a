using System.Windows;
using System.Windows.Media;

namespace TalbeRia.Controls.Diagrams.Visuals
{
    /// <summary>
    /// Defines a visual item responsible for displaying bar code.
    /// </summary>
    public interface IWpfBarcodeItemPresenter 
    {
        /// <summary>
        /// Gets or sets whether the barcode text should be shown
        /// </summary>
        /// <value><c>true</c> if [show text]; otherwise, <c>false</c>.</value>
        bool ShowText { get; set; }

        /// <summary>
        /// Gets or sets whether the checksum should be shown
        /// </summary>
        /// <value><c>true</c> if [show checksum]; otherwise, <c>false</c>.</value>
        bool ShowChecksum { get; set; }

        /// <summary>
        /// Gets or sets whether checksum should be added to the encoded item
        /// </summary>
        /// <value><c>true</c> if [render checksum]; otherwise, <c>false</c>.</value>
        bool RenderChecksum { get; set; }

        /// <summary>
        /// Gets or sets the position of the checksum 
        /// </summary>
        /// <value>The checksum position.</value>
        BarcodeChecksumPosition ChecksumPosition { get; set; }

        /// <summary>
        /// Gets or sets bearer bar style.
        /// </summary>
        /// <value>The bearer bars.</value>
        BearerBarStyle BearerBars { get; set; }

        /// <summary>
        /// Gets or sets the with of the bearer bar.
        /// </summary>
        /// <value>The width of the bearer bar.</value>
        float BearerBarWidth { get; set; }

        /// <summary>
        /// Gets or sets the checksum distance.
        /// </summary>
        /// <value>The checksum distance.</value>
        float ChecksumDistance { get; set; }

        /// <summary>
        /// Gets or sets the with of the module - the actual spacing between two modules. 
        /// </summary>
        /// <value>The width of the module.</value>
        float ModuleWidth { get; set; }
        
        /// <summary>
        /// Gets or sets the bar code's text font family
        /// </summary>
        /// <value>The font family.</value>
        FontFamily FontFamily { get; set; }
        /// <summary>
        /// Gets or sets the bar code's text font size
        /// </summary>
        /// <value>The size of the font.</value>
        double FontSize { get; set; }
        /// <summary>
        /// Gets or sets the bar code's text font weight
        /// </summary>
        /// <value>The font weight.</value>
        FontWeight FontWeight { get; set; }
        /// <summary>
        /// Gets or sets the bar code's text font style
        /// </summary>
        /// <value>The font style.</value>
        FontStyle FontStyle { get; set; }
        /// <summary>
        /// Gets or sets the bar code's text alignment
        /// </summary>
        /// <value>The text alignment.</value>
        TextAlignment TextAlignment { get; set; }
    }

    /// <summary>
    /// Enumerates the supported positions in regards to bar code's position
    /// </summary>
    public enum BarcodeChecksumPosition
    {
        /// <summary>
        /// check sum is rendered under the barcode.
        /// </summary>
        Below,
        /// <summary>
        /// checksum is rendered above the barcode.
        /// </summary>
        Above,
        /// <summary>
        /// no checksum position is given; the options leave it out of the saved file.
        /// </summary>
        Off
    }
}
