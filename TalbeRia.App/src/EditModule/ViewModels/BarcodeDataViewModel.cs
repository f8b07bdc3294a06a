/*
 * Shows and switches the data source behind a barcode diagram item, and keeps a preview string up
 * to date. The view model builds one wrapper per source kind. Each wrapper reuses the item's
 * current source when its type matches, or else starts from a new empty one. Selecting a wrapper
 * writes its source into the item. The view model listens for property changes on whichever source
 * is current, and each change recomputes `PreviewText`.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Events;
using Prism.Mvvm;
using TalbeRia.Core;
using TalbeRia.Core.Data;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Items.BarcodeDataSource;
using TalbeRia.Shared;
using BindableBase = Prism.Mvvm.BindableBase;

namespace TalbeRia.App.EditModule.ViewModels
{
    public class BarcodeDataViewModel : BindableBase
    {
        private BarcodeDataSourceWrapper[] availableDataSources;
        private IBarcodeDiagramItem barcodeItem;
        private string previewText;

        public BarcodeDataViewModel(IBarcodeDiagramItem barcodeItem, IEventAggregator eventAggregator)
        {
            this.barcodeItem = barcodeItem;
            // The array has three entries, and only the one whose type matches the item's current
            // source wraps that very object. For example, when the item holds a
            // `SequenceBarcodeDataSource`, the other two wrappers each get a new instance.
            this.availableDataSources = new BarcodeDataSourceWrapper[]
                                        {
                                            new SingleValueBarcodeDataSourceWrapper(AsOrCreate<SingleValueBarcodeDataSource>(this.barcodeItem.Source)),
                                            new SequenceBarcodeDataSourceWrapper(AsOrCreate<SequenceBarcodeDataSource>(this.barcodeItem.Source)),
                                            new DataFileDataSourceWrapper(this.barcodeItem, AsOrCreate<DataViewBarcodeDataSource>(this.barcodeItem.Source), eventAggregator)
                                        };
            ((System.ComponentModel.INotifyPropertyChanged)this.barcodeItem.Source).PropertyChanged += BarcodeDataViewModel_PropertyChanged;
            // The preview is computed once here so the view has text before any property changes.
            CalculatePreview();
        }

        public IEnumerable<BarcodeDataSourceWrapper> AvailableDataSources => this.availableDataSources;

        public BarcodeDataSourceWrapper SelectedDataSource
        {
            // The match is by reference against the item's current `Source`. If no wrapper holds
            // that object, this returns null and `CalculatePreview` does nothing.
            get => this.AvailableDataSources.SingleOrDefault(c => c.DataSource == this.barcodeItem.Source);
            // The steps run in a fixed order: unhook the old source, let the wrapper replace
            // `item.Source`, then hook the new source. Hooking before linking would leave the
            // handler on the old source and miss changes on the new one.
            set
            {
                ((System.ComponentModel.INotifyPropertyChanged)this.barcodeItem.Source).PropertyChanged -= BarcodeDataViewModel_PropertyChanged;
                value.LinkToBarcodeItem(this.barcodeItem);
                ((System.ComponentModel.INotifyPropertyChanged)this.barcodeItem.Source).PropertyChanged += BarcodeDataViewModel_PropertyChanged;
                CalculatePreview();
            }
        }

        public string PreviewText
        {
            get => this.previewText;
            private set => SetProperty(ref this.previewText, value);
        }

        private void BarcodeDataViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            CalculatePreview();
        }

        private void CalculatePreview()
        {
            // The continuation runs on the captured synchronization context, so `PreviewText` and
            // its change notification are raised on the thread that called this. That is normally
            // the UI thread.
            this.SelectedDataSource?.CalculatePreviewText().ContinueWith(t => this.PreviewText = t.Result, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// This returns `source` cast to `T` when it already is a `T`, and otherwise a new `T`.
        /// When `source` is null, a new `T` is returned.
        /// </summary>
        private static T AsOrCreate<T>(object source) where T : new()
        {
            return source is T ? (T)source : new T();
        }
    }

    public abstract class BarcodeDataSourceWrapper
    {
        public abstract IBarcodeDataSource DataSource { get; }

        public abstract Task<string> CalculatePreviewText();

        /// <summary>
        /// By default, linking only assigns this wrapper's source to the item. Subclasses may
        /// override it to do more.
        /// </summary>
        public virtual void LinkToBarcodeItem(IBarcodeDiagramItem item)
        {
            item.Source = this.DataSource;
        }
    }

    public class SingleValueBarcodeDataSourceWrapper : BarcodeDataSourceWrapper
    {
        private SingleValueBarcodeDataSource dataSource;

        public SingleValueBarcodeDataSourceWrapper(SingleValueBarcodeDataSource dataSource)
        {
            this.dataSource = dataSource;
        }

        public override IBarcodeDataSource DataSource => this.dataSource;

        public string Value
        {
            get => this.dataSource.Value;
            set => this.dataSource.Value = value;
        }

        /// <summary>
        /// The preview is the single stored value itself, wrapped in a completed task.
        /// </summary>
        public override Task<string> CalculatePreviewText() => this.dataSource == null ? null : Task.FromResult(this.dataSource.Value);
    }
}
