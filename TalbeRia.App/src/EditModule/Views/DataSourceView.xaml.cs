namespace TalbeRia.App.EditModule.Views
{
    /// <summary>
    /// Interaction logic for DataSourceView.xaml
    /// </summary>
    public partial class DataSourceView
    {
        /// <summary>
        /// Markup-only view; all behaviour lives in the XAML.
        /// </summary>
        public DataSourceView()
        {
            InitializeComponent();
        }
    }
}
