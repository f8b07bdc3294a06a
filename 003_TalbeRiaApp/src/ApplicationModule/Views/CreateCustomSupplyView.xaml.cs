using TalbeRia.Controls;
using System.Windows.Input;
using TalbeRia.App.ApplicationModule.ViewModels;
using Unity;

namespace TalbeRia.App.ApplicationModule.Views
{
    /// <summary>
    /// Interaction logic for CreateCustomSupplyView.xaml
    /// </summary>
    public partial class CreateCustomSupplyView : HeaderedView
    {
        /// <summary>
        /// Unity injects the view model after construction, and it becomes the DataContext for all
        /// bindings.
        /// </summary>
        [Dependency]
        public CreateCustomSupplyViewModel VM
        {
            set { DataContext = value; }
        }

        public CreateCustomSupplyView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clearing keyboard focus when clicking outside a text box makes it lose focus, so edits
        /// that commit on lost focus are applied.
        /// </summary>
        void OnClickAwayFromTextbox(object sender, MouseButtonEventArgs e)
        {
            Keyboard.ClearFocus();
        }
    }
}
