namespace TalbeRia.App.EditModule.Views
{
    /// <summary>
    /// Interaction logic for BarcodeDataView.xaml
    /// </summary>
    public partial class BarcodeDataView
    {
        /// <summary>
        /// Markup-only view; all behaviour lives in the XAML.
        /// </summary>
        public BarcodeDataView()
        {
            InitializeComponent();
        }
    }
}
