// Stand-in for NounSharp, the client of The Noun Project's online icon service. The service is
// online and cannot be reached from here, so this searches a local folder of SVG icons instead:
// the folder named by the NounProjectIcons app setting of the program's configuration file
// (<appSettings><add key="NounProjectIcons" value="<folder of .svg files>" /></appSettings>). An icon is found
// when its file name (without .svg) contains the search term, case ignored; icons come in name
// order, a page at a time, and each icon's IconUrl is the file's URI. With no folder set, or none
// there, nothing is found. The folder holds no licence information, so publicDomainOnly is not
// applied; nothing is sent anywhere.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NounSharp.Models;

namespace NounSharp
{
    public class NounProjectService : INounProjectService
    {
        /// <summary>
        /// The app setting naming the folder of icons.
        /// </summary>
        private const string IconsFolderSetting = "NounProjectIcons";

        /// <summary>
        /// The page size when the caller gives none.
        /// </summary>
        private const int DefaultLimit = 48;

        /// <summary>
        /// The key and secret are the caller's; they are never checked or sent.
        /// </summary>
        public NounProjectService(string key, string secret)
        {
        }

        /// <summary>
        /// The folder is read at once: the task is complete when it is returned, and a failed
        /// read (a folder that cannot be listed) is a failed task, as a failed search is.
        /// </summary>
        public Task<IEnumerable<Icon>> GetIconsAsync(string term, bool publicDomainOnly = false, int? limit = null, int offset = 0)
        {
            try
            {
                return Task.FromResult(FindIcons(term, limit ?? DefaultLimit, offset));
            }
            catch (Exception ex)
            {
                return Task.FromException<IEnumerable<Icon>>(ex);
            }
        }

        private static IEnumerable<Icon> FindIcons(string term, int limit, int offset)
        {
            var folder = ConfigurationManager.AppSettings[IconsFolderSetting];
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return Enumerable.Empty<Icon>();
            }

            return Directory.GetFiles(folder, "*.svg")
                .Where(file => Path.GetFileNameWithoutExtension(file).IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderBy(Path.GetFileName, StringComparer.OrdinalIgnoreCase)
                .Skip(offset)
                .Take(limit)
                .Select(file => new Icon { IconUrl = new Uri(Path.GetFullPath(file)).AbsoluteUri })
                .ToList();
        }
    }
}
