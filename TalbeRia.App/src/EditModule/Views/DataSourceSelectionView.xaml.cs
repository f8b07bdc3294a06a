/*
 * Code-behind for the data-source selection view; when a numeric text box loses focus, pending
 * edits in the filter element's binding group are committed.
 */
using System.Windows;

namespace TalbeRia.App.EditModule.Views
{
    /// <summary>
    /// Interaction logic for DataSourceSelectionView.xaml
    /// </summary>
    public partial class DataSourceSelectionView
    {
        public DataSourceSelectionView()
        {
            InitializeComponent();
        }

        private void NumericTextBox_LostFocus( object sender, RoutedEventArgs e )
        {
            filterElement.BindingGroup.CommitEdit();
        }
    }
}
