/*
 * Code-behind for a printer settings user control; its constructor only loads the control's XAML
 * markup.
 */
using System.Windows.Controls;

namespace TalbeRia.Infrastructure.Views
{
    /// <summary>
    /// Interaction logic for ChangePrinterSettingsView.xaml
    /// </summary>
    public partial class ChangePrinterSettingsView : UserControl
    {
        public ChangePrinterSettingsView()
        {
            InitializeComponent();
        }
    }
}
