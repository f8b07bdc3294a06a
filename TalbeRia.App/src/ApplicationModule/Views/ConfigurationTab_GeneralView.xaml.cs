using TalbeRia.Controls.Diagrams;
using TalbeRia.Infrastructure;
using TalbeRia.Shared;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TalbeRia.App.ApplicationModule.Views
{
    /// <summary>
    /// Interaction logic for ConfigurationTab_GeneralView.xaml
    /// </summary>
    public partial class ConfigurationTab_GeneralView : RibbonViewTab
    {
        public ConfigurationTab_GeneralView()
        {
            InitializeComponent();

            // Both unit lists share the same array, each unit once (Imperial and Millimeter only
            // name Inches and Centimeters again), and start on millimetres, whatever the saved
            // setting.
            var unitsList = Enum.GetValues(typeof(Unit)).Cast<Unit>().Distinct().ToArray();
            this.arrowMoveUnit.ItemsSource = unitsList;
            this.arrowMoveUnit.SelectedItem = Unit.Millimeter;
            this.shiftMoveUnit.ItemsSource = unitsList;
            this.shiftMoveUnit.SelectedItem = Unit.Millimeter;
        }
    }
}
