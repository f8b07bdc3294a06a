// Stand-in for Telerik UI for WPF: the linear barcodes (Telerik.Windows.Controls.Barcode). A
// renderer, so a plain stand-in: the controls hold their text and settings and draw nothing.
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Barcode
{
	public abstract class BarcodeBase : Control
	{
		public string Text { get; set; }

		public bool RenderChecksum { get; set; }
	}

	public class RadBarcode128 : BarcodeBase
	{
	}

	public class RadBarcode39 : BarcodeBase
	{
	}

	public class RadBarcodeEAN13 : BarcodeBase
	{
	}

	public class RadBarcodeEAN8 : BarcodeBase
	{
	}

	public class RadBarcodeUPCA : BarcodeBase
	{
	}
}
