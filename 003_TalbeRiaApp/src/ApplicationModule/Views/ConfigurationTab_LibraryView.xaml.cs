using TalbeRia.Shared;
using System.Windows.Controls;
using TalbeRia.App.ApplicationModule.ViewModels;
using Unity;

namespace TalbeRia.App.ApplicationModule.Views
{
    /// <summary>
    /// Interaction logic for ConfigurationTab_LibraryView.xaml
    /// </summary>
    public partial class ConfigurationTab_LibraryView : RibbonViewTab
    {
        /// <summary>
        /// Unity injects the view model after construction, and it becomes the DataContext for all
        /// bindings.
        /// </summary>
        [Dependency]
        public ConfigurationTab_LibraryViewModel VM
        {
            set { DataContext = value; }
        }

        /// <summary>
        /// This tab has no code-behind logic; its content and bindings are defined in the markup.
        /// </summary>
        public ConfigurationTab_LibraryView()
        {
            InitializeComponent();
        }
    }
}
