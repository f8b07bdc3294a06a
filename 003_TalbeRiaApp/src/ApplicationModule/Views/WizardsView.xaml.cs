using System.Windows;
using System.Windows.Controls;

using TalbeRia.Infrastructure;
using TalbeRia.App.ApplicationModule.ViewModels;
using Unity;

namespace TalbeRia.App.ApplicationModule.Views
{
    /// <summary>
    /// Interaction logic for WizardsView.xaml
    /// </summary>
    public partial class WizardsView : Controls.HeaderedView
    {
        /// <summary>
        /// Unity injects the view model after construction, and it becomes the DataContext for all
        /// bindings.
        /// </summary>
        [Dependency]
        public WizardsViewModel VM
        {
            set { DataContext = value; }
        }

        public WizardsView()
        {
            // Layout and bindings come from the XAML; no code-behind logic.
            InitializeComponent();
        }
    }
}
