/*
 * Represents one label file in the template library as a leaf item with no children. An entry is
 * either built complete from saved metadata or built as a placeholder with a loader. Load asks the
 * loader once for a full entry, copies its fields into this instance on the captured
 * synchronization context, and raises a change notification for all properties. Delete removes the
 * file and any matching edit copy.
 */
namespace TalbeRia.Infrastructure.Model
{
    using TalbeRia.Infrastructure.Library;
    using TalbeRia.Shared.Printing.Interfaces;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Printing;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Media;

    public class LabelLibraryTemplateEntry : IxtaVexLibraryItem, INotifyPropertyChanged
    {
        #region Fields

        private IxtaVexLoader _loader;

        /// <summary>
        /// Holds the pending load so repeated Load calls share one loader call; cleared after a
        /// successful load.
        /// </summary>
        private Task _loadTask;

        private bool _isStock;

        private bool _isLoaded;

        private long _id;

        private string _name;

        private string _fileName;

        private string _fullPath;

        private LabelLibraryDirectoryEntry _directory;

        private SupplyInfo _supply;

        private decimal? _labelLength;

        private PageOrientation _orientation;

        private ImageSource _preview;

        private DateTime _creationTime;

        /// <summary>
        /// Already oriented, since GetActualSize swaps width and height for portrait.
        /// </summary>
        private Size _labelSize;

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Constructors

        // Unsaved file (new or unsaved edit)
        public LabelLibraryTemplateEntry(
            long id, string name, LabelLibraryDirectoryEntry parent, bool isStock, DateTime creationTime, IxtaVexLoader loader)
        {
            // Placeholder: path, supply, size and preview stay unset until Load copies them from
            // the loaded entry.
            _id = id;
            _name = name;
            _creationTime = creationTime;
            _directory = parent;
            _isStock = isStock;
            _loader = loader;
            _isLoaded = false;
        }

        // Saved file
        public LabelLibraryTemplateEntry(
            long id, string name, string fullPath, LabelLibraryDirectoryEntry parent,
            SupplyInfo supply, decimal? supplyWidth, decimal? labelLength, PageOrientation orientation,
            ImageSource preview, bool isStock, DateTime creationTime)
        {
            _id = id;
            _name = name;
            _fullPath = fullPath;
            // FileName is derived once from the path here, not on each read.
            _fileName = System.IO.Path.GetFileName(_fullPath);
            _directory = parent;
            _supply = supply;
            _labelLength = labelLength;
            _orientation = orientation;
            _preview = preview;
            _isStock = isStock;
            _labelSize = GetActualSize(supply, supplyWidth, labelLength, orientation);
            _creationTime = creationTime;
            _isLoaded = true;
        }

        #endregion

        #region Properties

        public long Id => _id;

        public bool IsLoaded => _isLoaded;

        public bool IsStock => _isStock;

        public bool HasChildren => false;

        public string Name => _name;

        public string FileName => _fileName;

        public string FullPath => _fullPath;

        public LabelLibraryDirectoryEntry Directory => _directory;

        public SupplyInfo Supply => _supply;

        public decimal? LabelLength => _labelLength;

        public Size LabelSize => _labelSize;

        public PageOrientation Orientation => _orientation;

        public ImageSource Preview => _preview;

        public DateTime CreationTime => _creationTime;

        IxtaVexLibraryItem IxtaVexLibraryItem.Parent => _directory;

        IEnumerable IxtaVexLibraryItem.Children => null;

        #endregion

        #region Helper Methods

        /// <summary>
        /// Width comes from the supply, or from supplyWidth when there is no supply. Height is the
        /// label length for a common-gap supply or when there is no supply; otherwise it is the
        /// supply's own length. Missing values count as 0. Landscape keeps (width, height) and
        /// anything else swaps them, so width 62 and length 100 in portrait give Size(100, 62).
        /// </summary>
        private static Size GetActualSize(SupplyInfo supply, decimal? supplyWidth, decimal? labelLength, PageOrientation orientation)
        {
            var w = supply != null ? Convert.ToDouble(supply.Dimensions.Width) : Convert.ToDouble(supplyWidth ?? decimal.Zero);
            var h = supply != null ? (supply.SensorType == SensorType.CommonGap ? Convert.ToDouble(labelLength ?? decimal.Zero) : Convert.ToDouble(supply.Dimensions.Length ?? decimal.Zero)) : Convert.ToDouble(labelLength ?? decimal.Zero);
            return orientation == PageOrientation.Landscape ? new Size(w, h) : new Size(h, w);
        }

        public void Delete()
        {
            // a.lbl maps to a.~lbl; that edit copy is deleted only when the main extension
            // contains lbl and the copy exists.
            var editFile = System.IO.Path.ChangeExtension(_fullPath, ".~lbl");
            if (System.IO.Path.GetExtension(_fullPath).IndexOf("lbl", StringComparison.InvariantCultureIgnoreCase) >= 0 && System.IO.File.Exists(editFile))
            {
                System.IO.File.Delete(editFile);
            }

            System.IO.File.Delete(_fullPath);
        }

        public Task Load()
        {
            if(_isLoaded)
            {
                return Task.CompletedTask;
            }

            if (_loader == null)
            {
                // A placeholder without a loader cannot load, so the caller receives a faulted
                // task instead of an exception thrown from this call.
                return Task.FromException(new InvalidOperationException());
            }

            if (_loadTask == null)
            {
                // The continuation uses the synchronization context current at this call, and
                // FromCurrentSynchronizationContext throws when there is none. If the loader's
                // task faults, reading Result in LoadCompleted throws, the stored task stays
                // faulted, and later calls return it.
                _loadTask = _loader.LoadTemplate(this).ContinueWith(LoadCompleted, TaskScheduler.FromCurrentSynchronizationContext());
            }

            return _loadTask;
        }

        /// <summary>
        /// Copies everything except the id and the loader, so this instance keeps its identity.
        /// </summary>
        private void Copy(LabelLibraryTemplateEntry source)
        {
            _name = source._name;
            _fullPath = source._fullPath;
            _fileName = source.FileName;
            _directory = source._directory;
            _supply = source._supply;
            _labelLength = source._labelLength;
            _orientation = source._orientation;
            _preview = source._preview;
            _isStock = source._isStock;
            _labelSize = source._labelSize;
            _creationTime = source._creationTime;
        }

        #endregion

        #region Event Handlers

        private void LoadCompleted(Task<LabelLibraryTemplateEntry> task)
        {
            Copy(task.Result);

            // An empty property name tells bindings that every property changed; it is raised
            // before _isLoaded is set, so handlers still see IsLoaded as false.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));

            this._isLoaded = true;
            this._loadTask = null;
        }

        #endregion
    }
}
