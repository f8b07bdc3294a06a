/*
 * Shows a diagram barcode item through a BarcodeProfessional WPF control and maps the item's type
 * string, text, color, size, font and checksum settings onto that control. CreateVisual builds the
 * control. The other members dereference barcodeElement, so they rely on CreateVisual having run
 * first. Item sizes arrive in device-independent pixels, 96 per inch. SetSize converts them to
 * inches and subtracts the quiet zone and the measured caption height before handing the rest to
 * FitBarcodeToSize. Changes that alter the caption height go through InvalidateBarcodeSize, which
 * first re-measures the caption and then re-fits the bars to the current item Size.
 */
using Neodynamic.WPF;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Splat;
using TalbeRia.Controls.Utils;
using TalbeRia.Controls.Diagrams.Visuals.BarcodeOptions;
using TalbeRia.Core.Diagrams.Base;

namespace TalbeRia.Controls.Diagrams.Visuals
{
    public class NeoBarcodeDiagramItem : WpfBarcodeDiagramItem, IWpfBarcodeItemPresenter
    {
        #region Private Static Fields
        /// <summary>
        /// For these symbologies SetSize leaves the caption height inside the fit height instead of
        /// subtracting it.
        /// </summary>
        private static readonly ISet<Symbology> noTextSet;
        /// <summary>
        /// For these symbologies SetSize subtracts the quiet zone and OnTypeChanged keeps the
        /// control's default quiet zone. Every other symbology gets a zero quiet zone.
        /// </summary>
        private static readonly ISet<Symbology> quietZoneSet;

        /// <summary>
        /// Maps the item's Type string to a symbology, with several spellings for the same code,
        /// for example "Data Matrix" and "DataMatrix". OnTypeChanged uses the indexer, so a string
        /// that is not listed throws KeyNotFoundException.
        /// </summary>
        private static readonly IDictionary<string, Symbology> typesMap;
        #endregion



        #region Private Fields
        /// <summary>
        /// Created in CreateVisual and returned as the item's visual; every other member reads or
        /// writes it.
        /// </summary>
        private BarcodeProfessional barcodeElement;
        /// <summary>
        /// Caption height in inches, or zero while the code text is hidden. SetSize subtracts it
        /// from the available height.
        /// </summary>
        private double measuredHeight;

        /// <summary>
        /// Factories for the per-symbology Options object. The map is built per instance because
        /// each lambda captures this.
        /// </summary>
        private Dictionary<Symbology, Func<IBarcodeOptions>> mOptionsMap;
        #endregion



        #region Constructor
        static NeoBarcodeDiagramItem()
        {
            noTextSet = new HashSet<Symbology>(new Symbology[]
            {
                Symbology.DataMatrix,
                Symbology.QRCode,
                Symbology.MicroQRCode,
                Symbology.PDF417,
            });

            quietZoneSet = new HashSet<Symbology>(new Symbology[]
            {
                Symbology.UPCA,
                Symbology.EAN13,
                Symbology.EAN8,
            });

            typesMap = new Dictionary<string, Symbology>
            {
                {"Code128", Symbology.Code128 },
                {"Code39", Symbology.Code39 },
                {"UPC-A", Symbology.UPCA },
                {"UPC-E", Symbology.UPCE },
                {"EAN-13", Symbology.EAN13 },
                {"EAN-8", Symbology.EAN8 },
                {"PDF417", Symbology.PDF417 },
                {"QR Code", Symbology.QRCode },
                {"MicroQR Code", Symbology.MicroQRCode },
                {"Data Matrix", Symbology.DataMatrix },
                // The names the app's barcode list gives the item's Type.
                {"UpcEanExtensions", Symbology.UpcEanExtensions },
                {"InterleavedTwoOfFive", Symbology.InterleavedTwoOfFive },
                {"Code39Extended", Symbology.Code39Extended },
                {"Code39Mod43", Symbology.Code39Mod43 },
                {"Code39ExtendedMod43", Symbology.Code39ExtendedMod43 },
                {"Code93", Symbology.Code93 },
                {"DataMatrix", Symbology.DataMatrix },
                {"MicroPdf417", Symbology.MicroPdf417 },
                {"Pdf417", Symbology.PDF417 },
                {"QRCode", Symbology.QRCode },
            };
        }

