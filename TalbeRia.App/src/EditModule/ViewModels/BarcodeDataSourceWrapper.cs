using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Data;
using TalbeRia.Core.Diagrams.Items.BarcodeDataSource;
using Prism.Commands;
using Prism.Events;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using TalbeRia.App.EditModule.Events;

namespace TalbeRia.App.EditModule.ViewModels
{
    #region Sequence BarcodeDataSourceWrapper
    /// <summary>
    /// Wrapper class for the <see cref="SequenceBarcodeDataSource"/>.
    /// </summary>
    public class SequenceBarcodeDataSourceWrapper : BarcodeDataSourceWrapper
    {
        #region Private Fields
        private SequenceBarcodeDataSource _dataSource;
        private SequenceEndCondition[] _availableEndConditions;
        private Regex _leadingZeroRegex;
        #endregion

        /// <summary>
        /// Creates a new instance of the <see cref="SequenceBarcodeDataSourceWrapper"/> class.
        /// </summary>
        /// <param name="dataSource">The <see cref="SequenceBarcodeDataSource"/> this wrapper instance manages.</param>
        public SequenceBarcodeDataSourceWrapper(SequenceBarcodeDataSource dataSource)
        {
            _leadingZeroRegex = new Regex(@"^[+-]?(0+)\d+$", RegexOptions.Compiled);
            _dataSource = dataSource;
            // The current end condition instance is reused in its slot, so the selected item stays
            // one of the available options and keeps its settings. The other slot gets a default:
            // ending value 0 or one label.
            _availableEndConditions = new SequenceEndCondition[2]
            {
                _dataSource.EndCondition is EndingValueSequenceEndCondition ? (EndingValueSequenceEndCondition)_dataSource.EndCondition : new EndingValueSequenceEndCondition(0L),
                _dataSource.EndCondition is NumberOfLabelsSequenceEndCondition ? (NumberOfLabelsSequenceEndCondition)_dataSource.EndCondition : new NumberOfLabelsSequenceEndCondition(1L)
            };
        }

        #region DataSource Property
        /// <summary>
        /// Gets the underlaying barcode data source object.
        /// </summary>
        public override IBarcodeDataSource DataSource => _dataSource;
        #endregion

        #region AvailableEndConditions Property
        /// <summary>
        /// Gets a collection of supported sequence end conditions that can be used.
        /// </summary>
        public System.Collections.Generic.IEnumerable<SequenceEndCondition> AvailableEndConditions => _availableEndConditions;
        #endregion

        #region SelectedEndCondition Property
        /// <summary>
        /// Gets or sets the selected sequence end condition.
        /// </summary>
        public SequenceEndCondition SelectedEndCondition { get => _dataSource.EndCondition; set => _dataSource.EndCondition = value; }
        #endregion

        #region StartValue Property
        /// <summary>
        /// Gets or sets the sequence start value.
        /// </summary>
        public string StartValue
        {
            get
            {
                // The stored zero count is placed between the sign and the absolute value, so a
                // start of -5 with two zeroes reads "-005".
                var leadingZeroesAsString = new string('0', _dataSource.LeadingZeroes);
                var negativePrefix = _dataSource.Start < 0 ? "-" : "";

                return string.Format("{0}{1}{2}", negativePrefix, leadingZeroesAsString, System.Math.Abs(_dataSource.Start));
            }
            set
            {
                // The zero count is taken from the regex match before parsing. A value that does
                // not match gives an empty group and therefore a count of 0.
                _dataSource.LeadingZeroes = System.Convert.ToByte(_leadingZeroRegex.Match(value).Groups[1].Value.Length);
                // An empty or null text resets the start to 0. Any other text must parse as a
                // long, otherwise long.Parse throws.
                _dataSource.Start = string.IsNullOrEmpty(value) ? 0L : long.Parse(value);
            }
        }
        #endregion

        #region IncrementValue Property
        /// <summary>
        /// Gets or sets the value the sequence is incremented each time when it has been used once.
        /// </summary>
        public long IncrementValue { get => _dataSource.Increment; set => _dataSource.Increment = value; }
        #endregion

        #region TextBefore Property
        /// <summary>
        /// Gets or sets the preceding text.
        /// </summary>
        public string TextBefore { get => _dataSource.TextBefore; set => _dataSource.TextBefore = value; }
        #endregion

