/*
 * Carries the settings and the outcome of one file dialog through a Prism interaction request. The
 * view model fills in DialogType, Filters, FilterIndex, Title, InitialDirectory and Filename.
 * ShowFileDialogAction reads them into a real dialog, then writes Confirmed and the chosen
 * Filename back before it calls the request's callback. The static factories return requests whose
 * filter lists are already filled for common cases.
 */
using System.Collections.Generic;
using System.Linq;
using TalbeRia.Shared.Utils;
using Prism.Interactivity.InteractionRequest;

namespace TalbeRia.Shared
{
    public class FileDialogInteractionRequest : IConfirmation, INotification
    {
        private readonly List<FileDialogFilter> _filters;
        private FileDialogType _dialogType;
        private string _initialDirectory;
        private string _filename;
        private int _filterIndex;
        private bool _confirmed;
        private object _content;
        private string _title;

        public FileDialogInteractionRequest()
        {
            _filters = new List<FileDialogFilter>();
        }

        /// <summary>
        /// The first filter gathers the extensions of every entry from
        /// GetSupportedImageFormatsFilter into one list, so that a single filter matches all
        /// supported image types. A second filter follows it.
        /// </summary>
        public static FileDialogInteractionRequest CreateImageFileDialogInteractionRequest()
        {
            var request = new FileDialogInteractionRequest();
            request._filters.Add(new FileDialogFilter("",
                FilterUtils.GetSupportedImageFormatsFilter().SelectMany(c => c.Extensions).ToArray()));
            request._filters.Add(new FileDialogFilter("", ""));
            return request;
        }

        public static FileDialogInteractionRequest CreateSymbolFileDialogInteractionRequest()
        {
            var request = new FileDialogInteractionRequest();
            request._filters.Add(new FileDialogFilter("", ""));
            request._filters.Add(new FileDialogFilter("", ""));
            return request;
        }

        /// <summary>
        /// Each factory builds a new request, so filters added to one request never show up in
        /// another.
        /// </summary>
        public static FileDialogInteractionRequest CreateLSFilesFileDialogInteractionRequest()
        {
            var request = new FileDialogInteractionRequest();
            request._filters.Add(new FileDialogFilter("", "", ""));
            request._filters.Add(new FileDialogFilter("", ""));
            request._filters.Add(new FileDialogFilter("", ""));
            return request;
        }

        public FileDialogType DialogType
        {
            get => _dialogType;
            set => _dialogType = value;
        }

        public string InitialDirectory
        {
            get => _initialDirectory;
            set => _initialDirectory = value;
        }

        public string Filename
        {
            get => _filename;
            set => _filename = value;
        }

        /// <summary>
        /// Typed as IList so callers can add or reorder filters. The order matters because
        /// FilterIndex selects by position.
        /// </summary>
        public IList<FileDialogFilter> Filters => _filters;

        /// <summary>
        /// A zero-based position in Filters. ShowFileDialogAction adds one for the dialog, so 0
        /// selects the first filter.
        /// </summary>
        public int FilterIndex
        {
            get => _filterIndex;
            set => _filterIndex = value;
        }

        public bool Confirmed
        {
            get => _confirmed;
            set => _confirmed = value;
        }

        public object Content
        {
            get => _content;
            set => _content = value;
        }

        public string Title
        {
            get => _title;
            set => _title = value;
        }

        public enum FileDialogType
        {
            Open = 0,
            Save = 1,
            DirectorySelect = 2
        }
    }
}
