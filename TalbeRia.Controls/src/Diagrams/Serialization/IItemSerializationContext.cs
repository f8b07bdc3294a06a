using System.Windows;
using TalbeRia.Core.Diagrams.Base;

namespace TalbeRia.Controls.Diagrams.Serialization
{
    /// <summary>
    /// Defines an interface for CLR to clipboard serialization and vice-versa
    /// </summary>
    public interface IItemSerializationContext 
    {
        /// <summary>
        /// Serializes the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>IDataObject object</returns>
        IDataObject Serialize(IDiagramItem item);

        /// <summary>
        /// Deserializes the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        IDiagramItem Deserialize(IDataObject item);
    }
}
