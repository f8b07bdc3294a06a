using TalbeRia.Controls;
using TalbeRia.Controls.Diagrams;
using TalbeRia.Core;
using TalbeRia.Infrastructure;
using TalbeRia.Infrastructure.Model;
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
