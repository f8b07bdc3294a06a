/*
 * Coordinates data-source management for the edit module: creating a CSV data source, deleting
 * one, changing its options, previewing it and loading more preview rows. Other components publish
 * the Prism events at the bottom of this file. The view model subscribes to them and turns each
 * one into an `InteractionRequest` that the view shows as a dialog. Answers go back through the
 * callback carried in the event. It holds the current `DataRequest` and preview provider.
 * `OnRequestChanged`, `BeforeFinishInteraction` and `CanFinishInteraction` are passed on to every
 * request-aware child view model in the data-source management region.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Prism.Commands;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Prism.Logging;
using Prism.Mvvm;
using Prism.Regions;
using TalbeRia.App.Properties;
using TalbeRia.Core.Data;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Data.Csv;
using TalbeRia.Shared;

namespace TalbeRia.App.EditModule.ViewModels
{

    public class DataSourceManagementViewModel : BindableBase, IDataRequestAware
    {
        private readonly InteractionRequest<Notification> errorNotificationRequest;
        private readonly InteractionRequest<IConfirmation> confirmDeletionRequest;
        private readonly InteractionRequest<DataSourceOptionsInteraction> dataSourceCreationRequest;
        private readonly InteractionRequest<FileDialogInteractionRequest> dataSourceFileRequest;

        private DataRequest request;
        private DataView data;
        private ICommand loadMoreDataCommand;

        private ILoggerFacade logger;
        private IEventAggregator eventAggregator;
        private IRegionManager regionManager;
        private IDataPreviewProvider dataPreviewProvider;
        private string dataSourceName;

        /// <summary>
        /// Every handler is subscribed here, so the events are handled for as long as this instance
        /// holds its subscriptions.
        /// </summary>
        public DataSourceManagementViewModel(ILoggerFacade logger, IEventAggregator eventAggregator, IRegionManager regionManager)
        {
            this.loadMoreDataCommand = new DelegateCommand(OnLoadMoreData);
            this.errorNotificationRequest = new InteractionRequest<Notification>();
            this.confirmDeletionRequest = new InteractionRequest<IConfirmation>();
            this.dataSourceCreationRequest = new InteractionRequest<DataSourceOptionsInteraction>();
            this.dataSourceFileRequest = new InteractionRequest<FileDialogInteractionRequest>();

            this.logger = logger;
            this.eventAggregator = eventAggregator;
            this.regionManager = regionManager;


            eventAggregator.GetEvent<DataSourceChangedEvent>().Subscribe(OnDataSourceChanged);
            eventAggregator.GetEvent<ConfirmDataSourceDeletionEvent>().Subscribe(OnConfirmDeletionEvent);
            eventAggregator.GetEvent<ShowDataSourcePreviewEvent>().Subscribe(OnShowDataSourcePreview);
            eventAggregator.GetEvent<ShowDataSourceOptionsEvent>().Subscribe(OnShowDataSourceOptions);
            eventAggregator.GetEvent<DataSourceErrorEvent>().Subscribe(OnDataSourceError);
            eventAggregator.GetEvent<CreateDataSourceEvent>().Subscribe(OnCreateDataSource);
            eventAggregator.GetEvent<SelectDataSourceFileEvent>().Subscribe(OnSelectFile);
        }

        public IInteractionRequest ErrorNotificationRequest
        {
            get { return this.errorNotificationRequest; }
        }

        public IInteractionRequest ConfirmDeletionRequest
        {
            get { return this.confirmDeletionRequest; }
        }

        public IInteractionRequest DataSourceCreationRequest
        {
            get { return this.dataSourceCreationRequest; }
        }

        public IInteractionRequest DataSourceFileRequest
        {
            get { return this.dataSourceFileRequest; }
        }

        public ICommand LoadMoreDataCommand
        {
            get { return this.loadMoreDataCommand; }
        }

        public bool HasMoreData
        {
            // This is computed rather than stored. Anything that replaces or loads the provider
            // must raise its change notification itself.
            get { return this.dataPreviewProvider != null && !this.dataPreviewProvider.IsLoaded; }
        }

        public DataView Data
        {
            get { return this.data; }
            private set
            {
                var oldDataView = this.data;
                // The old view is cleared only when the value actually changed and an old view
                // existed. Setting the same view again leaves it intact.
                if (this.SetProperty(ref this.data, value) && oldDataView != null) oldDataView.Clear();
            }
        }

        private IDataPreviewProvider DataPreviewProvider
        {
            set
            {
                this.dataPreviewProvider = value;
                // Clearing the provider also clears `Data`, which clears the previous `DataView`
                // through the setter above.
                this.Data = value == null ? null : value.DataView;

                RaisePropertyChanged(nameof(this.HasMoreData));
            }
        }

        /// <summary>
        /// The view list is queried again on each enumeration, so views added to or removed from
        /// the region are picked up. Each view is cast to `FrameworkElement`, and views whose
        /// `DataContext` is not `IDataRequestAware` are skipped.
        /// </summary>
        private IEnumerable<IDataRequestAware> ChildRequestAwareViewModels =>
            this.regionManager.Regions[EditModule.DataSourceManagementRegion].Views
                .Cast<FrameworkElement>()
                .Select(c => c.DataContext)
                .OfType<IDataRequestAware>();

        public void OnRequestChanged(DataRequest request)
        {
            this.request = request;

            foreach (var childViewModel in ChildRequestAwareViewModels)
            {
                childViewModel.OnRequestChanged(request);
            }
        }

        /// <summary>
        /// This view model's own state is reset first: the request is dropped and the preview and
        /// its data view are cleared. Only then are the children notified.
        /// </summary>
        public void BeforeFinishInteraction(DataRequest request)
        {
            this.request = null;
            this.DataPreviewProvider = null;

            foreach (var childViewModel in ChildRequestAwareViewModels)
            {
                childViewModel.BeforeFinishInteraction(request);
            }
        }

        /// <summary>
        /// If the region has no request-aware children, `All` returns true and the interaction may
        /// finish.
        /// </summary>
        public bool CanFinishInteraction(DataRequest request) => ChildRequestAwareViewModels.All(c => c.CanFinishInteraction(request));

        /// <summary>
        /// A null source clears the preview. Otherwise the provider is built asynchronously from
        /// `GeneratePreview(1000)`. Any exception is shown as an error notification and also clears
        /// the preview.
        /// </summary>
        private async void OnShowDataSourcePreview(IDataSource dataSource)
        {
            if (dataSource == null)
            {
                this.DataPreviewProvider = null;
                return;
            }

            try
            {
                this.DataPreviewProvider = await dataSource.GeneratePreview(1000);
            }
            catch (Exception e)
            {
                OnDataSourceError(e);
                this.DataPreviewProvider = null;
            }
        }

        private void OnDataSourceChanged(IDataSource dataSource)
        {
            // The name is kept only so the deletion confirmation can name the source.
            this.dataSourceName = dataSource == null ? null : dataSource.Name;
        }

        private void OnConfirmDeletionEvent(Action<bool> callback)
        {
            var confirmation = new Confirmation()
            {
                Title = Resources.DataSourceManagementView_Delete_Title,
                Content = string.Format(Resources.DataSourceManagementView_Delete_Message, this.dataSourceName)
            };

            // The publisher's callback gets the user's yes or no from the dialog.
            this.confirmDeletionRequest.Raise(confirmation, res => callback(res.Confirmed));
        }

        private void OnDataSourceError(Exception obj)
        {
            // The dialog shows only the exception message. The full `ToString()` text, with the
            // stack trace, goes to the log as a warning.
            this.errorNotificationRequest.Raise(new Notification
            {
                Title = Resources.Exception_ErrorTitle,
                Content = obj.Message
            });
            this.logger.Log(obj.ToString(), Category.Warn, Priority.None);
        }

        /// <summary>
        /// An open-file dialog filtered to `*.csv` is shown. The callback runs only when the user
        /// confirms, so a cancelled dialog produces no call at all.
        /// </summary>
        private void OnSelectFile(Action<string> callback)
        {
            var request = new FileDialogInteractionRequest
            {
                DialogType = FileDialogInteractionRequest.FileDialogType.Open
            };
            request.Filters.Add(new FileDialogFilter(Resources.CsvDataSourceOptions_CsvFileFilter, "*.csv"));

            dataSourceFileRequest.Raise(request, res =>
            {
                if (!res.Confirmed) return;

                callback(res.Filename);
            });
        }

        private void OnCreateDataSource()
        {
            // Without a current request whose label has a diagram graph, the method returns before
            // any file dialog is shown.
            var diag = this.request?.Label?.DiagramDocument?.Graph;
            if (diag == null) return;

            this.OnSelectFile(filename =>
            {
                // The separator is the first character of the current culture's list separator,
                // for example ',' or ';'. The name is the file name without its directory, so
                // `C:\data\items.csv` becomes `items.csv`.
                var dataSource = new CsvDataSource
                {
                    ValueSeparator = CultureInfo.CurrentCulture.TextInfo.ListSeparator.First(),
                    Name = Path.GetFileName(filename),
                    DataProvider = new CsvDataSource.FileCsvDataProvider(filename)
                };

                var request = new DataSourceOptionsInteraction
                {
                    DataSource = dataSource,
                    Title = Resources.DataSourceManagementView_Configuration_Title
                };

                // The source is added only when the options dialog was confirmed. A false result
                // from AddDataSource is shown as a duplicate
                // error, and no preview is shown in that case.
                this.dataSourceCreationRequest.Raise(request, res =>
                    {
                        if (!res.Confirmed) return;

                        if (!diag.AddDataSource(dataSource))
                        {
                            this.errorNotificationRequest.Raise(new Notification
                                                        {
                                                            Title = Resources.DataSourceManagementView_DuplicateDataSourceError_Title,
                                                            Content = Resources.DataSourceManagementView_DuplicateDataSourceError_Message
                                                        });
                        }
                        else
                            this.OnShowDataSourcePreview(dataSource);
                    });
            });
        }

        private void OnShowDataSourceOptions(IDataSource dataSource)
        {
            var request = new DataSourceOptionsInteraction
            {
                DataSource = dataSource,
                Title = Resources.DataSourceManagementView_Configuration_Title
            };

            // The preview is refreshed after the options dialog closes, whether it was confirmed
            // or cancelled.
            this.dataSourceCreationRequest.Raise(request, res => OnShowDataSourcePreview(request.DataSource));
        }

        private void OnLoadMoreData()
        {
            if (this.dataPreviewProvider == null) return;

            // After `Load` completes, `HasMoreData` is raised on the captured context, because the
            // provider's `IsLoaded` may have changed.
            this.dataPreviewProvider.Load().ContinueWith(t => RaisePropertyChanged(nameof(HasMoreData)),
                TaskScheduler.FromCurrentSynchronizationContext());
        }

    }

	/// <summary>
	/// The payload is the data source that is now current, or null when there is none.
	/// </summary>
	public class DataSourceChangedEvent : PubSubEvent<IDataSource> { }

	public class ShowDataSourcePreviewEvent : PubSubEvent<IDataSource> { }

	public class ShowDataSourceOptionsEvent : PubSubEvent<IDataSource> { }

	public class DataSourceErrorEvent : PubSubEvent<Exception> { }

	/// <summary>
	/// Publishers pass a callback, which receives the chosen file path only when the user confirms
	/// the dialog.
	/// </summary>
	public class SelectDataSourceFileEvent : PubSubEvent<Action<string>> { }

	/// <summary>
	/// Publishers pass a callback, which receives whether the user confirmed the deletion.
	/// </summary>
	public class ConfirmDataSourceDeletionEvent : PubSubEvent<Action<bool>> { }

	public class CreateDataSourceEvent : PubSubEvent { }

    /// <summary>
    /// This carries the data source being configured into the options dialog, on top of the usual
    /// confirmation result.
    /// </summary>
    public class DataSourceOptionsInteraction : Confirmation
    {
        public IDataSource DataSource { get; set; }
    }
}
