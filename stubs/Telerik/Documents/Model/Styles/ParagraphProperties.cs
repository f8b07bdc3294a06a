// Stand-in for Telerik UI for WPF: the paragraph formatting of a style or paragraph
// (Telerik.Windows.Documents.Model.Styles.ParagraphProperties). Reading gives the value in
// force: the one set here, else the inherited one, else the default below.
using Telerik.Windows.Documents.Layout;

namespace Telerik.Windows.Documents.Model.Styles
{
	public class ParagraphProperties
	{
		internal ParagraphProperties(LocalValues values)
		{
			Values = values;
		}

		public RadTextAlignment TextAlignment
		{
			get { return Values.Get(RadTextAlignment.Left); }
			set { Values.Set(value); }
		}

		/// <summary>
		/// A multiple of the line's height when LineSpacingType is Auto, else device-independent
		/// pixels.
		/// </summary>
		public double LineSpacing
		{
			get { return Values.Get(1.0); }
			set { Values.Set(value); }
		}

		public LineSpacingType LineSpacingType
		{
			get { return Values.Get(LineSpacingType.Auto); }
			set { Values.Set(value); }
		}

		public double SpacingBefore
		{
			get { return Values.Get(0.0); }
			set { Values.Set(value); }
		}

		public double SpacingAfter
		{
			get { return Values.Get(0.0); }
			set { Values.Set(value); }
		}

		internal LocalValues Values { get; }
	}
}
