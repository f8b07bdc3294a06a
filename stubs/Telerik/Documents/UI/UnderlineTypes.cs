// Stand-in for Telerik UI for WPF: the underline kinds of a span
// (Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders). Each kind is one shared
// instance, so kinds compare by reference.
namespace Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders
{
	public interface IUnderlineUIDecorationProvider
	{
	}

	public static class UnderlineTypes
	{
		public static readonly IUnderlineUIDecorationProvider None = new UnderlineType();

		public static readonly IUnderlineUIDecorationProvider Line = new UnderlineType();

		private class UnderlineType : IUnderlineUIDecorationProvider
		{
		}
	}
}
