/*
 * Code-behind for a barcode warning user control; its constructor only loads the control's XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using Unity;

namespace TalbeRia.Infrastructure.Views
{
    /// <summary>
    /// Interaction logic for BarcodeWarningView.xaml
    /// </summary>
    public partial class BarcodeWarningView : UserControl
    {
        public BarcodeWarningView()
        {
            InitializeComponent();
        }
    }
}
