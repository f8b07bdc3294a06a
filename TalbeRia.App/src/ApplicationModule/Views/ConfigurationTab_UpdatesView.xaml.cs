/*
 * Code-behind for the updates tab, a RibbonViewTab whose constructor only loads the content
 * declared in its XAML.
 */
using TalbeRia.Infrastructure;
using TalbeRia.Shared;
using System.Windows;
using System.Windows.Controls;

namespace TalbeRia.App.ApplicationModule.Views
{
    /// <summary>
    /// Interaction logic for ConfigurationTab_UpdatesView.xaml
    /// </summary>
    public partial class ConfigurationTab_UpdatesView : RibbonViewTab
    {
        public ConfigurationTab_UpdatesView()
        {
            InitializeComponent();
        }
    }
}