        /// <summary>
        /// The options map must exist before any type change, because OnTypeChanged looks the new
        /// symbology up in it.
        /// </summary>
        public NeoBarcodeDiagramItem()
            : base()
        {
            InitializeOptionsMap();
        }
        #endregion



        #region Public Overrides Properties
        /// <summary>
        /// Read-only here; the value lives on the control and is written through RenderChecksum or
        /// forced off for Code39 in OnTypeChanged.
        /// </summary>
        public override bool AddChecksum 
        { 
            get => barcodeElement.AddChecksum;
        }
        #endregion



        #region Public Methods
        /// <summary>
        /// The caption is measured before SetSize runs, because SetSize reads measuredHeight.
        /// Passing the unchanged Size re-fits the bars to the new caption height.
        /// </summary>
        public void InvalidateBarcodeSize()
        {
            this.UpdateMeasuredHeight();
            this.SetSize(this.Size);
        }
        #endregion



        #region Protected Methods
        /// <summary>
        /// Inch units for bars and fonts are why SetSize divides by 96 and ModuleWidth multiplies
        /// the quiet zone by 96. Start/stop characters and checksum digits are hidden from the
        /// caption by default.
        /// </summary>
        protected override FrameworkElement CreateVisual()
        {
            this.barcodeElement = new BarcodeProfessional();
            this.barcodeElement.SnapsToDevicePixels = true;
            this.barcodeElement.Background = null;
            this.barcodeElement.BarcodeUnit = BarcodeUnit.Inch;
            this.barcodeElement.FontUnit = FontUnit.Inch;
            this.barcodeElement.DisplayStartStopChar = false;
            this.barcodeElement.DisplayChecksum = false;

            // Measured here so the first SetSize already has a caption height to subtract.
            this.UpdateMeasuredHeight();

            return this.barcodeElement;
        }

        /// <summary>
        /// Example with an EAN13 item of 192×144 px, a 0.1 in quiet zone on each side and a 0.2 in
        /// caption: width 2 − 0.2 = 1.8 in, height 1.5 − 0.2 − 0.2 = 1.1 in.
        /// </summary>
        protected override void SetSize(System.Drawing.SizeF size)
        {
            var barcodeQuietZone = this.barcodeElement.QuietZone;
            double wInch = size.Width / 96;
            double hInch = size.Height / 96;

            if (quietZoneSet.Contains(this.barcodeElement.Symbology))
            {
                wInch -= barcodeQuietZone.Left + barcodeQuietZone.Right;
                hInch -= barcodeQuietZone.Top + barcodeQuietZone.Bottom;
            }

            if (!noTextSet.Contains(this.barcodeElement.Symbology))
            {
                hInch -= this.measuredHeight;
            }
            
            // A small item can drive the result to zero or below; clamping to the smallest
            // positive double keeps the fit size positive.
            wInch = Math.Max(wInch, double.Epsilon);
            hInch = Math.Max(hInch, double.Epsilon);
            
            this.barcodeElement.FitBarcodeToSize = new System.Windows.Size(wInch, hInch);
        }

        protected override void OnTypeChanged(string oldType, string newType)
        {
            // Symbology is set first because the Code39 check, the options lookup and the
            // quiet-zone choice below all read it.
            this.barcodeElement.Symbology = typesMap[newType];

            if (this.barcodeElement.Symbology == Symbology.Code39)
            {
                this.barcodeElement.AddChecksum = false;
            }

            // A symbology without an entry keeps whatever Options object the item already had.
            if (mOptionsMap.TryGetValue(this.barcodeElement.Symbology, out Func<IBarcodeOptions> func))
            {
                this.Options = func();
            }

            if (!quietZoneSet.Contains(this.barcodeElement.Symbology))
            {
                this.barcodeElement.QuietZone = new Thickness(0);
            }
            else
            {
                // ClearValue restores the control's default quiet zone rather than a value left
                // over from an earlier type.
                this.barcodeElement.ClearValue(BarcodeProfessional.QuietZoneProperty);
            }

            // Re-fits because both the quiet zone and the caption rule may have changed with the
            // symbology.
            InvalidateBarcodeSize();
        }

