/*
 * Describes one file-dialog filter entry as a display name plus its extensions, and turns it into
 * filter text through FilterUtils.FormatFilter in ToString. ShowFileDialogAction joins these
 * strings with a pipe to build the dialog's Filter.
 */
using System.Collections.ObjectModel;
using System.Linq;
using TalbeRia.Shared.Utils;

namespace TalbeRia.Shared
{
    public class FileDialogFilter
    {
        private string _displayName;
        private readonly Collection<string> _extensions;
        private bool _showExtensions;

        public FileDialogFilter()
        {
            _extensions = new Collection<string>();
        }

        public FileDialogFilter(string rawDisplayName, params string[] extensionList)
        {
            DisplayName = rawDisplayName;
            // Collection<T> wraps the passed array instead of copying it, so the list has the
            // array's fixed size and shares storage with it.
            _extensions = new Collection<string>(extensionList);
        }

        public string DisplayName
        {
            get => _displayName;
            set => _displayName = value;
        }

        /// <summary>
        /// The live collection is returned, so callers change this filter's own extensions.
        /// </summary>
        public Collection<string> Extensions => _extensions;

        public bool ShowExtensions
        {
            get => _showExtensions;
            set => _showExtensions = value;
        }

        public override string ToString()
        {
            return FilterUtils.FormatFilter(DisplayName, Extensions.ToArray());
        }
    }
}
