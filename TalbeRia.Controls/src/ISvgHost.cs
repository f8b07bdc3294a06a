using System.Windows;
using System.Windows.Media;

namespace TalbeRia.Controls
{
    /// <summary>
    /// Defines an interface tailored for a class which is a visual <see cref="IVisualizableDiagramItem">diagram item</see> 
    /// and presents MS WPF <see cref="Wrapper"/> object based on the applied systemfonts.
    /// </summary>
    public interface ISvgHost
    {
        /// <summary>
        /// Gets or sets (binds) the xml content which is the source for this instance UIElement host.
        /// </summary>
        string SvgContent { get; set; }
        /// <summary>
        /// Gets or sets (binds) the <see cref="ISymbol"/> object which is the source for this instance UIElement host.
        /// </summary>
        TalbeRia.Core.Diagrams.Base.ISymbol Symbol { get; set; }
        /// <summary>
        /// Gets or sets the <see cref="SolidColorBrush">Foreground</see> of <see cref="Wrapper"/> if applicable
        /// </summary>
        System.Windows.Media.SolidColorBrush Foreground { get; set; }

        /// <summary>
        /// Substitutes the content.
        /// </summary>
        bool SubstitudeContentForeground { get; set; }

        /// <summary>
        /// Gets the UIElement which is the host MS WPF <see cref="Wrapper">Wrapper</see>.
        /// </summary>
        /// <value>The host.</value>
        UIElement Host { get; }
    }
}
