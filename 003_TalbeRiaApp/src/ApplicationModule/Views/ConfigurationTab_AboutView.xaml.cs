using TalbeRia.Infrastructure;
using TalbeRia.Shared;
using System.Windows;
using System.Windows.Controls;
using TalbeRia.App.ApplicationModule.ViewModels;
using Unity;

namespace TalbeRia.App.ApplicationModule.Views
{
    /// <summary>
    /// Interaction logic for ConfigurationTab_AboutView.xaml
    /// </summary>
    public partial class ConfigurationTab_AboutView : RibbonViewTab
    {
        /// <summary>
        /// Unity injects the view model after construction, and it becomes the DataContext for all
        /// bindings.
        /// </summary>
        [Dependency]
        public ConfigurationTab_AboutViewModel VM
        {
            set { DataContext = value; }
        }

        public ConfigurationTab_AboutView()
        {
            // Layout and bindings come from the XAML; this tab adds no code-behind logic.
            InitializeComponent();
        }
    }
}
