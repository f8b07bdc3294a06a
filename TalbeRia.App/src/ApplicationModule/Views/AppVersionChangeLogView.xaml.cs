/*
 * Code-behind for the change-log view; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace TalbeRia.App.ApplicationModule.Views
{
    /// <summary>
    /// Interaction logic for AppVersionChangeLogView.xaml
    /// </summary>
    public partial class AppVersionChangeLogView : UserControl
    {
        public AppVersionChangeLogView()
        {
            InitializeComponent();
        }
    }
}
