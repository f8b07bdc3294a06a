// Stand-in for Neodynamic Barcode Professional for WPF: the BarcodeProfessional control
// (Neodynamic.WPF). A renderer, so a plain stand-in: it holds the code and settings given to it
// and draws nothing. Its licence stays in force: no key is made here, the licence owner and key
// given are only kept, and nothing checks them or reports the control as licensed; it always
// runs unlicensed.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Neodynamic.WPF
{
	public class BarcodeProfessional : Control
	{
		/// <summary>
		/// In BarcodeUnit; by default a tenth of an inch on every side.
		/// </summary>
		public static readonly DependencyProperty QuietZoneProperty =
			DependencyProperty.Register(nameof(QuietZone), typeof(Thickness), typeof(BarcodeProfessional), new PropertyMetadata(new Thickness(0.1)));

		/// <summary>
		/// In BarcodeUnit; Size.Empty (the default) leaves the barcode at its own size.
		/// </summary>
		public static readonly DependencyProperty FitBarcodeToSizeProperty =
			DependencyProperty.Register(nameof(FitBarcodeToSize), typeof(Size), typeof(BarcodeProfessional), new PropertyMetadata(Size.Empty));

		public static string LicenseOwner { get; set; }

		public static string LicenseKey { get; set; }

		public Thickness QuietZone
		{
			get { return (Thickness) GetValue(QuietZoneProperty); }
			set { SetValue(QuietZoneProperty, value); }
		}

		public Size FitBarcodeToSize
		{
			get { return (Size) GetValue(FitBarcodeToSizeProperty); }
			set { SetValue(FitBarcodeToSizeProperty, value); }
		}

		public Symbology Symbology { get; set; }

		public string Code { get; set; } = string.Empty;

		public BarcodeUnit BarcodeUnit { get; set; }

		public FontUnit FontUnit { get; set; }

		public bool DisplayCode { get; set; } = true;

		public bool DisplayChecksum { get; set; }

		public bool DisplayStartStopChar { get; set; }

		public bool AddChecksum { get; set; }

		public Alignment CodeAlignment { get; set; } = Alignment.BottomCenter;

		public Color BarColor { get; set; } = Colors.Black;

		/// <summary>
		/// The width of the narrowest bar, in BarcodeUnit.
		/// </summary>
		public double BarWidth { get; set; }

		public BearerBarStyle BearerBarStyle { get; set; }

		public double BearerBarWidth { get; set; }
	}
}
