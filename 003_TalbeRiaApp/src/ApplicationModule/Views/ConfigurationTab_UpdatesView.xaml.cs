using TalbeRia.Infrastructure;
using TalbeRia.Shared;
using System.Windows;
using System.Windows.Controls;
using TalbeRia.App.ApplicationModule.ViewModels;
using Unity;

namespace TalbeRia.App.ApplicationModule.Views
{
    /// <summary>
    /// Interaction logic for ConfigurationTab_UpdatesView.xaml
    /// </summary>
    public partial class ConfigurationTab_UpdatesView : RibbonViewTab
    {
        /// <summary>
        /// Unity injects the view model after construction, and it becomes the DataContext for all
        /// bindings.
        /// </summary>
        [Dependency]
        public ConfigurationTab_UpdatesViewModel VM
        {
            set { DataContext = value; }
        }

        /// <summary>
        /// The change log shown when the view model raises its interaction.
        /// </summary>
        [Dependency]
        public AppVersionChangeLogView ChangeLogView
        {
            set { changeLogPopup.WindowContent = value; }
        }

        public ConfigurationTab_UpdatesView()
        {
            // Layout and bindings come from the XAML; this tab adds no code-behind logic.
            InitializeComponent();
        }
    }
}
