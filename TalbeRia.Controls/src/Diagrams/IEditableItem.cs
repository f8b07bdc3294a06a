using TalbeRia.Core.Diagrams.Base;

namespace TalbeRia.Controls.Diagrams
{
    /// <summary>
    /// Defines a type that when visual and logical form of an element can be in edit state.
    /// </summary>
    public interface IEditableItem : IDiagramItem, TalbeRia.Controls.Diagrams.Visuals.ICommandExecutor
    {
        /// <summary>
        /// Gets whether the UI presentation of item is ReadOnly
        /// </summary>
        /// <value><c>true</c> if [is read only]; otherwise, <c>false</c>.</value>
        bool IsReadOnly { get; }

        /// <summary>
        /// Gets whether the visual item is in edit state.
        /// </summary>
        /// <value><c>true</c> if this instance is in edit mode; otherwise, <c>false</c>.</value>
        bool IsInEditMode { get; }
    }
}
