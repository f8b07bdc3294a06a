/*
 * Lets the user pick one data source and one column from a label's diagram graph, with an optional
 * one-based row range, and turns the choice into a DataView when a DataRequest is confirmed.
 * OnRequestChanged loads the request's current binding. The Label setter fills the source list and
 * listens for graph messages that add or remove sources. The SelectedDataSource setter moves the
 * ColumnsChanged and RowsChanged subscriptions, publishes aggregator events and starts
 * asynchronous column and row-count refreshes that finish on the UI synchronization context.
 * CanFinishInteraction validates, and BeforeFinishInteraction writes the result and resets the
 * instance for reuse. Two flags let internal updates skip individual events.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;
using System.Threading.Tasks;

using Prism.Mvvm;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Interactivity.InteractionRequest;

using TalbeRia.Infrastructure.Model;
using TalbeRia.Core.Diagrams;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Messaging;
using TalbeRia.Core.Diagrams.Data;

namespace TalbeRia.App.EditModule.ViewModels
{
    public class DataSourceSelectionViewModel : BindableBase, IDataRequestAware, INavigationAware, INotifyDataErrorInfo
    {
        private DelegateCommand addCommand;
        private DelegateCommand removeCommand;
        private DelegateCommand optionsCommand;

        private ObservableCollection<IDataSource> dataSourceCollection;
        private IDataSource selectedDataSource;

        private IxtaVexTemplate label;

        private IEventAggregator eventAggregator;
        
        /// <summary>
        /// When false, selection changes do not publish DataSourceChangedEvent. It is cleared only
        /// while BeforeFinishInteraction resets the label.
        /// </summary>
        private bool dataSourceValueChanging;
        /// <summary>
        /// When false, selection changes do not publish ShowDataSourcePreviewEvent. It is cleared
        /// only while a newly added source is being auto-selected.
        /// </summary>
        private bool dataSourceValueSyncingEnabled;
        private bool customRange;

        private string dataColumn;
        private bool isNextRecordEnable;

        private IEnumerable<string> availableColumns;

        /// <summary>
        /// StartingRow and EndingRow are one-based and inclusive. The data view query uses a
        /// zero-based offset and a count, and the conversion happens in OnRequestChanged and
        /// CreateResultingDataView.
        /// </summary>
        private long startingRow;
        private long endingRow;
        private long availableRows;

        /// <summary>
        /// Holds per-property validation messages. Its callback, OnErrorChanged, raises
        /// ErrorsChanged, so INotifyDataErrorInfo bindings refresh whenever messages are set or
        /// cleared.
        /// </summary>
        private ErrorsContainer<ValidationResult> validationErrors;
        
        private ICommand helpCommand;

        private INextRecordTarget nextRecordTarget;

        private HelpContent helpContent;
        private bool isHelpShown;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        private DataSourceSelectionViewModel()
        {
            validationErrors = new ErrorsContainer<ValidationResult>(OnErrorChanged);
        }

        public DataSourceSelectionViewModel(IEventAggregator eventAggregator) : this()
        {
            this.eventAggregator = eventAggregator;

            // Adding only publishes CreateDataSourceEvent. A new source reaches this list later,
            // through a graph DataSourcesChanged message handled by Graph_DataSourcesChanged.
            addCommand = new DelegateCommand(MessageStackChanged);

            removeCommand = new DelegateCommand(OnRemoveExecuted, ExecutePurge);
            // ObservesProperty re-queries CanExecute whenever SelectedDataSource changes, so
            // Remove and Options are enabled only while something is selected.
            removeCommand.ObservesProperty(() => SelectedDataSource);

            optionsCommand = new DelegateCommand(OnShowOptionsExecuted, ExecuteEditSelectedItems);
            optionsCommand.ObservesProperty(() => SelectedDataSource);

            dataSourceCollection = new ObservableCollection<IDataSource>();

            dataSourceValueSyncingEnabled = true;
            dataSourceValueChanging = true;

            helpCommand = new DelegateCommand(OnShowHelpInvoked);
        }

        public ICommand AddCommand
        {
            get
            {
                return addCommand;
            }
        }

        public ICommand RemoveCommand
        {
            get
            {
                return removeCommand;
            }
        }

        public ICommand OptionsCommand
        {
            get
            {
                return optionsCommand;
            }
        }

        public ICommand HelpCommand
        {
            get
            {
                return helpCommand;
            }
        }

        public ObservableCollection<IDataSource> AvailableDataSources
        {
            get
            {
                return dataSourceCollection;
            }
        }

        public IDataSource SelectedDataSource
        {
            get
            {
                return selectedDataSource;
            }

            set
            {
                // The old source is unhooked only when the value differs. Assigning the same
                // source makes SetProperty return false, so its handlers are neither removed nor
                // added twice.
                if (selectedDataSource != null && !Equals(selectedDataSource, value))
                {
                    selectedDataSource.ColumnsChanged -= Data_ColumnsChanged;
                    selectedDataSource.RowsChanged -= Data_RowsChanged;
                }

                if (this.SetProperty(ref selectedDataSource, value))
                {
                    if (selectedDataSource != null)
                    {
                        selectedDataSource.ColumnsChanged += Data_ColumnsChanged;
                        selectedDataSource.RowsChanged += Data_RowsChanged;
                    }

                    if (dataSourceValueChanging)
                    {
                        eventAggregator.GetEvent<DataSourceChangedEvent>().Publish(value);                           
                    }

                    if (dataSourceValueSyncingEnabled)
                    {
                        eventAggregator.GetEvent<ShowDataSourcePreviewEvent>().Publish(value);
                    }

                    // Both refreshes run for null too. In that case columns become null and
                    // AvailableRows becomes 1, without waiting for any task.
                    Data_ColumnsChanged(value);
                    Data_RowsChanged(value);
                }
            }
        }

        public IEnumerable<string> AvailableColumns
        {
            get
            {
                return availableColumns;
            }
            private set
            {
                this.SetProperty(ref availableColumns, value);
            }
        }

        public string DataColumn
        {
            get
            {
                return dataColumn;
            }

            set
            {
                this.SetProperty(ref dataColumn, value);
            }
        }

        public bool IsNextRecordEnable
        {
            get
            {
                return isNextRecordEnable;
            }

            set
            {
                this.SetProperty(ref isNextRecordEnable, value);
            }
        }

        public HelpContent HelpContent
        {
            get
            {
                return helpContent;
            }
            set
            {
                this.SetProperty(ref helpContent, value);
            }
        }

        public bool IsHelpShown
        {
            get
            {
                return isHelpShown;
            }
            set
            {
                this.SetProperty(ref isHelpShown, value);
            }
        }

        public IxtaVexTemplate Label
        {
            get
            {
                return label;
            }
            set
            {
                // The old label's graph is not unhooked here; BeforeFinishInteraction does that.
                // The source list is rebuilt only when the reference changes.
                var oldValue = label;

                label = value;

                if (label?.DiagramDocument?.Graph != null)
                {
                    label.DiagramDocument.Graph.MessageReceived += Graph_MessageReceived;
                }

                if (oldValue != label)
                {
                    LoadDataSources();
                }
            }
        }

        public bool CustomRange
        {
            get
            {
                return customRange;
            }
            set
            {
                if (this.SetProperty(ref customRange, value))
                {
                    // Toggling resets the range to cover every row. For example, 40 available rows
                    // gives 1..40, and 0 rows gives 0..0, which keeps EndingRow from falling below
                    // StartingRow.
                    StartingRow = AvailableRows > 0 ? 1 : 0;
                    EndingRow = AvailableRows;
                }
            }
        }

        public long StartingRow
        {
            get
            {
                return startingRow;
            }

            set
            {
                this.SetProperty(ref startingRow, value);
            }
        }

        public long EndingRow
        {
            get
            {
                return endingRow;
            }

            set
            {
                // A value below startingRow is not stored. It only records a validation message.
                // For example, with startingRow 5, setting 3 leaves endingRow unchanged and
                // reports an error. StartingRow itself has no such check.
                if (value < startingRow)
                {
                    validationErrors.SetErrors(() => EndingRow, new[] {
                            new ValidationResult(false, Properties.Resources.DataSourceSelectionView_Validation_Rows)
                        });
                }
                else
                {
                    validationErrors.ClearErrors(() => EndingRow);
                    this.SetProperty(ref endingRow, value);
                }
            }
        }

        public long AvailableRows
        {
            get
            {
                return availableRows;
            }

            private set
            {
                this.SetProperty(ref availableRows, value);
            }
        }

        public bool HasErrors
        {
            get
            {
                return validationErrors.HasErrors;
            }
        }

        public void OnRequestChanged(DataRequest request)
        {
            // Label is assigned first so that LoadDataSources fills AvailableDataSources before
            // the selection is set from the request.
            Label = request?.Label;

            SelectedDataSource = request.Target?.DataSource?.Source;
            DataColumn = request.Target.DataSource?.ColumnName;

            if (request.Target is INextRecordTarget)
            {
                IsNextRecordEnable = (request.Target as INextRecordTarget).IsNextRecordEnable;
                nextRecordTarget = request.Target as INextRecordTarget;
            }

            // customRange and the row fields are written directly, bypassing the CustomRange
            // setter's reset and EndingRow's validation. The zero-based query becomes one-based:
            // StartingRow 0 with 10 records gives rows 1..10. RaisePropertyChanged with an empty
            // name, queued on the dispatcher, then tells bindings that every property changed.
            customRange = request.Target.DataSource?.Query?.StartingRow.HasValue == true;

            if (customRange)
            {
                startingRow = request.Target.DataSource.Query.StartingRow.Value + 1;
                endingRow = startingRow + request.Target.DataSource.Query.NumberOfRecords.Value - 1;

                //Make all the UI synchronize with new values
                Dispatcher.CurrentDispatcher.BeginInvoke(
                    new Action(() => RaisePropertyChanged("")));
            }
        }

        public bool CanFinishInteraction(DataRequest request)
        {
            // Earlier messages for both properties are cleared on every call, so a fixed field
            // stops showing its error. A cancelled request always passes. A confirmed one needs a
            // source and a non-empty column, and each missing one gets its own message.
            validationErrors.ClearErrors(()=> SelectedDataSource);
            validationErrors.ClearErrors(() => DataColumn);

            if (request.Confirmed)
            {
                if (selectedDataSource == null || string.IsNullOrEmpty(dataColumn))
                {
                    if (selectedDataSource == null)
                    {
                        validationErrors.SetErrors(() => SelectedDataSource, new[] {
                                new ValidationResult(false, Properties.Resources.DataSourceSelectionView_Validation_NoSource)
                            });
                    }

                    if (string.IsNullOrEmpty(dataColumn))
                    {
                        validationErrors.SetErrors(() => DataColumn, new[] {
                                new ValidationResult(false, Properties.Resources.DataSourceSelectionView_Validation_DataColumnEmpty)
                            });
                    }

                    return false;
                }
            }

            return true;
        }

        public void BeforeFinishInteraction(DataRequest request)
        {
            if (request.Confirmed)
            {
                if (request.Target is INextRecordTarget)
                {
                    (request.Target as INextRecordTarget).IsNextRecordEnable = IsNextRecordEnable;
                }

                // CreateResultingDataView returns null if the source or column is missing,
                // although CanFinishInteraction has normally ruled that out for a confirmed
                // request.
                request.DataView = CreateResultingDataView();
            }
                        
            if (label?.DiagramDocument?.Graph != null)
            {
                label.DiagramDocument.Graph.MessageReceived -= Graph_MessageReceived;
            }

            // Clearing the label empties AvailableDataSources. Any resulting SelectedDataSource
            // change therefore skips DataSourceChangedEvent, and the finally block restores the
            // flag even if the setter throws.
            dataSourceValueChanging = false;

            try
            {
                Label = null;
            }
            finally
            {
                dataSourceValueChanging = true;
            }

            DataColumn = null;
            // When a custom range was active, turning it off through the setter also resets
            // StartingRow and EndingRow to the full row span.
            CustomRange = false;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Re-publishes the preview each time the view is shown, because IsNavigationTarget
            // returning true lets the region reuse this instance.
            eventAggregator.GetEvent<ShowDataSourcePreviewEvent>().Publish(SelectedDataSource);
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public IEnumerable GetErrors(string propertyName)
        {
            return validationErrors.GetErrors(propertyName);
        }

        #region Private Methods

        private void MessageStackChanged()
        {
            eventAggregator.GetEvent<CreateDataSourceEvent>().Publish();
        }

        private void Graph_MessageReceived(DiagramMessage obj)
        {
            if (obj.Id == DiagramMessage.DataSourcesChangedId)
            {
                var p = obj as PayloadMessage<System.ComponentModel.CollectionChangeEventArgs>;
                
                Graph_DataSourcesChanged(p?.Data);
            }
        }

        private void Graph_DataSourcesChanged(System.ComponentModel.CollectionChangeEventArgs c)
        {                        
            // A newly added source is appended and selected with preview publishing switched off;
            // DataSourceChangedEvent is still published. A Remove for an item that is not in the
            // list, or any other action, falls through to a full reload.
            if (c.Action == CollectionChangeAction.Add)
            {
                var ds = c.Element as IDataSource;

                dataSourceCollection.Add(ds);

                //Select the newly-added data source
                dataSourceValueSyncingEnabled = false;

                try
                {
                    SelectedDataSource = ds;
                }
                finally
                {
                    dataSourceValueSyncingEnabled = true;
                }

                return;
            }
            else if (c.Action == CollectionChangeAction.Remove)
            {
                if (dataSourceCollection.Remove(c.Element as IDataSource))
                {
                    return;
                }
            }

            LoadDataSources();
        }

        private void LoadDataSources()
        {
            //Update collection of available data sources and selected item
            dataSourceCollection.Clear();

            if (label != null)
            {
                // Only the list is rebuilt. SelectedDataSource is left as it was, even if that
                // source is no longer listed.
                dataSourceCollection.AddRange(label.DiagramDocument.Graph.DataSources);
            }
        }
        
        private void Data_RowsChanged()
        {
            Data_RowsChanged(selectedDataSource);
        }

        private void Data_ColumnsChanged()
        {
            Data_ColumnsChanged(selectedDataSource);
        }

        private void Data_ColumnsChanged(IDataSource source)
        {
            if (source != null && source.IsAvailable)
            {
                // The continuation runs on the captured synchronization context, so
                // AvailableColumns changes on the thread that started the refresh.
                source.GetColumns().ContinueWith(
                    (c) => { return AvailableColumns = c.Result; },
                    TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                AvailableColumns = null;
            }
        }

        private void Data_RowsChanged(IDataSource source)
        {
            if (source != null && source.IsAvailable)
            {
                source.GetLength().ContinueWith(
                (c) => {
                    AvailableRows = c.Result;

                    // Without a custom range, the span follows the row count. With 0 rows,
                    // StartingRow is 1 and EndingRow 0 fails EndingRow's check, so an error is
                    // recorded and endingRow keeps its old value.
                    if (!customRange)
                    {
                        StartingRow = 1;
                        EndingRow = AvailableRows;
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                // An unavailable or null source reports 1 row here, and StartingRow and EndingRow
                // are not touched.
                AvailableRows = 1;
            }
        }

        private DataView CreateResultingDataView()
        {
            if (selectedDataSource == null || string.IsNullOrEmpty(dataColumn))
            {
                return null;
            }

            //The projection to select fields within view contents                
            IDataViewBuilder viewBuilder = selectedDataSource.CreateViewBuilder()
                .SelectColumn(dataColumn) as IDataViewBuilder;

            //Query for filtering rows within view contents
            if (customRange)
            {
                // Converts the inclusive one-based range to an offset and a count. Rows 3..7
                // become Filter(2, 5), the reverse of the mapping in OnRequestChanged.
                viewBuilder.Filter(startingRow - 1, endingRow - startingRow + 1);
            }

            return viewBuilder.Build();
        }

        private void ShowHelp(string topicName)
        {
            // Help content is fetched once and cached. The panel opens only if the provider
            // returned content, and later calls just reopen it.
            if (HelpContent == null)
            {
                HelpContent = TalbeRia.Infrastructure.Help.HelpProvider.Instance.GetContent(topicName);

                if (HelpContent != null){
                    IsHelpShown = true;
                }
            }
            else
            {
                IsHelpShown = true;
            }
        }

        #endregion

        #region Handlers

        private bool ExecutePurge()
        {
            return SelectedDataSource != null;
        }

        private void OnRemoveExecuted()
        {
            if (selectedDataSource == null)
            {
                return;
            }

            // Deletion waits for a confirmation that is answered through the OnDeleteConfirmed
            // callback passed with the event.
            eventAggregator.GetEvent<ConfirmDataSourceDeletionEvent>().Publish(OnDeleteConfirmed);
        }

        private void OnShowHelpInvoked()
        {
            ShowHelp("data-source-selection");
        }

        private void OnErrorChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        private void OnDeleteConfirmed(bool confirmed)
        {
            // The source removed is whichever one is selected when the answer arrives. The preview
            // is cleared only if the graph reports that the removal succeeded.
            if (confirmed && label.DiagramDocument.Graph.RemoveDataSource(selectedDataSource))
            {
                eventAggregator.GetEvent<ShowDataSourcePreviewEvent>().Publish(null);
            }
        }

        private bool ExecuteEditSelectedItems()
        {
            return SelectedDataSource != null;
        }

        private void OnShowOptionsExecuted()
        {
            if (selectedDataSource == null)
            {
                return;
            }

            //Present options for the given datasource
            eventAggregator.GetEvent<ShowDataSourceOptionsEvent>().Publish(selectedDataSource);
        }

        #endregion
    }

}
