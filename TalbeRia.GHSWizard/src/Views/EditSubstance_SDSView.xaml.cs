/*
 * Code-behind for a ribbon tab view whose content is declared in its XAML; constructing it only
 * loads that markup.
 */
using System.Windows.Controls;
using TalbeRia.Shared;

namespace TalbeRia.GHSWizard.Views
{
    /// <summary>
    /// Interaction logic for EditSubstance_SDSView.xaml
    /// </summary>
    public partial class EditSubstance_SDSView : RibbonViewTab
    {
        #region Constructors

        public EditSubstance_SDSView()
        {
            this.InitializeComponent();
        }

        #endregion
    }
}
