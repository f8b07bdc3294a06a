/*
 * Code-behind for the application configuration view, whose constructor only loads the content
 * declared in its XAML.
 */
using TalbeRia.Infrastructure;
using TalbeRia.Shared;
using System.Windows;
using System.Windows.Controls;


namespace TalbeRia.App.ApplicationModule.Views
{
    /// <summary>
    /// Interaction logic for ApplicationConfigurationView.xaml
    /// </summary>
    public partial class ApplicationConfigurationView : UserControl
    {
        public ApplicationConfigurationView()
        {
            InitializeComponent();
        }
    }
}
