using TalbeRia.Controls;
using TalbeRia.Controls.Diagrams;
using TalbeRia.Controls.Diagrams.Shapes;
using TalbeRia.Core;
using TalbeRia.Infrastructure;
using TalbeRia.Infrastructure.Model;
using TalbeRia.App.ApplicationModule.ViewModels;
using Unity;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace TalbeRia.App.ApplicationModule.Views
{
    /// <summary>
    /// Interaction logic for CreateLabelView.xaml
    /// </summary>
    public partial class CreateLabelView : Controls.HeaderedView
    {
        /// <summary>
        /// Unity injects the view model after construction, and it becomes the DataContext for all
        /// bindings.
        /// </summary>
        [Dependency]
        public CreateLabelViewModel VM
        {
            set { DataContext = value; }
        }

        public CreateLabelView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clicking empty grid space clears keyboard focus so spin controls and textboxes commit
        /// their values, as they update only on lost focus.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // This is used to clear focus on whatever control had the focus so the spin controls and textboxes update their values on lost_focus.
            Keyboard.ClearFocus();
        }
    }
}
