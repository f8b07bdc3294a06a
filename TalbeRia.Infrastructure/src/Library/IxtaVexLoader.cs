using System.Collections.Generic;
using System.Threading.Tasks;
using TalbeRia.Infrastructure.Model;

namespace TalbeRia.Infrastructure.Library
{
    /// <summary>
    /// Represents a type that is able to load labels from the file system.
    /// </summary>
    public interface IxtaVexLoader
    {
        /// <summary>
        /// Returns all top-level directories.
        /// </summary>
        Task<IReadOnlyCollection<LabelLibraryDirectoryEntry>> GetTopLevelDirectories();

        /// <summary>
        /// Loads the contents of the specified directory.
        /// </summary>
        /// <param name="directory">The directory whose contents to load.</param>
        Task<IReadOnlyCollection<IxtaVexLibraryItem>> LoadDirectory(LabelLibraryDirectoryEntry directory);

        /// <summary>
        /// Loads the specified template.
        /// </summary>
        /// <param name="template">The template to load.</param>
        /// <returns></returns>
        Task<LabelLibraryTemplateEntry> LoadTemplate(LabelLibraryTemplateEntry template);

        /// <summary>
        /// Searches for the specified template within the specified folder.
        /// </summary>
        /// <param name="name">The name of the template to search for.</param>
        /// <param name="inFolder">An optional folder to search in.</param>
        Task<IReadOnlyCollection<LabelLibraryTemplateEntry>> FindTemplates(string name, LabelLibraryDirectoryEntry inFolder);

        /// <summary>
        /// Returns all templates in the specified folder.
        /// </summary>
        /// <param name="inFolder">The folder to search in.</param>
        Task<IReadOnlyCollection<LabelLibraryTemplateEntry>> GetAllTemplates(LabelLibraryDirectoryEntry inFolder);
    }
}
