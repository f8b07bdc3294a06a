// Stand-in for Telerik UI for WPF: the character formatting of a style or span
// (Telerik.Windows.Documents.Model.Styles.SpanProperties). Reading gives the value in force:
// the one set here, else the inherited one, else the default below.
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders;

namespace Telerik.Windows.Documents.Model.Styles
{
	public class SpanProperties
	{
		private static readonly FontFamily s_DefaultFontFamily = new FontFamily("Segoe UI");

		internal SpanProperties(LocalValues values)
		{
			Values = values;
		}

		public FontFamily FontFamily
		{
			get { return Values.Get(s_DefaultFontFamily); }
			set { Values.Set(value); }
		}

		/// <summary>
		/// In device-independent pixels; 16 is 12 points.
		/// </summary>
		public double FontSize
		{
			get { return Values.Get(16.0); }
			set { Values.Set(value); }
		}

		public FontWeight FontWeight
		{
			get { return Values.Get(FontWeights.Normal); }
			set { Values.Set(value); }
		}

		public FontStyle FontStyle
		{
			get { return Values.Get(FontStyles.Normal); }
			set { Values.Set(value); }
		}

		public Color ForeColor
		{
			get { return Values.Get(Colors.Black); }
			set { Values.Set(value); }
		}

		public IUnderlineUIDecorationProvider UnderlineDecoration
		{
			get { return Values.Get(UnderlineTypes.None); }
			set { Values.Set(value); }
		}

		public bool Strikethrough
		{
			get { return Values.Get(false); }
			set { Values.Set(value); }
		}

		public BaselineAlignment BaselineAlignment
		{
			get { return Values.Get(BaselineAlignment.Baseline); }
			set { Values.Set(value); }
		}

		internal LocalValues Values { get; }
	}
}
