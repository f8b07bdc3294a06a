/*
 * Hosts a Telerik barcode control inside a diagram item's visual, and builds a new control of the
 * matching kind each time the barcode type changes. Text and foreground changes are kept in fields
 * as well as applied, so a barcode created later, or rebuilt for a new type, gets them. The visual
 * is a ContentPresenter whose Content is swapped for each new barcode.
 */
namespace TalbeRia.Controls.Diagrams.Visuals.Telerik
{
    #region Using Directives
    using System.Drawing;
    using System.Windows;
    using System.Windows.Controls;
    using global::Telerik.Windows.Controls;
    using global::Telerik.Windows.Controls.Barcode;
    using Splat;
    #endregion

    public class TelerikBarcodeDiagramItem : WpfBarcodeDiagramItem
    {
        #region Private fields

        private BarcodeBase _telerikBarcode;
        private string _text;
        /// <summary>
        /// Nullable, so a colour that was never set is not confused with any real colour.
        /// </summary>
        private Color? _foreground;
        #endregion

        public TelerikBarcodeDiagramItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads the checksum setting from the current barcode instead of keeping a value of its
        /// own.
        /// </summary>
        public override bool AddChecksum => _telerikBarcode.RenderChecksum;

        protected override void OnTypeChanged(string oldType, string newType)
        {
            CreateBarcode(newType);
        }

        protected override void OnTextChanged(string oldText, string newText)
        {
            // Text and colour changes are stored and applied once a barcode exists.
            _text = newText;
            if (_telerikBarcode == null)
                return;

            _telerikBarcode.Text = newText;
        }

        protected override void OnForegroundChanged(Color oldForeground, Color newForeground)
        {
            _foreground = newForeground;
            if (_telerikBarcode == null)
                return;

            _telerikBarcode.Foreground = newForeground.ToNativeBrush();
        }

        protected override FrameworkElement CreateVisual()
        {
            // Pixel snapping keeps the edges of the bars on device pixels.
            return new ContentPresenter
            {
                SnapsToDevicePixels = true
            };
        }

        /// <summary>
        /// Shows the barcode of the type the item starts with.
        /// </summary>
        private void InitializeComponent()
        {
            CreateBarcode(Type);
        }

        /// <summary>
        /// A new barcode receives the text and foreground set earlier.
        /// </summary>
        private void CreateBarcode(string type)
        {
            // Type names match exactly and case-sensitively. Any other value, null included,
            // leaves no barcode, so the presenter shows nothing.
            switch (type)
            {
                case "Code128":
                    _telerikBarcode = new RadBarcode128();
                    break;
                case "Code39":
                    _telerikBarcode = new RadBarcode39();
                    break;
                case "EAN13":
                    _telerikBarcode = new RadBarcodeEAN13();
                    break;
                case "EAN8":
                    _telerikBarcode = new RadBarcodeEAN8();
                    break;
                case "UPCA":
                    _telerikBarcode = new RadBarcodeUPCA();
                    break;
                default:
                    _telerikBarcode = null;
                    break;
            }

            if (_telerikBarcode != null)
            {
                // A null text is skipped, so the new control keeps its own default text.
                if (_text != null)
                    _telerikBarcode.Text = _text;
                if (_foreground.HasValue)
                    _telerikBarcode.Foreground = _foreground.Value.ToNativeBrush();
            }

            (_visual as ContentPresenter).Content = _telerikBarcode;
        }
    }
}
