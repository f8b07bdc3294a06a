using System.Collections;
using System.Threading.Tasks;

namespace TalbeRia.Infrastructure.Model
{
    /// <summary>
    /// Represents an entry in a label library. Such an entry can either be a
    /// <see cref="LabelLibraryDirectoryEntry"/>, meaning a directory in the file system
    /// or a special directory loaded by a plug-in that does not physically exist<!-- -->
    /// or a <see cref="LabelLibraryTemplateEntry"/>, meaning a saved template that
    /// can be opened with the editor.
    /// </summary>
    public interface IxtaVexLibraryItem
    {
        /// <summary>
        /// Gets whether this item has its <see cref="Children"/> set.
        /// If not yet loaded, the children list should be <c>null</c>. If the item has
        /// no children at all, the collection should be empty.
        /// </summary>
        bool IsLoaded { get; }

        /// <summary>
        /// Gets whether this item represents a stock file. If <c>true</c> this means,
        /// that the item can be loaded from fixed sources and modifications are not persisted.
        /// </summary>
        bool IsStock { get; }

        /// <summary>
        /// Gets whether this item supports the <see cref="Children"/> property.
        /// </summary>
        bool HasChildren { get; }

        /// <summary>
        /// Gets the name of the library item.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the parent item. This item will be <c>null</c>, if this is a top-level item.
        /// </summary>
        IxtaVexLibraryItem Parent { get; }

        /// <summary>
        /// Gets the first level of the hierarchy defined under this item.
        /// </summary>
        IEnumerable Children { get; }

        /// <summary>
        /// Loads this item. The implementing classes should return
        /// the loaded labels only for the current hierarchy level.
        /// </summary>
        Task Load();
    }
}
