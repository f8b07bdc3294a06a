// Stand-in for Neodynamic Barcode Professional for WPF: the value kinds of its control
// (Neodynamic.WPF Symbology, Alignment, BarcodeUnit, FontUnit, BearerBarStyle), with the members
// the program names; the symbologies the app offers are named as the app names them. The program
// also uses two symbologies by number only, (Symbology)36 and (Symbology)76; they have no name
// here.
namespace Neodynamic.WPF
{
	public enum Symbology
	{
		Code128,
		Code39,
		UPCA,
		UPCE,
		EAN13,
		EAN8,
		PDF417,
		QRCode,
		MicroQRCode,
		DataMatrix,
		UpcEanExtensions,
		InterleavedTwoOfFive,
		Code39Extended,
		Code39Mod43,
		Code39ExtendedMod43,
		Code93,
		MicroPdf417,
	}

	/// <summary>
	/// Where the human-readable code is drawn: above (Top) or below (Bottom) the bars, and how
	/// it is aligned.
	/// </summary>
	public enum Alignment
	{
		TopLeft,
		TopCenter,
		TopRight,
		TopJustify,
		BottomLeft,
		BottomCenter,
		BottomRight,
		BottomJustify,
	}

	public enum BarcodeUnit
	{
		Inch,
	}

	public enum FontUnit
	{
		Inch,
	}

	/// <summary>
	/// The program's own bearer bar kinds (None, Frame, HorizontalRules) are passed in as these.
	/// </summary>
	public enum BearerBarStyle
	{
		None,
		Frame,
		HorizontalRules,
	}
}
