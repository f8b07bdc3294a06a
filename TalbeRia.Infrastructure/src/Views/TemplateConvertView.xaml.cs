/*
 * Code-behind that only loads the view's XAML-defined content.
 */
using System.Windows.Controls;

namespace TalbeRia.Infrastructure.Views
{
	public partial class TemplateConvertView : UserControl
	{
		public TemplateConvertView()
		{
			InitializeComponent();
		}
	}
}
