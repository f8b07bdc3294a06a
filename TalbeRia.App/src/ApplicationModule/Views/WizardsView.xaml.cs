/*
 * Code-behind for the wizards view, a HeaderedView whose constructor only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;

using TalbeRia.Infrastructure;

namespace TalbeRia.App.ApplicationModule.Views
{
    /// <summary>
    /// Interaction logic for WizardsView.xaml
    /// </summary>
    public partial class WizardsView : Controls.HeaderedView
    {
        public WizardsView()
        {
            InitializeComponent();
        }
    }
}
