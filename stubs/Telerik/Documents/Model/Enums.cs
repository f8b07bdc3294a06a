// Stand-in for Telerik UI for WPF: value kinds of the document model
// (Telerik.Windows.Documents.Model BaselineAlignment and LineSpacingType).
namespace Telerik.Windows.Documents.Model
{
	public enum BaselineAlignment
	{
		Baseline,
		Subscript,
		Superscript,
	}

	/// <summary>
	/// Auto: the line spacing is a multiple of the line's height. Exact: it is a height in
	/// device-independent pixels.
	/// </summary>
	public enum LineSpacingType
	{
		Auto,
		Exact,
	}
}
