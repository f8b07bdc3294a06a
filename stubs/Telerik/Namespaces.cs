// Stand-in for Telerik UI for WPF: namespaces that the program imports without using a type
// from them (EditView.xaml.cs imports Telerik.Windows, CombineConverter.cs imports
// Telerik.Windows.Documents.Extensibility). A namespace exists only through a type in it.
namespace Telerik.Windows
{
	internal static class NamespaceMarker
	{
	}
}

namespace Telerik.Windows.Documents.Extensibility
{
	internal static class NamespaceMarker
	{
	}
}
