using System.Threading.Tasks;
using System.Windows.Controls;

namespace TalbeRia.Infrastructure
{
    /// <summary>
    /// Defines a type that is able to fetch contents from a symbol library or supply library.
    /// </summary>
    public interface ISymbolResolver
    {
        /// <summary>
        /// Returns a symbol based on its id in the library.
        /// </summary>
        /// <param name="id">The id of the symbol.</param>
        Task<IDatabaseSymbol> FindSymbolContent(int id);
    }
}