        #region TextAfter Property
        /// <summary>
        /// Gets or sets the following text.
        /// </summary>
        public string TextAfter { get => _dataSource.TextAfter; set => _dataSource.TextAfter = value; }
        #endregion

        /// <summary>
        /// Creates a calcuted preview text for the user.
        /// </summary>
        public async override Task<string> CalculatePreviewText()
        {
            var ds = DataSource;

            if (ds == null)
            {
                return null;
            }

            // The length is awaited before any values are enumerated, so zero, one and two values
            // can each be handled without reading past the end.
            var length = await ds.GetLength();

            // A zero or negative length gives an empty preview rather than null. Null is kept for
            // a missing data source.
            if (length <= 0)
            {
                return string.Empty;
            }
            else if (length == 1)
            {
                return ds.First();
            }
            else if (length == 2)
            {
                // With exactly two values, the whole sequence is joined.
                return string.Join(@", ", ds);
            }
            else
            {
                // For three or more values, the preview shows the first two values and then the
                // last one, skipping everything in between.
                var returnStringBuilder = new StringBuilder();

                returnStringBuilder.Append(string.Join(@", ", ds.Take(2).ToArray()));
                returnStringBuilder.Append(@", ");
                returnStringBuilder.Append(ds.Last());

                return returnStringBuilder.ToString();
            }
        }
    }
    #endregion

    #region DataFile BarcodeDataSourceWrapper
    /// <summary>
    /// Wrapper class for the <see cref="DataViewBarcodeDataSource"/>.
    /// </summary>
    public class DataFileDataSourceWrapper : BarcodeDataSourceWrapper
    {
        #region Private Fields
        private readonly IBarcodeDiagramItem _item;
        private readonly IEventAggregator _eventAggregator;
        private readonly DataViewBarcodeDataSource _dataSource;
        private readonly ICommand _getDataCommand;
        #endregion

        /// <summary>
        /// Creates a new instance of the <see cref="DataFileDataSourceWrapper"/> class.
        /// </summary>
        /// <param name="item">The <see cref="IBarcodeDiagramItem"/> that with manages this data source.</param>
        /// <param name="dataSource">The <see cref="DataViewBarcodeDataSource"/> this wrapper instance manages.</param>
        /// <param name="eventAggregator">Prism's <see cref="IEventAggregator"/>.</param>
        public DataFileDataSourceWrapper(IBarcodeDiagramItem item, DataViewBarcodeDataSource dataSource, IEventAggregator eventAggregator)
        {
            _item = item;
            _dataSource = dataSource;
            _eventAggregator = eventAggregator;
            // The command has no CanExecute condition, so it is always enabled.
            _getDataCommand = new DelegateCommand(GetData);
        }

        #region GetDataCommand Property
        /// <summary>
        /// Gets the <see cref="DelegateCommand"/> used from the UI to request the user a file.
        /// </summary>
        public ICommand GetDataCommand => _getDataCommand;
        #endregion

        #region DataSource Property
        /// <summary>
        /// Gets the underlaying barcode data source object.
        /// </summary>
        public override IBarcodeDataSource DataSource => _dataSource;
        #endregion

        /// <summary>
        /// Creates a calcuted preview text for the user.
        /// </summary>
        public async override Task<string> CalculatePreviewText()
        {
            var ds = DataSource;

            if (ds == null)
            {
                return null;
            }

            // Reading the data view runs on the thread pool so that a large data file does not
            // block the UI thread while the preview is built.
            return await System.Threading.Tasks.Task.Run(() =>
            {
                var returnValue = new StringBuilder();

                // Four values are read so the preview can tell whether more than three exist
                // without enumerating the whole file. At most three are shown, with ", ..." added
                // only when a fourth value exists.
                var elements = ds.Take(4).ToArray();

                returnValue.Append(string.Join(@", ", elements.Take(3)));

                if (elements.Length == 4)
                {
                    returnValue.Append(@", ...");
                }

                return returnValue.ToString();
            });
        }

        private void GetData()
        {
            // The request carries the data source as the target, together with a callback. The
            // subscriber that supplies a data view passes it back through SetDataSource.
            _eventAggregator.GetEvent<BarcodeDataRequest>().Publish(System.Tuple.Create<IDataSourceTarget, System.Action<DataView>>(_dataSource, SetDataSource));
        }

        private void SetDataSource(DataView dataView)
        {
            // The wrapped data source object stays the same; only the view it reads from is
            // replaced.
            _dataSource.ChangeDataSource(dataView);
        }
    }
    #endregion
}
