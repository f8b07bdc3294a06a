/*
 * Lets the user point a CSV data source at a different file or drop its file link, driven by a
 * DataSourceOptionsInteraction request. OnRequestChanged copies the request's title and data
 * source and, for a file-backed provider, shows only the file name. The open-file command
 * publishes a file-selection event whose payload is the OnFileSpecifiedForDiagram callback. When
 * that callback gets an existing path, it swaps in a new file provider. Both relinking and
 * unlinking update the source's state, null DataSource and DataFile, and then finish the
 * interaction.
 */
using System.IO;
using System.Windows.Input;
using TalbeRia.Core.Diagrams.Data.Csv;
using TalbeRia.Shared;
using Prism.Commands;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;

namespace TalbeRia.App.EditModule.ViewModels
{
    /// <summary>
    /// ViewModel to cover how the database changes will work.
    /// </summary>
    public class DataSourceRelinkViewModel : NotificationViewModelBase<DataSourceOptionsInteraction>
    {
        #region Fields

        private string _dataFile;
        private string _title;

        private readonly DelegateCommand _relinkCommand;
        private readonly DelegateCommand _removeFileLinkCommand;

        private readonly IEventAggregator _eventAggregator;
        private CsvDataSource _dataSource;

        #endregion

        #region Constructor

        public DataSourceRelinkViewModel(IEventAggregator eventAggregator)
        {
            _relinkCommand = new DelegateCommand(RelinkDataFile);
            _removeFileLinkCommand = new DelegateCommand(RemoveFileLink);
            _eventAggregator = eventAggregator;
            Reset();
        }

        #endregion

        #region Commands

        /// <summary>
        /// Command to specify a new data file
        /// </summary>
        public ICommand OpenFileCommand => _relinkCommand;

        /// <summary>
        /// Command to remove link to current data file
        /// </summary>
        public ICommand RemoveFileLinkCommand => _removeFileLinkCommand;

        #endregion

        #region Properties

        /// <summary>
        /// Bindings data source
        /// </summary>
        public CsvDataSource DataSource
        {
            get { return _dataSource; }
            private set { SetProperty(ref _dataSource, value); }
        }

        /// <summary>
        /// Get or set the value of the data file displayed on the view.
        /// </summary>
        public string DataFile
        {
            get { return _dataFile; }
            set { SetProperty(ref _dataFile, value); }
        }

        /// <summary>
        /// Get the title of the notification
        /// </summary>
        public string Title
        {
            get { return _title; }
            private set { SetProperty(ref _title, value); }
        }

        #endregion

        protected override void OnRequestChanged(DataSourceOptionsInteraction newNotification)
        {
            Title = newNotification.Title;
            // DataFile changes only for a file-backed provider; for example "C:\data\sales.csv"
            // shows as "sales.csv". With any other provider, DataFile keeps its earlier value,
            // which is null after Reset.
            DataSource = newNotification.DataSource as CsvDataSource;
            if (DataSource.DataProvider is CsvDataSource.FileCsvDataProvider)
                DataFile = Path.GetFileName(((CsvDataSource.FileCsvDataProvider) DataSource.DataProvider).Filename);
        }


        private void Reset()
        {
            DataSource = null;
            DataFile = null;
        }

        private void RelinkDataFile()
        {
            // The event's payload is the callback itself, so the chosen path comes back through
            // OnFileSpecifiedForDiagram rather than as a return value.
            _eventAggregator.GetEvent<SelectDataSourceFileEvent>().Publish(OnFileSpecifiedForDiagram);
        }

        private void RemoveFileLink()
        {
            // UpdateState must run before Reset, because Reset sets DataSource to null.
            DataSource.UpdateState(false);
            Reset();
            FinishInteraction.Invoke();
        }

        private void OnFileSpecifiedForDiagram(string file)
        {
            // An empty or nonexistent path returns here, leaving the data source unchanged and the
            // interaction still open.
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return;

            // The provider is replaced before UpdateState(true), and both happen before Reset,
            // which nulls DataSource.
            DataSource.DataProvider = new CsvDataSource.FileCsvDataProvider(file);
            DataSource.UpdateState(true);
            Reset();
            FinishInteraction.Invoke();
        }
    }
}
