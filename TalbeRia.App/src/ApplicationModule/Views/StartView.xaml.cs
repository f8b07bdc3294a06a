using System.Windows;
using System.Windows.Controls;

namespace TalbeRia.App.ApplicationModule.Views
{
    /// <summary>
    /// Interaction logic for StartView.xaml
    /// </summary>
    public partial class StartView : UserControl
    {
        public StartView()
        {
            // Layout comes from the XAML; no code-behind logic.
            InitializeComponent();
        }
    }
}
