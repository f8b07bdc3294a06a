/*
 * Code-behind for a missing-printer warning control that loads its XAML and handles link
 * navigation requests.
 */
using TalbeRia.Shared.Utils;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace TalbeRia.Infrastructure.Views
{
    /// <summary>
    /// Interaction logic for MissingPrinterWarningView.xaml
    /// </summary>
    public partial class MissingPrinterWarningView : UserControl
    {
        public MissingPrinterWarningView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens the requested Uri, converted to text, in the default browser through OSUtils.
        /// </summary>
        private void OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            OSUtils.OpenInDefaultBrowser(e.Uri.ToString());
        }
    }
}
