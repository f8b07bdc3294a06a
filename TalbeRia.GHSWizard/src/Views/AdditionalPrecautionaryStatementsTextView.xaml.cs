/*
 * Code-behind for a WPF user control whose layout and bindings are all declared in its XAML;
 * constructing it only loads that markup.
 */
using System.Windows.Controls;
using TalbeRia.Shared;

namespace TalbeRia.GHSWizard.Views
{
    /// <summary>
    /// Interaction logic for AdditionalPrecautionaryStatementsTextView.xaml
    /// </summary>
    public partial class AdditionalPrecautionaryStatementsTextView: UserControl
    {
        #region Constructors

        public AdditionalPrecautionaryStatementsTextView()
        {
            this.InitializeComponent();
        }

        #endregion
    }
}
