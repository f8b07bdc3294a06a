// Stand-in for Neodynamic Barcode Professional for WPF: namespaces that the program imports
// without using a type from them (EditViewModel.cs imports Neodynamic.WPF.SDK,
// BarcodeTextOptions.cs imports Neodynamic.WPF.Barcode). A namespace exists only through a type
// in it.
namespace Neodynamic.WPF.SDK
{
	internal static class NamespaceMarker
	{
	}
}

namespace Neodynamic.WPF.Barcode
{
	internal static class NamespaceMarker
	{
	}
}
