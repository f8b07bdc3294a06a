// Stand-in for Telerik UI for WPF: the base of every element of a RadDocument
// (Telerik.Windows.Documents.Model.DocumentElement). An element knows the element that holds
// it, and so the document it belongs to.
namespace Telerik.Windows.Documents.Model
{
	public abstract class DocumentElement
	{
		internal DocumentElement Parent { get; set; }

		internal virtual RadDocument Document
		{
			get { return Parent?.Document; }
		}
	}
}
