// Stand-in for Telerik UI for WPF: layout values of the document model
// (Telerik.Windows.Documents.Layout RadTextAlignment and Padding).
namespace Telerik.Windows.Documents.Layout
{
	public enum RadTextAlignment
	{
		Left,
		Right,
		Center,
		Justify,
	}

	/// <summary>
	/// In device-independent pixels.
	/// </summary>
	public struct Padding
	{
		public Padding(double all)
		{
			All = all;
		}

		internal double All { get; }
	}
}
