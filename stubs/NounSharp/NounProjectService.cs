// Stand-in for NounSharp, the client of The Noun Project's online icon service. The service is
// online and this machine has no access to it (and no key for it): every search fails as a
// search does when the service cannot be reached, and nothing is sent anywhere.
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using NounSharp.Models;

namespace NounSharp
{
    public class NounProjectService : INounProjectService
    {
        /// <summary>
        /// The key and secret are the caller's; they are never checked or sent.
        /// </summary>
        public NounProjectService(string key, string secret)
        {
        }

        public Task<IEnumerable<Icon>> GetIconsAsync(string term, bool publicDomainOnly = false, int? limit = null, int offset = 0)
        {
            return Task.FromException<IEnumerable<Icon>>(
                new WebException("The Noun Project service cannot be reached.", WebExceptionStatus.ConnectFailure));
        }
    }
}
