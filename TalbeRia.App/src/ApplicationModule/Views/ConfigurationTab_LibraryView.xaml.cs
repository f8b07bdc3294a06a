/*
 * Code-behind for the library settings tab, built on RibbonViewTab rather than UserControl; the
 * constructor only loads its XAML content.
 */
using TalbeRia.Shared;
using System.Windows.Controls;

namespace TalbeRia.App.ApplicationModule.Views
{
    /// <summary>
    /// Interaction logic for ConfigurationTab_LibraryView.xaml
    /// </summary>
    public partial class ConfigurationTab_LibraryView : RibbonViewTab
    {
        public ConfigurationTab_LibraryView()
        {
            InitializeComponent();
        }
    }
}
