using System.Windows.Controls;

using TalbeRia.Shared;

namespace TalbeRia.App.EditModule.Views
{
    /// <summary>
    /// Interaction logic for DataSourceManagementView.xaml
    /// </summary>
    public partial class DataSourceManagementView : RibbonViewTab
    {
        public DataSourceManagementView()
        {
            InitializeComponent();

            //Display row number on the leftmost column in csv
            csvViewer.LoadingRow += ( sender, args ) =>
            {
                // GetIndex is zero-based, so the first row shows 1.
                args.Row.Header = args.Row.GetIndex() + 1;
            };
        }
    }
}
