/*
 * Code-behind for the data-source options view; its constructor just builds the content declared
 * in XAML.
 */
using TalbeRia.App.EditModule.ViewModels;

namespace TalbeRia.App.EditModule.Views
{
    /// <summary>
    /// Interaction logic for DataSourceOptionsView.xaml
    /// </summary>
    public partial class DataSourceOptionsView
    {
        public DataSourceOptionsView()
        {
            InitializeComponent();
        }
    }
}
