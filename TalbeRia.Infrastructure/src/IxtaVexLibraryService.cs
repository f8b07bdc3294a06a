using System.Collections.Generic;
using System.Threading.Tasks;
using TalbeRia.Infrastructure.Library;
using TalbeRia.Infrastructure.Model;

namespace TalbeRia.Infrastructure
{
    /// <summary>
    /// Represents a service that allows for the loading and reading of system
    /// and user label libraries.
    /// </summary>
    public interface IxtaVexLibraryService
    {
        /// <summary>
        /// Returns the <see cref="TalbeRiaLibrary"/> object representing the
        /// library that comes with the TalbeRia.
        /// </summary>
        TalbeRiaLibrary InstalledLibrary { get; }

        /// <summary>
        /// Loads the top-level directories (including predefined directories).
        /// </summary>
        Task<IReadOnlyCollection<LabelLibraryDirectoryEntry>> GetTopLevelDirectories();

        /// <summary>
        /// Searches for templates with the specified name in the specified directory.
        /// </summary>
        /// <param name="name">The name of the template to search for.</param>
        /// <param name="inFolder">An optional folder to search in.</param>
        Task<IReadOnlyCollection<LabelLibraryTemplateEntry>> FindTemplates(string name, LabelLibraryDirectoryEntry inFolder);

        /// <summary>
        /// Returns all templates in the specified folder.
        /// </summary>
        /// <param name="inFolder">The folder to search in.</param>
        Task<IReadOnlyCollection<LabelLibraryTemplateEntry>> GetAllTemplates(LabelLibraryDirectoryEntry inFolder);

        /// <summary>
        /// Checks if the application has permissions to save files to the label library.
        /// </summary>
        bool CheckAccessToLibrary();
    }
}
