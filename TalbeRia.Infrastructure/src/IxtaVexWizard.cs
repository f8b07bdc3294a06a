using System.Windows.Media;

namespace TalbeRia.Infrastructure
{
    /// <summary>
    /// Represents a wizard that guides the user in creating a new label.
    /// </summary>
    public interface IxtaVexWizard
    {
        /// <summary>
        /// Gets the display name of this module.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the image shown for this wizard next to its name. It is a WPF ImageSource, so it
        /// can be bound directly to an image element in the list of available wizards.
        /// </summary>
        ImageSource Icon { get; }

        /// <summary>
        /// Starts a wizard to create a new label from scratch.
        /// </summary>
        /// <remarks>
        /// When invoked, the module should open its UI to guide the user in creating
        /// a new label.
        /// </remarks>
        /// <param name="region">The name of the region to open the wizard in.</param>
        void Start(string region);
    }
}
