using System.Windows;

namespace TalbeRia.App.EditModule.Views
{
    /// <summary>
    /// Interaction logic for DataSourceRelinkView.xaml
    /// </summary>
    public partial class DataSourceRelinkView
    {
        /// <summary>
        /// Markup-only view; all behaviour lives in the XAML.
        /// </summary>
        public DataSourceRelinkView()
        {
            InitializeComponent();
        }
    }
}
