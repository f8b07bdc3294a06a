/*
 * Code-behind for a ribbon tab view that loads its XAML and, when a method-invoked event is
 * raised, deselects every item in the hazard classification list.
 */
using System;
using System.Windows.Controls;
using TalbeRia.Shared;

namespace TalbeRia.GHSWizard.Views
{
    /// <summary>
    /// Interaction logic for EditSubstance_ClassificationView.xaml
    /// </summary>
    public partial class EditSubstance_ClassificationView : RibbonViewTab
    {
        #region Constructors

        public EditSubstance_ClassificationView()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Event methods

        /// <summary>
        /// Handles a method-invoked notification; clearing a selection that is already empty has no
        /// effect.
        /// </summary>
        private void InvokeMethodAction_OnMethodInvoked(object sender, EventArgs e)
        {
            // Clear all the selected items.
            this.hazardClassifications.SelectedItems.Clear();
        }

        #endregion
    }
}
