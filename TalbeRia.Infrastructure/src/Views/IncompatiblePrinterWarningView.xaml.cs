/*
 * Code-behind for an incompatible printer warning control; its constructor only loads the
 * control's XAML markup.
 */
using System.Windows.Controls;

namespace TalbeRia.Infrastructure.Views
{
    /// <summary>
    /// Interaction logic for IncompatiblePrinterWarningView.xaml
    /// </summary>
    public partial class IncompatiblePrinterWarningView : UserControl
    {
        public IncompatiblePrinterWarningView()
        {
            InitializeComponent();
        }
    }
}
