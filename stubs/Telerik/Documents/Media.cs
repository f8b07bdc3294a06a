// Stand-in for Telerik UI for WPF: unit conversions of the document model
// (Telerik.Windows.Documents.Media.Unit). Points are 1/72 inch, device-independent pixels 1/96.
namespace Telerik.Windows.Documents.Media
{
	public static class Unit
	{
		public static double PointToDip(double points)
		{
			return points * 96 / 72;
		}

		public static double DipToPoint(double dips)
		{
			return dips * 72 / 96;
		}
	}
}
