using System.Windows;
using System.Windows.Controls;
using TalbeRia.App.ApplicationModule.ViewModels;
using Unity;

namespace TalbeRia.App.ApplicationModule.Views
{
    /// <summary>
    /// Interaction logic for StartView.xaml
    /// </summary>
    public partial class StartView : UserControl
    {
        /// <summary>
        /// Unity injects the view model after construction, and it becomes the DataContext for all
        /// bindings.
        /// </summary>
        [Dependency]
        public StartViewModel VM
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

        public StartView()
        {
            // Layout comes from the XAML; no code-behind logic.
            InitializeComponent();
        }
    }
}
