using System.Windows.Documents;
using TalbeRia.Core.Diagrams.Documents;
using TalbeRia.Core.Diagrams.Serialization;

namespace TalbeRia.Controls.Diagrams.Visuals
{
    /// <summary>
    /// Defines an inline model for text formatting based on <see cref="System.Windows.Documents"/> namespace.
    /// </summary>
    public interface IXamlInlineModel : IInlineModel
    {
        /// <summary>
        /// Creates an inline.
        /// </summary>
        Inline Build();
    }
}
