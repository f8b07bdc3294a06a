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

    /// <summary>
    /// Wraps one Telerik linear barcode inside the presenter returned by CreateVisual, replacing it
    /// whenever the element's type changes.
    /// </summary>
    public class TelerikBarcodeDiagramItem : WpfBarcodeDiagramItem
    {
        #region Private fields

        private BarcodeBase _telerikBarcode;
        #endregion

        public TelerikBarcodeDiagramItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Throws when no barcode exists, such as before a type is set or after an unrecognised
        /// type.
        /// </summary>
        public override bool AddChecksum => _telerikBarcode.RenderChecksum;

        protected override void OnTypeChanged(string oldType, string newType)
        {
            CreateBarcode(newType);
        }

        protected override void OnTextChanged(string oldText, string newText)
        {
            // Text and colour changes arriving before a barcode exists are dropped, not stored.
            if (_telerikBarcode == null)
                return;

            _telerikBarcode.Text = newText;
        }

        protected override void OnForegroundChanged(Color oldForeground, Color newForeground)
        {
            if (_telerikBarcode == null)
                return;

            _telerikBarcode.Foreground = (System.Windows.Media.Brush)newForeground.ToNativeBrush();
        }

        protected override FrameworkElement CreateVisual()
        {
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
        /// A new barcode starts from its own defaults, so text and foreground set earlier are not
        /// copied onto it.
        /// </summary>
        private void CreateBarcode(string type)
        {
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
                // An unrecognised type clears the presenter, leaving the element blank.
                default:
                    _telerikBarcode = null;
                    break;
            }

            (_visual as ContentPresenter).Content = _telerikBarcode;
        }
    }
}
