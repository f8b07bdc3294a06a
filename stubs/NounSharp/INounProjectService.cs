// Stand-in for NounSharp, the client of The Noun Project's online icon service (see
// NounProjectService).
using System.Collections.Generic;
using System.Threading.Tasks;
using NounSharp.Models;

namespace NounSharp
{
    public interface INounProjectService
    {
        /// <summary>
        /// The icons found for a search term, a page at a time from the given offset.
        /// </summary>
        Task<IEnumerable<Icon>> GetIconsAsync(string term, bool publicDomainOnly = false, int? limit = null, int offset = 0);
    }
}
