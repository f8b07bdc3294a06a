using System.Windows.Controls;
using TalbeRia.App.ApplicationModule.ViewModels;
using Unity;

namespace TalbeRia.App.ApplicationModule.Views
{
    /// <summary>
    /// Interaction logic for AppVersionChangeLogView.xaml
    /// </summary>
    public partial class AppVersionChangeLogView : UserControl
    {
        /// <summary>
        /// Unity injects the view model after construction, and it becomes the DataContext for all
        /// bindings.
        /// </summary>
        [Dependency]
        public AppVersionChangeLogViewModel VM
        {
            set { DataContext = value; }
        }

        /// <summary>
        /// This view only shows content; it has no logic of its own.
        /// </summary>
        public AppVersionChangeLogView()
        {
            InitializeComponent();
        }
    }
}
