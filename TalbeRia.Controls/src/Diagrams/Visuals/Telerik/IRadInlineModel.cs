using TalbeRia.Core.Diagrams.Documents;
using TalbeRia.Core.Diagrams.Serialization;
using Telerik.Windows.Documents.Model;

namespace TalbeRia.Controls.Diagrams.Visuals.Telerik
{
    /// <summary>
    /// Defines a model for a <see cref="global::Telerik.Windows.Documents.Model.Inline">Inline</see> element.
    /// </summary>
    public interface IRadInlineModel : IInlineModel
    {
        /// <summary>
        /// Creates a <see cref="Inline"/> based on the values of this model.
        /// </summary>
        /// <param name="collection">The collection.</param>
        /// <returns>An inline.</returns>
        global::Telerik.Windows.Documents.Model.Inline Build(InlineCollection collection);
    }
}
