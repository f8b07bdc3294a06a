/*
 * Code-behind for the supply options view; its constructor only builds the content declared in
 * XAML.
 */
using System.Windows.Controls;

using TalbeRia.Core.Diagrams.Data;

namespace TalbeRia.App.EditModule.Views
{
    /// <summary>
    /// Interaction logic for SupplyOptionsView.xaml
    /// </summary>
    public partial class SupplyOptionsView
    {
        public SupplyOptionsView()
        {
            InitializeComponent();
        }
    }
}
