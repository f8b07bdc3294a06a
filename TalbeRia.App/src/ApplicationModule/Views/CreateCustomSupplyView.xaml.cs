/*
 * Code-behind for the custom supply view; it loads its XAML and supplies a mouse handler that
 * drops keyboard focus.
 */
using TalbeRia.Controls;
using System.Windows.Input;

namespace TalbeRia.App.ApplicationModule.Views
{
    /// <summary>
    /// Interaction logic for CreateCustomSupplyView.xaml
    /// </summary>
    public partial class CreateCustomSupplyView : HeaderedView
    {
        public CreateCustomSupplyView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clearing focus takes it from a focused text box, which ends editing when the user clicks
        /// elsewhere.
        /// </summary>
        void OnClickAwayFromTextbox(object sender, MouseButtonEventArgs e)
        {
            Keyboard.ClearFocus();
        }
    }
}
