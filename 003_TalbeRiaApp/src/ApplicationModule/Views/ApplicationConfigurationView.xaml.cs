using TalbeRia.Infrastructure;
using TalbeRia.Shared;
using System.Windows;
using System.Windows.Controls;
using TalbeRia.App.ApplicationModule.ViewModels;
using Unity;


namespace TalbeRia.App.ApplicationModule.Views
{
    /// <summary>
    /// Interaction logic for ApplicationConfigurationView.xaml
    /// </summary>
    public partial class ApplicationConfigurationView : UserControl
    {
        /// <summary>
        /// Unity injects the view model after construction, and it becomes the DataContext for all
        /// bindings.
        /// </summary>
        [Dependency]
        public ApplicationConfigurationViewModel VM
        {
            set { DataContext = value; }
        }

        public ApplicationConfigurationView()
        {
            // Layout and bindings come from the XAML; no code-behind logic.
            InitializeComponent();
        }
    }
}