        /// <summary>
        /// Code is only set on the control's dispatcher thread. From another thread the update is
        /// queued with BeginInvoke and lands later. measuredHeight is not refreshed here; it
        /// changes on the next InvalidateBarcodeSize.
        /// </summary>
        protected override void OnTextChanged(string oldText, string newText)
        {
            if (this.barcodeElement.Dispatcher.CheckAccess())
            {
                this.barcodeElement.Code = newText;
            }
            else
            {
                this.barcodeElement.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.barcodeElement.Code = newText;
                }));
            }
        }

        protected override void OnForegroundChanged(System.Drawing.Color oldForeground, System.Drawing.Color newForeground)
        {
            // One color drives both the control's Foreground brush and its BarColor.
            this.barcodeElement.Foreground = newForeground.ToNativeBrush();
            this.barcodeElement.BarColor = newForeground.ToNative();
        }
        #endregion



        #region Private Methods
        /// <summary>
        /// Measures the current Code with the control's font settings. The height is divided by 96
        /// to bring it into the inch units SetSize uses; for example, 19.2 becomes 0.2.
        /// </summary>
        private void UpdateMeasuredHeight()
        {
            if (this.barcodeElement.DisplayCode)
            {
                this.measuredHeight = VisualUtils.MeasureString(this.barcodeElement.Code, this.barcodeElement.FontFamily, this.barcodeElement.FontSize, this.barcodeElement.FontStyle, this.barcodeElement.FontWeight, this.barcodeElement.FontStretch).Height;
                this.measuredHeight /= 96;
            }
            else
            {
                this.measuredHeight = 0;
            }
        }

        /// <summary>
        /// The Func wrappers build a fresh options object on each type change instead of sharing
        /// one instance across types.
        /// </summary>
        private void InitializeOptionsMap()
        {
            this.mOptionsMap = new Dictionary<Symbology, Func<IBarcodeOptions>>
            {
                { Symbology.Code39, () => new BarcodeCode39Options(this) },
                { Symbology.Code128, () => new BarcodeBearerBarsOptions(this) },
                { Symbology.UPCA, () => new BarcodeTextOptions(this) },
                { Symbology.UPCE, () => new BarcodeTextOptions(this) },
                { Symbology.EAN13, () => new BarcodeTextOptions(this) },
                { Symbology.EAN8, () => new BarcodeTextOptions(this) },
                { (Symbology)36, () => new BarcodeBearerBarsOptions(this) },
                { (Symbology)76, () => new BarcodeMovableTextOptions(this) },
            };
        }
        #endregion



        #region IWpfBarcodeItemPresenter Interface Implementation

        #region TextExtensions
        /// <summary>
        /// A null font family clears the local value, so the control falls back to its default font
        /// instead of storing null.
        /// </summary>
        FontFamily IWpfBarcodeItemPresenter.FontFamily 
        { 
            get => this.barcodeElement.FontFamily;
            set
            {
                if (value != null)
                {
                    this.barcodeElement.FontFamily = value;
                }
                else
                {
                    this.barcodeElement.ClearValue(BarcodeProfessional.FontFamilyProperty);
                }
                InvalidateBarcodeSize();
            } 
        }

        /// <summary>
        /// Font size, weight and style change the caption height, so each setter re-fits the
        /// barcode.
        /// </summary>
        double IWpfBarcodeItemPresenter.FontSize 
        { 
            get => this.barcodeElement.FontSize; 
            set
            {
                this.barcodeElement.FontSize = value;
                InvalidateBarcodeSize();
            } 
        }

        FontWeight IWpfBarcodeItemPresenter.FontWeight 
        { 
            get => this.barcodeElement.FontWeight;
            set
            {
                this.barcodeElement.FontWeight = value;
                InvalidateBarcodeSize();
            }
        }

        FontStyle IWpfBarcodeItemPresenter.FontStyle 
        { 
            get => this.barcodeElement.FontStyle;
            set
            {
                this.barcodeElement.FontStyle = value;
                InvalidateBarcodeSize();
            }
        }

        /// <summary>
        /// The getter reduces both the top and bottom variants to their horizontal part and throws
        /// NotSupportedException for any other alignment. The setter keeps the current vertical
        /// side, so TopCenter set to Left becomes TopLeft. A value outside the four cases leaves
        /// the alignment unchanged.
        /// </summary>
        TextAlignment IWpfBarcodeItemPresenter.TextAlignment 
        { 
            get => this.barcodeElement.CodeAlignment switch
            {
                Alignment.TopCenter or Alignment.BottomCenter => TextAlignment.Center,
                Alignment.TopLeft or Alignment.BottomLeft => TextAlignment.Left,
                Alignment.TopRight or Alignment.BottomRight => TextAlignment.Right,
                Alignment.TopJustify or Alignment.BottomJustify => TextAlignment.Justify,
                _ => throw new NotSupportedException(),
            };
            set
            {
                var isTop = 
                    (this.barcodeElement.CodeAlignment == Alignment.TopCenter) || 
                    (this.barcodeElement.CodeAlignment == Alignment.TopLeft) || 
                    (this.barcodeElement.CodeAlignment == Alignment.TopRight) || 
                    (this.barcodeElement.CodeAlignment == Alignment.TopJustify);

                switch (value)
                {
                    case TextAlignment.Left:
                        this.barcodeElement.CodeAlignment = isTop ? Alignment.TopLeft : Alignment.BottomLeft;
                        break;
                    case TextAlignment.Right:
                        this.barcodeElement.CodeAlignment = isTop ? Alignment.TopRight : Alignment.BottomRight;
                        break;
                    case TextAlignment.Center:
                        this.barcodeElement.CodeAlignment = isTop ? Alignment.TopCenter : Alignment.BottomCenter;
                        break;
                    case TextAlignment.Justify:
                        this.barcodeElement.CodeAlignment = isTop ? Alignment.TopJustify : Alignment.BottomJustify;
                        break;
                    default:
                        break;
                };
            }
        }

        /// <summary>
        /// Showing or hiding the code toggles measuredHeight between the caption height and zero,
        /// so the barcode is re-fitted.
        /// </summary>
        bool IWpfBarcodeItemPresenter.ShowText 
        { 
            get => this.barcodeElement.DisplayCode; 
            set
            {
                this.barcodeElement.DisplayCode = value;
                InvalidateBarcodeSize();
            } 
        }

        /// <summary>
        /// No re-fit here; only DisplayCode enters measuredHeight.
        /// </summary>
        bool IWpfBarcodeItemPresenter.ShowChecksum 
        { 
            get => this.barcodeElement.DisplayChecksum; 
            set
            {
                this.barcodeElement.DisplayChecksum = value;
            }
        }

        bool IWpfBarcodeItemPresenter.RenderChecksum 
        { 
            get => this.barcodeElement.AddChecksum;
            set
            {
                this.barcodeElement.AddChecksum = value;
            }
        }

        /// <summary>
        /// The checksum side is the vertical half of CodeAlignment. The setter keeps the horizontal
        /// half, so BottomLeft set to Above becomes TopLeft.
        /// </summary>
        BarcodeChecksumPosition IWpfBarcodeItemPresenter.ChecksumPosition 
        { 
            get => this.barcodeElement.CodeAlignment switch
            {
                Alignment.TopCenter or 
                Alignment.TopLeft or 
                Alignment.TopRight or 
                Alignment.TopJustify => BarcodeChecksumPosition.Above,
                
                Alignment.BottomCenter or 
                Alignment.BottomLeft or 
                Alignment.BottomRight or 
                Alignment.BottomJustify => BarcodeChecksumPosition.Below,

                _ => throw new NotSupportedException(),
            };
            set
            {
                var previousAlignment = this.barcodeElement.CodeAlignment;
                switch (this.barcodeElement.CodeAlignment)
                {
                    case Alignment.TopCenter:
                    case Alignment.BottomCenter:
                        this.barcodeElement.CodeAlignment = value == BarcodeChecksumPosition.Above ? Alignment.TopCenter : Alignment.BottomCenter;
                        break;
                    case Alignment.TopLeft:
                    case Alignment.BottomLeft:
                        this.barcodeElement.CodeAlignment = value == BarcodeChecksumPosition.Above ? Alignment.TopLeft : Alignment.BottomLeft;
                        break;
                    case Alignment.TopRight:
                    case Alignment.BottomRight:
                        this.barcodeElement.CodeAlignment = value == BarcodeChecksumPosition.Above ? Alignment.TopRight : Alignment.BottomRight;
                        break;
                    case Alignment.TopJustify:
                    case Alignment.BottomJustify:
                        this.barcodeElement.CodeAlignment = value == BarcodeChecksumPosition.Above ? Alignment.TopJustify : Alignment.BottomJustify;
                        break;
                }

                var currentQuietZone = this.barcodeElement.QuietZone;
                if (previousAlignment != this.barcodeElement.CodeAlignment)
                {
                    // When the caption changes side, top and bottom quiet zones swap so the gap
                    // follows the text. For example, (0.1, 0.05, 0.1, 0.2) moved from bottom to
                    // top becomes (0.1, 0.2, 0.1, 0.05).
                    this.barcodeElement.QuietZone = new Thickness(currentQuietZone.Left, currentQuietZone.Bottom, currentQuietZone.Right, currentQuietZone.Top);
                }
            }
        }

        /// <summary>
        /// The distance is the quiet zone on the caption's side: Top for top alignments, Bottom for
        /// bottom alignments. The setter writes only that side and then re-fits.
        /// </summary>
        float IWpfBarcodeItemPresenter.ChecksumDistance
        {
            get => this.barcodeElement.CodeAlignment switch
            {
                Alignment.TopCenter or
                Alignment.TopLeft or
                Alignment.TopRight or
                Alignment.TopJustify => Convert.ToSingle(this.barcodeElement.QuietZone.Top),

                Alignment.BottomCenter or
                Alignment.BottomLeft or
                Alignment.BottomRight or
                Alignment.BottomJustify => Convert.ToSingle(this.barcodeElement.QuietZone.Bottom),

                _ => throw new NotSupportedException(),
            };
            set
            {
                var currentQuietZone = this.barcodeElement.QuietZone;
                switch (this.barcodeElement.CodeAlignment)
                {
                    case Alignment.TopCenter:
                    case Alignment.TopLeft:
                    case Alignment.TopRight:
                    case Alignment.TopJustify:
                        this.barcodeElement.QuietZone = new Thickness(currentQuietZone.Left, value, currentQuietZone.Right, currentQuietZone.Bottom);
                        break;
                    case Alignment.BottomCenter:
                    case Alignment.BottomLeft:
                    case Alignment.BottomRight:
                    case Alignment.BottomJustify:
                        this.barcodeElement.QuietZone = new Thickness(currentQuietZone.Left, currentQuietZone.Top, currentQuietZone.Right, value);
                        break;
                }

                InvalidateBarcodeSize();
            }
        }
        #endregion



        #region BarcodeExtensions
        /// <summary>
        /// Both directions cast by numeric value, so the two BearerBarStyle enums must keep
        /// matching member values.
        /// </summary>
        BearerBarStyle IWpfBarcodeItemPresenter.BearerBars 
        { 
            get => (BearerBarStyle)this.barcodeElement.BearerBarStyle; 
            set
            {
                this.barcodeElement.BearerBarStyle = (Neodynamic.WPF.BearerBarStyle)value;
            }
        }

        float IWpfBarcodeItemPresenter.BearerBarWidth 
        { 
            get => Convert.ToSingle(this.barcodeElement.BearerBarWidth);
            set
            {
                this.barcodeElement.BearerBarWidth = value;
            }
        }

        /// <summary>
        /// The setter stores the new bar width and stops there when the item has no Graph.
        /// Otherwise it removes the fit size so the control measures at its natural size for that
        /// bar width. It adds the quiet zone converted to pixels and resizes the item through an
        /// update-bounds command.
        /// </summary>
        float IWpfBarcodeItemPresenter.ModuleWidth
        {
            get => Convert.ToSingle(this.barcodeElement.BarWidth);
            set
            {
                this.barcodeElement.BarWidth = value;

                if (this.Graph == null) return;

                // Without clearing it, the old FitBarcodeToSize would override the new bar width
                // when the control is measured.
                this.barcodeElement.ClearValue(BarcodeProfessional.FitBarcodeToSizeProperty);
                this.barcodeElement.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));

                var currentSize = this.barcodeElement.DesiredSize;
                var currentQuietZone = this.barcodeElement.QuietZone;
                // Example: a DesiredSize of 150×80 with a 0.1 in quiet zone on every side gives
                // 150 + 19.2 = 169.2 by 80 + 19.2 = 99.2.
                var newSize = new System.Drawing.SizeF
                    (
                        Convert.ToSingle(currentSize.Width + ((currentQuietZone.Left + currentQuietZone.Right) * 96)),
                        Convert.ToSingle(currentSize.Height + ((currentQuietZone.Top + currentQuietZone.Bottom) * 96))
                    );

                this.Graph.ManipulationService.CreateUpdateBoundsCommand(this, new System.Drawing.RectangleF(this.Position, newSize), false, false).Execute();
            }
        }
        #endregion

        #endregion
    }
}
